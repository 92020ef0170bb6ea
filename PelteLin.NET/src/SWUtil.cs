using System;
using System.Security.Cryptography;
using System.Text;

namespace PelteLin.NET
{
	/// <summary>
	/// Small helpers for conversions and tickets.
	/// </summary>
	public class SWUtil
	{
		/// <summary> The number in s, or iDefault when s holds none </summary>
		public static int strToIntDef(String s, int iDefault)
		{
			int i;
			if (s != null && Int32.TryParse(s.Trim(), out i))
				return i;
			return iDefault;
		}

		/// <summary> true for "yes", "y", "ja", "j", "true" and "1", the case aside </summary>
		public static bool isStrYes(String s)
		{
			switch ((s ?? "").Trim().ToLowerInvariant())
			{
				case "yes":
				case "y":
				case "ja":
				case "j":
				case "true":
				case "1":
					return true;
				default:
					return false;
			}
		}

		/// <summary> A new ticket for one request, made from the key given and a new GUID </summary>
		public static String getTicket(String sKey)
		{
			byte[] hash;
			using (SHA1 sha = SHA1.Create())
			{
				hash = sha.ComputeHash(Encoding.UTF8.GetBytes(sKey + Guid.NewGuid().ToString("N")));
			}
			return BitConverter.ToString(hash).Replace("-", "");
		}
	}
}
