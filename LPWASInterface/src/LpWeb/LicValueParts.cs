/*
 * Holds the value parts of one group, with PartType telling data, keys, users and configs apart.
 * Every add goes through getPart, which looks among the live parts of that type for the matching
 * token, key text, user name or config name. It updates that part, or else makes a new unstored
 * one, and in both cases clears Tagged so deleteTaggedLicValues keeps it. The fill methods append
 * name and value entries to a flat list, numbering keys, users and configs by their order in the
 * collection.
 */
using System;
using System.Collections;
using PelteLin.NET;

namespace LpWeb
{
	/// <summary>
	/// The LicValueParts of one LicValueGroup (tblLicValuePart). An add finds the part of the same
	/// token, key, user or config name and updates it, else it adds one; the fill methods write the
	/// parts as LicValueSet.applyTransportData reads them.
	/// </summary>
	public class LicValueParts : PelteLinObjects
	{
		public LicValueParts()
			: base(typeof(LicValuePart))
		{
			FieldDefs.Tablename = "tblLicValuePart";
			FieldDefs.addField("idLicValuePart", SWDataFieldDefs.DBTYPE_Int, true);
			FieldDefs.addField("idxLicValueGroup", SWDataFieldDefs.DBTYPE_Int, false);
			FieldDefs.addField("PartType", SWDataFieldDefs.DBTYPE_Int, false);
			FieldDefs.addField("Token", SWDataFieldDefs.DBTYPE_Int, false);
			FieldDefs.addField("Value", SWDataFieldDefs.DBTYPE_String, false);
			FieldDefs.addField("UserType", SWDataFieldDefs.DBTYPE_String, false);
			FieldDefs.addField("IsVisible", SWDataFieldDefs.DBTYPE_Bool, false);
			FieldDefs.addField("IsDeactivated", SWDataFieldDefs.DBTYPE_Bool, false);
			FieldDefs.addField("LastValidation", SWDataFieldDefs.DBTYPE_String, false);
			FieldDefs.addField("ConfigName", SWDataFieldDefs.DBTYPE_String, false);
			FieldDefs.addField("IsSystem", SWDataFieldDefs.DBTYPE_Bool, false);
			FieldDefs.addField("Tag", SWDataFieldDefs.DBTYPE_Int, false);
		}

		/// <summary> The parts of one type that are not deleted </summary>
		private ArrayList getParts(int partType)
		{
			ArrayList parts = new ArrayList();
			foreach (LicValuePart part in this)
			{
				// Deleted parts are left out, so a deleted key no longer counts in the numbering
				// of the fill methods.
				if (part.State != PelteLinObject.SW_ST_DELETED && part.State != PelteLinObject.SW_ST_DELNEW && part.getFieldByName("PartType").AsInteger == partType)
					parts.Add(part);
			}
			return parts;
		}

		/// <summary> The part of that type whose field holds the value given, made when missing; it is no longer tagged </summary>
		private LicValuePart getPart(int partType, String sField, String sVal)
		{
			LicValuePart found = null;
			foreach (LicValuePart part in getParts(partType))
			{
				// The match compares text by ordinal, so case counts; a token is searched as
				// token.ToString(), e.g. 7 as "7".
				if (part.getFieldByName(sField).AsString.Equals(sVal))
				{
					found = part;
					break;
				}
			}
			if (found == null)
			{
				found = new LicValuePart();
				// The new part takes index Count and joins the collection at once, so a second add
				// of the same value in the same pass finds it.
				found.initObject(this, Count);
				found.getFieldByName("PartType").AsInteger = partType;
				found.getFieldByName(sField).AsString = sVal;
				Add(found);
			}
			// Clearing Tagged after tagAllLicValues marks the part as present in the new data;
			// parts not reached stay tagged, and deleteTaggedLicValues removes them.
			found.Tagged = false;
			return found;
		}

		public bool addLicenceData(int token, String value)
		{
			getPart(LicValuePart.PT_DATA, "Token", token.ToString()).getFieldByName("Value").AsString = value;
			return true;
		}

		public bool addModuleData(int token, String value)
		{
			// Within a group, module data is stored like licence data; the group's ModuleID tells
			// them apart.
			return addLicenceData(token, value);
		}

		public bool addLicenceKey(String key, bool isVisible)
		{
			// Keys match by their text, so adding one twice only updates IsVisible.
			getPart(LicValuePart.PT_KEY, "Value", key).getFieldByName("IsVisible").AsBoolean = isVisible;
			return true;
		}

		public bool addModuleKey(String key, bool isVisible)
		{
			return addLicenceKey(key, isVisible);
		}

