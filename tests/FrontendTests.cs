/*
 * Tests the web frontend against the test database. One group writes info boxes as XML for a
 * request row and an activation row and checks that a user's hidden fields are left out. Another
 * reads the module file and the e-mail settings file. A third covers input checks and display
 * texts. Each test creates its own user and rows under unique names, so tests can share one
 * database without seeing each other's data.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;
using LPWASInterface;
using LpWeb;
using PelteLin.NET;
using Xunit;

public class InfoBoxTests
{
    private readonly SJDBProperty dbp = new SJDBProperty("", Db.ConnectionString);
    /// <summary>
    /// The folder ends in pagecontent/ because the tests expect WriteXMLFile to return a path that
    /// starts with that folder name, while the file itself lands in dir.
    /// </summary>
    private readonly string dir = Path.Combine(Path.GetTempPath(), Db.Unique("t"), "pagecontent") + "/";

    public InfoBoxTests()
    {
        Directory.CreateDirectory(dir);
    }

    /// <summary>
    /// The id column is "id" plus the table name after its first three characters, so
    /// "tblWASRequest" gives "where idWASRequest = 5" for id 5. CloseConnection ties the
    /// connection's life to the reader's.
    /// </summary>
    private static SqlDataReader Row(string table, int id)
    {
        SqlConnection cnn = new SqlConnection(Db.ConnectionString);
        cnn.Open();
        return new SqlCommand("select * from " + table + " where id" + table.Substring(3) + " = " + id, cnn).ExecuteReader(System.Data.CommandBehavior.CloseConnection);
    }

    [Fact]
    public void RequestInfoBoxShowsTheRowButTheHiddenFields()
    {
        string name = Db.Unique("r");
        // The hidden argument goes into the user's DisplayFieldsWASRequest column, which these
        // tests treat as the list of fields to leave out.
        Db.User(name, "pw", hidden: "Licence ID");
        // The '&' and '<' characters check that values are escaped as XML. The first date must
        // later show in the user's DD.MM.YYYY format.
        int id = Db.Insert("INSERT INTO tblWASRequest (Projectname, LicenceID, Email, TheKey, LPVersion, Customername, OEMName, RunNo, ModuleID, IPAddress, DTRequest, Requestart, RequestResult, FileDate, FileVersion, HistResult)"
            + " VALUES ('PRD1', 'LIC-9', 'a@b.de', 'KEY<1>', '5.1', 'Cust & Co', 'OEM', 3, 'MD1', '10.1.2.3', @p0, 1, 2, @p1, 7, 1)", new DateTime(2026, 3, 4, 5, 6, 7), new DateTime(2025, 1, 2));

        Assert.Equal("pagecontent/R" + id + ".xml", new LPWASRequestInfo(Row("tblWASRequest", id)).WriteXMLFile(new LPWebFrontend(dbp, name), dir));

        string xml = File.ReadAllText(dir + "R" + id + ".xml");
        Assert.Contains("<td>Project name:</td>", xml);
        Assert.Contains("<td>Cust &amp; Co</td>", xml);
        Assert.Contains("<td>KEY&lt;1&gt;</td>", xml);
        // new DateTime(2026, 3, 4, 5, 6, 7) in the format DD.MM.YYYY gives 04.03.2026 05:06:07.
        Assert.Contains("<td>04.03.2026 05:06:07</td>", xml);
        Assert.Contains("<td>Manual activation</td>", xml);
        Assert.Contains("<td>The licence server refused the activation. (The maximum number of tries is reached.)</td>", xml);
        Assert.DoesNotContain("LIC-9", xml);
        Assert.DoesNotContain("Licence ID", xml);

        Db.Scalar("UPDATE tblUser SET DisplayFieldsWASRequest = 'Project name,Licence ID,E-mail,Key,LP version,Customer name,OEM name,Run number,Module ID,Request time,Request type,File date,File version,Result' WHERE Username = @p0", name);
        // When every field is listed as hidden, the test expects an empty string and no file name.
        Assert.Equal("", new LPWASRequestInfo(Row("tblWASRequest", id)).WriteXMLFile(new LPWebFrontend(dbp, name), dir));
    }

    [Fact]
    public void ActivationInfoBoxWithoutMaxTriesShowsTheProjects()
    {
        string name = Db.Unique("a");
        Db.User(name, "pw", hidden: "Notice");
        int id = Db.Insert("INSERT INTO tblWASActivation (Projectname, ModuleID, KeyType, EntryKey, IsLocked, Tries, MaxTries, CheckLicenceDays, ExternalGroup, ExternalId, Notice)"
            + " VALUES ('PRD1', 'MD1', 1, 'EK-1', 1, 2, NULL, 30, 'G', 'X', 'secret note')");

        Assert.Equal("pagecontent/A" + id + ".xml", new LPWASActivationInfo(Row("tblWASActivation", id)).WriteXMLFile(new LPWebFrontend(dbp, name), dir));

        string xml = File.ReadAllText(dir + "A" + id + ".xml");
        // This row stores NULL for MaxTries but expects 5. The next row, inserted without KeyType
        // and the other optional columns, expects an empty cell, so the shown value depends on
        // more than the MaxTries column.
        Assert.Matches(new Regex("<td>Max. tries:</td>\\s*<td>5</td>"), xml);
        Assert.Matches(new Regex("<td>Locked:</td>\\s*<td>Yes</td>"), xml);
        Assert.Contains("<td>EK-1</td>", xml);
        Assert.DoesNotContain("secret note", xml);
        id = Db.Insert("INSERT INTO tblWASActivation (Projectname, ModuleID, EntryKey, IsLocked, Tries) VALUES ('PRD1', 'MD1', 'EK-2', 0, 0)");
        new LPWASActivationInfo(Row("tblWASActivation", id)).WriteXMLFile(new LPWebFrontend(dbp, name), dir);
        Assert.Matches(new Regex("<td>Max. tries:</td>\\s*<td></td>"), File.ReadAllText(dir + "A" + id + ".xml"));
    }
}

public class ConfigurationFileTests
{
    /// <summary>
    /// This path is relative to the test run folder, four levels up to the web project's App_Data.
    /// </summary>
    private const string Projects = "../../../../web/App_Data/Projects/";

    [Fact]
    public void ReadModulesReadsModulesAndTheProductID()
    {
        clModules modules = new clModules();
        modules.Path = Projects + "Product1.xml";
        // ReadModules is expected to give 0 on success. For a missing file it gives 3002 and
        // leaves the collection empty.
        Assert.Equal(0, modules.ReadModules());
        Assert.Equal(3, modules.Count);
        Assert.Equal(30, modules["MD1"].Days);
        Assert.True(modules["MD2"].Demoversion);
        Assert.True(modules["PRD1"].IsProductId);
        Assert.Equal("Sample Product", modules["PRD1"].ModuleName);

        clModules missing = new clModules();
        missing.Path = Projects + "Missing.xml";
        Assert.Equal(3002, missing.ReadModules());
        Assert.Empty(missing);
    }

    [Fact]
    public void EmailSettingReadsAndWritesTheChosenInstanceElseTheFirst()
    {
        string file = Path.GetTempFileName();
        // The test works on a copy so that WriteConfiguration leaves the project's own settings
        // file unchanged.
        File.Copy("../../../../web/App_Data/EmailSettings.xml", file, true);
        // Each check runs in a new application domain whose configuration names the copied file
        // and an instance. The methods are static, so the delegate carries no test object into
        // that domain.
        Db.WithAppSettings(ChosenInstance, "EmailSettingsFile", file, "EmailSettingsInstance", "merchant");
        // After the write, the default instance keeps localhost; only the chosen instance has the
        // new server.
        Assert.Matches(new Regex("<Instance name=\"default\">\\s*<SMTPServer>localhost<"), File.ReadAllText(file));
        Assert.Matches(new Regex("<Instance name=\"merchant\">\\s*<SMTPServer>smtp.example.com<"), File.ReadAllText(file));
        // An instance that does not exist is expected to fall back to the file's first instance,
        // which has port 25.
        Db.WithAppSettings(MissingInstance, "EmailSettingsFile", file, "EmailSettingsInstance", "nobody");
    }

    private static void ChosenInstance()
    {
        EmailSetting setting = new EmailSetting();
        Assert.True(setting.ReadConfiguration());
        Assert.Equal(587, setting.Port);
        Assert.Equal("merchant", setting.Account);
        setting.Server = "smtp.example.com";
        Assert.True(setting.WriteConfiguration());
    }

    private static void MissingInstance()
    {
        EmailSetting setting = new EmailSetting();
        Assert.True(setting.ReadConfiguration());
        Assert.Equal(25, setting.Port);
        Assert.Equal("licences@localhost", setting.Sender);
    }
}

public class RuleTests
{
    [Fact]
    public void InputChecks()
    {
        // Dropping '<' and '>' turns " a<b> c " into " ab c ", and trimming then gives "ab c".
        Assert.Equal("ab c", LPWebFrontend.ValidateString(" a<b> c "));
        Assert.True(LPWebFrontend.IsValidString("it's mine"));
        Assert.False(LPWebFrontend.IsValidString("a<b"));
        Assert.True(LPWebFrontend.IsEmail("a.b@c.de"));
        Assert.False(LPWebFrontend.IsEmail("a.b@cde"));
        Assert.False(LPWebFrontend.IsEmail("a b@c.de"));
        // Eight hex digits in any letter case pass. Seven digits fail, and so does the non-hex
        // 'g'.
        Assert.True(LPWebFrontend.IsValidInstCode("0A1b2C3d"));
        Assert.False(LPWebFrontend.IsValidInstCode("0A1b2C3"));
        Assert.False(LPWebFrontend.IsValidInstCode("0A1b2C3g"));
        // Only the part before " - " is kept; an id without that separator comes back unchanged.
        Assert.Equal("PRD1", LPWebFrontend.AcquireModuleID("PRD1 - Sample Product"));
        Assert.Equal("MD1", LPWebFrontend.AcquireModuleID("MD1"));
    }

    [Fact]
    public void DisplayValues()
    {
        string name = Db.Unique("d");
        Db.User(name, "pw", language: "de");
        // The user's date format is switched to MM/DD/YYYY, and language "de" makes the texts
        // German.
        Db.Scalar("UPDATE tblUser SET DateFormat = 'MM/DD/YYYY' WHERE Username = @p0", name);
        DataManipulation dm = new LPWebFrontend(new SJDBProperty("", Db.ConnectionString), name).DataManipulation;
        Assert.Equal("12/31/2026 23:59:58", dm.DateTime.DB2DisplayValue(new DateTime(2026, 12, 31, 23, 59, 58).ToString(), ""));
        Assert.Equal("", dm.DateTime.DB2DisplayValue("", ""));
        Assert.Equal("Nein", dm.IsLocked.DB2DisplayValue("False", ""));
        Assert.Equal("Manuelle Aktivierung", dm.RequestType.DB2DisplayValue("1", ""));
        // A request type or key type with no known text comes back as the raw number.
        Assert.Equal("9", dm.RequestType.DB2DisplayValue("9", ""));
        Assert.Equal("OK", dm.RequestResult.DB2DisplayValue("0", "0"));
        Assert.Equal("Error 77", LPWebFrontend.GetRequestResultString("77", 1));
        Assert.Equal("7", dm.KeyType.DB2DisplayValue("7", ""));
    }
}
