/*
 * Keeps SMTP mail settings (server, port, account, password and response sender address) in memory
 * and moves them to and from an XML file whose path is read from the EmailSettingsFile app
 * setting. ReadConfiguration and WriteConfiguration both load that file and choose one Instance
 * element by the name in the EmailSettingsInstance app setting, falling back to the first
 * Instance. ReadConfiguration then copies the instance's five child elements into the fields.
 * WriteConfiguration overwrites those elements from the fields and saves the file to the same
 * path. Neither method throws: each failure is logged and reported as a false return.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Xml;
using log4net;
using System.Reflection;

namespace LPWASInterface
{
    public class EmailSetting
    {
        private string sSender;
        private string sServer;
        private string sAccount;
        private string sPassword;
        /// <summary>
        /// -1 marks a port that is unset or whose text in the file was not a number;
        /// WriteConfiguration leaves the SMTPPort element unchanged while it holds this value.
        /// </summary>
        private int iPort;

        #region Accessor-Methoden
        public string Sender
        {
            get { return sSender; }
            set { sSender = value; }
        }
        public string Server
        {
            get { return sServer; }
            set { sServer = value; }
        }
        public string Account
        {
            get { return sAccount; }
            set { sAccount = value; }
        }
        public string Password
        {
            get { return sPassword; }
            set { sPassword = value; }
        }
        public int Port
        {
            get { return iPort; }
            set { iPort = value; }
        }
        #endregion

        /// <summary>
        /// constructor.
        /// </summary>
        public EmailSetting()
        {
			sSender = "";
			sServer = "";
			sAccount = "";
			sPassword = "";
			iPort = -1;
		} // constructor

		/// <summary>
		/// Returns true only when the file loads and all five child elements exist in the chosen
		/// instance. Fields are assigned one at a time, so a failure part way leaves a mix: if
		/// SMTPAccount is missing, server and port already hold the file's values while account,
		/// password and sender keep their previous ones.
		/// </summary>
		public bool ReadConfiguration()
        {
			bool ret = true;
            try
            {
                // load XML-User-Settings-File
                XmlDocument doc = new XmlDocument();
                // With no resolver, external resources referenced by the file, such as DTDs or
                // external entities, are not fetched during Load.
                doc.XmlResolver = null;
                doc.Load(ConfigurationManager.AppSettings["EmailSettingsFile"]);

                // get instance from merchant or use default instance
                string sInstanceName = ConfigurationManager.AppSettings["EmailSettingsInstance"];

                // Instance elements are collected from any depth of the document in document
                // order, so listInstance[0] is the first one in the file.
                XmlNodeList listInstance = doc.GetElementsByTagName("Instance");
                XmlNode xmlInstanceNode = null;
                XmlNode xmlChildNode = null;

                if (listInstance.Count > 0)
                {
                    // Only an empty setting selects the first Instance directly. A missing setting
                    // yields null, which is not equal to "" and matches no name attribute either,
                    // so it reaches the same first-instance fallback through the loop.
                    if (sInstanceName == "")
                    {
                        // no instance set from user/configfile -> get first node in configfile
                        xmlInstanceNode = listInstance[0];
                    }
                    else
                    {
                        // instance set from user -> try to find this instance in configfile
                        for (int i = 0; i < listInstance.Count; i++)
                        {
                            // Names are compared exactly and case-sensitively, and the first match
                            // wins. An Instance without a name attribute that is checked before
                            // the match is found makes Attributes["name"] null, and the read ends
                            // in the catch with false.
                            if (listInstance[i].Attributes["name"].Value == sInstanceName)
                            {
                                xmlInstanceNode = listInstance[i];
                                break;
                            }
                        }

                        if (xmlInstanceNode == null)
                        {
                            // if no instance found in configfile then take the first node (default)
                            xmlInstanceNode = listInstance[0];
                        }
                    }


                    // read SMTP-Server
                    xmlChildNode = xmlInstanceNode.SelectSingleNode("SMTPServer");
                    // A bare element name in SelectSingleNode looks only at direct children of the
                    // instance, so these elements must sit immediately under Instance.
                    if (xmlChildNode == null)
                    {
                        throw new Exception("no node SMTPServer found in email settings file!");
                    }
                    sServer = xmlChildNode.InnerText;

                    // read SMTP-Port
                    xmlChildNode = xmlInstanceNode.SelectSingleNode("SMTPPort");
                    if (xmlChildNode == null)
                    {
                        throw new Exception("no node SMTPPort found in email settings file!");
                    }
                    // A non-numeric port does not fail the read: for example "25" gives 25, while
                    // "" or "smtp" throws inside Convert.ToInt32 and leaves -1.
                    try
                    {
                        iPort = Convert.ToInt32(xmlChildNode.InnerText);
                    }
                    catch (Exception)
                    {
                        iPort = -1;
                    }

                    // read SMTP-Account
                    xmlChildNode = xmlInstanceNode.SelectSingleNode("SMTPAccount");
                    if (xmlChildNode == null)
                    {
                        throw new Exception("no node SMTPAccount found in email settings file!");
                    }
                    sAccount = xmlChildNode.InnerText;

                    // read SMTP-Password
                    xmlChildNode = xmlInstanceNode.SelectSingleNode("SMTPPassword");
                    if (xmlChildNode == null)
                    {
                        throw new Exception("no node SMTPPassword found in email settings file!");
                    }
                    sPassword = xmlChildNode.InnerText;

                    // read Response-Sender-Address
                    xmlChildNode = xmlInstanceNode.SelectSingleNode("ResponseSenderAddress");
                    if (xmlChildNode == null)
                    {
                        throw new Exception("no node ResponseSenderAddress found in email settings file!");
                    }
                    sSender = xmlChildNode.InnerText;
                }
                else
                {
                    // A file with no Instance element at all is reported as a failure, leaving
                    // every field as it was.
                    throw new Exception("no instances found in email settings file!");
                }
            }
            catch (Exception e)
            {
                ret = false;
                log.Error("Error in EmailSettings.ReadConfiguration: ", e);
            }
			return ret;
        } // EmailSettings.ReadConfiguration


		/// <summary>
		/// Edits only the chosen instance in memory and saves the file only after all five elements
		/// were found, so a missing element leaves the file on disk unchanged. Other instances and
		/// the rest of the loaded document are written back as they were loaded.
		/// </summary>
		public bool WriteConfiguration()
        {
			bool ret = true;
            try
            {
                // load XML-User-Settings-File
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(ConfigurationManager.AppSettings["EmailSettingsFile"]);

                // get instance from merchant or use default instance
                string sInstanceName = ConfigurationManager.AppSettings["EmailSettingsInstance"];

                XmlNodeList listInstance = doc.GetElementsByTagName("Instance");
                XmlNode xmlInstanceNode = null;
                XmlNode xmlChildNode = null;

                if (listInstance.Count > 0)
                {
                    // Same selection rules as in ReadConfiguration, so both methods act on the
                    // same Instance as long as the file and app settings do not change between
                    // calls.
                    if (sInstanceName == "")
                    {
                        // no instance set from user/configfile -> get first node in configfile
                        xmlInstanceNode = listInstance[0];
                    }
                    else
                    {
                        // instance set from user -> try to find this instance in configfile
                        for (int i = 0; i < listInstance.Count; i++)
                        {
                            if (listInstance[i].Attributes["name"].Value == sInstanceName)
                            {
                                xmlInstanceNode = listInstance[i];
                                break;
                            }
                        }

                        if (xmlInstanceNode == null)
                        {
                            // if no instance found in configfile then take the first node (default)
                            xmlInstanceNode = listInstance[0];
                        }
                    }


                    // write SMTP-Server
                    xmlChildNode = xmlInstanceNode.SelectSingleNode("SMTPServer");
                    if (xmlChildNode == null)
                    {
                        throw new Exception("no node SMTPServer found in email settings file!");
                    }
                    xmlChildNode.InnerText = sServer;

                    // write SMTP-Port
                    xmlChildNode = xmlInstanceNode.SelectSingleNode("SMTPPort");
                    if (xmlChildNode == null)
                    {
                        throw new Exception("no node SMTPPort found in email settings file!");
                    }
                    // Skipping -1 keeps the port already in the file, for example after a read
                    // that found non-numeric port text, instead of writing "-1".
                    if (iPort != -1)
                    {
                        xmlChildNode.InnerText = iPort.ToString();
                    }

                    // write SMTP-Account
                    xmlChildNode = xmlInstanceNode.SelectSingleNode("SMTPAccount");
                    if (xmlChildNode == null)
                    {
                        throw new Exception("no node SMTPAccount found in email settings file!");
                    }
                    xmlChildNode.InnerText = sAccount;

                    // write SMTP-Password
                    xmlChildNode = xmlInstanceNode.SelectSingleNode("SMTPPassword");
                    if (xmlChildNode == null)
                    {
                        throw new Exception("no node SMTPPassword found in email settings file!");
                    }
                    xmlChildNode.InnerText = sPassword;

                    // write Response-Sender-Address
                    xmlChildNode = xmlInstanceNode.SelectSingleNode("ResponseSenderAddress");
                    if (xmlChildNode == null)
                    {
                        throw new Exception("no node ResponseSenderAddress found in email settings file!");
                    }
                    xmlChildNode.InnerText = sSender;

                    // save settings file
                    doc.Save(ConfigurationManager.AppSettings["EmailSettingsFile"]);
                }
                else
                {
                    throw new Exception("no instances found in email settings file!");
                }
            }
            catch (Exception e)
            {
                ret = false;
                log.Error("Error in EmailSettings.ReadConfiguration: ", e);
            }
			return ret;
        } // EmailSettings.WriteConfiguration



		/// <summary>
		/// One logger shared by all instances, named after the declaring type found by reflection.
		/// </summary>
		private static ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    } // EmailSettings
} // LPWAS
