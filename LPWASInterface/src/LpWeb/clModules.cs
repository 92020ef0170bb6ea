using System;
using System.IO;
using System.Xml;
using System.Collections;

namespace LpWeb
{
	/// <summary>
	/// this Class only holds one module.
	/// </summary>
	public class clModule
	{
		private int iDays;
		private int iWebActivation;
		private bool bDemoversion;
		private bool bFixedValue;
		private bool bAbsoluteLics;
		private bool bAbsoluteDays;
		private bool bForceOnlineCheck;
		private bool bIsProductId;
		private String sModuleNumber;
		private String sValue;
		private String sValidUntilDay;
		private String sModuleName;
		private String sModuleType;
		private string sEndOfVerification = "";
		private bool bIsSerial;
		private bool bIsConfiguredForALG;
		private int iLicenceMoveType;
		private int iCheckModuleDays;

		public clModule()
		{
			iDays = 0;
            iWebActivation = 0;
			bDemoversion = false;
			bFixedValue = false;
			bAbsoluteLics = false;
			bAbsoluteDays = false;
			bForceOnlineCheck = false;
			bIsProductId = false;
			sModuleNumber = "";
			sValue = "";
			sValidUntilDay = "";
			sModuleName = "";
			sModuleType = "";
			sEndOfVerification = "";
			iLicenceMoveType = 0;
			// Default of 90, but readFromNodeList sets 0 when the CheckModuleDays node is missing.
			iCheckModuleDays = 90;
			bIsSerial = false;
			bIsConfiguredForALG = false;
		} // constructor

		// getter and setter methods
		public int Days
		{
			get
			{
				return iDays;
			}
			set
			{
				iDays = value;
			}
		} // Days

		public int WebActivation
		{
			get
			{
				return iWebActivation;
			}
			set
			{
				iWebActivation = value;
			}
		} // WebActivation

		public bool Demoversion
		{
			get
			{
				return bDemoversion;
			}
			set
			{
				bDemoversion = value;
			}
		} // Demoversion

		public bool FixedValue
		{
			get
			{
				return bFixedValue;
			}
			set
			{
				bFixedValue = value;
			}
		} // FixedValue

		public bool AbsoluteLics
		{
			get
			{
				return bAbsoluteLics;
			}
			set
			{
				bAbsoluteLics = value;
			}
		} // AbsoluteLics

		public bool AbsoluteDays
		{
			get
			{
				return bAbsoluteDays;
			}
			set
			{
				bAbsoluteDays = value;
			}
		} // AbsoluteDays

		public bool ForceOnlineCheck
		{
			get
			{
				return bForceOnlineCheck;
			}
			set
			{
				bForceOnlineCheck = value;
			}
		} // ForceOnlineCheck

		public bool IsProductId
		{
			get
			{
				return bIsProductId;
			}
			set
			{
				bIsProductId = value;
			}
		} // IsProductId

		public String ModuleNumber
		{
			get
			{
				return sModuleNumber;
			}
			set
			{
				sModuleNumber = value;
			}
		} // ModuleNumber

		public String Value
		{
			get
			{
				return sValue;
			}
			set
			{
				sValue = value;
			}
		} // Value

		public String ValidUntilDay
		{
			get
			{
				return sValidUntilDay;
			}
			set
			{
				sValidUntilDay = value;
			}
		} // ValidUntilDay

		public string ModuleName
		{
			get { return sModuleName; }
			set { sModuleName = value; }
		} // ModuleName

		public bool IsSerial
		{
			get { return bIsSerial; }
			set { bIsSerial = value; }
		}

