using System;
using System.Collections;

namespace PelteLin.NET
{
	/// <summary>
	/// The field definitions of one table, as a collection of PelteLinObjects holds them: the table's
	/// name and its columns, the primary key among them.
	/// </summary>
	public class SWDataFieldDefs : ArrayList
	{
		/// <summary> Fieldtype of the primary key field </summary>
		public const int DBTYPE_Key = 1;
		/// <summary> Datatype of an integer column </summary>
		public const int DBTYPE_Int = 3;
		/// <summary> Datatype of a bit column </summary>
		public const int DBTYPE_Bool = 11;
		/// <summary> Datatype of a text column, the one a new SWDataFieldDef starts with </summary>
		public const int DBTYPE_String = 13;

		private String fTablename = "";

		public virtual String Tablename
		{
			get
			{
				return fTablename;
			}
			set
			{
				fTablename = value;
			}
		}

		public new SWDataFieldDef this[int index]
		{
			get { return (SWDataFieldDef)base[index]; }
		}

		/// <summary> The primary key field, or null when none is defined </summary>
		public virtual SWDataFieldDef KeyField
		{
			get
			{
				foreach (SWDataFieldDef def in this)
				{
					if (def.Fieldtype == DBTYPE_Key)
						return def;
				}
				return null;
			}
		}

		/// <summary> Adds the definition of one column and returns it </summary>
		public virtual SWDataFieldDef addField(String sFieldname, int iDatatype, bool bIsKey)
		{
			SWDataFieldDef def = new SWDataFieldDef(Count);
			def.Fieldname = sFieldname;
			def.Datatype = iDatatype;
			def.Fieldtype = bIsKey ? DBTYPE_Key : 0;
			def.Order = Count;
			def.AllowedNULL = !bIsKey;
			Add(def);
			return def;
		}

		/// <summary> Index of the named column, the case of the name aside; -1 when unknown </summary>
		public virtual int indexOf(String sFieldname)
		{
			for (int i = 0; i < Count; i++)
			{
				if (String.Compare(this[i].Fieldname, sFieldname, StringComparison.OrdinalIgnoreCase) == 0)
					return i;
			}
			return -1;
		}
	}
}
