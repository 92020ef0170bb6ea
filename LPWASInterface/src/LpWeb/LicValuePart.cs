using System;
using PelteLin.NET;

namespace LpWeb
{
	/// <summary>
	/// One value of a licence or module (tblLicValuePart): a data token, a key, a user or a config, as
	/// PartType says. Value holds the data value, the key, the user's name or the config's value.
	/// </summary>
	public class LicValuePart : PelteLinObject
	{
		public const int PT_DATA = 0;
		public const int PT_KEY = 1;
		public const int PT_USER = 2;
		public const int PT_CONFIG = 3;

		private bool bTagged = false;

		public LicValuePart()
			: base()
		{
		}

		/// <summary> set by tagAllLicValues, cleared when new transport data holds the part again </summary>
		public bool Tagged
		{
			get { return bTagged; }
			set { bTagged = value; }
		}

		/// <summary> A part has nothing below it to read </summary>
		public bool readAllData(SJDBProperty dbp)
		{
			return true;
		}

		/// <summary> A part has nothing below it to store; its collection stores the part itself </summary>
		public bool storeAllData(SJDBProperty dbp)
		{
			return true;
		}

		public void tagAllLicValues()
		{
			bTagged = true;
		}

		/// <summary> Deletes the part when it is still tagged; true when the part is gone </summary>
		public bool deleteTaggedLicValues()
		{
			if (bTagged)
				deleteMe();
			return isGone();
		}

		/// <summary> Deletes the part when its value is empty; true when the part is gone </summary>
		public bool removeEmpties(SJDBProperty dbp)
		{
			if (getFieldByName("Value").AsString == "")
				deleteMe();
			return isGone();
		}

		private bool isGone()
		{
			return State == SW_ST_DELETED || State == SW_ST_DELNEW;
		}
	}
}