		public string ModuleType
		{
			get { return sModuleType; }
			// Names or letters map to the digit strings, e.g. "Counter" or "c" becomes "3". An
			// unknown name leaves the previous value in place.
			set
			{
				try
				{
					// Parsed only as a numeric check; the result is discarded and the text is
					// stored as given.
					Convert.ToInt32(value, 10);
					sModuleType = value;
				} // try
				catch (Exception)
				{
					// if this is a name then convert it to the corresponding number
					// and vice versa, because the number will be used in the database
					if ((value.ToLower() == "user") || (value.ToLower() == "u"))
						sModuleType = "1";
					else if ((value.ToLower() == "computer") || (value.ToLower() == "s"))
						sModuleType = "2";
					else if ((value.ToLower() == "counter") || (value.ToLower() == "c"))
						sModuleType = "3";
					else if ((value.ToLower() == "yesno") || (value.ToLower() == "y"))
						sModuleType = "4";
					else if ((value.ToLower() == "item") || (value.ToLower() == "i"))
						sModuleType = "5";
					else if ((value.ToLower() == "concurrent") || (value.ToLower() == "r"))
						sModuleType = "6";
					else if ((value.ToLower() == "usage") || (value.ToLower() == "a"))
						sModuleType = "7";
				} // catch
			} // set
		} // ModuleType

		public bool IsConfiguredForALG
		{
			get { return bIsConfiguredForALG; }
			set { bIsConfiguredForALG = value; }
		}

		public string EndOfVerification
		{
			get
			{
				return sEndOfVerification;
			}
			set
			{
				sEndOfVerification = value;
			}
		} // EndOfVerification

		public int LicenceMoveType
		{
			get { return iLicenceMoveType; }
			set { iLicenceMoveType = value; }
		}

		public int CheckModuleDays
		{
			get { return iCheckModuleDays; }
			set { iCheckModuleDays = value; }
		}

		/// <summary>
		/// itemnodes contain the module's data, they are read 
		/// from an xml-file and converted to a clModule object.
		/// </summary>
		/// <param name="item">current node with module's data</param>
		public int readFromNodeList(XmlNode item)
		{
			// Each missing node resets its property to the default, except WebActivation, which
			// keeps its old value. Returns 0, or 3002 if an exception occurs, in which case
			// properties set before the failure keep their new values.
			int ret = 0;
			try
			{
				// read moduleid
				if (item.SelectSingleNode("ModuleNumber") != null)
					ModuleNumber = item.SelectSingleNode("ModuleNumber").InnerText;
				else if (item.SelectSingleNode("ModuleID") != null)		// some configs use ModuleID instead...
					ModuleNumber = item.SelectSingleNode("ModuleID").InnerText;
				else
					ModuleNumber = "";

				// read demoversion-flag
				if (item.SelectSingleNode("Demoversion") != null)
					Demoversion = PelteLin.NET.SWUtil.isStrYes(item.SelectSingleNode("Demoversion").InnerText);
				else
					Demoversion = false;

				// read value, default value is ""
				if (item.SelectSingleNode("Value") != null)
					Value = item.SelectSingleNode("Value").InnerText;
				else
					Value = "";

				// read fixedvalue-flag
				if (item.SelectSingleNode("FixedValue") != null)
					FixedValue = PelteLin.NET.SWUtil.isStrYes(item.SelectSingleNode("FixedValue").InnerText);
				else
					FixedValue = false;

				// read AbsoluteLics-flag
				if (item.SelectSingleNode("AbsoluteLics") != null)
					AbsoluteLics = PelteLin.NET.SWUtil.isStrYes(item.SelectSingleNode("AbsoluteLics").InnerText);
				else
					AbsoluteLics = false;

				// read Days, default value is 0
				if (item.SelectSingleNode("Days") != null)
				{
					// Empty text gives 0 silently; non-numeric text gives 0 with a warning.
					if (item.SelectSingleNode("Days").InnerText != "")
					{
						try
						{
							Days = Convert.ToInt32(item.SelectSingleNode("Days").InnerText, 10);
						} // try
						catch (Exception)
						{
							log.Warn("Days is no number. Using 0...");
							Days = 0;
						} // catch
					} // if
					else
						Days = 0;
				} // if
				else
					Days = 0;

				// read AbsoluteDays-flag
				if (item.SelectSingleNode("AbsoluteDays") != null)
					AbsoluteDays = PelteLin.NET.SWUtil.isStrYes(item.SelectSingleNode("AbsoluteDays").InnerText);
				else
					AbsoluteDays = false;
				
				// read valid until day, default value is ""
				if (item.SelectSingleNode("ValidUntilDay") != null)
					ValidUntilDay = item.SelectSingleNode("ValidUntilDay").InnerText;
				else
					ValidUntilDay = "";

				// read webactivation field - this is now ignored/unused, so no fallback value is needed!
				if (item.SelectSingleNode("WebActivation") != null)
				{
					try
					{
						WebActivation = Convert.ToInt32(item.SelectSingleNode("WebActivation").InnerText, 10);
					} // try
					catch (Exception)
					{
						WebActivation = 0;
						log.Debug("(unused) WebActivation info ignored...");
					} // catch
				}

				// read ForceOnlineCheck-flag
				if (item.SelectSingleNode("ForceOnlineCheck") != null)
					ForceOnlineCheck = PelteLin.NET.SWUtil.isStrYes(item.SelectSingleNode("ForceOnlineCheck").InnerText);
				else
					ForceOnlineCheck = false;

				// read EndOfVerification, default value is ""
				if (item.SelectSingleNode("EndOfVerification") != null)
					EndOfVerification = item.SelectSingleNode("EndOfVerification").InnerText;
				else
					EndOfVerification = "";

				// read LicenceMoveType
				if (item.SelectSingleNode("LicenceMoveType") != null)
					LicenceMoveType = PelteLin.NET.SWUtil.strToIntDef(item.SelectSingleNode("LicenceMoveType").InnerText, 0);
				else
					LicenceMoveType = 0;

				// Without the node this is 0, not the constructor default of 90.
				if (item.SelectSingleNode("CheckModuleDays") != null)
					CheckModuleDays = PelteLin.NET.SWUtil.strToIntDef(item.SelectSingleNode("CheckModuleDays").InnerText, 0);
				else
					CheckModuleDays = 0;
			} // try
			catch (Exception e)
			{
				log.Error("clModule.readFromNodeList in config failed", e);
				ret = 3002;
			} // catch
			return ret;
		} // readFromNodeList

