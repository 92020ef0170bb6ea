using System;

namespace PelteLin.NET
{
	/// <summary>
	/// Describes one table column; a new instance has an empty name, is not locked, disallows NULL
	/// and is not coded.
	/// </summary>
	public class SWDataFieldDef
	{
        /// <summary> Full qualified field name (tabelle.field) </summary>
		public virtual string Fieldname
		{
			get
			{
				return fFieldname;
			}
			set
			{
				fFieldname = value;
			}
		}
		/// <summary> index in collection List </summary>
		public virtual int Index
		{
			// Read-only: the index is fixed by the constructor and cannot change afterwards.
			get
			{
				return fIndex;
			}
		}
		/// <summary> Key or value 
		/// 		<tt>DBTYPE_Key</tt> Primary key field
		///			<tt>DBTYPE_Fkt</tt> function column</summary>
		public virtual int Fieldtype
		{
			get
			{
				return fFieldtype;
			}
			set
			{
				fFieldtype = value;
			}
		}
		/// <summary> Datatype of column
		/// 		<tt>DBTYPE_Int</tt> Integer</summary>
		public virtual int Datatype
		{
			get
			{
				return fDatatype;
			}
			set
			{
				fDatatype = value;
			}
		}
		/// <summary> Ordering in column list </summary>
		public virtual int Order
		{
			get
			{
				return fOrder;
			}
			set
			{
				fOrder = value;
			}
		}
		/// <summary> If Fieldtype=DBTYPE_Fkt set  to one of following values
		/// 		<tt>DBFKT_Dot</tt> SourceField '.' TargetField
		/// 		<tt>DBFKT_NamedDot</tt> SourceField '.' TargetField "AS" FkField</summary>
		public virtual int FktType
		{
			get
			{
				return fFktType;
			}
			set
			{
				fFktType = value;
			}
		}
		/// <summary> Flag whether NULL values are allowed for the field</summary>
		public virtual bool AllowedNULL
		{
			get
			{
				return fAllowedNULL;
			}
			set
			{
				fAllowedNULL = value;
			}
		}
		/// <summary> ReadLocked flag wird gesetzt, wenn die Daten von der DB gelesen wurden</summary>
		public virtual bool ReadLocked
		{
			get
			{
				return fReadLocked;
			}
			set
			{
				fReadLocked = value;
			}
		}
		/// <summary> Flag for access type of field. If WriteLocked is set to true, no
		/// modifications are allowed</summary>
		public virtual bool WriteLocked
		{
			get
			{
				return fWriteLocked;
			}
			set
			{
				fWriteLocked = value;
			}
		}
		/// <summary> Column flags for DB interface<BR>
		/// 		(true) field value is coded<BR>
		/// 		(false) field must not be encodend (default)</summary>
		public virtual bool Coded
		{
			get
			{
				return fIsCoded;
			}
			set
			{
				fIsCoded = value;
			}
		}
		/// <summary> Length of char item !!</summary>
		public virtual int Fieldsize
		{
			get
			{
				return fFieldsize;
			}
			set
			{
				fFieldsize = value;
			}
		}
		
		#region private members
		  /// <summary>
		  /// Called from the constructor after the field initializers have run, so these values are
		  /// the ones a new instance starts with.
		  /// </summary>
		  private void  InitBlock()
		{
			fFieldtype = 0;
			// A new field is a text column until a caller sets another type.
			fDatatype = SWDataFieldDefs.DBTYPE_String;
			fFktType = 0;
		}
		
		#region String members
		private System.String fFieldname = "";
		#endregion
		
		#region int member
		private int fFieldtype;
		private int fDatatype;
		private int fOrder = 0;
		private int fFktType;
		/// <summary>
		/// The only constructor always replaces this -1 with theIdx.
		/// </summary>
		private int fIndex = - 1; //index in Keys or Fields list
		private int fFieldsize = 0; //für char-value
		#endregion
		
		#region bool members
		private bool fReadLocked = false;
		private bool fWriteLocked = false;
		private bool fAllowedNULL = false;
		private bool fIsCoded = false; //Codierung verwenden ?
		#endregion
		#endregion
		
		#region constructor
		/// <summary> Constructor </summary>
		/// <param name="theIdx">index in der pArrayList</param>
		public SWDataFieldDef(int theIdx)
		{
			InitBlock();
			// The index is not checked, so a negative or duplicate value is stored as given.
			fIndex = theIdx;
		}
		#endregion
	}
}
