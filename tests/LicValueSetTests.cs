/*
 * Tests LicValueSet against the database. Each test inserts its own tblLicValueSet row with a
 * unique licence id and loads it through a PelteLinObjects collection. It then sends a flat
 * transport list through applyTransportData, storeAllData and a fresh read, and compares what
 * getTransportData returns. Marker entries open the sections, and the entries after a marker come
 * in key/value pairs.
 */
using System.Collections;
using System.Collections.Generic;
using LpWeb;
using PelteLin.NET;
using Xunit;

public class LicValueSetTests
{
    private readonly SJDBProperty dbp = new SJDBProperty("", Db.ConnectionString);
    /// <summary>
    /// xUnit creates a new class instance for every test, so each test gets its own set id.
    /// </summary>
    private readonly int id = Db.Insert("INSERT INTO tblLicValueSet (LicenceID) VALUES (@p0)", Db.Unique("L"));

    private static readonly string[] Transport =
    {
        "$$$PL#$$$", "1", "L1", "2", "L2",
        "$$$PM#$$$", "MID", "MD1", "MD1--10", "v10", "MD1--K1##1", "KEYA", "MD1--K1##2", "No",
        "MD1--U1##1", "named", "MD1--U1##2", "bob", "MD1--U1##3", "Yes", "MD1--U1##4", "2026-01-01",
        "MID", "MD2", "MD2--20", "v20", "MD2--K1##1", "KEYB", "MD2--K1##2", "Yes",
        "MD2--U1##1", "t", "MD2--U1##2", "eve", "MD2--U1##3", "No", "MD2--U1##4", "",
        "$$$LK#$$$$", "KEY--K1", "LK1",
        "$$$PC#$$$", "CID", "1", "1--C1", "cfg", "1--C2", "val", "1--C3", "Yes", "1--C4", "No", "1--C5", "7",
        "$$$X#$$$"
    };

    /// <summary> The set of that id as read from the database, with all its values </summary>
    private LicValueSet Read()
    {
        // The collection knows only the id and LicenceID columns; readAllData then loads the set's
        // values. The query matches one row, which is why only the first item is taken.
        PelteLinObjects sets = new PelteLinObjects(typeof(LicValueSet));
        sets.FieldDefs.Tablename = "tblLicValueSet";
        sets.FieldDefs.addField("idLicValueSet", SWDataFieldDefs.DBTYPE_Int, true);
        sets.FieldDefs.addField("LicenceID", SWDataFieldDefs.DBTYPE_String, false);
        Assert.True(sets.readCollFromDB(dbp, "select * from tblLicValueSet where idLicValueSet = " + id));
        LicValueSet set = (LicValueSet)sets[0];
        Assert.True(set.readAllData(dbp));
        return set;
    }

    /// <summary>
    /// getTransportData gives one string with the entries separated by the character 0, so the
    /// expected list is joined the same way.
    /// </summary>
    private static string Joined(IEnumerable<string> entries) => string.Join(clsVB.Chr(0), entries);

    [Fact]
    public void AppliedTransportDataComesBackAfterStoreAndRead()
    {
        LicValueSet set = Read();
        Assert.Equal(0, set.applyTransportData(new ArrayList(Transport)));
        Assert.True(set.storeAllData(dbp));

        Assert.Equal(Joined(Transport), Read().getTransportData(1));
        Assert.Equal("", Read().getTransportData(0));
    }

    [Fact]
    public void ValuesMissingFromNewTransportDataAreDeleted()
    {
        LicValueSet set = Read();
        set.applyTransportData(new ArrayList(Transport));
        set.storeAllData(dbp);

        List<string> less = new List<string>(Transport);
        // This removes MD2--K1##1, KEYB, MD2--K1##2 and Yes, the four entries of MD2's key value.
        less.RemoveRange(less.IndexOf("MD2--K1##1"), 4);
        set = Read();
        // Tagging comes before applying the new list, so only the values the new list leaves out
        // stay tagged and get deleted.
        set.tagAllLicValues();
        Assert.Equal(0, set.applyTransportData(new ArrayList(less)));
        set.deleteTaggedLicValues();
        Assert.True(set.storeAllData(dbp));

        Assert.Equal(0, System.Convert.ToInt32(Db.Scalar("select count(*) from tblLicValuePart join tblLicValueGroup on idxLicValueGroup = idLicValueGroup where idxLicValueSet = @p0 and Value = 'KEYB'", id)));
        Assert.Equal(Joined(less), Read().getTransportData(2));
    }

    [Fact]
    public void TransportDataWithoutEndMarkerIsRefused()
    {
        List<string> open = new List<string>(Transport);
        open.Remove("$$$X#$$$");
        // A list without the end marker gives 3998. A list that stops in the middle of its first
        // section gives the same code.
        Assert.Equal(3998, Read().applyTransportData(new ArrayList(open)));
        Assert.Equal(3998, Read().applyTransportData(new ArrayList { "$$$PL#$$$", "1" }));
    }

    [Fact]
    public void RemoveEmptiesDropsEmptyValuesAndEmptyGroups()
    {
        LicValueSet set = Read();
        // Key "1" and MD3--5 get empty values. After removeEmpties, the empty key, MD3's now-empty
        // group and its MID entry are gone, while the empty sections still show their markers.
        set.applyTransportData(new ArrayList { "$$$PL#$$$", "1", "", "2", "L2", "$$$PM#$$$", "MID", "MD3", "MD3--5", "", "$$$X#$$$" });
        set.storeAllData(dbp);

        Read().removeEmpties(dbp);

        Assert.Equal(Joined(new[] { "$$$PL#$$$", "2", "L2", "$$$PM#$$$", "$$$LK#$$$$", "$$$PC#$$$", "$$$X#$$$" }), Read().getTransportData(1));
        Assert.Equal(0, System.Convert.ToInt32(Db.Scalar("select count(*) from tblLicValueGroup where idxLicValueSet = @p0 and ModuleID = 'MD3'", id)));
    }

    [Fact]
    public void ReadingASetThatIsNotStoredFails()
    {
        // A new set fails to read, and so does one placed in a collection but never stored.
        Assert.False(new LicValueSet().readAllData(dbp));
        PelteLinObjects sets = new PelteLinObjects(typeof(LicValueSet));
        sets.FieldDefs.Tablename = "tblLicValueSet";
        sets.FieldDefs.addField("idLicValueSet", SWDataFieldDefs.DBTYPE_Int, true);
        LicValueSet set = new LicValueSet();
        set.initObject(sets, 0);
        Assert.False(set.readAllData(dbp));
    }
}
