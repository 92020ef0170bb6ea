/*
 * xUnit tests that drive the site's pages the way a browser posts them and check both the rendered
 * HTML and the rows left in tblUser, tblWASActivation and tblCustomerInfo. Each test sets up the
 * rows it needs through Db. The admin test is the exception and relies on the admin account. Each
 * test then logs in through Browser, walks the pages in the order a user would, and reads results
 * back through Browser.Text, Browser.Html and Db.Scalar. Form fields are posted under their full
 * control names, built from P. Stored passwords are compared with Hash, which hashes the same way
 * Login.btnLogin_Click does.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Security;
using Xunit;

/// <summary> The pages' jobs, through the site that the test command starts, as a browser posts them </summary>
public class WebTests
{
    /// <summary>
    /// Prefix of the posted names of controls inside the master page's cphMain placeholder. The
    /// rendered ids use underscores instead, as "ctl00_cphMain_hfRaiseMaxTries" further down shows.
    /// </summary>
    private const string P = "ctl00$cphMain$";
    /// <summary>
    /// xUnit builds a new WebTests for each Fact, so every test gets its own Browser.
    /// </summary>
    private readonly Browser browser = new Browser();

    /// <summary>
    /// SHA1 through FormsAuthentication, the same call Login uses, so its output can be compared
    /// with the Password column directly.
    /// </summary>
    private static string Hash(string password) => FormsAuthentication.HashPasswordForStoringInConfigFile(password, "sha1");

    [Fact]
    public void LoginRefusesAWrongPasswordAndLeadsAdminToChangeThePassword()
    {
        // A wrong password must leave the user on the login page with the error text.
        browser.Login("admin", "wrong");
        Assert.Contains("Wrong user name or password.", browser.Html);

        browser.Login("admin", "admin");
        // The admin account lands on the password page instead of Tools, with its own id, 1.
        Assert.EndsWith("/ChangePassword.aspx?idUser=1", browser.Url);
        Assert.Equal("admin", browser.Text("lblUsernameTxt"));
        // Post takes the event target first, then name/value pairs. The empty tbEmail makes this
        // save fail before anything is stored.
        browser.Post(P + "lbSave", P + "TextBoxOldPassword", "admin", P + "TextBoxNewPassword", "secret1", P + "TextBoxRepetition", "secret1", P + "tbEmail", "");
        Assert.Equal("Please enter a valid e-mail address.", browser.Text("lblError"));
        // The failed save must leave the stored hash of "admin" unchanged.
        Assert.Equal(Hash("admin"), Db.Scalar("select Password from tblUser where Username = 'admin'"));
    }

    [Fact]
    public void ChangePasswordShowsEachMistakeAndStoresAGoodChange()
    {
        string name = Db.Unique("u");
        // changePassword: true is what makes the login below redirect to ChangePassword.aspx.
        Db.User(name, "first1", changePassword: true);
        browser.Login(name, "first1");
        Assert.Contains("/ChangePassword.aspx", browser.Url);

        // Each row holds the old password, the new one, its repetition and the error expected. The
        // last row wraps the user name in x's, so it is long enough but contains the name.
        string[][] cases =
        {
            new[] { "wrong1", "second2", "second2", "The old password is not correct." },
            new[] { "first1", "second2", "second3", "The new password and its repetition differ." },
            new[] { "first1", "abc", "abc", "The password must have at least 5 characters." },
            new[] { "first1", "x" + name + "x", "x" + name + "x", "The password must not contain the user name." },
        };
        foreach (string[] c in cases)
        {
            // Unlike the admin's post, these send no tbEmail field.
            browser.Post(P + "lbSave", P + "TextBoxOldPassword", c[0], P + "TextBoxNewPassword", c[1], P + "TextBoxRepetition", c[2]);
            Assert.Equal(c[3], browser.Text("lblError"));
        }

        // Only after every mistake has been rejected does a valid change go through. It must move
        // on to Tools.
        browser.Post(P + "lbSave", P + "TextBoxOldPassword", "first1", P + "TextBoxNewPassword", "second2", P + "TextBoxRepetition", "second2");
        Assert.EndsWith("/Tools.aspx", browser.Url);
        Assert.Equal(Hash("second2"), Db.Scalar("select Password from tblUser where Username = @p0", name));
        // A successful change also clears the user's ChangePassword flag, so later logins go
        // straight to Tools.
        Assert.Equal(false, Db.Scalar("select ChangePassword from tblUser where Username = @p0", name));
    }

    [Fact]
    public void ChangePasswordOfAnotherUserAndLogOut()
    {
        string name = Db.Unique("u"), other = Db.Unique("o");
        int id = Db.User(name, "first1");
        Db.User(other, "other1");
        browser.Login(name, "first1");
        // The "manage" action shows the ddlUsers picker. Posting ddlUsers as its own event target
        // switches the page to the user picked.
        browser.Get("ChangePassword.aspx?action=manage&idUser=" + id);
        browser.Post(P + "ddlUsers", P + "ddlUsers", other);
        Assert.Equal(other, browser.Text("lblUsernameTxt"));
        // The old password checked here is the picked user's, "other1", not the logged-in user's.
        browser.Post(P + "lbSave", P + "TextBoxOldPassword", "other1", P + "TextBoxNewPassword", "second2", P + "TextBoxRepetition", "second2");
        Assert.Equal(Hash("second2"), Db.Scalar("select Password from tblUser where Username = @p0", other));
        // The logged-in user's own password must stay as it was.
        Assert.Equal(Hash("first1"), Db.Scalar("select Password from tblUser where Username = @p0", name));

        browser.Get("ChangePassword.aspx?idUser=" + id);
        // After logout the login form, found by its tbUsername field, must be shown.
        browser.Post(P + "lbLogout");
        Assert.Contains("id=\"tbUsername\"", browser.Html);
        // A page opened after logout must tell the user that the session has ended.
        browser.Get("UserSettings.aspx?idUser=" + id);
        Assert.Contains("Your session has ended.", browser.Html);
    }

    [Fact]
    public void UserSettingsAreStoredAndShownAgain()
    {
        string name = Db.Unique("u"), other = Db.Unique("o");
        int id = Db.User(name, "first1");
        int otherId = Db.User(other, "other1");
        browser.Login(name, "first1");
        browser.Get("UserSettings.aspx?idUser=" + id);
        // Name/value pairs for the settings form. settings[1] is the rows-per-list value that the
        // steps below swap.
        string[] settings = { P + "TextBoxGridItemsCount", "33", P + "DropDownListDateFormat", "MM/DD/YYYY", P + "ddlLanguages", "de", P + "ddlDefaultProject", "Sample Product" };

        settings[1] = "many";
        browser.Post(P + "lbSave", settings);
        // A non-numeric row count is rejected with a type message.
        Assert.Equal("'Rows per list' must be of the type number.", browser.Text("lblError"));
        settings[1] = "33";
        browser.Post(P + "lbSave", settings);
        // The confirmation is already in German, because the language "de" saved by this post
        // applies at once.
        Assert.Equal("Die Einstellungen wurden gespeichert.", browser.Text("lblInfo"));
        // Reads the four saved columns in one row, joined by "|" in SQL, so one comparison checks
        // them all.
        Assert.Equal("33|MM/DD/YYYY|de|Sample Product", Db.Scalar("select GridRowCount || '|' || DateFormat || '|' || Language || '|' || DefaultProject from tblUser where idUser = @p0", id));
        browser.Get("UserSettings.aspx?idUser=" + otherId);
        // The other user's page must still show "en" selected. The save changed only the logged-in
        // user's row.
        Assert.Contains("<option selected=\"selected\" value=\"en\">", browser.Html);

        browser.Get("UserSettings.aspx?action=manage&idUser=" + id);
        Assert.Equal("33", browser.Value("TextBoxGridItemsCount"));
        Assert.Contains("<option selected=\"selected\" value=\"MM/DD/YYYY\">", browser.Html);
        // In manage mode the page shows the stored values, with its labels in German.
        Assert.Equal("Benutzereinstellungen", browser.Text("lblSubHeader"));

        // Switches the managed user. The next save must land on that user's row, checked through
        // GridRowCount = 44.
        browser.Post(P + "ddlUsers", P + "ddlUsers", other);
        Assert.EndsWith(other, browser.Text("lblUser"));
        Assert.Contains("<option selected=\"selected\" value=\"en\">", browser.Html);
        settings[1] = "44";
        browser.Post(P + "lbSave", settings);
        Assert.Equal(44, Db.Scalar("select GridRowCount from tblUser where Username = @p0", other));
    }

    [Fact]
    public void CustomizeViewStoresTheFieldsLeftOut()
    {
        string name = Db.Unique("u");
        int id = Db.User(name, "first1");
        browser.Login(name, "first1");
        browser.Get("DisplayFields.aspx?idUser=" + id);
        // A fresh user starts with every field shown, so "Licence ID" is checked.
        Assert.Contains("name=\"ctl00$cphMain$cblFields$1\" checked=\"checked\" value=\"Licence ID\"", browser.Html);
        List<string> shown = new List<string>();
        // Collects the name and label of every checked box. Group 1 is the posted name and group 2
        // the label.
        foreach (Match m in Regex.Matches(browser.Html, "name=\"(ctl00\\$cphMain\\$cblFields\\$\\d+)\" checked=\"checked\" value=\"([^\"]+)\""))
        {
            // Leaving "Licence ID" out of the post unchecks it, because a browser sends only
            // checked boxes.
            if (m.Groups[2].Value != "Licence ID")
                shown.AddRange(new[] { m.Groups[1].Value, m.Groups[2].Value });
        }
        browser.Post(P + "lbSave", shown.ToArray());
        Assert.Equal("The settings were saved.", browser.Text("lblInfo"));
        // DisplayFields stores the labels of unchecked fields, so only "Licence ID" remains.
        Assert.Equal("Licence ID", Db.Scalar("select DisplayFieldsWASRequest from tblUser where idUser = @p0", id));
    }

    [Fact]
    public void ManualActivationRequestChecksTheInputAndIsRefused()
    {
        string name = Db.Unique("u");
        Db.User(name, "first1");
        string entryKey = Db.Unique("EK");
        // An activation row whose Tries (3) already equal MaxTries (3). Its entry key is used
        // below to reach the raise-max-tries path.
        Db.Insert("INSERT INTO tblWASActivation (Projectname, ModuleID, KeyType, EntryKey, IsLocked, Tries, MaxTries) VALUES ('PRD1', 'MD2', 0, @p0, 0, 3, 3)", entryKey);
        browser.Login(name, "first1");
        browser.Get("AddActivationRequest.aspx");
        Assert.Contains("<option selected=\"selected\" value=\"Sample Product\">Sample Product</option>", browser.Html);
        Assert.Contains("<option value=\"MD2\">MD2</option>", browser.Html);
        // The installation-code grid is rendered with cells up to index $3$3.
        Assert.Contains("name=\"" + P + "ddmbInstCodes$3$3\"", browser.Html);
        Assert.Equal("Entry key:", browser.Text("lblEntrykey"));

        // Posts the request form with lbSave. Only the entry key, e-mail and first installation
        // code vary between calls.
        Func<string, string, string, string> send = (key, email, code) => browser.Post(P + "lbSave", P + "ddlProjects", "Sample Product", P + "ddlModules", "MD2",
            P + "tbEntrykey", key, P + "tbCustomername", "Customer", P + "tbEmail", email, P + "chkCopyProtection", "on", P + "ddmbInstCodes$0$3", code);
        // The checks are hit one at a time: a missing entry key, then a bad e-mail, then a 7-digit
        // code where 8 hex digits are required, then an unknown key that the licence server
        // refuses.
        send("", "", "0A1B2C3D");
        Assert.Equal("Please specify the field 'Entry key'.", browser.Text("lblError"));
        send("EK-1", "no.address", "0A1B2C3D");
        Assert.Equal("The e-mail address is not valid.", browser.Text("lblError"));
        send("EK-1", "", "0A1B2C3");
        Assert.Equal("'Installation code (1)' must be 8 characters of the type hexadecimal.", browser.Text("lblError"));
        send("EK-1", "a@b.de", "0A1B2C3D");
        Assert.Equal("The request failed: The licence server refused the activation.", browser.Text("lblError"));

        // With the used-up key there is no error. Instead the page sets hfRaiseMaxTries to true to
        // ask for confirmation.
        send(entryKey, "", "0A1B2C3D");
        Assert.Null(browser.Text("lblError"));
        // Looks at 80 characters before the hidden field's id and 120 after it, because the value
        // attribute may stand on either side of the id.
        Assert.Contains("value=\"true\"", browser.Html.Substring(browser.Html.IndexOf("id=\"ctl00_cphMain_hfRaiseMaxTries\"") - 80, 200));
        // Answers the confirmation with "create" in hfRaiseMaxTriesConfirmResult, without an event
        // target. That raises MaxTries from 3 to 4, yet the activation is still refused.
        browser.Post(null, P + "ddlProjects", "Sample Product", P + "ddlModules", "MD2", P + "tbEntrykey", entryKey, P + "tbCustomername", "Customer",
            P + "chkCopyProtection", "on", P + "ddmbInstCodes$0$3", "0A1B2C3D", P + "hfRaiseMaxTriesConfirmResult", "create");
        Assert.Equal(4, Db.Scalar("select MaxTries from tblWASActivation where EntryKey = @p0", entryKey));
        Assert.Equal("The request failed: The licence server refused the activation.", browser.Text("lblError"));

        // Cancel must lead back to Tools, where the manual activation request link is shown.
        browser.Post(P + "lbCancel");
        Assert.Contains("href=\"AddActivationRequest.aspx\">Manual activation request</a>", browser.Html);
    }

    [Fact]
    public void CustomerLookupHandsThePickedCustomerBack()
    {
        string name = Db.Unique("u"), customer = Db.Unique("Customer ");
        Db.User(name, "first1");
        int id = Db.Insert("INSERT INTO tblCustomerInfo (Customername) VALUES (@p0)", customer);
        browser.Login(name, "first1");
        browser.Get("AddActivationRequest.aspx");
        // The page must wire its customer field to the AjaxPro PrepareLookup call.
        Assert.Contains("AjaxPro.invoke('/ajaxpro/AddActivationRequest,Site.ashx', 'PrepareLookup', [field])", browser.Html);

        // Lookup.aspx sends the user to the login page while the session has no LookupField, so
        // PrepareLookup is called before opening it.
        Assert.Equal("{\"value\":null,\"error\":null}", Ajax("PrepareLookup"));
        browser.Get("Lookup.aspx");
        Assert.Contains("<option value=\"" + id + "\">" + customer + "</option>", browser.Html);
        // A post without an event target. The button's name and value in the pairs pick btnFind,
        // then btnSelect.
        browser.Post(null, "tbFind", customer, "btnFind", "Find");
        browser.Post(null, "lbxCustomers", id.ToString(), "btnSelect", "Customer");
        // Selecting a customer answers with script that tells the opener the lookup is done.
        Assert.Contains("window.opener.lookupDone()", browser.Html);
        // GetLookupResult returns the "id|name" pair that Lookup stored in the session.
        Assert.Equal("{\"value\":\"" + id + "|" + customer + "\",\"error\":null}", Ajax("GetLookupResult"));
    }

    [Fact]
    public void UserWithoutCreateKeysIsDenied()
    {
        string name = Db.Unique("u");
        // createKeys: false must make the activation request page refuse access.
        Db.User(name, "first1", createKeys: false);
        browser.Login(name, "first1");
        browser.Get("AddActivationRequest.aspx");
        Assert.Equal("Access denied.", browser.Text("lblError"));
    }

    private string Ajax(string method)
    {
        // AjaxPro takes the arguments as a JSON array and the method name from the
        // X-AjaxPro-Method header. Both methods are called with the field "tbCustomer".
        HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "ajaxpro/AddActivationRequest,Site.ashx") { Content = new StringContent("[\"tbCustomer\"]", Encoding.UTF8, "application/json") };
        request.Headers.Add("X-AjaxPro-Method", method);
        return browser.Send(request);
    }
}
