/*
 * Turns database rows into localized XML info boxes, holds the per-session state of a logged-in
 * web user, and loads and stores licence value groups with their parts. LPWASRequestInfo and
 * LPWASActivationInfo each copy the first row of an open SqlDataReader into strings by column
 * position. Their WriteXMLFile then writes an InfoBoxes table to disk, skips every field whose
 * label appears in the logged-in user's DisplayFieldsWASRequest setting, and returns the file's
 * path from its "pagecontent" segment on. Both writers take labels, that setting, display
 * conversions and project max tries from an LPWebFrontend, so one must exist for the current user
 * first. LPWebFrontend is built once per user from the user table and the projects folder, and it
 * also offers static helpers for text checks and list filling. LicValueGroup reads its
 * LicValueParts by its own ID, hands additions, tagging and filling to them, and saves the
 * collection before its parts.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Security;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Xml.XPath;
using AjaxPro;
using PelteLin.NET;
using MKWeb;
using MKLanguageCollection;
using log4net;

namespace LPWASInterface
{
    /// <summary>
    /// One WAS request row held as display strings, read from a data reader and written out as an
    /// XML info box.
    /// </summary>
    public class LPWASRequestInfo
    {
        /// <summary>
        /// Each field starts as "" and keeps that value when its column is NULL or the reader gives
        /// no row, so WriteXMLFile never meets null.
        /// </summary>
        private string sIdWASRequest = "";
        private string sProjectname = "";
        private string sLicenceId = "";
        private string sEmail = "";
        private string sTheKey = "";
        private string sLPVersion = "";
        private string sCustomername = "";
        private string sOEMName = "";
        private string sRunNo = "";
        private string sModuleId = "";
        private string sIPAddress = "";
        private string sRequestTime = "";
        private string sRequestType = "";
        private string sResult = "";
        private string sFileDate = "";
        private string sFileVersion = "";
        private string sHistoryResult = "";   

        /// <summary>
        /// Reads at most one row and takes columns strictly by position, 0 to 16, in the order the
        /// comments below name. The query behind the reader must return them in that order and with
        /// matching types (int, string or datetime), or the Get calls throw.
        /// </summary>
        public LPWASRequestInfo(SqlDataReader reader)
        {
            // Starts at -1 because every check pre-increments it, so the first IsDBNull reads
            // column 0 and each later one reads the next column.
            int idx = -1;
            if (!reader.IsClosed && reader.HasRows)
            {
                // Only the first row is read; any further rows are lost because the reader is
                // closed afterwards.
                reader.Read();

                //IdWASRequest
                if (!reader.IsDBNull(++idx))
                {
                    // Integer columns are kept as their decimal text, e.g. 42 becomes "42", and
                    // this ID also forms the file name in WriteXMLFile.
                    sIdWASRequest = reader.GetInt32(idx).ToString();
                }
                
                //Projectname
                if (!reader.IsDBNull(++idx))
                {
                    sProjectname = reader.GetString(idx);
                }

                //LicenceID                
                if (!reader.IsDBNull(++idx))
                {
                    sLicenceId = reader.GetString(idx);
                }
               
                //Email
                if (!reader.IsDBNull(++idx))
                {
                    sEmail = reader.GetString(idx);
                }
                
                //Licensekey                
                if (!reader.IsDBNull(++idx))
                {
                    sTheKey = reader.GetString(idx);
                }

                //LPVersion
                if (!reader.IsDBNull(++idx))
                {
                    sLPVersion = reader.GetString(idx);
                }
              
                //Customername
                if (!reader.IsDBNull(++idx))
                {
                    sCustomername = reader.GetString(idx);
                }

                //OEMName               
                if (!reader.IsDBNull(++idx))
                {
                    sOEMName = reader.GetString(idx);
                }
                
                //RunNo         
                if (!reader.IsDBNull(++idx))
                {
                    sRunNo = reader.GetInt32(idx).ToString();
                }

                //ModuleId       
                if (!reader.IsDBNull(++idx))
                {
                    sModuleId = reader.GetString(idx);
                }
               
                //IP address                
                if (!reader.IsDBNull(++idx))
                {
                    sIPAddress = reader.GetString(idx);
                }
                
                //DTRequest                
                if (!reader.IsDBNull(++idx))
                {
                    // Dates become text here in the current culture's default format, and
                    // DataManipulation.DateTime formats them again for display in WriteXMLFile.
                    sRequestTime = reader.GetDateTime(idx).ToString();
                }
               
                //Requestart                
                if (!reader.IsDBNull(++idx))
                {
                    sRequestType = reader.GetInt32(idx).ToString();
                }
              
                //RequestResult              
                if (!reader.IsDBNull(++idx))
                {
                    sResult = reader.GetInt32(idx).ToString();
                }

                //FileDate               
                if (!reader.IsDBNull(++idx))
                {
                    sFileDate = reader.GetDateTime(idx).ToString();
                }
               
                //FileVersion                
                if (!reader.IsDBNull(++idx))
                {
                    sFileVersion = reader.GetInt32(idx).ToString();
                }
                
                //HistResult               
                if (!reader.IsDBNull(++idx))
                {
                    sHistoryResult = reader.GetInt32(idx).ToString();
                }                               
            }
            // The reader is closed in every case, also when it had no row, so the caller cannot go
            // on reading from it after passing it in.
            reader.Close();
        }

        /// <summary>
        /// Builds the file name from the request ID, writes the info box and returns the relative
        /// path for the page, or "" when the user hides every field. The path argument is a folder
        /// path that ends in a separator and contains "pagecontent".
        /// </summary>
        public string WriteXMLFile(LPWebFrontend lpwebfrontend, string path)
        {
            string retValue;
            int counter = 0;
            // Example: folder "D:\web\pagecontent\tmp\" with ID 42 gives the file
            // "D:\web\pagecontent\tmp\R42.xml".
            path += "R" + sIdWASRequest + ".xml";

            // Cuts everything before "pagecontent" and turns backslashes into slashes, so the
            // example above returns "pagecontent/tmp/R42.xml". Without "pagecontent" in the path,
            // IndexOf gives -1 and Substring throws before any file is opened.
            retValue = path.Substring(path.IndexOf("pagecontent")).Replace('\\','/');

            // The second argument false overwrites an existing file of the same name, so each call
            // replaces the box written before for this ID.
            StreamWriter sw = new StreamWriter(path, false);

            sw.WriteLine(@"<?xml version='1.0' encoding='utf-8' ?>");
            sw.WriteLine(@"<InfoBoxes>");
            sw.WriteLine(@"<InfoBox>");
            sw.WriteLine(@"<table class='InfoBoxTable'>");
            sw.WriteLine(@"<thead class='InfoBoxHeader'>");
            // The header cell holds localized text 306 in the user's language; the field rows
            // follow in the body.
            sw.WriteLine(@"<tr><td colspan='2'>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 306) + "</td></tr>");
            sw.WriteLine(@"</thead>");
            sw.WriteLine(@"<tbody class='InfoBoxDetail'>");
            // ---- now the InfoBoxDetail -----------------------------------------------------------
            //Projectname
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 85)) == -1)
            {
                // A row is written only when its localized label is found nowhere, as a substring,
                // in the user's DisplayFieldsWASRequest value, so that setting lists hidden
                // fields. If it holds the labels of two fields, only those two rows are skipped.
                // Because the test is a substring search, a label that occurs inside another
                // hidden label is hidden as well.
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 85) + ":</td>");
                // Text values go through SecurityElement.Escape so that characters such as < or &
                // in database text keep the XML well-formed.
                sw.WriteLine(@"<td>" + SecurityElement.Escape(sProjectname) + "</td>");
                sw.WriteLine(@"</tr>");
                // Every row but the last is followed by an empty separator row of class
                // InfoBoxLine.
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                // Counts the rows written; a count of zero at the end makes the method return "".
                counter++;
            }

            //LicenceID            
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 44)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 44) + ":</td>");
                sw.WriteLine(@"<td>" + SecurityElement.Escape(sLicenceId) + "</td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }

            //Email
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 45)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 45) + ":</td>");
                // The address is escaped twice, once inside the mailto link and once as the
                // visible text.
                sw.WriteLine(@"<td><a href='mailto:" + SecurityElement.Escape(sEmail) + "'>" + SecurityElement.Escape(sEmail) + @"</a></td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }

            //Licensekey            
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 39)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 39) + ":</td>");
                sw.WriteLine(@"<td>" + SecurityElement.Escape(sTheKey) + "</td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }
            
            //LPVersion
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 97)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 97) + ":</td>");
                sw.WriteLine(@"<td>" + SecurityElement.Escape(sLPVersion) + "</td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }

            //Customername
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 38)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 38) + ":</td>");
                sw.WriteLine(@"<td>" + SecurityElement.Escape(sCustomername) + "</td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }

            //OEMName            
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 98)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 98) + ":</td>");
                sw.WriteLine(@"<td>" + SecurityElement.Escape(sOEMName) + "</td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }

            //RunNo            
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 99)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 99) + ":</td>");
                // The run number comes from an integer column, so it holds only digits or "" and
                // is written without escaping.
                sw.WriteLine(@"<td>" + sRunNo + "</td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }

            //ModuleId            
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 46)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 46) + ":</td>");
                sw.WriteLine(@"<td>" + SecurityElement.Escape(sModuleId) + "</td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }

            //DTRequest           
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 100)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 100) + ":</td>");
                // The request time text read in the constructor goes through the date conversion
                // of DataManipulation, with "" as its second argument.
                sw.WriteLine(@"<td>" + lpwebfrontend.DataManipulation.DateTime.DB2DisplayValue(sRequestTime, "") + "</td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }

            //Requestart
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 68)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 68) + ":</td>");
                // The request type number is shown through its display conversion, not as the raw
                // number.
                sw.WriteLine(@"<td>" + lpwebfrontend.DataManipulation.RequestType.DB2DisplayValue(sRequestType, "") + "</td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }

            //FileDate            
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 96)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 96) + ":</td>");
                sw.WriteLine(@"<td>" + lpwebfrontend.DataManipulation.DateTime.DB2DisplayValue(sFileDate, "") + "</td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }

            //FileVersion            
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 95)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 95) + ":</td>");
                sw.WriteLine(@"<td>" + sFileVersion + "</td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }

            //RequestResult
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 69)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 69) + ":</td>");
                // The result conversion gets the history result as second argument, while the
                // other conversions get "". This is the last row, so no separator row follows it.
                sw.WriteLine(@"<td>" + lpwebfrontend.DataManipulation.RequestResult.DB2DisplayValue(sResult, sHistoryResult) + "</td>");
                sw.WriteLine(@"</tr>");
                counter++;
            }
            
            // The closing tags are written whatever the count, so the file is well-formed XML even
            // with an empty body.
            sw.WriteLine(@"</tbody>");
            sw.WriteLine(@"</table>");
            sw.WriteLine(@"</InfoBox>");
            sw.WriteLine(@"</InfoBoxes>");
            
            // Closing flushes the buffered text to disk.
            sw.Close();
            
            // The file stays on disk even when no row was written; only the returned path is
            // cleared, which tells the page there is nothing to show.
            if (counter == 0)
                retValue = "";
           
            return retValue;
        }
    }

    /// <summary>
    /// One WAS activation row held as display strings, read and written out the same way as
    /// LPWASRequestInfo but with its own columns and labels.
    /// </summary>
    public class LPWASActivationInfo
    {
        /// <summary>
        /// Here too, "" stands for a NULL column or a missing row.
        /// </summary>
        private string sIdWASActivation = "";
        private string sProjectname = "";
        private string sModuleId = "";
        private string sKeyType = "";
        private string sEntrykey = "";
        private string sIsLocked = "";
        private string sTries = "";
        private string sMaxTries = "";
        private string sCheckLicenceDays = "";        
        private string sExternalGroup = "";
        private string sExternalId = "";
        private string sNotice = "";

        /// <summary>
        /// Reads columns 0 to 11 by position. The query must return ID, project, module, key type,
        /// entry key, locked flag, tries, max tries, check days, external group, external ID and
        /// notice in that order.
        /// </summary>
        public LPWASActivationInfo(SqlDataReader reader)
        {
            int idx = -1;
            if (!reader.IsClosed && reader.HasRows)
            {
                reader.Read();

                //IdWASActivation
                if (!reader.IsDBNull(++idx))
                {
                    sIdWASActivation = reader.GetInt32(idx).ToString();
                }

                //Projectname
                if (!reader.IsDBNull(++idx))
                {
                    sProjectname = reader.GetString(idx);
                }

                //ModuleId 
                if (!reader.IsDBNull(++idx))
                {
                    sModuleId = reader.GetString(idx);
                }

                //KeyType
                if (!reader.IsDBNull(++idx))
                {
                    sKeyType = reader.GetInt32(idx).ToString();
                }               

                //Entrykey
                if (!reader.IsDBNull(++idx))
                {
                    sEntrykey = reader.GetString(idx);
                }
               
                //IsLocked
                if (!reader.IsDBNull(++idx))
                {
                    // The bit column becomes "True" or "False", which is the text the IsLocked
                    // conversion receives in WriteXMLFile.
                    sIsLocked = reader.GetBoolean(idx).ToString();
                }              
             
                //Tries
                if (!reader.IsDBNull(++idx))
                {
                    sTries = reader.GetInt32(idx).ToString();
                }

                //MaxTries
                if (!reader.IsDBNull(++idx))
                {
                    sMaxTries = reader.GetInt32(idx).ToString();
                }

                //CheckLicenceDays
                if (!reader.IsDBNull(++idx))
                {
                    sCheckLicenceDays = reader.GetInt32(idx).ToString();
                }              

                //ExternalGroup
                if (!reader.IsDBNull(++idx))
                {
                    sExternalGroup = reader.GetString(idx);
                }

                //ExternalId
                if (!reader.IsDBNull(++idx))
                {
                    sExternalId = reader.GetString(idx);
                }

                //Notice
                if (!reader.IsDBNull(++idx))
                {
                    sNotice = reader.GetString(idx);
                }                                
            }
            // As in LPWASRequestInfo, the reader is closed whether or not a row was read.
            reader.Close();
        }

        /// <summary>
        /// Same output format and return rules as LPWASRequestInfo.WriteXMLFile, but with the
        /// prefix "A", so a request and an activation with the same number get different files.
        /// Hidden fields are looked up in the same DisplayFieldsWASRequest setting.
        /// </summary>
        public string WriteXMLFile(LPWebFrontend lpwebfrontend, string path)
        {
            string retValue;
            int counter = 0;
            // Example: ID 7 and folder "...\pagecontent\tmp\" give "...\pagecontent\tmp\A7.xml",
            // which is returned as "pagecontent/tmp/A7.xml".
            path += "A" + sIdWASActivation + ".xml";

            retValue = path.Substring(path.IndexOf("pagecontent")).Replace('\\','/');

            StreamWriter sw = new StreamWriter(path, false);

            sw.WriteLine(@"<?xml version='1.0' encoding='utf-8' ?>");
            sw.WriteLine(@"<InfoBoxes>");
            sw.WriteLine(@"<InfoBox>");
            sw.WriteLine(@"<table class='InfoBoxTable'>");
            sw.WriteLine(@"<thead class='InfoBoxHeader'>");
            sw.WriteLine(@"<tr><td colspan='2'>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 306) + "</td></tr>");
            sw.WriteLine(@"</thead>");
            sw.WriteLine(@"<tbody class='InfoBoxDetail'>");
            // ---- now the InfoBoxDetail -----------------------------------------------------------
            //Projectname
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 85)) == -1)
            {           
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 85) + ":</td>");
                sw.WriteLine(@"<td>" + SecurityElement.Escape(sProjectname) + "</td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }

            //ModuleId            
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 46)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 46) + ":</td>");
                sw.WriteLine(@"<td>" + SecurityElement.Escape(sModuleId) + "</td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }

            //KeyType            
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 37)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 37) + ":</td>");
                // The key type number is turned into its display text, while the raw number stays
                // in sKeyType for the max-tries lookup further down.
                sw.WriteLine(@"<td>" + lpwebfrontend.DataManipulation.KeyType.DB2DisplayValue(sKeyType,"") + "</td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }

            //Entrykey           
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 39)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 39) + ":</td>");
                // Label text 39 is the same one the request box uses for its key row, so hiding it
                // in the setting hides both rows.
                sw.WriteLine(@"<td>" + SecurityElement.Escape(sEntrykey) + "</td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }


            //IsLocked
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 35)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 35) + ":</td>");
                // Receives "True", "False" or "" from the constructor.
                sw.WriteLine(@"<td>" + lpwebfrontend.DataManipulation.IsLocked.DB2DisplayValue(sIsLocked,"") + "</td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }

            //Tries
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 70)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 70) + ":</td>");
                sw.WriteLine(@"<td>" + sTries + "</td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }

            //MaxTries            
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 36)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 36) + ":</td>");

                //if no maxtries are set for this licence, get maxtries from the project
                if (sMaxTries != "" || sKeyType == "")
                {
                    // The stored value is shown when there is one. An empty key type leaves no way
                    // to ask the project, so the empty value is shown then as well.
                    sw.WriteLine(@"<td>" + sMaxTries + "</td>");
                }
                else
                {
                    // Example: with no MaxTries on the row and key type "2", this prints the value
                    // that the project named in sProjectname gives for key type 2, or 0 when no
                    // project matches. sKeyType came from an integer column, so Convert.ToInt32
                    // gets digits here.
                    sw.WriteLine(@"<td>" + lpwebfrontend.getMaxTries(sProjectname, Convert.ToInt32(sKeyType)) + "</td>");
                }
                
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }

            //CheckLicenceDays
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 71)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 71) + ":</td>");
                sw.WriteLine(@"<td>" + sCheckLicenceDays + "</td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }

            //ExternalGroup            
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 87)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 87) + ":</td>");
                sw.WriteLine(@"<td>" + SecurityElement.Escape(sExternalGroup) + "</td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }
            
            //ExternalId            
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 88)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 88) + ":</td>");
                sw.WriteLine(@"<td>" + SecurityElement.Escape(sExternalId) + "</td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }

            //Notice           
            if (lpwebfrontend.userloggedin.getFieldByName("DisplayFieldsWASRequest").AsString.IndexOf(MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 135)) == -1)
            {
                sw.WriteLine(@"<tr>");
                sw.WriteLine(@"<td>" + MKLanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 135) + ":</td>");
                sw.WriteLine(@"<td>" + SecurityElement.Escape(sNotice) + "</td>");
                sw.WriteLine(@"</tr>");
                sw.WriteLine(@"<tr class='InfoBoxLine'><td colspan='2'></td></tr>");
                counter++;
            }

            sw.WriteLine(@"</tbody>");
            sw.WriteLine(@"</table>");
            sw.WriteLine(@"</InfoBox>");
            sw.WriteLine(@"</InfoBoxes>");

            sw.Close();
            
            // As in the request box, a box with no visible row is still written but reported as
            // "".
            if (counter == 0)
                retValue = "";
                        
            return retValue;
        }

    }

    /// <summary>
    /// The web front end of one logged-in user, kept in the session ("LPWebFrontend"): the user and
    /// the users, the projects, the display conversions and the checks that the pages rest on.
    /// </summary>
    public class LPWebFrontend
    {
        /// <summary>
        /// One logger for the class, shared by all instances.
        /// </summary>
        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public enum LookupType { QuickFind }

        /// <summary>
        /// Set once in the constructor; pages read them through the properties below.
        /// </summary>
        private WebUsers users;
        private WebProjects webprojects;
        private DataManipulation datamanipulation;
        /// <summary>
        /// The logged-in user is fixed for the session. oUser4Settings starts as the same object,
        /// and pages may point it at another user.
        /// </summary>
        private PelteLinObject oUserLoggedIn;
        private PelteLinObject oUser4Settings;
        /// <summary>
        /// Copied from the user row at login and changed afterwards only through
        /// IsPasswordRequired, never re-read from the database.
        /// </summary>
        private bool bIsPasswordRequired;

        /// <summary>
        /// Reads the users and the projects (the folder of the appSetting "ProjectsFolder") for the
        /// user given, who must exist.
        /// </summary>
        public LPWebFrontend(SJDBProperty dbp, string username)
        {
            users = new WebUsers();
            // Reads every row of tblUser, sorted by name; a failed read throws instead of leaving
            // an empty list.
            if (!users.readCollFromDB(dbp, "select * from tblUser order by Username"))
                throw new PelteLinException("Reading the users failed.");
            // The logged-in user must be among the users just read, otherwise construction throws
            // with the name in the message.
            oUserLoggedIn = users.GetByUsername(username);
            if (oUserLoggedIn == null)
                throw new PelteLinException("Unknown user " + username);
            // Settings pages start on the user's own record.
            oUser4Settings = oUserLoggedIn;
            bIsPasswordRequired = oUserLoggedIn.getFieldByName("ChangePassword").AsBoolean;
            // The folder comes from the appSetting "ProjectsFolder" and is taken relative to the
            // application's base folder. Path.Combine uses an absolute path in the setting as it
            // stands, and it throws when the setting is missing and gives null.
            webprojects = new WebProjects(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, System.Configuration.ConfigurationManager.AppSettings["ProjectsFolder"]));
            // Built last and given this instance, so the users, the logged-in user and the
            // projects are already set when it is created.
            datamanipulation = new DataManipulation(this);
            log.Info("LPWebFrontend for " + username);
        }

        public PelteLinObject userloggedin
        {
            get { return oUserLoggedIn; }
        }

        /// <summary> the user whose settings the pages show and change </summary>
        public PelteLinObject user4settings
        {
            // Setting it changes whose settings the pages work on; userloggedin, Language and the
            // field checks in the info boxes keep using the logged-in user.
            get { return oUser4Settings; }
            set { oUser4Settings = value; }
        }

        public WebUsers Users
        {
            get { return users; }
        }

        public WebProjects projects
        {
            get { return webprojects; }
        }

        public DataManipulation DataManipulation
        {
            get { return datamanipulation; }
        }

        /// <summary> the language (TagName) of the user logged in </summary>
        public string Language
        {
            // Read from the user row on each call, so a change to that row's Language field shows
            // at once in every label lookup.
            get { return oUserLoggedIn.getFieldByName("Language").AsString; }
        }

        /// <summary> true while the user must change the password, as tblUser.ChangePassword was at login </summary>
        public bool IsPasswordRequired
        {
            get { return bIsPasswordRequired; }
            set { bIsPasswordRequired = value; }
        }

        public string Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// Fills the list with the projects (value: the description), first an empty entry when asked,
        /// the project ID beside the description when asked, and selects the user's default project
        /// when asked. Returns "" or the error text when there is no project.
        /// </summary>
        public string FillProjectCombo(DropDownList ddl, bool bWithEmptyEntry, bool bWithProjectID, bool bSelectDefaultProject)
        {
            // Existing entries are dropped first, so repeated calls do not pile up entries.
            ddl.Items.Clear();
            if (bWithEmptyEntry)
                ddl.Items.Add(new ListItem("", ""));
            foreach (WebProject project in webprojects)
            {
                // The shown text may carry the ID, but the value is always the description, which
                // is what a page reads back and what SelectedValue below must match. Example:
                // description "Demo" and ID "P1" with IDs on show "Demo (P1)" with the value
                // "Demo".
                ddl.Items.Add(new ListItem(project.ProjectDescription + (bWithProjectID ? " (" + project.ProjectID + ")" : ""), project.ProjectDescription));
            }
            // Checked after the loop, so with no projects the list may still hold the empty entry;
            // the caller gets the error text in the user's language.
            if (webprojects.Count == 0)
                return LPWASLanguageCollection.getErrorText(Language, "no.projects");
            // The user's default project may be stored as ID or description. The lookup accepts
            // either and yields null when nothing matches, and then no item is selected.
            WebProject defaultProject = webprojects.getProjectByIdOrDesc(oUserLoggedIn.getFieldByName("DefaultProject").AsString);
            if (bSelectDefaultProject && defaultProject != null)
                ddl.SelectedValue = defaultProject.ProjectDescription;
            return "";
        }

        /// <summary> Fills the list with the product's own ID and with its modules, as asked (value: the module ID) </summary>
        public void FillModuleCombo(DropDownList ddl, WebProject project, bool bWithProductID, bool bWithModules)
        {
            // Cleared first; a null project leaves the list empty.
            ddl.Items.Clear();
            if (project == null)
                return;
            foreach (LpWeb.clModule module in project.Modules)
            {
                // Product-ID entries are added only when bWithProductID is set, the other modules
                // only when bWithModules is set. The product ID entry shows "number - name", e.g.
                // "P1 - Product", while a module shows just its number; AcquireModuleID strips the
                // name part again.
                if (module.IsProductId ? bWithProductID : bWithModules)
                    ddl.Items.Add(new ListItem(module.ModuleNumber + (module.IsProductId ? " - " + module.ModuleName : ""), module.ModuleNumber));
            }
        }

        /// <summary> the max tries the project's file gives for the key type; 0 for an unknown project </summary>
        public int getMaxTries(string projectname, int keytype)
        {
            // The name may be the project's ID or its description.
            WebProject project = webprojects.getProjectByIdOrDesc(projectname);
            return project == null ? 0 : project.getMaxTries(keytype);
        }

        /// <summary> Puts the page's table into its frame </summary>
        public static void SurroundTable(Control table)
        {
            WebDesign.Surround(table, "SurroundTable");
        }

        /// <summary> the text trimmed and without the characters that IsValidString refuses </summary>
        public static string ValidateString(string s)
        {
            // Null becomes "", only the angle brackets are removed, and both ends are trimmed,
            // e.g. " <b>x " becomes "bx".
            return (s ?? "").Replace("<", "").Replace(">", "").Trim();
        }

        /// <summary> false for a text with markup characters (&lt; or &gt;) </summary>
        public static bool IsValidString(string s)
        {
            // Null counts as not valid, while an empty string is valid.
            return s != null && s.IndexOfAny(new char[] { '<', '>' }) == -1;
        }

        public static bool IsEmail(string s)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(s ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s.]+$");
        }

        /// <summary> plain text as the HTML body of an e-mail </summary>
        public static string String2EmailBody(string s)
        {
            // Encoding comes first so the added <br/> tags are not escaped, and CRLF is folded to
            // LF first so each line break yields one tag, e.g. "a<b\r\nc" gives "a&lt;b<br/>c".
            return HttpUtility.HtmlEncode(s ?? "").Replace("\r\n", "\n").Replace("\n", "<br/>");
        }

        /// <summary> the module ID of a module list entry's text ("MD1" or "ID - product") or value </summary>
        public static string AcquireModuleID(string entry)
        {
            entry = entry ?? "";
            int pos = entry.IndexOf(" - ");
            // Example: "P1 - Product" gives "P1", a plain "MD1" gives "MD1", and surrounding
            // spaces are trimmed. Text is cut at the first " - " found.
            return (pos >= 0 ? entry.Substring(0, pos) : entry).Trim();
        }

        /// <summary> the text of a licence server's result code in the language of the session's user, the same for every request type </summary>
        public static string GetRequestResultString(string code, int requesttype)
        {
            // The method is static, so it finds the user through the current HTTP session. Outside
            // a request, without a session, or when the session holds no LPWebFrontend, an empty
            // language is used.
            LPWebFrontend lpwebfrontend = HttpContext.Current == null || HttpContext.Current.Session == null ? null : HttpContext.Current.Session["LPWebFrontend"] as LPWebFrontend;
            // Result texts are looked up under keys of the form "result." plus the code, e.g.
            // "result.12".
            string text = LPWASLanguageCollection.getErrorText(lpwebfrontend == null ? "" : lpwebfrontend.Language, "result." + code);
            // When the lookup hands back the key itself, no text exists for the code, and "Error "
            // plus the code is returned instead, e.g. "Error 12".
            return text == "result." + code ? "Error " + code : text;
        }

        /// <summary> an inst code is 8 hexadecimal characters </summary>
        public static bool IsValidInstCode(string code)
        {
            // Example: "00ff12AB" passes, while seven characters, nine characters or a "G" fail;
            // null fails.
            return System.Text.RegularExpressions.Regex.IsMatch(code ?? "", "^[0-9A-Fa-f]{8}$");
        }

        /// <summary> the customer that the lookup page picked ("id|name"), or "" </summary>
        public static string HandleCustomerLookupResult(HttpSessionState session)
        {
            // A missing entry, or one that is not a string, gives "".
            return session["LookupResult"] as string ?? "";
        }
    }

}

namespace LpWeb
{
    /// <summary>
    /// A licence value group row whose child LicValueParts are loaded, stored, tagged and filled
    /// through it; most methods hand the work to the collection.
    /// </summary>
    public class LicValueGroup : PelteLin.NET.PelteLinObject
    {
        /// <summary>
        /// Never null: it starts empty in the constructor and readLicValueParts replaces it on each
        /// read.
        /// </summary>
        private LicValueParts licvalueparts;

        public LicValueGroup()
            : base()
        {
            InitBlock();
            licvalueparts = new LicValueParts();
        }

        private void InitBlock()
        {
        }

        /// <summary>
        /// One logger shared by all groups.
        /// </summary>
        private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Reads the group's parts and returns false when that read fails.
        /// </summary>
        public bool readAllData(SJDBProperty dbp)
        {
            bool returnvalue = true;
            log.Debug("called LicValueGroup.readAllData()...");
            
            if (returnvalue == true)
                returnvalue = readLicValueParts(dbp);

            log.Debug("LicValueGroup.readAllData leaving with " + returnvalue);
           
            return returnvalue;
        }


        /// <summary>
        /// Loads the parts whose idxLicValueGroup equals this group's ID, then lets each part read
        /// its own data. Returns true only when the collection and every part read succeed;
        /// exceptions are logged and give false.
        /// </summary>
        public bool readLicValueParts(SJDBProperty dbp)
        {
            bool returnvalue = false;
            string SQLStatement;
            try
            {
                // A new collection replaces the old one, so the parts read before are dropped even
                // when this read fails.
                licvalueparts = new LicValueParts();
                // IDString goes straight into the SQL text, so the group needs its ID before this
                // call.
                SQLStatement = "select * from tblLicValuePart where idxLicValueGroup = " + this.IDString;
                if (licvalueparts.readCollFromDB(dbp, SQLStatement) == true)
                {
                    returnvalue = true;
                    foreach (LicValuePart licvaluepart in licvalueparts)
                    {
                        // The && short-circuits, so after the first part fails, readAllData is no
                        // longer called for the parts after it.
                        returnvalue = returnvalue && licvaluepart.readAllData(dbp);
                    }
                }
                else
                    log.Error("Reading LicValueParts failed.");
            }
            catch (System.Exception e)
            {
                log.Error("LicValueGroup.readLicValueParts() failed.", e);
            }
            return returnvalue;
        }

        /// <summary>
        /// Saves the part collection first and, only when that works, each part's own data. Returns
        /// false when the collection or any part fails to save.
        /// </summary>
        public bool storeAllData(SJDBProperty dbp)
        {
            log.Debug("called LicValueGroup.storeAllData()...");
            bool returnvalue = true;
            // Gives every part this group's ID under idxLicValueGroup before saving, so the
            // group's ID must already be known.
            licvalueparts.integrateToFamily("idxLicValueGroup", this.IDString);
            // A failed collection save skips the parts entirely.
            if (licvalueparts.storeCollInDB(dbp) == false)
            {
                log.Error("LicValueGroup.storeAllData: Saving of LicValueParts failed.");
                returnvalue = false;
            }
            else
            {
                foreach (LicValuePart licvaluepart in licvalueparts)
                {
                    // Parts are stored only after the collection itself was saved. A failing part
                    // does not keep the rest from being stored.
                    returnvalue = licvaluepart.storeAllData(dbp) && returnvalue;
                }
            }
            return returnvalue;
        }


        /// <summary>
        /// The add methods pass through to the part collection, which decides where the value goes;
        /// the bool result is the collection's.
        /// </summary>
        public bool addLicenceData(System.Int32 token, System.String value)
        {
            return licvalueparts.addLicenceData(token, value);
        }

        public bool addLicenceKey(System.String key, bool isVisible)
        {
            return licvalueparts.addLicenceKey(key, isVisible);
        }

        public bool addModuleData(int token, System.String value)
        {
            return licvalueparts.addModuleData(token, value);

        }

        public bool addModuleKey(System.String key, bool isVisible)
        {
            return licvalueparts.addModuleKey(key, isVisible);
        }

        public bool addModuleUser(System.String user, System.String usertype, bool isDeactivated, bool useIsDeactivated, System.String lastValidation)
        {
            return licvalueparts.addModuleUser(user, usertype, isDeactivated, useIsDeactivated, lastValidation);
        }

        public bool addConfigData(System.String configname, System.String configvalue, bool useValue, bool isVisible, bool useIsVisible, bool isSystem, bool useIsSystem, int tag, bool useTag)
        {
            return licvalueparts.addConfigData(configname, configvalue, useValue, isVisible, useIsVisible, isSystem, useIsSystem, tag, useTag);
        }

        /// <summary>
        /// Tags the values in every part; deleteTaggedLicValues then works on the tagged values.
        /// </summary>
        public void tagAllLicValues()
        {
            foreach (LicValuePart licValuePart in licvalueparts)
            {
                licValuePart.tagAllLicValues();
            }
        }

        /// <summary>
        /// Returns true only when every part reports true from its own deleteTaggedLicValues, and
        /// also for a group without parts. Each part is called whatever the earlier results were.
        /// Example: three parts, two of them reporting true, leave counter at 1 and give false.
        /// </summary>
        public bool deleteTaggedLicValues()
        {
            bool retValue = false;            
            int counter = licvalueparts.Count;            
            foreach (LicValuePart licValuePart in licvalueparts )
            {
                //count parts, that have no Id anymore
                if (licValuePart.deleteTaggedLicValues() == true)
                    counter--;
            }
            //if all parts have no id anymore delete this object
            if (counter == 0)
                retValue = true;
            return retValue;
        }

        /// <summary>
        /// Asks each part to remove its empty values. When every part reports true, the group
        /// deletes itself and returns true; any exception is logged and gives false.
        /// </summary>
        public bool removeEmpties(SJDBProperty dbp)
        {
            bool retValue = false;
            int counter = licvalueparts.Count;
            try
            {
                //delete empty LicValues from db
                foreach (LicValuePart licValuePart in licvalueparts)
                {
                    if (licValuePart.removeEmpties(dbp) == true)
                        counter--;
                }
                // With no parts at all, counter starts at 0 and the group is deleted.
                if(counter == 0)
                {
                    this.deleteMe();
                    retValue = true;
                }
                // The collection is saved after the deleteMe call, whether or not the group was
                // deleted.
                licvalueparts.storeCollInDB(dbp);
            }
            catch (System.Exception exc) { log.Error("Error removing empties", exc); };
            return retValue;
        }

        
        /// <summary>
        /// The fill methods hand the list and the mode through to the parts, which append their
        /// data to al.
        /// </summary>
        public void fillLicenceData(ArrayList al, int mode)
        {
            licvalueparts.fillLicenceData(al, mode);
        }

        public void fillLicenceKeysData(ArrayList al, int mode)
        {
            licvalueparts.fillLicenceKeysData(al, mode);
        }

        public void fillModuleData(ArrayList al, int mode)
        {
            //the module id is necessary for modules generation
            al.Add("MID");
            // The marker "MID" and the group's ModuleID go into the list ahead of everything the
            // parts append.
            al.Add(this.getFieldByName("ModuleID").AsString);
            // The same module ID is passed on to the parts as well.
            licvalueparts.fillModuleData(al, this.getFieldByName("ModuleID").AsString, mode);
        }
        
        public void fillConfigsData(ArrayList al, int mode)
        {
            licvalueparts.fillConfigsData(al, mode);
        }

    }
}
