using System;
using System.Globalization;

namespace PelteLin.NET
{
	/// <summary>
	/// The value of one column in one record, kept as text, with the value it had when it was read.
	/// </summary>
	public class SWDataField
	{
		private SWDataFieldDef fFieldDef;
		private String fValue = "";
		private String fOrgValue = "";
		private bool fChanged = false;

		public SWDataField(SWDataFieldDef def)
		{
			fFieldDef = def;
		}

		public virtual SWDataFieldDef FieldDef
		{
			get { return fFieldDef; }
		}

		/// <summary> true once the value was set to another than the one read </summary>
		public virtual bool Changed
		{
			get { return fChanged; }
			set { fChanged = value; }
		}

		public virtual String OrgValue
		{
			get { return fOrgValue; }
		}

		public virtual String AsString
		{
			get { return fValue; }
			set { putAsString(value); }
		}

		public virtual int AsInteger
		{
			get { return SWUtil.strToIntDef(fValue, 0); }
			set { putAsString(value.ToString(CultureInfo.InvariantCulture)); }
		}

		public virtual bool AsBoolean
		{
			get { return SWUtil.isStrYes(fValue); }
			set { putAsString(value ? "1" : "0"); }
		}

		/// <summary> Sets the value; a value other than the current one marks the field changed </summary>
		public virtual void putAsString(String sVal)
		{
			if (sVal == null)
				sVal = "";
			if (!sVal.Equals(fValue))
			{
				fValue = sVal;
				fChanged = true;
			}
		}

		/// <summary> Takes the value as read from the database: NULL reads as "", a bit as "1" or "0" </summary>
		public virtual void readValue(Object oVal)
		{
			if (oVal == null || oVal is DBNull)
				fValue = "";
			else if (oVal is bool)
				fValue = (bool)oVal ? "1" : "0";
			else
				fValue = Convert.ToString(oVal, CultureInfo.InvariantCulture);
			fOrgValue = fValue;
			fChanged = false;
		}

		/// <summary> The value as a database parameter: typed by the field's Datatype, "" as NULL where it is no text </summary>
		public virtual Object DBValue
		{
			get
			{
				switch (fFieldDef.Datatype)
				{
					case SWDataFieldDefs.DBTYPE_Int:
						if (fValue == "")
							return DBNull.Value;
						return Convert.ToInt64(fValue, CultureInfo.InvariantCulture);
					case SWDataFieldDefs.DBTYPE_Bool:
						if (fValue == "")
							return DBNull.Value;
						return AsBoolean;
					default:
						return fValue;
				}
			}
		}
	}
}
