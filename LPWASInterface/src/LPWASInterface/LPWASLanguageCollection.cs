using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Xml;

namespace LPWASInterface
{
	/// <summary>
	/// The texts of this front end by key and language, read from the XML file that the appSetting
	/// "ErrorTextsFile" names (relative to the application's folder):
	/// &lt;ErrorTexts&gt;&lt;Language TagName="en"&gt;&lt;Text key="..."&gt;...{0}...&lt;/Text&gt;...
	/// </summary>
	public class LPWASLanguageCollection
	{
		private static ArrayList alLanguages;
		private static readonly object sync = new object();

		/// <summary>
		/// The text of that key in the language given, else in the first language, else the key; the
		/// arguments fill its placeholders {0}, {1}, ...
		/// </summary>
		public static String getErrorText(String language, String key, params String[] args)
		{
			String text = null;
			foreach (Hashtable texts in Languages)
			{
				if (String.Equals((String)texts[""], language, StringComparison.OrdinalIgnoreCase))
					text = (String)texts[key];
			}
			if (text == null && Languages.Count > 0)
				text = (String)((Hashtable)Languages[0])[key];
			if (text == null)
				text = key;
			for (int i = 0; i < args.Length; i++)
			{
				text = text.Replace("{" + i + "}", args[i]);
			}
			return text;
		}

		/// <summary> one Hashtable of key and text per language; the key "" holds the language's TagName </summary>
		private static ArrayList Languages
		{
			get
			{
				lock (sync)
				{
					if (alLanguages == null)
					{
						ArrayList al = new ArrayList();
						XmlDocument doc = new XmlDocument();
						doc.XmlResolver = null;
						doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["ErrorTextsFile"]));
						foreach (XmlElement lang in doc.GetElementsByTagName("Language"))
						{
							Hashtable texts = new Hashtable();
							texts[""] = lang.GetAttribute("TagName");
							foreach (XmlElement node in lang.GetElementsByTagName("Text"))
							{
								texts[node.GetAttribute("key")] = node.InnerText;
							}
							al.Add(texts);
						}
						alLanguages = al;
					}
					return alLanguages;
				}
			}
		}
	}
}
