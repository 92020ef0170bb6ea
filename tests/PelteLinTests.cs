/*
 * Tests PelteLinObjects, a collection that reads table rows into PelteLinObject items and writes
 * changes back. Each test inserts customers a to d under a fresh name prefix, so its queries match
 * only its own rows. The tests then change, add, delete, find or page through the items and check
 * the table with separate queries.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using PelteLin.NET;
using Xunit;

public class PelteLinObjectsTests
{
    private readonly SJDBProperty dbp = new SJDBProperty("", Db.ConnectionString);
    private readonly string prefix = Db.Unique("c");

    private PelteLinObjects Customers()
    {
        PelteLinObjects coll = new PelteLinObjects(typeof(PelteLinObject));
        coll.FieldDefs.Tablename = "tblCustomerInfo";
        coll.FieldDefs.addField("idCustomerInfo", SWDataFieldDefs.DBTYPE_Int, true);
        coll.FieldDefs.addField("Customername", SWDataFieldDefs.DBTYPE_String, false);
        foreach (string n in new[] { "a", "b", "c", "d" })
            Db.Insert("INSERT INTO tblCustomerInfo (Customername) VALUES (@p0)", prefix + n);
        // Ordering by name puts a, b, c and d at positions 0 to 3, which the tests below rely on.
        Assert.True(coll.readCollFromDB(dbp, "select * from tblCustomerInfo where Customername like '" + prefix + "%' order by Customername"));
        return coll;
    }

    private List<string> Stored()
    {
        List<string> names = new List<string>();
        using (SqlConnection cnn = new SqlConnection(Db.ConnectionString))
        {
            cnn.Open();
            SqlDataReader reader = new SqlCommand("select Customername from tblCustomerInfo where Customername like '" + prefix + "%' order by Customername", cnn).ExecuteReader();
            while (reader.Read())
                names.Add(reader.GetString(0).Substring(prefix.Length));
        }
        return names;
    }

    [Fact]
    public void ChangedAddedAndDeletedRecordsAreStored()
    {
        PelteLinObjects coll = Customers();
        Assert.Equal(4, coll.Count);
        ((PelteLinObject)coll[1]).getFieldByName("CUSTOMERNAME").AsString = prefix + "b2";
        ((PelteLinObject)coll[2]).deleteMe();
        PelteLinObject added = new PelteLinObject();
        // The new object is set up with the collection and the next index before it is added.
        added.initObject(coll, coll.Count);
        added.getFieldByName("Customername").AsString = prefix + "e";
        coll.Add(added);

        Assert.True(coll.storeCollInDB(dbp));
        // One insert, one update and one delete are expected. Count is 4 again because the deleted
        // c leaves the collection and the added e stays.
        Assert.Equal(1, coll.LastIns);
        Assert.Equal(1, coll.LastUpd);
        Assert.Equal(1, coll.LastDel);
        Assert.Equal(4, coll.Count);
        // After the store, IDString is expected to hold the identity the database gave the new
        // row.
        Assert.Equal(prefix + "e", Db.Scalar("select Customername from tblCustomerInfo where idCustomerInfo = @p0", int.Parse(added.IDString)));
        Assert.Equal(new List<string> { "a", "b2", "d", "e" }, Stored());

        Assert.True(coll.storeCollInDB(dbp));
        // A second store with nothing changed touches no rows.
        Assert.Equal(0, coll.LastModified);
    }

    [Fact]
    public void FindSkipsDeletedRecords()
    {
        PelteLinObjects coll = Customers();
        PelteLinObject b = (PelteLinObject)coll[1];
        Assert.Same(b, coll.findObjectByID(b.IDString));
        Assert.Same(b, coll.findObjectByVal("Customername", prefix + "b"));
        b.deleteMe();
        // deleteMe only marks the item as deleted: it stays in the collection, but the finds skip
        // it and RealSize counts 3 of the 4 items.
        Assert.Equal(PelteLinObject.SW_ST_DELETED, b.State);
        Assert.Null(coll.findObjectByID(b.IDString));
        Assert.Null(coll.findObjectByVal("Customername", prefix + "b"));
        Assert.Equal(3, coll.RealSize);
    }

    [Fact]
    public void ReadPagingFromDBReturnsThePageAsked()
    {
        PelteLinObjects coll = Customers();
        // Both numbers are 2, and the expected rows are the second and third in name order, b and
        // c.
        Assert.True(coll.readPagingFromDB(dbp, 2, 2, "tblCustomerInfo", "Customername", "where Customername like '" + prefix + "%'"));
        Assert.Equal(2, coll.Count);
        Assert.Equal(prefix + "b", ((PelteLinObject)coll[0]).getFieldByName("Customername").AsString);
        Assert.Equal(prefix + "c", ((PelteLinObject)coll[1]).getFieldByName("Customername").AsString);
    }

    [Fact]
    public void DeleteObjectRemovesANewAndAStoredRecordOnly()
    {
        PelteLinObjects coll = Customers();
        PelteLinObject added = new PelteLinObject();
        added.initObject(coll, 1);
        coll.Add(added);
        // An item that was never stored is removed from the collection alone, which brings Count
        // back to 4.
        Assert.True(coll.deleteObject(dbp, added));
        Assert.Equal(4, coll.Count);
        Assert.False(coll.Contains(added));

        PelteLinObject c = (PelteLinObject)coll[2];
        // A stored item is deleted from the table at once, with no storeCollInDB call, as the
        // remaining a, b, d show.
        Assert.True(coll.deleteObject(dbp, c));
        Assert.Equal(3, coll.Count);
        Assert.False(coll.Contains(c));
        Assert.Equal(new List<string> { "a", "b", "d" }, Stored());
    }

    /// <summary> Keeps the positions that the paging asks to read; its SQL is written for Oracle </summary>
    private class PartPositions : PelteLinObjects
    {
        public readonly List<int> Read = new List<int>();
        public PartPositions() : base(typeof(PelteLinObject)) { }
        /// <summary>
        /// The override records each asked position and reads nothing, so the test checks only the
        /// order of positions.
        /// </summary>
        public override bool readPartFromDB(SJDBProperty dbp, int pos, int cnt) { Read.Add(pos); return true; }
    }

    [Fact]
    public void PagingBackReadsThePageReadBefore()
    {
        Customers();
        // With a list length of 1, the count query over the four test rows sets the number of
        // parts.
        PartPositions coll = new PartPositions { Listlen = 1 };
        coll.readCollFromDBasPart(dbp, "select * from tblCustomerInfo", "select count(*) as anz from tblCustomerInfo where Customername like '" + prefix + "%'");
        coll.loadNextParts(dbp);
        coll.loadNextParts(dbp);
        coll.loadPrevParts(dbp);
        // The first read asks for position 0, the two next reads ask for 2 and 3, and paging back
        // asks for 2 again, the page read before the last one.
        Assert.Equal(new List<int> { 0, 2, 3, 2 }, coll.Read);
    }
}
