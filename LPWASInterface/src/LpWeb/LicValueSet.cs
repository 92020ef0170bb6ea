/*
 * Holds the LicValueGroups of one licence value set, loads and stores them through an SJDBProperty
 * database handle, and converts them to and from transport data, a flat list of strings.
 * applyTransportData walks such a list. Marker strings in it switch between four sections
 * (licence, module, licence key, config), and every other pair of entries is a token followed by
 * its value, routed to the add methods of LicValueGroups. Several tokens refer back to earlier
 * ones (the MID module, the last key, user or config name), so the order of pairs matters.
 * getTransportData builds the same section layout from the groups' fill methods.
 */
using System;
using System.Collections;
using System.Reflection;
using log4net;
using PelteLin.NET;

namespace LpWeb
{
	/// <summary>
	/// LicValueSet holds the LicValueGroups of a licence and
	/// converts them from and to transport data.
	/// </summary>
	public class LicValueSet : PelteLinObject
	{
		/// <summary>
		/// Created empty in the constructor and replaced only by readLicValueGroups, so the loops
		/// over it never see null.
		/// </summary>
		private LicValueGroups licvaluegroups;

		/// <summary>
		/// Constructor.
		/// </summary>
		public LicValueSet()
		{
			InitBlock();
            licvaluegroups = new LicValueGroups();
		}

		private void InitBlock()
		{
		}

		public bool readAllData(SJDBProperty dbp)
		{
			Boolean ret = true;
			log.Debug("called LicValueSet.readAllData()...");
			if (ret)
				ret = readLicValueGroups(dbp);
			log.Debug("LicValueSet.readAllData leaving with " + ret);
			return ret;
		}

		public bool readLicValueGroups(SJDBProperty dbp)
		{
			Boolean ret = true;
			// Groups are selected by idxLicValueSet equal to IDString. Once one group's
			// readAllData returns false, the && short-circuits and the remaining groups are not
			// read, while the collection itself stays loaded.
			try
			{
				// A new collection is made first so a repeated read does not add to groups loaded
				// earlier; if the read then fails, the set keeps this new collection.
				licvaluegroups = new LicValueGroups();
				// load the collection
				if (licvaluegroups.readCollFromDB(dbp, "select * from tblLicValueGroup where idxLicValueSet = " + IDString))
				{
					// and then everything belonging to the LicValueGroups
					foreach(LicValueGroup licvalgrp in licvaluegroups)
					{
						// read all data of LicValueGroup
						ret = ret && licvalgrp.readAllData(dbp);
					} // for
				} // if read coll
				else
				{
					log.Error("Reading LicValueGroups failed.");
					ret = false;
				} // else if read coll
			} // try
			catch (Exception e)
			{
				log.Error("LicValueSet.readLicValueGroups() failed.", e);
				ret = false;
			} // catch
			return ret;
		} // readLicValueGroups

		/// <summary>
		/// integrateToFamily is given idxLicValueSet and IDString before the collection is stored;
		/// the groups' own data is stored only if that collection store succeeded.
		/// </summary>
		public bool storeAllData(SJDBProperty dbp)
		{
			log.Debug("called LicValueSet.storeAllData()...");
			Boolean ret = true;

			// store the LicValueGroups
			licvaluegroups.integrateToFamily("idxLicValueSet", IDString);
			if (!licvaluegroups.storeCollInDB(dbp))
			{
				log.Error("LicValueSet.storeAllData: Saving of LicValueGroups failed.");
				ret = false;
			} // if
			else
			{
				// and store everything belonging to the LicValueGroups
				ret = true;
				foreach(LicValueGroup licvalgrp in licvaluegroups)
				{
					// storeAllData is called before && ret, so every group is stored even after an
					// earlier one failed, unlike the short-circuiting read.
					ret = licvalgrp.storeAllData(dbp) && ret;
				} // foreach licvalusegroup
			} // else if

			return ret;
		} // storeAllData

		//----- methods for apply files -----
		private bool addLicenceData(int token, string value)
		{
			// These wrappers forward to LicValueGroups; applyTransportData ignores their bool
			// results.
			return licvaluegroups.addLicenceData(token, value);
		} // addLicenceData

		private bool addLicenceKey(string key, bool isVisible)
		{
			return licvaluegroups.addLicenceKey(key, isVisible);
		} // addLicenceKey

		private bool addModuleData(string moduleID, int token, string value)
		{
			return licvaluegroups.addModuleData(moduleID, token, value);
		} // addModuleData

