using System;
using System.Web.SessionState;

namespace LPWASInterface
{
	/// <summary>
	/// The lookup of a field's value in a page of its own (Lookup.aspx): the session tells the lookup page
	/// what to look up and carries the value picked back (see LPWebFrontend.HandleCustomerLookupResult).
	/// </summary>
	public class clLookup
	{
		public static void PrepareLookup(String field, HttpSessionState session, int lookupType)
		{
			session["LookupField"] = field;
			session["LookupType"] = lookupType;
			session.Remove("LookupResult");
		}
	}
}