		private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

	} // class clModule



	/// <summary>
	/// This Class holds all modules from a product configuration file.
	/// It inherits from ArrayList, this way it saves us some trouble with indexing.
	/// </summary>
	public class clModules : ArrayList
	{
		/// <summary>
		/// Must be set before ReadModules. File.Exists resolves a relative path against the process
		/// working directory.
		/// </summary>
		private String sPath;

		/// <summary>
		/// Constructor with no arguments - has to be called before the first Module can be readed in.
		/// </summary>
		public clModules()
		{
			sPath = "";
		} // constructor



		// Overwriting indexers
		public new clModule this[int index]
		{
			// Returns null for entries added through the ArrayList methods that are not clModule
			// objects.
			get { return base[index] as clModule; }
			set { base[index] = value; }
		}

		public String Path
		{
			get { return sPath; }
			set { sPath = value; }
		}

		/// <summary>
		/// this method allows an easier identification of modules with the use of the module number.
		/// LicAdminWeb ALG interface can send only a module number to LicenceProject instead of the complete clModule object.
		/// (Could also return null, if module number doesn't exist)
		/// </summary>
		/// <param name="moduleId">Modulenumber, which has to be identified</param>
		/// <returns>module with number moduleId</returns>
		public clModule this[String moduleId]
		{
			// Returns the first module with that number, or null if there is none.
			get
			{
				clModule cM;

				for (int i = 0; i < Count; i++)
				{
					cM = this[i];
					if (cM.ModuleNumber == moduleId)
					{
						return cM;
					}
				}
				return null;
			} // get
			set
			{
                // Replaces every module with that number; if none match, nothing is added.
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].ModuleNumber == moduleId)
                    {
						this[i] = value;
                    }
                }
			} // set
		}

		/// <summary>
		/// Loads XML-File and reads out the needed information, then fills them into clModule Objects.
		/// </summary>
		/// <returns>Errorcode</returns>
		public int ReadModules()
		{
			// ret holds the last failure: a module that fails to read sets 3002, and any Product
			// without ProductID sets 3003. Modules are appended without clearing the list, so a
			// second call adds them again.
			int ret = 0;
			
			// XML-doc
			XmlDocument xDoc = new XmlDocument();
			// With no resolver, external references in the file are not fetched while loading.
			xDoc.XmlResolver = null;
			
			// items which contain modules
			XmlNodeList itemNodes;
			
			// one index for one module
			clModule cM;

			// name of the project, will be searched later
			String projectName = "";

			// if file exists, then...
			if (File.Exists(sPath))
			{
				// load file
				xDoc.Load(sPath);

				// find root object(?)
				itemNodes = xDoc.GetElementsByTagName("Product");

				// ... loop through nodes (should have level 0)...
				for (int i = 0; i < itemNodes.Count; i++)
				{
					// search for project name, if exists read it in
					if (itemNodes.Item(i).SelectSingleNode("ProductName") != null)
						projectName = itemNodes.Item(i).SelectSingleNode("ProductName").InnerText;

					// ... loop through nodes (should have level 1)...
					for (int j = 0; j < itemNodes.Item(i).ChildNodes.Count; j++)
					{
						// search for Modules, they are needed as seen in clModule
						if (itemNodes.Item(i).ChildNodes.Item(j).Name == "Modules")
						{
							// ... loop through nodes with modules (should have level 2)...and add them
							for (int k = 0; k < itemNodes.Item(i).ChildNodes.Item(j).ChildNodes.Count; k++)
							{
								// all nodes are still "Module", because this is a parameterized level
								if (itemNodes.Item(i).ChildNodes.Item(j).ChildNodes.Item(k).Name == "Module")
								{
									// codes with "0" are alright, so ignore this
									cM = new clModule();
									// The module is added even when its read failed.
									int rc = cM.readFromNodeList(itemNodes.Item(i).ChildNodes.Item(j).ChildNodes.Item(k));
									if (rc != 0) ret = rc;
									// projectName carries over, so a Product without ProductName
									// gets the name of the previous Product.
									cM.ModuleName = projectName;
									cM.IsConfiguredForALG = true;
									this.Add(cM);
								}
							} // node k
						}
					} // node j
				} // node i

				// search for Products (on level 0) which contain a uniqueID for modules
				for (int i = 0; i < itemNodes.Count; i++)
				{
					// itemNodes holds every Product element at any depth, as GetElementsByTagName
					// returns them.
					if (itemNodes.Item(i).SelectSingleNode("ProductID") != null)
					{
						// A ProductID equal to an existing module number marks that module instead
						// of adding a duplicate.
						if (!(ModulenumberAlreadyExists(itemNodes.Item(i).SelectSingleNode("ProductID").InnerText)))
						{
							cM = new clModule();
							cM.ModuleNumber = itemNodes.Item(i).SelectSingleNode("ProductID").InnerText;
							if (itemNodes.Item(i).SelectSingleNode("ProductName") != null)
								cM.ModuleName = itemNodes.Item(i).SelectSingleNode("ProductName").InnerText;
							cM.IsProductId = true;
							cM.IsConfiguredForALG = true;
							this.Add(cM);
						}
						else {
							// Cannot be null here, because ModulenumberAlreadyExists just found
							// this number.
							this[itemNodes.Item(i).SelectSingleNode("ProductID").InnerText].IsProductId = true;
						}
					}
					else
					// this file is completely unuseful in this case!, but if loading config-file with module digits it's ok...
					{
						ret = 3003;
						log.Error("clModules.ReadModules failed: unsufficient project data!");
					}
				}
			} // if File.Exists
			else
			{
				// Missing file: returns 3002 and the list stays unchanged.
				ret = 3002;
				log.Error("clModules.ReadModules failed: file '" + sPath + "' doesn't exist!");
			} // else if File.Exists
			return ret;
		} // ReadModules

		/// <summary>
		/// Exact, case-sensitive comparison of module numbers.
		/// </summary>
		private bool ModulenumberAlreadyExists(String number)
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i].ModuleNumber == number)
				{
					return true;
				}
			}
			return false;
		} // ModulenumberAlreadyExists

		/// <summary>
		/// Same result as the string indexer: the first match, or null.
		/// </summary>
		public clModule findModule(string module)
		{
			clModule ret = null;
			foreach (clModule cM in this)
			{
				if (cM.ModuleNumber.Equals(module))
				{
					ret = cM;
					break;
				}
			} // foreach
			return ret;
		} // findModule

		private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

	} // class clModules
} // namespace LpWeb