		private bool addModuleKey(string moduleID, string key, bool isVisible)
		{
			return licvaluegroups.addModuleKey(moduleID, key, isVisible);
		} // addModuleKey

		private bool addModuleUser(string moduleID, string user, string usertype, bool isDeactivated)
		{
			// The first two overloads pass true and "" as the last two arguments with a
			// deactivation flag; the third passes no deactivation, false and the lastValidation
			// text.
			return licvaluegroups.addModuleUser(moduleID, user, usertype, isDeactivated, true, "");
		} // addModuleUser

		private bool addModuleUser(string moduleID, string user, bool isDeactivated)
		{
			return licvaluegroups.addModuleUser(moduleID, user, "", isDeactivated, true, "");
		} // addModuleUser

		private bool addModuleUser(string moduleID, string user, string lastValidation)
		{
			return licvaluegroups.addModuleUser(moduleID, user, "", false, false, lastValidation);
		} // addModuleUser

		private bool addConfigData(string configname, string configvalue)
		{
			// Each variant sets one value with its marker flag: the config value with the third
			// argument true, visibility in the fourth with the fifth true, system in the sixth
			// with the seventh true, and a tag in the eighth with the ninth true.
			return licvaluegroups.addConfigData(configname, configvalue, true, false, false, false, false, 0, false);
		} // addConfigData

		private bool addConfigDataVisibility(string configname, bool isVisible)
		{
			return licvaluegroups.addConfigData(configname, "", false, isVisible, true, false, false, 0, false);
		} // addConfigDataVisibility

		private bool addConfigDataSystem(string configname, bool isSystem)
		{
			return licvaluegroups.addConfigData(configname, "", false, false, false, isSystem, true, 0, false);
		} // addConfigDataSystem

		private bool addConfigData(string configname, int tag)
		{
			return licvaluegroups.addConfigData(configname, "", false, false, false, false, false, tag, true);
		} // addConfigData

		/// <summary>
		/// Splits a module token: "MD1--K2##1" gives module ID "MD1" and type text "K2", so type 1
		/// with item text "2" and token text "1". The old form "MD1--3457" gives type 0, item 0 and
		/// token text "3457". Without "--" only the module ID is set, to "", so the caller's preset
		/// -1 type remains.
		/// </summary>
		private void splitIntoModuleData(String sToken, ref String sXModuleID, ref int iXType, ref int iXItem, ref int iXToken)
		{
			// split Token into ModuleID, Type, Item, Token
			// format for ModuleID is e.g. "MD1--Ksomething##3457"
			// without Type-String (old format) "MD1--3457"
			int pos = sToken.IndexOf("--");
			if (pos >= 0)
			{
				String s = sToken;
				sXModuleID = s.Substring(0, pos);
				s = s.Substring(sXModuleID.Length + 2);

				int i = s.IndexOf("##");
				if (i >= 0)
				{
					String sType = s.Substring(0, i);
					s = s.Substring(sType.Length + 2);
					// sType contains "K" for Keys and "U" for User
					if (sType.Substring(0,1).Equals("K"))
						iXType = 1;
					else if (sType.Substring(0,1).Equals("U"))
						iXType = 2;
					else
						iXType = 0;

					sType = sType.Substring(1);
					iXItem = SWUtil.strToIntDef(sType, 0);

					iXToken = SWUtil.strToIntDef(s, 0);
				} // if i >= 0
				else
				{
					iXType = 0;
					iXItem = 0;

					iXToken = SWUtil.strToIntDef(s, 0);
				} // else if
			} // if pos >= 0
			else
				sXModuleID = "";
		} // splitIntoModuleData

		/// <summary>
		/// Splits a config token: "3--C2" gives item text "3" and token text "2", and a type part
		/// not starting with "C" sets the token to -1. Without "--" only the item is set to -1 and
		/// the token keeps the caller's value.
		/// </summary>
		private void splitIntoConfigData(String sToken, ref int iXItem, ref int iXToken)
		{
			int pos = sToken.IndexOf("--");
			if (pos >= 0)
			{
				String sItem = sToken.Substring(0, pos);
				String sType = sToken.Substring(pos + 2);

				iXItem = SWUtil.strToIntDef(sItem, -1);
				if (sType.Substring(0, 1).Equals("C"))
				{
					sType = sType.Substring(1);
					iXToken = SWUtil.strToIntDef(sType, -1);
				} // if
				else
					iXToken = -1;
			} // if
			else
				iXItem = -1;
		} // splitIntoConfigData

