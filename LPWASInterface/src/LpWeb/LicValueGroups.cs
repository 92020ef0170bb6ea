/*
 * Keeps the value groups of one licence value set. The group with ModuleID "" holds the licence's
 * own data, keys and configs; each other group holds one module's data, keys and users. Every add
 * goes through getGroup, which finds the group or makes a new unstored one, and then the group
 * adds the value. The licence, key and config lists come only from the "" group, and the module
 * lists come from every other live group.
 */
using System;
using System.Collections;
using PelteLin.NET;

namespace LpWeb
{
	/// <summary>
	/// The LicValueGroups of a LicValueSet (tblLicValueGroup): one group for the licence itself (no
	/// ModuleID) and one for each module. The add methods find or make the group that a value goes to.
	/// </summary>
	public class LicValueGroups : PelteLinObjects
	{
		public LicValueGroups()
			: base(typeof(LicValueGroup))
		{
			FieldDefs.Tablename = "tblLicValueGroup";
			FieldDefs.addField("idLicValueGroup", SWDataFieldDefs.DBTYPE_Int, true);
			FieldDefs.addField("idxLicValueSet", SWDataFieldDefs.DBTYPE_Int, false);
			FieldDefs.addField("ModuleID", SWDataFieldDefs.DBTYPE_String, false);
		}

		/// <summary> The group of the module given ("" for the licence's own), made when missing </summary>
		private LicValueGroup getGroup(String moduleID)
		{
			// A null moduleID counts as "", so it reaches the licence's own group; addModuleData
			// with "" lands there too.
			LicValueGroup group = (LicValueGroup)findObjectByVal("ModuleID", moduleID ?? "");
			if (group == null)
			{
				group = new LicValueGroup();
				// The new group takes the next index, Count, and stays in the new state until
				// stored.
				group.initObject(this, Count);
				group.getFieldByName("ModuleID").AsString = moduleID ?? "";
				Add(group);
			}
			return group;
		}

		public bool addLicenceData(int token, String value)
		{
			return getGroup("").addLicenceData(token, value);
		}

		public bool addLicenceKey(String key, bool isVisible)
		{
			return getGroup("").addLicenceKey(key, isVisible);
		}

		public bool addModuleData(String moduleID, int token, String value)
		{
			return getGroup(moduleID).addModuleData(token, value);
		}

		public bool addModuleKey(String moduleID, String key, bool isVisible)
		{
			return getGroup(moduleID).addModuleKey(key, isVisible);
		}

		public bool addModuleUser(String moduleID, String user, String usertype, bool isDeactivated, bool useIsDeactivated, String lastValidation)
		{
			return getGroup(moduleID).addModuleUser(user, usertype, isDeactivated, useIsDeactivated, lastValidation);
		}

		public bool addConfigData(String configname, String configvalue, bool useValue, bool isVisible, bool useIsVisible, bool isSystem, bool useIsSystem, int tag, bool useTag)
		{
			return getGroup("").addConfigData(configname, configvalue, useValue, isVisible, useIsVisible, isSystem, useIsSystem, tag, useTag);
		}

		public void fillLicenceData(ArrayList al, int mode)
		{
			// With no licence group, al is left unchanged.
			LicValueGroup group = (LicValueGroup)findObjectByVal("ModuleID", "");
			if (group != null)
				group.fillLicenceData(al, mode);
		}

		public void fillModulesData(ArrayList al, int mode)
		{
			foreach (LicValueGroup group in this)
			{
				// Skips deleted groups and the licence group, whose values the other fill methods
				// write.
				if (group.State != PelteLinObject.SW_ST_DELETED && group.State != PelteLinObject.SW_ST_DELNEW && group.getFieldByName("ModuleID").AsString != "")
					group.fillModuleData(al, mode);
			}
		}

		public void fillLicenceKeysData(ArrayList al, int mode)
		{
			LicValueGroup group = (LicValueGroup)findObjectByVal("ModuleID", "");
			if (group != null)
				group.fillLicenceKeysData(al, mode);
		}

		public void fillConfigsData(ArrayList al, int mode)
		{
			LicValueGroup group = (LicValueGroup)findObjectByVal("ModuleID", "");
			if (group != null)
				group.fillConfigsData(al, mode);
		}
	}
}
