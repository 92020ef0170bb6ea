using System;

namespace PelteLin.NET
{
	/// <summary>PelteLinException
	/// ist die ErrorKlasse der DataDefinition-Source
	/// <BR>ist von 'SystemException' abgeleitet</summary>
	public class PelteLinException : SystemException
	{
		/// <summary>
		/// Without a message, the base class supplies its default text.
		/// </summary>
		public PelteLinException()
		{
			;
		}

		public PelteLinException(System.String sInfo) 
			: base(sInfo)
		{
			;
		}
	}
}
