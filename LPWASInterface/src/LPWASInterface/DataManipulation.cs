using System;
using System.Globalization;

namespace LPWASInterface
{
	/// <summary>
	/// Turns a stored value into the text shown to the user.
	/// </summary>
	public class DataConverter
	{
		private Func<String, String, String> fConvert;

		public DataConverter(Func<String, String, String> convert)
		{
			fConvert = convert;
		}

		/// <summary> The display text of the stored value; extra is a second value where one is needed </summary>
		public String DB2DisplayValue(String value, String extra)
		{
			return fConvert(value ?? "", extra ?? "");
		}
	}

	/// <summary>
	/// The display conversions of stored values for the user logged in to an LPWebFrontend.
	/// </summary>
	public class DataManipulation
	{
		private LPWebFrontend lpwebfrontend;

		public DataManipulation(LPWebFrontend frontend)
		{
			lpwebfrontend = frontend;
		}

		/// <summary> a date and time as DateTime.ToString() gave it, in the user's DateFormat </summary>
		public DataConverter DateTime
		{
			get
			{
				return new DataConverter((value, extra) =>
				{
					System.DateTime dt;
					if (!System.DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out dt))
						return value;
					String format = lpwebfrontend.userloggedin.getFieldByName("DateFormat").AsString.Replace("DD", "dd").Replace("YYYY", "yyyy");
					if (format == "")
						format = "dd.MM.yyyy";
					return dt.ToString(format + " HH:mm:ss", CultureInfo.InvariantCulture);
				});
			}
		}

		/// <summary> a request type by the texts "requesttype.&lt;n&gt;" </summary>
		public DataConverter RequestType
		{
			get { return new DataConverter((value, extra) => LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "requesttype." + value).Replace("requesttype.", "")); }
		}

		/// <summary> a request's result, and its history result where it is another </summary>
		public DataConverter RequestResult
		{
			get
			{
				return new DataConverter((value, extra) => LPWebFrontend.GetRequestResultString(value, 0)
					+ (extra != "" && extra != value ? " (" + LPWebFrontend.GetRequestResultString(extra, 0) + ")" : ""));
			}
		}

		/// <summary> a key type, shown as its number </summary>
		public DataConverter KeyType
		{
			get { return new DataConverter((value, extra) => value); }
		}

		/// <summary> "True" or "False" as yes or no </summary>
		public DataConverter IsLocked
		{
			get { return new DataConverter((value, extra) => value == "" ? "" : LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, value == "True" ? "yes" : "no")); }
		}
	}
}
