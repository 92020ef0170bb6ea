using log4net;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Text;

namespace PelteLin.NET
{
	/// <summary>
	/// One record of the table that its collection (PelteLinObjects) maps. The record knows its table
	/// and key through the collection's FieldDefs; its state tells what storeInRecord has to do.
	/// </summary>
	public class PelteLinObject
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary> State of a record that was created and is not stored yet </summary>
		public const int SW_ST_NEW = 1;
		/// <summary> State of a stored record to be deleted by the next store </summary>
		public const int SW_ST_DELETED = 2;
		/// <summary> State of a record that is gone from the database, or never reached it </summary>
		public const int SW_ST_DELNEW = 3;

		private PelteLinObjects fColl;
		private SWDataFields fFields;
		private int fIndex = -1;
		private int fState = SW_ST_NEW;
		private bool fSelected = false;
		private bool fChanged = false;

		public PelteLinObject()
		{
			fFields = new SWDataFields(new SWDataFieldDefs());
		}

		#region Properties
		/// <summary> 0 for a record as read or stored, else SW_ST_NEW, SW_ST_DELETED or SW_ST_DELNEW </summary>
		public virtual int State
		{
			get { return fState; }
			set { fState = value; }
		}

		/// <summary> index given by the collection when the record joined it </summary>
		public virtual int Index
		{
			get { return fIndex; }
		}

		public virtual bool Selected
		{
			get { return fSelected; }
			set { fSelected = value; }
		}

		public virtual SWDataFields Fields
		{
			get { return fFields; }
		}

		/// <summary> the value of the primary key as text </summary>
		public virtual String IDString
		{
			get { return fFields.ID; }
		}
		#endregion

		/// <summary> Joins the record to its collection, whose FieldDefs give its fields </summary>
		public virtual void initObject(PelteLinObjects coll, int idx)
		{
			fColl = coll;
			fIndex = idx;
			fFields = new SWDataFields(coll.FieldDefs);
		}

		public virtual void setChanged(bool bChanged)
		{
			fChanged = bChanged;
		}

		/// <summary> The named field, the case of the name aside </summary>
		public virtual SWDataField getFieldByName(String sFieldname)
		{
			SWDataField field = fFields.getByName(sFieldname);
			if (field == null)
			{
				throw new PelteLinException("Unknown field '" + sFieldname + "' in " + Tablename);
			}
			return field;
		}

		/// <summary> Reads the fields by name from the current row of the result set </summary>
		public virtual bool readFromRecord(SJDBProperty dbp, IDataRecord rs)
		{
			bool bRanz = true;
			try
			{
				foreach (SWDataField field in fFields)
				{
					int iCol = -1;
					for (int i = 0; i < rs.FieldCount; i++)
					{
						if (String.Compare(rs.GetName(i), field.FieldDef.Fieldname, StringComparison.OrdinalIgnoreCase) == 0)
						{
							iCol = i;
							break;
						}
					}
					if (iCol < 0)
					{
						log.Warn("readFromRecord: column " + field.FieldDef.Fieldname + " not in result of " + Tablename);
						field.readValue(null);
					}
					else
					{
						field.readValue(rs.GetValue(iCol));
					}
				}
				fState = 0;
				fChanged = false;
			}
			catch (Exception e)
			{
				log.Error("Error in PelteLinObject.readFromRecord.", e);
				bRanz = false;
			}
			return bRanz;
		}