		/// <summary> usertype and lastValidation are given when not "", isDeactivated when useIsDeactivated </summary>
		public bool addModuleUser(String user, String usertype, bool isDeactivated, bool useIsDeactivated, String lastValidation)
		{
			LicValuePart part = getPart(LicValuePart.PT_USER, "Value", user);
			// An empty usertype or lastValidation, or useIsDeactivated false, keeps the part's
			// earlier value, so a partial update leaves what it lacks.
			if (!String.IsNullOrEmpty(usertype))
				part.getFieldByName("UserType").AsString = usertype;
			if (useIsDeactivated)
				part.getFieldByName("IsDeactivated").AsBoolean = isDeactivated;
			if (!String.IsNullOrEmpty(lastValidation))
				part.getFieldByName("LastValidation").AsString = lastValidation;
			return true;
		}

		public bool addConfigData(String configname, String configvalue, bool useValue, bool isVisible, bool useIsVisible, bool isSystem, bool useIsSystem, int tag, bool useTag)
		{
			LicValuePart part = getPart(LicValuePart.PT_CONFIG, "ConfigName", configname);
			// Each use flag decides whether its value is written; without it the part keeps what
			// it had.
			if (useValue)
				part.getFieldByName("Value").AsString = configvalue;
			if (useIsVisible)
				part.getFieldByName("IsVisible").AsBoolean = isVisible;
			if (useIsSystem)
				part.getFieldByName("IsSystem").AsBoolean = isSystem;
			if (useTag)
				part.getFieldByName("Tag").AsInteger = tag;
			return true;
		}

		/// <summary> token, value </summary>
		public void fillLicenceData(ArrayList al, int mode)
		{
			foreach (LicValuePart part in getParts(LicValuePart.PT_DATA))
			{
				al.Add(part.getFieldByName("Token").AsString);
				al.Add(part.getFieldByName("Value").AsString);
			}
		}

		/// <summary> "KEY--K&lt;n&gt;", key </summary>
		public void fillLicenceKeysData(ArrayList al, int mode)
		{
			int n = 0;
			foreach (LicValuePart part in getParts(LicValuePart.PT_KEY))
			{
				// Numbering starts at 1: keys "A" and "B" give "KEY--K1", "A", "KEY--K2", "B";
				// visibility isn't written here.
				al.Add("KEY--K" + (++n));
				al.Add(part.getFieldByName("Value").AsString);
			}
		}

		/// <summary> "&lt;module&gt;--&lt;token&gt;" for data, "--K&lt;n&gt;##1/##2" for keys, "--U&lt;n&gt;##1..##4" for users </summary>
		public void fillModuleData(ArrayList al, String moduleID, int mode)
		{
			// For module "M1" with token 5 = "x" and one visible key "K", this gives "M1--5", "x",
			// "M1--K1##1", "K", "M1--K1##2", "Yes".
			int n = 0;
			foreach (LicValuePart part in getParts(LicValuePart.PT_DATA))
			{
				al.Add(moduleID + "--" + part.getFieldByName("Token").AsString);
				al.Add(part.getFieldByName("Value").AsString);
			}
			foreach (LicValuePart part in getParts(LicValuePart.PT_KEY))
			{
				n++;
				al.Add(moduleID + "--K" + n + "##1");
				al.Add(part.getFieldByName("Value").AsString);
				al.Add(moduleID + "--K" + n + "##2");
				al.Add(yesNo(part.getFieldByName("IsVisible").AsBoolean));
			}
			// Users are numbered from 1 again, apart from the keys.
			n = 0;
			foreach (LicValuePart part in getParts(LicValuePart.PT_USER))
			{
				n++;
				al.Add(moduleID + "--U" + n + "##1");
				al.Add(part.getFieldByName("UserType").AsString);
				al.Add(moduleID + "--U" + n + "##2");
				al.Add(part.getFieldByName("Value").AsString);
				al.Add(moduleID + "--U" + n + "##3");
				al.Add(yesNo(part.getFieldByName("IsDeactivated").AsBoolean));
				al.Add(moduleID + "--U" + n + "##4");
				al.Add(part.getFieldByName("LastValidation").AsString);
			}
		}

		/// <summary> "CID", n, then "&lt;n&gt;--C1" name, C2 value, C3 visible, C4 system, C5 tag </summary>
		public void fillConfigsData(ArrayList al, int mode)
		{
			int n = 0;
			foreach (LicValuePart part in getParts(LicValuePart.PT_CONFIG))
			{
				// Each config adds twelve entries: "CID" and its number, then five name and value
				// pairs; the second config's tag comes as "2--C5".
				n++;
				al.Add("CID");
				al.Add(n.ToString());
				al.Add(n + "--C1");
				al.Add(part.getFieldByName("ConfigName").AsString);
				al.Add(n + "--C2");
				al.Add(part.getFieldByName("Value").AsString);
				al.Add(n + "--C3");
				al.Add(yesNo(part.getFieldByName("IsVisible").AsBoolean));
				al.Add(n + "--C4");
				al.Add(yesNo(part.getFieldByName("IsSystem").AsBoolean));
				al.Add(n + "--C5");
				al.Add(part.getFieldByName("Tag").AsInteger.ToString());
			}
		}

		/// <summary>
		/// Flags go out as "Yes" or "No".
		/// </summary>
		private static String yesNo(bool b)
		{
			return b ? "Yes" : "No";
		}
	}
}
