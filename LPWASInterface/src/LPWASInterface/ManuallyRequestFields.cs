using System;
using System.Collections;
using System.Xml;
using PelteLin.NET;

namespace LPWASInterface
{
	/// <summary>
	/// One input field of the manual activation request form.
	/// </summary>
	public class ManuallyRequestField
	{
		public String Name = "";
		public String DisplayValue = "";
		public String DefaultValue = "";
		public bool IsRequired = false;
	}

	/// <summary>
	/// The input fields of the manual activation request form, read from ManuallyRequests.xml:
	/// &lt;Field Name="..." Required="Yes" Default="..."&gt;&lt;Display lang="en"&gt;...&lt;/Display&gt;...&lt;/Field&gt;,
	/// the display text in the language given, else the first one.
	/// </summary>
	public class ManuallyRequestFields
	{
		private ArrayList alFields = new ArrayList();

		public ManuallyRequestFields(String path, String language)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(path);
			foreach (XmlElement node in doc.GetElementsByTagName("Field"))
			{
				ManuallyRequestField field = new ManuallyRequestField();
				field.Name = node.GetAttribute("Name");
				field.DefaultValue = node.GetAttribute("Default");
				field.IsRequired = SWUtil.isStrYes(node.GetAttribute("Required"));
				foreach (XmlElement display in node.GetElementsByTagName("Display"))
				{
					if (field.DisplayValue == "" || String.Equals(display.GetAttribute("lang"), language, StringComparison.OrdinalIgnoreCase))
						field.DisplayValue = display.InnerText;
				}
				alFields.Add(field);
			}
		}

		public int Count
		{
			get { return alFields.Count; }
		}

		public ManuallyRequestField Get(int index)
		{
			return (ManuallyRequestField)alFields[index];
		}

		/// <summary> The field of that name, the case aside; null when the file has none </summary>
		public ManuallyRequestField GetByName(String name)
		{
			foreach (ManuallyRequestField field in alFields)
			{
				if (String.Equals(field.Name, name, StringComparison.OrdinalIgnoreCase))
					return field;
			}
			return null;
		}
	}
}
