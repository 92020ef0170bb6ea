using System;

namespace LPWASInterface
{
	/// <summary>
	/// some constants...
	/// </summary>
	public class ddmbColumn
	{
		/// <summary>
		/// Values for Type; the constructor stores any int without checking it against these.
		/// </summary>
		public const int Type_Label = 0;
		public const int Type_TextBox = 1;
		public const int Type_Image = 2;
		public const int Type_CheckBox = 3;

		private string sName;
		private string sHtmlWidth;
		private string sStyle;
		private string sTagInfo;
		private int iType;

		#region Accessor-Methoden
		public string Name
		{
			get { return sName; }
			set { sName = value; }
		}
		public string HtmlWidth
		{
			get { return sHtmlWidth; }
			set { sHtmlWidth = value; }
		}
		public string Style
		{
			get { return sStyle; }
			set { sStyle = value; }
		}
		public string TagInfo
		{
			get { return sTagInfo; }
			set { sTagInfo = value; }
		}
		public int Type
		{
			get { return iType; }
			set { iType = value; }
		}
		#endregion

		/// <summary>
		/// inits the values
		/// </summary>
		/// <param name="name">display name of the column</param>
		/// <param name="width">width of column</param>
		/// <param name="type">type of column (use constants above)</param>
		/// <param name="style">css-styles for column</param>
		/// <param name="taginfo">special infos for frontend (e.g. ondisable for textboxes)</param>
		public ddmbColumn(String name, String width, int type, String style, string taginfo)
		{
			this.sName = name;
			this.sHtmlWidth = width;
			this.iType = type;
			this.sStyle = style;
			this.sTagInfo = taginfo;
		} // constructor
	} // class
} // namespace
