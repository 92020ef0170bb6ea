using System;
using System.Web;
using LpWeb;

namespace ASP
{
	/// <summary>
	/// The site's application: it hands the licence activation server's worker to the pages.
	/// </summary>
	public class global_asax : HttpApplication
	{
		protected void Application_Start(object sender, EventArgs e)
		{
			Application["wsworker"] = new WSWorker();
		}
	}
}
