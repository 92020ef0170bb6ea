/*
 * Renders a table whose cells show a text box, an image or encoded text by their column's type,
 * and keeps columns, rows and typed values across postbacks. A page adds columns and rows, then
 * calls GenerateMultiBox; nothing renders before that. On a postback, LoadViewState first rebuilds
 * columns and rows from the saved arrays. LoadPostData then copies the posted text box values into
 * those rows by cell name.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;

namespace LPWASInterface
{
	/// <summary>
	/// A box of rows with a value per column (ddmbColumn, ddmbRow, ddmbValue): a text box for a TextBox
	/// column, an image for an Image column, else the text. It keeps
	/// its columns, rows and the values typed in across postbacks.
	/// </summary>
	public class DropDownMultiBox : Control, IPostBackDataHandler
	{
		/// <summary>
		/// Columns hold ddmbColumn and rows hold ddmbRow; a row's value at position c belongs to
		/// the column at c.
		/// </summary>
		private ArrayList alColumns = new ArrayList();
		private ArrayList alRows = new ArrayList();
		private String sHeaderText = "";
		private String sHeaderStyle = "";
		private String sTableStyle = "";
		/// <summary>
		/// Set by GenerateMultiBox and kept in view state; while false, Render writes nothing, not
		/// even the hidden input that brings LoadPostData on a postback.
		/// </summary>
		private bool bGenerated = false;

		public String HeaderText
		{
			get { return sHeaderText; }
			set { sHeaderText = value; }
		}

		public String HeaderStyle
		{
			get { return sHeaderStyle; }
			set { sHeaderStyle = value; }
		}

		public String TableStyle
		{
			get { return sTableStyle; }
			set { sTableStyle = value; }
		}

		/// <summary> the ddmbRows of the box </summary>
		public ArrayList Rows
		{
			get { return alRows; }
		}

		/// <summary>
		/// Also resets bGenerated, so the box stays hidden until GenerateMultiBox runs again;
		/// LoadViewState calls this first so restored columns and rows don't add to any already
		/// there.
		/// </summary>
		public void Clear()
		{
			alColumns.Clear();
			alRows.Clear();
			bGenerated = false;
		}

		public void AddColumn(String name, String width, int type, String style, String taginfo)
		{
			alColumns.Add(new ddmbColumn(name, width, type, style, taginfo));
		}

		public void AddRow(params String[] values)
		{
			alRows.Add(new ddmbRow(values));
		}

		/// <summary> Shows the box with the columns and rows added </summary>
		public void GenerateMultiBox()
		{
			bGenerated = true;
		}

		protected override void Render(HtmlTextWriter writer)
		{
			if (!bGenerated)
				return;
			// posts back under the box's own name, so that LoadPostData takes the values typed in
			writer.Write("<input type=\"hidden\" name=\"" + UniqueID + "\" value=\"1\" />");
			writer.Write("<table id=\"" + ClientID + "\" style=\"" + HttpUtility.HtmlAttributeEncode(sTableStyle) + "\">");
			writer.Write("<tr><td colspan=\"" + alColumns.Count + "\" style=\"" + HttpUtility.HtmlAttributeEncode(sHeaderStyle) + "\">" + HttpUtility.HtmlEncode(sHeaderText) + "</td></tr>");
			for (int r = 0; r < alRows.Count; r++)
			{
				writer.Write("<tr>");
				ddmbValue[] values = ((ddmbRow)alRows[r]).Values;
				// A row shorter than the columns gets fewer cells; values beyond the last column
				// are not shown but are still saved in view state.
				for (int c = 0; c < alColumns.Count && c < values.Length; c++)
				{
					ddmbColumn column = (ddmbColumn)alColumns[c];
					String value = HttpUtility.HtmlAttributeEncode(values[c].Value ?? "");
					// The cell name joins UniqueID, row and column with $, e.g. "box$2$1" for row
					// 2, column 1; LoadPostData looks values up in the same form, so both must
					// change together.
					String name = UniqueID + "$" + r + "$" + c;
					writer.Write("<td style=\"width: " + column.HtmlWidth + "; " + column.Style + "\">");
					switch (column.Type)
					{
						case ddmbColumn.Type_TextBox:
							writer.Write("<input type=\"text\" name=\"" + name + "\" value=\"" + value + "\" style=\"" + column.Style + "\" " + column.TagInfo + " />");
							break;
						case ddmbColumn.Type_Image:
							writer.Write("<img src=\"" + value + "\" alt=\"\" " + column.TagInfo + " />");
							break;
						default:
							writer.Write(HttpUtility.HtmlEncode(values[c].Value ?? ""));
							break;
					}
					writer.Write("</td>");
				}
				writer.Write("</tr>");
			}
			writer.Write("</table>");
		}

		/// <summary> Takes the values typed into the text boxes and check boxes </summary>
		public bool LoadPostData(String postDataKey, NameValueCollection postCollection)
		{
			for (int r = 0; r < alRows.Count; r++)
			{
				ddmbValue[] values = ((ddmbRow)alRows[r]).Values;
				for (int c = 0; c < alColumns.Count && c < values.Length; c++)
				{
					// Only text box cells take posted values; a name absent from the post leaves
					// the value as it was.
					String posted = postCollection[UniqueID + "$" + r + "$" + c];
					if (((ddmbColumn)alColumns[c]).Type == ddmbColumn.Type_TextBox && posted != null)
						values[c].Value = posted;
				}
			}
			// Returning false keeps RaisePostDataChangedEvent from being called for this control.
			return false;
		}

		public void RaisePostDataChangedEvent()
		{
		}

		/// <summary>
		/// The state is a positional array: 0 base state, 1 to 3 header text, header style and
		/// table style, 4 bGenerated, 5 one array per column, 6 one String array per row;
		/// LoadViewState reads the same positions.
		/// </summary>
		protected override object SaveViewState()
		{
			object[] columns = new object[alColumns.Count];
			for (int c = 0; c < columns.Length; c++)
			{
				ddmbColumn column = (ddmbColumn)alColumns[c];
				columns[c] = new object[] { column.Name, column.HtmlWidth, column.Type, column.Style, column.TagInfo };
			}
			object[] rows = new object[alRows.Count];
			for (int r = 0; r < rows.Length; r++)
			{
				ddmbValue[] values = ((ddmbRow)alRows[r]).Values;
				String[] texts = new String[values.Length];
				for (int c = 0; c < texts.Length; c++)
					texts[c] = values[c].Value;
				rows[r] = texts;
			}
			return new object[] { base.SaveViewState(), sHeaderText, sHeaderStyle, sTableStyle, bGenerated, columns, rows };
		}

		protected override void LoadViewState(object savedState)
		{
			object[] state = (object[])savedState;
			base.LoadViewState(state[0]);
			Clear();
			sHeaderText = (String)state[1];
			sHeaderStyle = (String)state[2];
			sTableStyle = (String)state[3];
			// Restored after Clear, which would otherwise leave it false.
			bGenerated = (bool)state[4];
			foreach (object[] column in (object[])state[5])
			{
				AddColumn((String)column[0], (String)column[1], (int)column[2], (String)column[3], (String)column[4]);
			}
			foreach (String[] row in (object[])state[6])
			{
				AddRow(row);
			}
		}
	}
}
