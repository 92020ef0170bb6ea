// Stand-in for the maker's web library MKWeb, written for this project from its callers: only the frame that
// LPWebFrontend.SurroundTable puts around a page's table.
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace MKWeb
{
	public class WebDesign
	{
		/// <summary> Puts the control into a div of the CSS class given, at the control's place </summary>
		public static void Surround(Control control, string cssClass)
		{
			Control parent = control.Parent;
			if (parent == null)
				return;
			HtmlGenericControl frame = new HtmlGenericControl("div");
			frame.Attributes["class"] = cssClass;
			int index = parent.Controls.IndexOf(control);
			parent.Controls.Remove(control);
			frame.Controls.Add(control);
			parent.Controls.AddAt(index, frame);
		}
	}
}