		/// <summary>
		/// Returns 0 only when the end marker "$$$X#$$$" is reached; a list without it, a token
		/// without a value or any exception gives 3998. Pairs before the first section marker leave
		/// iXType 0, match no case and are skipped.
		/// </summary>
		public int applyTransportData(ArrayList al)
		{
			logTransportArrayList(al, "Uploaded transport data to apply");

			int ret = 3998;	// default return value if nothing will be applied
			int i = 0;
			int iXType = 0;

			string moduleID = "";
			string key = "";
			string moduleUserType = "";
			string user = "";
			string configname = "";

			try
			{
				for (i=0; i<al.Count; i++)
				{
					// Markers must match exactly what getTransportDataList writes, including the
					// licence-key marker with four closing dollar signs.
					if (((String)al[i]).Equals("$$$PL#$$$"))
						iXType = 1;
					else if (((string)al[i]).Equals("$$$PM#$$$"))
						iXType = 2;
					else if (((string)al[i]).Equals("$$$LK#$$$$"))
						iXType = 3;
					else if (((string)al[i]).Equals("$$$PC#$$$"))
						iXType = 4;
					else
					{
						// this should be a DATA field or tag:

						// test for end of data
						if (((string)al[i]).Equals("$$$X#$$$"))
						{
							iXType = -1;
							ret = 0;
							break;
						} // if

						string token = (string)al[i];
						string value = "";

						// Each data entry consumes two list items, token then value; the for
						// loop's i++ then moves past the value.
						i++;
						if (i < al.Count)
							value = (string)al[i];
						else
						{
							// A trailing token with no value stops the walk before the end marker,
							// so the result stays 3998 although earlier pairs were already added.
							log.Warn("No value field for token " + token + " found.");
							break;
						} // else if i < al.Count

						int intToken;
						string sXModuleID;
						int iXType2, iXItem;

						switch (iXType)
						{
							case 1:
							{
								// Licence
								intToken = SWUtil.strToIntDef(token, -1);
								if (intToken != -1)
									addLicenceData(intToken, value);
								else
									log.Warn("Invalid Licence Token " + token + ". Ignoring value...");
								break;
							} // case 1
							case 2:
							{
								// Module
								if (token.Equals("MID"))
									moduleID = value;
								else
								{
									// These presets matter: for a token without "--",
									// splitIntoModuleData leaves the type at -1, which reaches the
									// default warning below.
									sXModuleID = "";
									iXType2 = -1;
									iXItem = -1;
									intToken = -1;

									splitIntoModuleData(token, ref sXModuleID, ref iXType2, ref iXItem, ref intToken);

									switch (iXType2)
									{
										case 0:
											// old version without Type
											addModuleData(moduleID, intToken, value);
											break;

										case 1:
											switch (intToken)
											{
												// Token 1 adds the key as visible and remembers it;
												// a following token 2 adds the same key again with
												// the flag from its value.
												case 1:
													key = value;
													addModuleKey(moduleID, value, true);
													break;
												case 2:
													addModuleKey(moduleID, key, SWUtil.isStrYes(value));
													break;
												default:
													log.Warn("Invalid token " + intToken + " in transport data for Module key");
													break;
											} // switch
											break;

										case 2:
											switch (intToken)
											{
												// Token 1 only remembers the user type. Token 2 adds
												// the user with that type and remembers the user,
												// whom tokens 3 (deactivation flag) and 4 (last
												// validation text) then refer to.
												case 1:
													moduleUserType = value;
													break;
												case 2:
													user = value;
													addModuleUser(moduleID, value, moduleUserType, false);
													break;
												case 3:
													addModuleUser(moduleID, user, SWUtil.isStrYes(value));
													break;
												case 4:
													addModuleUser(moduleID, user, value);
													break;
												default:
													log.Warn("Invalid token " + intToken + " in transport data for Module User");
													break;
											} // switch
											break;

										default:
											log.Warn("Invalid type " + iXType2 + " in transport data for Module");
											break;
									} // switch
								} // else if field not MID

								break;
							} // case 2
							// Only tokens starting with "KEY--K" are accepted, and the key is
							// added with isVisible false.
							case 3:
							{
								// Licence Key
								if (token.IndexOf("KEY--K") == 0)
									addLicenceKey(value, false);
								else
									log.Warn("Expected Flag for Licence Key but received " + token);
								break;
							} // case 3
							case 4:
							{
								// Config
								if (token.Equals("CID"))
								// ignore the CIN number, because it is not unique on the receiving end
									SWUtil.strToIntDef(value, -1);
								else
								{
									// write all config-data to DB
									int iXItem2 = -1;
									int iXToken2 = -1;

									splitIntoConfigData(token, ref iXItem2, ref iXToken2);

									switch (iXToken2)
									{
										// Token 1 starts a config entry and remembers its name;
										// tokens 2 to 5 apply to that name, or to "" if no token 1
										// came first in this call.
										case 1:
											configname = value;
											addConfigData(value, "");				// insert empty config for retrieving later
											break;
										case 2:
											addConfigData(configname, value);
											break;
										case 3:
											addConfigDataVisibility(configname, SWUtil.isStrYes(value));
											break;
										case 4:
											addConfigDataSystem(configname, SWUtil.isStrYes(value));
											break;
										case 5:
											addConfigData(configname, SWUtil.strToIntDef(value, 0));
											break;
										default:
											log.Warn("Invalid token " + iXToken2 + " in transport data for Config");
											break;
									} // switch
								} // else if token is not CID
								break;
							} // case 4
						} // switch
					} // else if token is not $$$PL#$$$
				} // for
			} // try
			catch (Exception e)
			{
				// The result is reset to 3998 even though pairs before the failure have already
				// been added to the groups.
				log.Error("Error applying transport data", e);
				ret = 3998;
			} // catch

			return ret;
		} // applyTransportData


