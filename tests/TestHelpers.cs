using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web.Security;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary> The database of the SQL Server stand-in and the settings, as the tests reach them </summary>
public static class Db
{
    public static string ConnectionString => ConfigurationManager.ConnectionStrings["AS3"].ConnectionString;

    public static object Scalar(string sql, params object[] args)
    {
        using (SqlConnection cnn = new SqlConnection(ConnectionString))
        {
            SqlCommand cmd = new SqlCommand(sql, cnn);
            for (int i = 0; i < args.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            cnn.Open();
            return cmd.ExecuteScalar();
        }
    }

    public static int Insert(string sql, params object[] args)
    {
        return Convert.ToInt32(Scalar(sql + "; SELECT SCOPE_IDENTITY();", args));
    }

    /// <summary> A new user with the password given; returns the user's id </summary>
    public static int User(string name, string password, bool changePassword = false, bool createKeys = true, string language = "en", string hidden = "")
    {
        return Insert("INSERT INTO tblUser (Username, Password, eMail, ChangePassword, CreateKeys, DisplayFieldsWASRequest, GridRowCount, DateFormat, Language, DefaultProject) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 20, 'DD.MM.YYYY', @p6, '')",
            name, FormsAuthentication.HashPasswordForStoringInConfigFile(password, "sha1"), name + "@example.com", changePassword, createKeys, hidden, language);
    }

    public static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

    /// <summary> Runs the action in an application domain whose configuration file holds the appSettings given </summary>
    public static void WithAppSettings(CrossAppDomainDelegate action, params string[] settings)
    {
        string config = Path.GetTempFileName();
        string xml = "<configuration><appSettings>";
        for (int i = 0; i + 1 < settings.Length; i += 2)
            xml += "<add key=\"" + settings[i] + "\" value=\"" + settings[i + 1] + "\" />";
        File.WriteAllText(config, xml + "</appSettings></configuration>");
        AppDomain domain = AppDomain.CreateDomain("settings", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
        try
        {
            domain.DoCallBack(action);
        }
        finally
        {
            AppDomain.Unload(domain);
        }
    }
}

/// <summary> A browser's session with the site that the test command starts on 127.0.0.1:8080 </summary>
public class Browser
{
    private readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri("http://127.0.0.1:8080/") };

    public string Html { get; private set; } = "";
    public string Url { get; private set; } = "";

    public string Get(string page) => Read(client.GetAsync(page).Result);

    /// <summary> Sends a request of the page's script; the page stays the current one </summary>
    public string Send(HttpRequestMessage request) => client.SendAsync(request).Result.Content.ReadAsStringAsync().Result;

    /// <summary> Posts the current page's form back with its hidden fields, the fields given, and the control raising the event </summary>
    public string Post(string eventTarget, params string[] fields)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]+)\"[^>]*?value=\"([^\"]*)\""))
            form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
        form["__EVENTTARGET"] = eventTarget ?? "";
        for (int i = 0; i + 1 < fields.Length; i += 2)
            form[fields[i]] = fields[i + 1];
        return Read(client.PostAsync(Url, new FormUrlEncodedContent(form)).Result);
    }

    /// <summary> Logs in on Login.aspx </summary>
    public string Login(string user, string password)
    {
        Get("Login.aspx");
        return Post(null, "tbUsername", user, "tbPassword", password, "btnLogin", "Log in");
    }

    /// <summary> The text of the element with that id ("ctl00_cphMain_" + id) </summary>
    public string Text(string id)
    {
        Match m = Regex.Match(Html, "id=\"ctl00_cphMain_" + id + "\"[^>]*>([^<]*)<");
        return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
    }

    /// <summary> The value of the input with that id ("ctl00_cphMain_" + id) </summary>
    public string Value(string id)
    {
        Match m = Regex.Match(Html, "<input[^>]*id=\"ctl00_cphMain_" + id + "\"[^>]*>");
        Match v = Regex.Match(m.Value, "value=\"([^\"]*)\"");
        return m.Success ? WebUtility.HtmlDecode(v.Groups[1].Value) : null;
    }

    private string Read(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Url = response.RequestMessage.RequestUri.ToString();
        Html = response.Content.ReadAsStringAsync().Result;
        return Html;
    }
}
