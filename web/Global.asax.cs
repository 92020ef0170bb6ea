using System;
using System.Web;
using LpWeb;

/// <summary>
/// The site's application: it hands the licence activation server's worker to the pages.
/// </summary>
public class Global : HttpApplication
{
	protected void Application_Start(object sender, EventArgs e)
	{
		Application["wsworker"] = new WSWorker();
	}
}