		//----- methods for download files -----

		public string getTransportData(int mode)
		{
			// Only modes 1 and 2 produce data; any other mode returns "". Items are joined with a
			// NUL character between them, so ["A","B"] gives "A\0B". The separator is added only
			// once ret is non-empty, so ["","B"] gives just "B".
			string ret = "";

			if (mode == 1 || mode == 2)
			{
				ArrayList al = getTransportDataList(mode);

				logTransportArrayList(al, "Transport data to download");
				
				// make it a string
				foreach (string value in al)
				{
					if (!ret.Equals(""))
						ret = ret + clsVB.Chr(0);
					ret = ret + value;
				} // foreach
			} // if
			else
			{
				log.Debug("getTransportData with mode NODATA");
			} // else

			return ret;
		} // getTransportData


		public void tagAllLicValues()
		{
            foreach (LicValueGroup lvg in licvaluegroups)
            {
                lvg.tagAllLicValues();
            } // foreach
		} // tagAllLicValues

		public void deleteTaggedLicValues()
		{
			foreach (LicValueGroup lvg in licvaluegroups)
			{
				lvg.deleteTaggedLicValues();
			} // foreach
		} // deleteTaggedLicValues

        /// <summary>
        /// Exceptions from the groups or the store are logged and swallowed, and the store's result
        /// is ignored, so callers get no failure signal.
        /// </summary>
        public void removeEmpties(SJDBProperty dbp)
        {
            try
            {
                foreach (LicValueGroup lvg in licvaluegroups)
                {
                    lvg.removeEmpties(dbp);
                }

                licvaluegroups.storeCollInDB(dbp);
            }
            catch (Exception e)
            {
                log.Error("Error removing empties", e);
            }
        } // removeEmpties

		//===== private methods =====

		private ArrayList getTransportDataList(int mode)
		{
			// Section order and markers mirror those applyTransportData recognizes, and the
			// closing end marker is what lets it return 0.
			ArrayList ret = new ArrayList();

			ret.Add("$$$PL#$$$");
            licvaluegroups.fillLicenceData(ret, mode);

			ret.Add("$$$PM#$$$");
			licvaluegroups.fillModulesData(ret, mode);

			ret.Add("$$$LK#$$$$");
			licvaluegroups.fillLicenceKeysData(ret, mode);

			ret.Add("$$$PC#$$$");
			licvaluegroups.fillConfigsData(ret, mode);

			ret.Add("$$$X#$$$");

			return ret;
		} // getTransportDataList


		private void logTransportArrayList(ArrayList al, string comment)
		{
			log.Debug("----------------------------");
			log.Debug("Arraylog - " + comment);
			for (int i=0; i<al.Count; i++)
			{
				log.Debug(i + " -> " + al[i]);
			}
			log.Debug("----------------------------");
		} // logTransportArrayList


		private static ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
	} // LicValueSet
} // namespace LpWeb
