/*
 * Lets a logged-in user with the CreateKeys right submit a manual activation request and see the
 * keys it returns. Page_Load checks the session login and that right, reuses or creates the
 * session-cached database access and field configuration, and on the first load fills labels, the
 * project and module lists and the install-code multi-box, then applies the configured defaults.
 * Send validates input through CheckInput and its Check* helpers, calls the web-service worker
 * from Application state, shows keys, maps the new activation to a customer and acknowledges it.
 * When a postback carries "create" in hfRaiseMaxTriesConfirmResult, RaiseMaxTriesAndSend raises
 * the stored retry limit and then sends again. Two Ajax methods serve the customer lookup.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Data.SqlClient;

using log4net;
using AjaxPro;
using LpWeb;
using LPWASInterface;
using LanguageCollection = MKLanguageCollection;
using PelteLin.NET;


public partial class AddActivationRequest : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Taken from the session on every Page_Load; language, project list and logged-in user for all
    /// other methods come from it.
    /// </summary>
    LPWebFrontend lpwebfrontend;
    private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Field configuration read from pagecontent/ManuallyRequests.xml and cached in the session;
    /// DesignForm matches its names in lower case and the checks look them up by name.
    /// </summary>
    private ManuallyRequestFields mrFields;
    /// <summary>
    /// An instance field, so it starts at zero on every page instance; lbSave_Click calls Send only
    /// while it is zero and then increments it.
    /// </summary>
    private int iRequestCount;
    /// <summary>
    /// Database access object shared through Session["dbp"]; Send uses it for the activation-id
    /// lookup and the customer mapping insert.
    /// </summary>
    private SJDBProperty dbp;

    #region events
    /// <summary>
    /// Runs in the Init phase, before Page_Load, so the surrounding markup for the main table is
    /// added before any content is filled.
    /// </summary>
    protected void Page_Init(object sender, EventArgs e)
    {
        LPWebFrontend.SurroundTable(tblAddActivationRequest);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Registers this page type with AjaxPro so the client can call PrepareLookup and
        // GetLookupResult.
        Utility.RegisterTypeForAjax(typeof(AddActivationRequest));

        // May be null when the session has expired; in that case the privilege check below throws
        // and the NullReferenceException handler sends the user to the login page.
        lpwebfrontend = (LPWebFrontend)Session["LPWebFrontend"];
        // Message labels are reset on every request, so an error or info text only shows when this
        // request sets it again.
        lblError.Visible = false;
        lblInfo.Visible = false;
        lblError.Text = "";
        
        bool bAccessGranted = true;

        // Cleared on each request; Send sets it to "true" only when the server reports
        // MAXTRIESREACHED, so the flag appears only in the response to that request.
        hfRaiseMaxTries.Value = "";

        // Check login
        try
        {
            // A missing Username entry throws NullReferenceException on ToString and is handled by
            // the catch below; an empty one is sent to the login page here.
            if (Session["Username"].ToString() == "")
            {
                Server.Transfer("Login.aspx?timeout=true");
            }
            else
            {
                //Check if user has this privilibe 
                if (!lpwebfrontend.userloggedin.getFieldByName("CreateKeys").AsBoolean)
                {
                    bAccessGranted = false;
                }
            }
        }
        catch (NullReferenceException)
        {
            Server.Transfer("Login.aspx?timeout=true");
        }
        
        log.Info("AddActivationRequest.aspx");

        if (bAccessGranted)
        {
            this.Master.Theme = (int)ASMaster.Themes.AS3_1;

            Session["ShowLPWASSidebar"] = "true";
            
            // Created once per session from the AS3 connection string and reused by later
            // requests.
            dbp = Session["dbp"] as SJDBProperty;
            if (dbp == null)
            {
                dbp = new SJDBProperty("", ConfigurationManager.ConnectionStrings["AS3"].ConnectionString);
                Session["dbp"] = dbp;
            }

            // Built once per session with the language current at that time; later requests reuse
            // the cached object rather than reading the XML again.
            if (!(Session["ManuallyRequestFields"] is ManuallyRequestFields))
            {
                Session.Add("ManuallyRequestFields", 
                    new ManuallyRequestFields(Server.MapPath("pagecontent/ManuallyRequests.xml"),
                        lpwebfrontend.Language));
            }
            mrFields = Session["ManuallyRequestFields"] as ManuallyRequestFields;

            // On the first load the order matters: FillCombos fills the project list and, through
            // ProjectChanged, the module list and multi-box, and only then can DesignForm select
            // configured defaults in them and override the labels FillLabels set.
            if (!IsPostBack)
            {
                FillLabels();

                FillCombos();

                if (mrFields != null)
                {
                    DesignForm();
                }
            }
            else
            {   // remove old keys
                // Keys shown by an earlier postback are removed; Send fills this label again if
                // new keys come back.
                lblKeys.Text = "";

                // The result is cleared first so the next postback does not repeat the raise, then
                // RaiseMaxTriesAndSend is hooked to the multi-box's Load event, which ASP.NET
                // raises after the page's own Load.
                if (hfRaiseMaxTriesConfirmResult.Value == "create")
                {
                    hfRaiseMaxTriesConfirmResult.Value = "";
                    ddmbInstCodes.Load += new EventHandler(RaiseMaxTriesAndSend);
                    return;
                }
            }
        }
        else
        {
            // Users without the CreateKeys right are transferred to the tools page with an access
            // flag.
            log.Debug("Access Denied!");
            Server.Transfer("Tools.aspx?access=denied");
        }
    }
    #endregion

    #region methods

    /// <summary>
    /// Generates the EMail-Link
    /// </summary>
    private void GenerateEmailLink(String generatedKey)
    {
        String sMailBody;

        // An address given by the user is normalized by ValidateString before the format check.
        string sMailAdr = LPWebFrontend.ValidateString(tbEmail.Text);
        log.Debug("GenerateEmailLink after manualley request");

        // Is no E-mail-Address set, we need a dummy for the Outlook-Plugin
        if (sMailAdr == "")
        {
            sMailAdr = "your.customer@company.com";
        }

        // Check if the EMail-Address is valid
        if (LPWebFrontend.IsEmail(sMailAdr))
        {
            // Subject is the selected project's display text followed by language text 174.
            string sMailSubject = ddlProjects.SelectedItem.Text + ": " + LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 174);

            // Body is language text 1001 with the [GeneratedKey] placeholder replaced by the key
            // passed in, then converted by String2EmailBody for an HTML mail.
            sMailBody = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 1001);

            // replace keyword
            sMailBody = sMailBody.Replace("[GeneratedKey]", generatedKey);

            // format for html email
            sMailBody = LPWASInterface.LPWebFrontend.String2EmailBody(sMailBody);
        }
  
    }
    
    /// <summary>
    /// Handles the sending of the activation request, triggered by OK-button
    /// </summary>
    private void Send()
    {
        // Runs the whole request: validate, build the request, call AdvActivateModule, show keys
        // or errors, record the customer mapping and acknowledge on success. Any exception is
        // logged and replaced by the generic error text.
        int iAdvRequestReturncode;
        int iAckReturncode;

        string sSQL = "";
        try
        {
            // When validation fails CheckInput has already put its message into lblError, and
            // nothing is sent.
            if(CheckInput())
            {
                // Generate request object
                log.Debug("generate request object...");
                LpWeb.LPAdvRequest advrequest = new LPAdvRequest();
                advrequest.Customername = LPWebFrontend.ValidateString(tbCustomername.Text);
                advrequest.EMailAdr     = LPWebFrontend.ValidateString(tbEmail.Text);
                advrequest.EntryKey     = LPWebFrontend.ValidateString(tbEntrykey.Text);

                // Install codes are sent only with copy protection checked; otherwise InstCodes
                // keeps the default of the request object.
                if (chkCopyProtection.Checked)
                {
                    advrequest.InstCodes = GenerateInstCodeString();
                }
                else
                {
                    log.Debug("no use of copy protection");
                }

                // The ticket comes from SWUtil.getTicket over a key built from
                // ManualActivation.sKey1, a literal and ManualActivation.sKey3; the same ticket is
                // passed again to Acknowledge.
                advrequest.Ticket       = SWUtil.getTicket(ManualActivation.sKey1 + "TICKET_KEY_PLACEHOLDER" + ManualActivation.sKey3);
                advrequest.LPVersion    = "MPA:" + lpwebfrontend.Version;
                advrequest.OEMName      = LPWebFrontend.ValidateString(tbOEMname.Text);
                // The dropdown value may be a project id or description, so it is resolved through
                // getProjectByIdOrDesc and the request carries the ProjectID.
                advrequest.Projectname  = lpwebfrontend.projects.getProjectByIdOrDesc(ddlProjects.SelectedValue).ProjectID;
                advrequest.Modulename   = LPWebFrontend.AcquireModuleID(ddlModules.SelectedValue);
                advrequest.Requesttype  = (int)AdvRequestTypes.art_ManualActivation;
                advrequest.Reseller     = tbReseller.Text;
                advrequest.AppVersion   = tbVersion.Text;

                // The worker is shared through Application state; if it is missing the call below
                // throws and the catch block shows the generic error.
                WSWorker wsworker = Application["wsworker"] as WSWorker;
                
                // Activate Module
                log.Debug("activate module...");
                // The caller's host address is passed along with the request and again with the
                // acknowledgement.
                LPAdvResult advResult = wsworker.AdvActivateModule(advrequest, Context.Request.UserHostAddress);
                iAdvRequestReturncode = advResult.Returncode;
                log.Debug("...returns " + iAdvRequestReturncode);

                // MAXTRIESREACHED shows no error label; it only raises the hidden flag the page
                // uses to offer the retry-limit increase.
                if (iAdvRequestReturncode == (int)AdvActivationError.MAXTRIESREACHED)
                {
                    hfRaiseMaxTries.Value = "true";
                }
                else if (iAdvRequestReturncode != (int)AdvActivationError.NOERROR)
                {
                    lblError.Text = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 262) + " " + LPWebFrontend.GetRequestResultString(iAdvRequestReturncode.ToString(), advrequest.Requesttype);
                    lblError.Visible = true;
                    log.Debug("AddActReq: Send failed with: '" + lblError.Text + "'");
                }

                // Keys are shown whenever the server returns any, even with a non-zero return
                // code; the project's NumberOfKeysToDisplay limits how many.
                if (advResult.Keys != "")
                {
                    lblKeys.Text = PrepareKeys(advResult.Keys, lpwebfrontend.projects.getProject(advrequest.Projectname).NumberOfKeysToDisplay);

                    // customer information
                    sSQL = "select idWASActivation from tblWASActivation where Projectname = '" + (advrequest.Projectname ?? "").Replace("'", "''") + "' and EntryKey = '" + (advrequest.EntryKey ?? "").Replace("'", "''") + "'";
                    log.Debug("Search for new activation id with: " + sSQL);
                    int iNewIdActivation = dbp.getInt(sSQL, "idWASActivation");
                    int iCustomerId;
                    // A customer mapping is inserted only when hfCustomerResult holds an integer;
                    // an empty or non-numeric value skips it.
                    if (!String.IsNullOrEmpty(hfCustomerResult.Value) && int.TryParse(hfCustomerResult.Value, out iCustomerId))
                    {
                        log.Debug("Create mapping to customer: " + tbCustomer.Text + " with id: " + iNewIdActivation);
                        sSQL = "insert into tblCustomerInfoWASActivation (idxCustomerInfo, idxWASActivation) values (" +
                            iCustomerId + ", " + iNewIdActivation + ")";
                        dbp.execQuery(sSQL);
                    }
                }
                // When nothing returned from server
                else if (iAdvRequestReturncode == (int)AdvActivationError.NOERROR)
                {
                    lblInfo.Text = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 242);
                    lblInfo.Visible = true;
                }

                // Acknowledge
                if (iAdvRequestReturncode == (int)AdvActivationError.NOERROR)
                {
                    log.Debug("acknowledge...");
                    iAckReturncode = wsworker.Acknowledge(Context.Request.UserHostAddress, advrequest.Ticket, advResult.Ack, true);
                    log.Debug("...returns " + iAckReturncode);
                    if (iAckReturncode != (int)AdvActivationError.NOERROR)
                    {
                        lblError.Text = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 262) + " " + LPWebFrontend.GetRequestResultString(iAckReturncode.ToString(), advrequest.Requesttype);
                        lblError.Visible = true;
                        log.Debug("AddActReq: Send failed with: '" + lblError.Text + "'");
                    }
                }
            }
        }
        catch (Exception e)
        {
            log.Error("AddActivationRequest.Send failed with: ", e);

            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "unexpected.error");
            lblError.Visible = true;
        }
    }

    /// <summary>
    /// Splits the ';' separated result into tuples of LPKeyTuple.MAXVALUE fields and keeps the
    /// first field of each, joined with &lt;br/&gt;, until keyCount keys are taken. With a
    /// two-field tuple "K1;D1;K2;D2" and keyCount 1 gives "K1"; keyCount 0 gives an empty string.
    /// </summary>
    private string PrepareKeys(string keys, int keyCount)
    {
        log.Debug("AddActReq.PrepareKeys called");

        string sPlainKeys = "";
        int iServedKeys = 0;

        string[] sKeys = keys.Split(';');
        
        for (int i = 0; i < sKeys.Length; i += (int)LPKeyTuple.MAXVALUE) // key and expiration date
        {
            if (keyCount == iServedKeys)
            {
                break;
            }

            // An empty key slot is skipped and does not count toward keyCount, but the loop still
            // advances to the next tuple.
            if (sKeys[i] != "")
            {
                if (sPlainKeys != "")
                {
                    sPlainKeys += "<br/>";
                }
                sPlainKeys += sKeys[i];
                iServedKeys++;
            }
        }

        return sPlainKeys;
    }

    /// <summary>
    /// Is called by OnSelectedIndexChanged of ddlProjects.
    /// DropDownLists ddlModules and ddmbInstCodes (Multiple selection combobox) will be filled.
    /// </summary>
    private void ProjectChanged()
    {
        // Rebuilds everything that depends on the selected project: module list, cleared text
        // fields and the install-code multi-box header and rows.
        WebProject project = lpwebfrontend.projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);
        lpwebfrontend.FillModuleCombo(ddlModules, project, true, true);

        // hide the modules dropdown list if only one module is existing
        if (ddlModules.Items.Count == 1)
        {
            TRModuleID.Style.Add(HtmlTextWriterStyle.Display, "none");
        }
        else
        {
            TRModuleID.Style.Add(HtmlTextWriterStyle.Display, "");
        }

        tbEntrykey.Text = "";
        tbCustomername.Text = "";
        tbEmail.Text = "";
        tbOEMname.Text = "";

        // clear multi combobox when project is changed
        ddmbInstCodes.Clear();

        #region prepare header for multi combobox for inst codes

        string header;
        string types;
        // Header text has {0} and {1} placeholders: {0} gets a count, {1} a list of install-code
        // types. Required check types take priority, then a minimum count, then the plain type
        // list, else both placeholders are emptied.
        if (project.CheckInstCodeTypes.Count > 0)
        {
            header = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 249);
            header = header.Replace("{0}", "");

            types = "";
            for (int i = 0; i < project.CheckInstCodeTypes.Count; i++)
            {
                if (types != "")
                {
                    types += ", ";
                }
                types += project.CheckInstCodeTypes[i];
            }
            header = header.Replace("{1}", types + " ");
        }
        else if (project.MinIdenticalInstcodes > 0)
        {
            // e.g.: Please enter 2 instcodes out of 1, 2, 3
            if (project.InstCodeTypes.Count > 0)
            {
                header = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 487);
                header = header.Replace("{0}", project.MinIdenticalInstcodes.ToString());

                types = "";
                for (int i = 0; i < project.InstCodeTypes.Count; i++)
                {
                    if (types != "")
                    {
                        types += ", ";
                    }
                    types += project.InstCodeTypes[i];
                }
                // The last ", " is replaced by language text 488: for "1, 2, 3" LastIndexOf(",")
                // is 4, giving "1, 2" + text 488 + "3".
                if (types.IndexOf(",") != -1)
                {
                    types = types.Substring(0, types.LastIndexOf(",")) + " " + LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 488) + " " + types.Substring(types.LastIndexOf(",") + 2);
                }
                header = header.Replace("{1}", types + " ");
            }
            // e.g.: Please enter 2 instcodes
            else
            {
                header = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 249);
                header = header.Replace("{0}", project.MinIdenticalInstcodes + " ");
                header = header.Replace("{1}", "");
            }
        }
        else if (project.InstCodeTypes.Count > 0)
        {
            header = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 249);
            header = header.Replace("{0}", "");

            types = "";
            for (int i = 0; i < project.InstCodeTypes.Count; i++)
            {
                if (types != "")
                {
                    types += ", ";
                }
                types += project.InstCodeTypes[i];
            }
            // Same joining as above but with language text 485 before the last type.
            if (types.IndexOf(",") != -1)
            {
                types = types.Substring(0, types.LastIndexOf(",")) + " " + LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 485) + " " + types.Substring(types.LastIndexOf(",") + 2);
            }
            header = header.Replace("{1}", types + " ");
        }
        else
        {
            header = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 249);
            header = header.Replace("{0}", "");
            header = header.Replace("{1}", "");
        }
        ddmbInstCodes.HeaderText        = header;
        ddmbInstCodes.HeaderStyle       = "text-decoration: underline;";
        ddmbInstCodes.TableStyle        = "border: solid 1px #aaaaaa;";
        // The code column is the only text box; its maxlength of 8 matches the length named in
        // CheckInstCode's error message.
        ddmbInstCodes.AddColumn("required", "5px", ddmbColumn.Type_Image, "", "");
        ddmbInstCodes.AddColumn("type", "20px", ddmbColumn.Type_Label, "", "");
        ddmbInstCodes.AddColumn("desc", "150px", ddmbColumn.Type_Label, "", "");
        ddmbInstCodes.AddColumn("code", "auto", ddmbColumn.Type_TextBox, "margin-right: 2px;", "maxlength=\"8\"");

        #endregion

        // prepare rows for multi combobox
        bool isRequired = false;
        // A missing NumberOfInstCodes setting converts to 0, which builds no rows.
        int iMaxInstCodes = Convert.ToInt32(ConfigurationManager.AppSettings["NumberOfInstCodes"]);
        for (int i = 1; i <= iMaxInstCodes; i++)
        {
            // Rows are numbered from 1; with AllowReactivation a row whose number appears in
            // CheckInstCodeTypes gets the required image, any other row a placeholder image. Row
            // labels are language texts 2551 upward.
            if (project.AllowReactivation)
            {
                isRequired = false;
                for (int j = 0; j < project.CheckInstCodeTypes.Count; j++)
                {
                    if (i == Convert.ToInt32(project.CheckInstCodeTypes[j]))
                    {
                        isRequired = true;
                        break;
                    }
                }

                if (isRequired)
                {
                    ddmbInstCodes.AddRow(@"pagecontent/img/required.jpg", i.ToString(), LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2550 + i), "");
                }
                else
                {
                    ddmbInstCodes.AddRow(@"pagecontent/img/pseudo.png", i.ToString(), LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2550 + i), "");
                }
            }
            else
            {
                ddmbInstCodes.AddRow(@"pagecontent/img/pseudo.png", i.ToString(), LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 2550 + i), "");
            }
        }

        // Called last, after the header, columns and rows are set.
        ddmbInstCodes.GenerateMultiBox();
    }

    /// <summary>
    /// Generates comma separated string with all present instcodes.
    /// </summary>
    /// <returns>comma separated string with all present instcodes.</returns>
    private string GenerateInstCodeString()
    {
        // Joins the code of every row with ';', keeping empty codes so each position still
        // identifies its type: rows "A", "", "C" give "A;;C".
        string instCodeString = "";

        try
        {
            for (int i = 0; i < ddmbInstCodes.Rows.Count; i++)
            {
                if (chkCopyProtection.Checked)
                {
                    instCodeString += (ddmbInstCodes.Rows[i] as ddmbRow).Values[(int)InstCodeBoxTypes.CODE].Value;
                }
                instCodeString += ";";
            }
            // Removes the trailing separator; with no rows the string is empty, Remove throws, the
            // exception is logged and an empty string is returned.
            instCodeString = instCodeString.Remove(instCodeString.Length - 1);
        }
        catch (Exception e)
        {
            log.Error("InstCodeString failed with: ", e);
        }

        return instCodeString;
    }

    /// <summary>
    /// Allows one more attempt for the current project, module and entry key by setting MaxTries to
    /// Tries+1 on the matching activation row, then runs Send again with the posted form values.
    /// </summary>
    protected void RaiseMaxTriesAndSend(object sender, EventArgs e)
    {
        log.Debug("AddActReq.RaiseMaxTriesAndSend called");
        try
        {
            string projectId = lpwebfrontend.projects.getProjectByIdOrDesc(ddlProjects.SelectedValue).ProjectID;
            string moduleId = LPWebFrontend.AcquireModuleID(ddlModules.SelectedValue);
            string entryKey = LPWebFrontend.ValidateString(tbEntrykey.Text);

            // change max tries
            string sql = DataWorker.getSQLforActivation(projectId, moduleId, entryKey, (int)DataWorker.ActivationDbTypes.WASAct);
            // The DataWorker query is turned into a single-column subquery for the update; this
            // depends on its text starting exactly with the replaced select, otherwise the update
            // fails and the catch shows the generic error.
            sql = sql.Replace("select * from tblWASActivation", "select idWASActivation from tblWASActivation");

            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["AS3"].ConnectionString);
            try
            {
                connection.Open();
                SqlCommand command = new SqlCommand("Update tblWASActivation set MaxTries = Tries+1 where idWASActivation = (" + sql + ")", connection);
                command.ExecuteNonQuery();
            }
            finally
            {
                // The connection is closed in finally so a failed update does not leave it open;
                // Send runs only if the update succeeded.
                connection.Close();
            }

            // continue with manually activation request
            Send();
        }
        catch (Exception ex)
        {
            log.Error("Error in AddActReq.RaiseMaxTriesAndSend", ex);
            lblError.Text = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "unexpected.error");
            lblError.Visible = true;
        }
    }


    /// <summary>
    /// Fills the labels with language specific texts from the LanguageCollection.
    /// </summary>
    private void FillLabels()
    {
        // Each label gets its text by numeric language id; the trailing ':' is stripped again
        // wherever a label text is reused in an error message.
        log.Debug("AddActReq.FillLabels called");

        lblHeader.Text = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 28);
        lblCustomername.Text = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 38) + ":";
        lblProjectname.Text = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 85) + ":";
        lblOEMname.Text = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 98) + ":";
        lblEMail.Text = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 45) + ":";
        lblEntrykey.Text = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 173) + ":";
        lblSubHeader.Text = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 260);
        lblReqInfo.Text = "=" + LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 11);
        lbSave.Text = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 256);
        lbCancel.Text = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 34);
        lblInformation.Text = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 259);
        lblCopyProtection.Text = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 395) + ":";
        lblCustomer.Text = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 481) + ":";

        rfvCustomername.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblCustomername.Text.Replace(":", ""));
        rfvEntrykey.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblEntrykey.Text.Replace(":", ""));
        // The confirmation text is placed in a hidden field for the page markup to show when the
        // retry limit is reached.
        hfRaiseMaxTriesConfirm.Value = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 396);
        lblInstCode.Text = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 141);
        lblReseller.Text = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 492);
        lblVersion.Text = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 493);
        lblKeyHeader.Text = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 495);
    }

    /// <summary>
    /// Applies the XML field configuration: display names, default values and required styling per
    /// field; names are compared in lower case and unknown names are ignored. A truthy MME setting
    /// hides the OEM row.
    /// </summary>
    private void DesignForm()
    {
        log.Debug("AddActReq.DesignForm called");
        
        if (SWUtil.isStrYes(ConfigurationManager.AppSettings["MME"]))
        {
            trOEM.Visible = false;
        }

        // design input fields
        for (int i = 0; i < mrFields.Count; i++)
        {
            switch(mrFields.Get(i).Name.ToLower())
            {
                case "entrykey":
                    lblEntrykey.Text = mrFields.Get(i).DisplayValue + ":";
                    // The required-field message is rebuilt here because the configured display
                    // name replaces the label text set by FillLabels.
                    rfvEntrykey.ErrorMessage = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblEntrykey.Text.Replace(":", ""));
                    tbEntrykey.Text = mrFields.Get(i).DefaultValue;
                    if (mrFields.Get(i).IsRequired)
                    {
                        TREntryKey.Attributes.Add("class", "RequiredLabelBack");
                    }
                    else
                    {
                        TREntryKey.Attributes.Add("class", "LabelBack");
                    }
                    break;
                
                case "customername":
                    lblCustomername.Text = mrFields.Get(i).DisplayValue + ":";
                    tbCustomername.Text = mrFields.Get(i).DefaultValue;
                    if (mrFields.Get(i).IsRequired)
                    {
                        TRCustomername.Attributes.Add("class", "RequiredLabelBack");
                    }
                    else
                    {
                        TRCustomername.Attributes.Add("class", "LabelBack");
                    }
                    break;

                case "projectname":
                    lblProjectname.Text = mrFields.Get(i).DisplayValue + ":";
                    try
                    {
                        // The default may be a project id or description; the list is selected by
                        // description, and an unknown project or a value missing from the list is
                        // ignored, keeping the current selection.
                        ddlProjects.SelectedValue = lpwebfrontend.projects.getProjectByIdOrDesc(mrFields.Get(i).DefaultValue).ProjectDescription;
                    }
                    catch (Exception)
                    {
                    }
                    if (mrFields.Get(i).IsRequired)
                    {
                        TRProjectname.Attributes.Add("class", "RequiredLabelBack");
                    }
                    else
                    {
                        TRProjectname.Attributes.Add("class", "LabelBack");
                    }
                    break;

                case "email":
                    lblEMail.Text = mrFields.Get(i).DisplayValue + ":";
                    tbEmail.Text = mrFields.Get(i).DefaultValue;
                    if (mrFields.Get(i).IsRequired)
                    {
                        TREmail.Attributes.Add("class", "RequiredLabelBack");
                    }
                    else
                    {
                        TREmail.Attributes.Add("class", "LabelBack");
                    }
                    break;

                case "oemname":
                    lblOEMname.Text = mrFields.Get(i).DisplayValue + ":";
                    tbOEMname.Text = mrFields.Get(i).DefaultValue;
                    if (mrFields.Get(i).IsRequired)
                    {
                        TROEMName.Attributes.Add("class", "RequiredLabelBack");
                    }
                    else
                    {
                        TROEMName.Attributes.Add("class", "LabelBack");
                    }
                    break;

                case "moduleid":
                    lblModuleID.Text = mrFields.Get(i).DisplayValue + ":";
                    // Modules are compared by the id extracted from their display text, not by
                    // their value.
                    for (int j = 0; j < ddlModules.Items.Count; j++)
                    {
                        if (LPWebFrontend.AcquireModuleID(ddlModules.Items[j].Text) == mrFields.Get(i).DefaultValue)
                        {
                            ddlModules.Items[j].Selected = true;
                        }
                    }
                    if (mrFields.Get(i).IsRequired)
                    {
                        TDModuleID.Attributes.Add("class", "RequiredLabelBack");
                    }
                    else
                    {
                        TDModuleID.Attributes.Add("class", "LabelBack");
                    }
                    break;

                default:
                    break;
            }
        }
    }

    private void FillCombos()
    {
        log.Debug("AddActReq.FillCombos called");

        try
        {
            // A non-empty return string is an error text from filling the project list and is
            // shown to the user; the module list is still built for whatever project is selected.
            string sReturnString = lpwebfrontend.FillProjectCombo(ddlProjects, false, false, true);
            
            if(sReturnString != "")
            {
                lblError.Text = sReturnString;
                lblError.Visible = true;
            }

            ProjectChanged();

        }
        catch (Exception e)
        {
            log.Error("Error while filling DropDownLists: ", e); 
        }
    }

    /// <summary>
    /// Checks the inputs of all inputfields for validity.
    /// </summary>
    /// <returns>True: if no error was occured, False: if an error occured</returns>
    private bool CheckInput()
    {
        log.Debug("AddActReq.CheckInput called");

        bool bReturnValue = true;
        string sError = "";

        // Text boxes are normalized in place, so the values Send reads afterwards are already
        // validated strings.
        tbCustomername.Text = LPWebFrontend.ValidateString(tbCustomername.Text);
        tbEntrykey.Text = LPWebFrontend.ValidateString(tbEntrykey.Text);
        tbOEMname.Text = LPWebFrontend.ValidateString(tbOEMname.Text);

        // Is Customername configured in Manually Request Configuration file and if it is required
        if (sError == "" && mrFields.GetByName("customername")!=null && mrFields.GetByName("customername").IsRequired)
        {
            sError = CheckCustomerName();
        }

        if (sError == "" && mrFields.GetByName("projectname") != null && mrFields.GetByName("projectname").IsRequired)
        {
            sError = CheckProjectname();
        }

        if (sError == "" && mrFields.GetByName("entrykey") != null && mrFields.GetByName("entrykey").IsRequired)
        {
            sError = CheckEntryKey();
        }

        if (sError == "" && mrFields.GetByName("moduleid") != null && mrFields.GetByName("moduleid").IsRequired)
        {
            sError = CheckModuleID();
        }

        if (sError == "" && chkCopyProtection.Checked)
        {
            sError = CheckInstCode();
        }

        if (sError == "" && mrFields.GetByName("oemname") != null && mrFields.GetByName("oemname").IsRequired)
        {
            sError = CheckOEMName();
        }

        if (sError == "")
        {
            sError = CheckEmail();
        }
        
        if (sError != "")
        {
            bReturnValue = false;
            lblError.Text = sError;
            lblError.Visible = true;
        }

        return bReturnValue;
    }

    private string CheckCustomerName()
    {
        log.Debug("AddActReq.CheckCustomerName called");
        if (tbCustomername.Text == "")
        {
            return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblCustomername.Text.Replace(":", ""));
        }
        return "";
    }

    private string CheckEmail()
    {
        log.Debug("AddActReq.CheckEmail called");
        // An empty address fails only when the e-mail field is configured as required; otherwise
        // any non-empty value must contain both '@' and '.', in any position, so "a.b@c" passes
        // and "a@b" fails.
        if (tbEmail.Text == "" && mrFields.GetByName("email") != null && mrFields.GetByName("email").IsRequired)
        {
            return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblEMail.Text.Replace(":", ""));
        }
        if (tbEmail.Text != "")
        {
            if( (tbEmail.Text.IndexOf("@") == -1) || (tbEmail.Text.IndexOf(".") == -1))
            {
                return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "no.valid.email.address");
            }
        }
        return "";
    }
    
    private string CheckEntryKey()
    {
        log.Debug("AddActReq.CheckEntryKey called");
        if (tbEntrykey.Text == "")
        {
            return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblEntrykey.Text.Replace(":", ""));
        }
        return "";
    }

    /// <summary>
    /// Three stages: every filled row must pass IsValidInstCode; then, only for projects with
    /// AllowReactivation, required types must be filled or enough codes given; finally at least one
    /// of the listed types must be filled. The first failure is returned.
    /// </summary>
    private string CheckInstCode()
    {
        log.Debug("AddActReq.CheckInstCode called");
        WebProject project;
        string sError       = "";
        string instCodeText = "";
        int instcodecount   = 0;
        int typescount      = 0;

        try
        {
            int maxinstcodes = Convert.ToInt32(ConfigurationManager.AppSettings["NumberOfInstCodes"]);
            ddmbRow row = null;

            // Rows are indexed directly up to NumberOfInstCodes; fewer rows throw, and the catch
            // returns the wrong-type error. The first invalid code is reported with its 1-based
            // row number.
            for (int i = 0; i < maxinstcodes; i++)
            {
                row = ddmbInstCodes.Rows[i] as ddmbRow;
                if (row.Values[(int)InstCodeBoxTypes.CODE].Value != "")
                {
                    instcodecount++;
                    if (!LPWebFrontend.IsValidInstCode(row.Values[(int)InstCodeBoxTypes.CODE].Value))
                    {
                        sError = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type.and.length", LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 167) + " (" + (i + 1) + ")", LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 258), "8");
                        break;
                    }
                }
            }

            if (sError == "")
            {
                project = lpwebfrontend.projects.getProjectByIdOrDesc(ddlProjects.SelectedValue);
                if (project.AllowReactivation)
                {
                    if (project.CheckInstCodeTypes.Count > 0)
                    {
                        for (int i = 0; i < project.CheckInstCodeTypes.Count; i++)
                        {
                            // Type numbers are 1-based, hence the -1 to reach the row; the error
                            // lists all required types, "(Codes 1, 3)" or "(Code 2)".
                            row = ddmbInstCodes.Rows[Convert.ToInt32(project.CheckInstCodeTypes[i]) - 1] as ddmbRow;
                            if (row.Values[(int)InstCodeBoxTypes.CODE].Value == "")
                            {
                                for (int j = 0; j < project.CheckInstCodeTypes.Count; j++)
                                {
                                    if (instCodeText != "")
                                    {
                                        instCodeText += ", ";
                                    }
                                    instCodeText += project.CheckInstCodeTypes[j];
                                }
                                if (instCodeText.IndexOf(",") != -1)
                                {
                                    instCodeText = " (Codes " + instCodeText + ")";
                                }
                                else
                                {
                                    instCodeText = " (Code " + instCodeText + ")";
                                }
                                sError = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 367) + instCodeText;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // The count covers every non-empty row: with MinIdenticalInstcodes 2 and
                        // one code given the error ends with " (2 codes)".
                        if (project.MinIdenticalInstcodes > instcodecount)
                        {
                            if (project.MinIdenticalInstcodes > 1)
                            {
                                instCodeText = " (" + project.MinIdenticalInstcodes + " codes)";
                            }
                            else
                            {
                                instCodeText = " (" + project.MinIdenticalInstcodes + " code)";
                            }
                            sError = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 367) + instCodeText;
                        }

                        if (project.InstCodeTypes.Count > 0 && String.IsNullOrEmpty(sError))
                        {
                            typescount = 0;
                            for (int i = 0; i < project.InstCodeTypes.Count; i++)
                            {
                                row = ddmbInstCodes.Rows[Convert.ToInt32(project.InstCodeTypes[i]) - 1] as ddmbRow;
                                if (row.Values[(int)InstCodeBoxTypes.CODE].Value == "")
                                {
                                    typescount++;
                                }
                            }
                            // Fails only when every listed type is empty: with types 2 and 4 both
                            // empty typescount is 2 and the error lists "2, 4"; one filled passes.
                            if (typescount == project.InstCodeTypes.Count)
                            {
                                for (int i = 0; i < project.InstCodeTypes.Count; i++)
                                {
                                    if (instCodeText != "")
                                    {
                                        instCodeText += ", ";
                                    }
                                    instCodeText += project.InstCodeTypes[i];
                                }
                                sError = LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 484) + " " + instCodeText;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            log.Error("AddActivationRequest.CheckInstCode causes an exception: ", e);
            // Any exception, such as a non-numeric type or a missing row, becomes the wrong-type
            // error for the install-code field.
            sError = LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "wrong.type", lblInstCode.Text.Replace(":", ""), LanguageCollection.LanguageCollection.getTextForID(lpwebfrontend.Language, 258));
        }

        return sError;
    }

    private string CheckModuleID()
    {
        log.Debug("AddActReq.CheckModuleID called");
        // An empty selected value fails only when the module field is configured as required.
        if (ddlModules.SelectedValue == "")
        {
            return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblModuleID.Text.Replace(":", ""));
        }
        return "";
    }

    private string CheckOEMName()
    {
        log.Debug("AddActReq.CheckOEMName called");
        if (tbOEMname.Text == "")
        {
            return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblOEMname.Text.Replace(":", ""));
        }
        return "";
    }

    private string CheckProjectname()
    {
        log.Debug("AddActReq.CheckProjectname called");
        // An empty selected value fails only when the project field is configured as required.
        if (ddlProjects.SelectedValue == "")
        {
            return LPWASLanguageCollection.getErrorText(lpwebfrontend.Language, "specify.field", lblProjectname.Text.Replace(":", ""));
        }
        return "";
    }

    #endregion

    /// <summary>
    /// Postback from the project list; rebuilds the modules and multi-box for the new project and
    /// clears the text fields.
    /// </summary>
    protected void ddlProjects_SelectedIndexChanged(object sender, EventArgs e)
    {
        log.Debug("AddActReq.ProjectChanged called");
        ProjectChanged();
    }

    /// <summary>
    /// Send runs only while iRequestCount is zero on this page instance.
    /// </summary>
    protected void lbSave_Click(object sender, EventArgs e)
    {
        log.Debug("AddActReq.Send called");
        if (iRequestCount == 0)
        {
            Send();
            iRequestCount++;
        }
    }

    protected void lbCancel_Click(object sender, EventArgs e)
    {
        log.Debug("AddActReq.Cancel called");
        Server.Transfer("Tools.aspx");
    }

    /// <summary>
    /// Needs write access to the session because clLookup stores lookup state in it for the
    /// QuickFind lookup type.
    /// </summary>
    [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public void PrepareLookup(string field)
    {
        clLookup.PrepareLookup(field, Session, (int)LPWebFrontend.LookupType.QuickFind);
    }

    /// <summary>
    /// Reads the lookup result from the session through LPWebFrontend.HandleCustomerLookupResult.
    /// </summary>
    [AjaxMethod(HttpSessionStateRequirement.Read)]
    public string GetLookupResult(string field)
    {
        return LPWebFrontend.HandleCustomerLookupResult(Session);
    }

}
