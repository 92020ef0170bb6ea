// Stand-in for the maker's language library MKLanguageCollection, written for this project from its callers:
// the texts of the pages by id and language, read from the XML file that the appSetting "LanguageFile" names
// (a path relative to the application's folder), in the form
// <Languages><Language TagName="en" Name="English"><Text id="1">User name</Text>...</Language>...</Languages>.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Xml;

namespace MKLanguageCollection
{
	public class Language
	{
		public string TagName { get; set; }
		public string Name { get; set; }
		internal Dictionary<int, string> Texts = new Dictionary<int, string>();
	}

	public class LanguageCollection
	{
		private static List<Language> languages;
		private static readonly object sync = new object();

		/// <summary> The languages of the file, the first one being the fallback </summary>
		public static List<Language> Languages
		{
			get
			{
				lock (sync)
				{
					if (languages == null)
						languages = Read(ConfigurationManager.AppSettings["LanguageFile"]);
					return languages;
				}
			}
		}

		/// <summary> The text of that id in the language given, else in the first language, else "[id]" </summary>
		public static string getTextForID(string language, int id)
		{
			string text = null;
			foreach (Language lang in Languages)
			{
				if (string.Equals(lang.TagName, language, StringComparison.OrdinalIgnoreCase) && lang.Texts.TryGetValue(id, out text))
					return text;
			}
			if (Languages.Count > 0 && Languages[0].Texts.TryGetValue(id, out text))
				return text;
			return "[" + id + "]";
		}

		private static List<Language> Read(string file)
		{
			List<Language> list = new List<Language>();
			if (string.IsNullOrEmpty(file))
				return list;
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file));
			foreach (XmlElement node in doc.GetElementsByTagName("Language"))
			{
				Language lang = new Language { TagName = node.GetAttribute("TagName"), Name = node.GetAttribute("Name") };
				foreach (XmlElement text in node.GetElementsByTagName("Text"))
					lang.Texts[Convert.ToInt32(text.GetAttribute("id"))] = text.InnerText;
				list.Add(lang);
			}
			return list;
		}
	}
}
