using System;
using System.Web.UI;
using LPWASInterface;

/// <summary>
/// The master page of the site: its Theme (set by each page) gives the page's colours, and the sidebar
/// leads back to the tools while a page asks for it.
/// </summary>
public class ASMaster : MasterPage
{
	public enum Themes
	{
		AS3_1 = 1
	}

	private int iTheme = (int)Themes.AS3_1;

	public int Theme
	{
		get { return iTheme; }
		set { iTheme = value; }
	}

	protected bool ShowSidebar
	{
		get { return (Session["ShowLPWASSidebar"] as string) == "true" && (Session["EnableLPWASSidebar"] as string) != "false"; }
	}

	protected string Text(int id)
	{
		LPWebFrontend lpwebfrontend = Session["LPWebFrontend"] as LPWebFrontend;
		return MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend == null ? "" : lpwebfrontend.Language, id);
	}
}
