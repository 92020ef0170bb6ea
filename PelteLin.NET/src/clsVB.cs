using System;

namespace PelteLin.NET
{
	/// <summary>
	/// Visual Basic's string functions.
	/// </summary>
	public class clsVB
	{
		/// <summary> The character of the code given, as a string </summary>
		public static String Chr(int iCode)
		{
			return ((char)iCode).ToString();
		}
	}
}