		/// <summary>
		/// Writes the record as its state says: a new one is inserted and gets its new key, a changed one
		/// is updated by its key, a deleted one is deleted; an unchanged one writes nothing.
		/// </summary>
		public virtual bool storeInRecord(SJDBProperty dbp)
		{
			bool bRanz = true;
			SqlConnection cnn = null;

			if (log.IsDebugEnabled)
			{
				log.Debug("called PelteLinObject.storeInRecord() for " + Tablename + " in state " + fState + "...");
			}

			if (fState == SW_ST_DELNEW || (fState == 0 && !fChanged && !fFields.Changed))
				return true;

			try
			{
				SWDataField key = fFields.KeyField;
				if (key == null)
				{
					throw new PelteLinException("No key defined for " + Tablename);
				}

				SqlCommand cmd = new SqlCommand();
				StringBuilder sb = new StringBuilder();
				switch (fState)
				{
					case SW_ST_NEW:
						StringBuilder sbVal = new StringBuilder();
						foreach (SWDataField field in fFields)
						{
							if (field == key)
								continue;
							sb.Append(sb.Length > 0 ? ", " : "").Append(field.FieldDef.Fieldname);
							sbVal.Append(sbVal.Length > 0 ? ", " : "").Append("@p").Append(field.FieldDef.Index);
							cmd.Parameters.AddWithValue("@p" + field.FieldDef.Index, field.DBValue);
						}
						cmd.CommandText = "INSERT INTO " + Tablename + " (" + sb + ") VALUES (" + sbVal + "); SELECT SCOPE_IDENTITY();";
						break;

					case SW_ST_DELETED:
						cmd.CommandText = "DELETE FROM " + Tablename + " WHERE " + key.FieldDef.Fieldname + " = @key";
						cmd.Parameters.AddWithValue("@key", key.DBValue);
						break;

					default:
						// after setChanged all fields, else only those set since the record was read
						foreach (SWDataField field in fFields)
						{
							if (field == key || !(fChanged || field.Changed))
								continue;
							sb.Append(sb.Length > 0 ? ", " : "").Append(field.FieldDef.Fieldname).Append(" = @p").Append(field.FieldDef.Index);
							cmd.Parameters.AddWithValue("@p" + field.FieldDef.Index, field.DBValue);
						}
						if (sb.Length == 0)
							return true;
						cmd.CommandText = "UPDATE " + Tablename + " SET " + sb + " WHERE " + key.FieldDef.Fieldname + " = @key";
						cmd.Parameters.AddWithValue("@key", key.DBValue);
						break;
				}

				cnn = dbp.getConnection();
				cnn.Open();
				cmd.Connection = cnn;
				if (log.IsDebugEnabled)
				{
					log.Debug(" storeInRecord() executes '" + cmd.CommandText + "'");
				}

				switch (fState)
				{
					case SW_ST_NEW:
						key.readValue(cmd.ExecuteScalar());
						fColl.addIns();
						fState = 0;
						break;
					case SW_ST_DELETED:
						cmd.ExecuteNonQuery();
						fColl.addDel();
						fState = SW_ST_DELNEW;
						break;
					default:
						cmd.ExecuteNonQuery();
						fColl.addUpd();
						break;
				}

				foreach (SWDataField field in fFields)
				{
					field.readValue(field.AsString);
				}
				fChanged = false;
			}
			catch (Exception e)
			{
				log.Error("Error in PelteLinObject.storeInRecord for " + Tablename + ".", e);
				bRanz = false;
			}
			finally
			{
				if (cnn != null)
					cnn.Close();
			}

			return bRanz;
		}

		/// <summary> Marks the record for deletion: a new one never reaches the database </summary>
		public virtual void deleteMe()
		{
			if (fState == SW_ST_NEW || fState == SW_ST_DELNEW)
				fState = SW_ST_DELNEW;
			else
				fState = SW_ST_DELETED;
		}

		public virtual void logObject(bool showOrg)
		{
			log.Info("   " + Tablename + " state=" + fState + " index=" + fIndex);
			foreach (SWDataField field in fFields)
			{
				log.Info("   " + field.FieldDef.Fieldname + " = '" + field.AsString + "'" + (showOrg ? " (read: '" + field.OrgValue + "')" : ""));
			}
		}

		private String Tablename
		{
			get { return fColl == null ? "" : fColl.FieldDefs.Tablename; }
		}
	}
}
