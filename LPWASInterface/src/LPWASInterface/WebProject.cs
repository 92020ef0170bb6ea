using System;
using System.Collections;
using System.Xml;
using LpWeb;
using PelteLin.NET;

namespace LPWASInterface
{
	/// <summary>
	/// One project: a product configuration file, whose Product gives the project's settings and whose
	/// Modules clModules reads.
	/// </summary>
	public class WebProject
	{
		private String sProjectID = "";
		private String sProjectDescription = "";
		private int iNumberOfKeysToDisplay = 1;
		private bool bAllowReactivation = false;
		private int iMinIdenticalInstcodes = 0;
		private ArrayList alInstCodeTypes = new ArrayList();
		private ArrayList alCheckInstCodeTypes = new ArrayList();
		private Hashtable htMaxTries = new Hashtable();
		private clModules modules = new clModules();

		public String ProjectID { get { return sProjectID; } }
		public String ProjectDescription { get { return sProjectDescription; } }
		public int NumberOfKeysToDisplay { get { return iNumberOfKeysToDisplay; } }
		public bool AllowReactivation { get { return bAllowReactivation; } }
		public int MinIdenticalInstcodes { get { return iMinIdenticalInstcodes; } }
		/// <summary> the numbers of the inst code types the project takes, as text </summary>
		public ArrayList InstCodeTypes { get { return alInstCodeTypes; } }
		/// <summary> the numbers of the inst code types a reactivation needs, as text </summary>
		public ArrayList CheckInstCodeTypes { get { return alCheckInstCodeTypes; } }
		public clModules Modules { get { return modules; } }

		/// <summary> Reads the product configuration file; its modules as clModules reads them </summary>
		public WebProject(String path)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(path);
			XmlNode product = doc.SelectSingleNode("//Product");
			sProjectID = getText(product, "ProductID");
			sProjectDescription = getText(product, "ProductName");
			if (sProjectDescription == "")
				sProjectDescription = sProjectID;
			iNumberOfKeysToDisplay = SWUtil.strToIntDef(getText(product, "NumberOfKeysToDisplay"), 1);
			bAllowReactivation = SWUtil.isStrYes(getText(product, "AllowReactivation"));
			iMinIdenticalInstcodes = SWUtil.strToIntDef(getText(product, "MinIdenticalInstcodes"), 0);
			splitList(getText(product, "InstCodeTypes"), alInstCodeTypes);
			splitList(getText(product, "CheckInstCodeTypes"), alCheckInstCodeTypes);
			foreach (XmlElement node in product.SelectNodes("MaxTries"))
			{
				htMaxTries[SWUtil.strToIntDef(node.GetAttribute("KeyType"), 0)] = SWUtil.strToIntDef(node.InnerText, 0);
			}
			modules.Path = path;
			modules.ReadModules();
		}

		/// <summary> The max tries the file gives for that key type; 0 when it gives none </summary>
		public int getMaxTries(int keytype)
		{
			return htMaxTries.ContainsKey(keytype) ? (int)htMaxTries[keytype] : 0;
		}

		private static String getText(XmlNode node, String name)
		{
			XmlNode child = node == null ? null : node.SelectSingleNode(name);
			return child == null ? "" : child.InnerText.Trim();
		}

		private static void splitList(String s, ArrayList al)
		{
			foreach (String item in s.Split(','))
			{
				if (item.Trim() != "")
					al.Add(item.Trim());
			}
		}
	}

	/// <summary>
	/// All projects: one per product configuration file (*.xml) in the folder given.
	/// </summary>
	public class WebProjects : ArrayList
	{
		public WebProjects(String folder)
		{
			String[] files = System.IO.Directory.GetFiles(folder, "*.xml");
			Array.Sort(files);
			foreach (String file in files)
			{
				Add(new WebProject(file));
			}
		}

		public new WebProject this[int index]
		{
			get { return (WebProject)base[index]; }
		}

		/// <summary> The project of that ID or description; null when there is none </summary>
		public WebProject getProjectByIdOrDesc(String idOrDescription)
		{
			foreach (WebProject project in this)
			{
				if (project.ProjectID == idOrDescription || project.ProjectDescription == idOrDescription)
					return project;
			}
			return null;
		}

		/// <summary> The project of that ID; null when there is none </summary>
		public WebProject getProject(String projectID)
		{
			foreach (WebProject project in this)
			{
				if (project.ProjectID == projectID)
					return project;
			}
			return null;
		}
	}
}
