/*
 * Maps the table tblUser to a collection of plain PelteLinObject records, one per user. The
 * constructor's field list is all that readFromRecord reads and storeInRecord writes, so a column
 * left out here is neither read nor stored.
 */
using System;
using PelteLin.NET;

namespace LPWASInterface
{
	/// <summary>
	/// The users of the web front end (tblUser), one PelteLinObject each.
	/// </summary>
	public class WebUsers : PelteLinObjects
	{
		public WebUsers()
			: base(typeof(PelteLinObject))
		{
			FieldDefs.Tablename = "tblUser";
			FieldDefs.addField("idUser", SWDataFieldDefs.DBTYPE_Int, true);
			FieldDefs.addField("Username", SWDataFieldDefs.DBTYPE_String, false);
			FieldDefs.addField("Password", SWDataFieldDefs.DBTYPE_String, false);
			FieldDefs.addField("eMail", SWDataFieldDefs.DBTYPE_String, false);
			FieldDefs.addField("ChangePassword", SWDataFieldDefs.DBTYPE_Bool, false);
			FieldDefs.addField("CreateKeys", SWDataFieldDefs.DBTYPE_Bool, false);
			FieldDefs.addField("DisplayFieldsWASRequest", SWDataFieldDefs.DBTYPE_String, false);
			FieldDefs.addField("GridRowCount", SWDataFieldDefs.DBTYPE_Int, false);
			FieldDefs.addField("DateFormat", SWDataFieldDefs.DBTYPE_String, false);
			FieldDefs.addField("Language", SWDataFieldDefs.DBTYPE_String, false);
			FieldDefs.addField("DefaultProject", SWDataFieldDefs.DBTYPE_String, false);
		}

		/// <summary>
		/// Hides the base indexer to return the record typed, sparing the caller a cast.
		/// </summary>
		public new PelteLinObject this[int index]
		{
			get { return (PelteLinObject)base[index]; }
		}

		public PelteLinObject GetByID(String id)
		{
			return findObjectByID(id);
		}

		public PelteLinObject GetByUsername(String username)
		{
			return findObjectByVal("Username", username);
		}
	}
}
