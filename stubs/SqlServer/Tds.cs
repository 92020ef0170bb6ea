// A stand-in for Microsoft SQL Server for this project's tests and local runs: it speaks TDS and hands statements to SQLite (here: packets, login, requests).
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

sealed partial class Session
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    readonly TcpClient client;
    readonly NetworkStream net;
    readonly string file;
    readonly int spid;
    int packetSize = 4096;
    SqliteConnection db;

    public Session(TcpClient c, string f, int id) { client = c; net = c.GetStream(); file = f; spid = id; }

    public void Run()
    {
        try
        {
            while (Receive(out int type, out byte[] data))
            {
                var w = new W();
                switch (type)
                {
                    case 0x12: PreLogin(w); break;
                    case 0x10: Login(data, w); break;
                    case 0x01: Batch(data, w); break;
                    case 0x03: Rpc(data, w); break;
                    case 0x06: w.Done(0xFD, 0x20, 0, 0); break;
                    // SQL Server also accepts other message types, such as bulk load and
                    // transaction manager requests; here each of them only gets an error token and
                    // a closing DONE.
                    default: Error(w, $"unsupported TDS message type 0x{type:X2}"); w.Done(0xFD, 2, 0, 0); break;
                }
                Send(w.Final());
            }
        }
        catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally { db?.Dispose(); client.Dispose(); }
    }

    bool ReadExact(byte[] b, int n)
    {
        for (int o = 0; o < n;) { int k = net.Read(b, o, n - o); if (k <= 0) return false; o += k; }
        return true;
    }

    // One whole message, packets joined up to the one with EOM; messages marked "ignore" are dropped.
    bool Receive(out int type, out byte[] data)
    {
        var h = new byte[8];
        while (true)
        {
            var m = new MemoryStream();
            int status;
            type = 0;
            do
            {
                if (!ReadExact(h, 8)) { data = null; return false; }
                type = h[0]; status = h[1];
                int len = (h[2] << 8 | h[3]) - 8;
                if (len < 0) throw new IOException("bad packet length");
                var body = new byte[len];
                if (!ReadExact(body, len)) { data = null; return false; }
                m.Write(body);
            } while ((status & 1) == 0);
            if ((status & 2) != 0) continue;
            data = m.ToArray();
            return true;
        }
    }

    void Send(byte[] payload)
    {
        int max = packetSize - 8, off = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(max, payload.Length - off);
            var p = new byte[n + 8];
            p[0] = 4; p[1] = (byte)(off + n >= payload.Length ? 1 : 0);
            p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
            p[4] = (byte)(spid >> 8); p[5] = (byte)spid; p[6] = id++;
            Array.Copy(payload, off, p, 8, n);
            net.Write(p);
            off += n;
        } while (off < payload.Length);
    }

    static void PreLogin(W w)
    {
        // The reply is fixed and the client's prelogin data is never read, so TLS is never set up,
        // whereas SQL Server negotiates encryption with the client.
        var opts = new (int tok, byte[] val)[] { (0, new byte[] { 16, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, Array.Empty<byte>()), (4, new byte[] { 0 }) };
        int off = opts.Length * 5 + 1;
        foreach (var (tok, val) in opts) { w.B(tok).B(off >> 8).B(off).B(val.Length >> 8).B(val.Length); off += val.Length; }
        w.B(0xFF);
        foreach (var o in opts) w.Raw(o.val);
    }

    /// <summary>
    /// No user name or password is checked, and every database name opens the same file. SQL Server
    /// authenticates the login and refuses a database that does not exist.
    /// </summary>
    void Login(byte[] d, W w)
    {
        int size = BinaryPrimitives.ReadInt32LittleEndian(d.AsSpan(8));
        packetSize = size <= 0 ? 4096 : Math.Clamp(size, 512, 32767);
        int dbOff = BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(68)), dbLen = BinaryPrimitives.ReadUInt16LittleEndian(d.AsSpan(70));
        string database = dbLen > 0 ? Encoding.Unicode.GetString(d, dbOff, dbLen * 2) : "master";
        db?.Dispose();
        db = Sql.Open(file);
        Sql.Register(db);
        w.Tok(0xE3, x => x.B(1).BStr(database).BStr("master"));
        w.Tok(0xE3, x => x.B(7).B(5).Raw(Collation).B(0));
        w.Tok(0xE3, x => x.B(2).BStr("us_english").BStr(""));
        w.Tok(0xAD, x => x.B(1).Raw(new byte[] { 0x74, 0, 0, 4 }).BStr("Microsoft SQL Server").Raw(new byte[] { 16, 0, 0x07, 0xD0 }));
        w.Tok(0xE3, x => x.B(4).BStr(packetSize.ToString()).BStr("4096"));
        w.Done(0xFD, 0, 0, 0);
    }

    static int Headers(byte[] d) => d.Length >= 4 ? BinaryPrimitives.ReadInt32LittleEndian(d) : 0;

    void Batch(byte[] d, W w)
    {
        int h = Headers(d);
        Exec(Encoding.Unicode.GetString(d, h, d.Length - h), new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), w, false);
        if (w.LastDone < 0) w.Done(0xFD, 0, 0, 0);
    }

    void Rpc(byte[] d, W w)
    {
        var r = new R(d) { P = Headers(d) };
        while (r.P < d.Length)
        {
            int nl = r.U16(), id = 0;
            string name = null;
            if (nl == 0xFFFF) id = r.U16(); else name = r.Str(nl);
            r.U16();
            var ps = new List<(string name, object val)>();
            bool ok;
            try
            {
                while (r.P < d.Length && d[r.P] != 0xFF && d[r.P] != 0xFE) { string pn = r.Str(r.U8()); r.U8(); ps.Add((pn, Param(r))); }
                // Only sp_executesql is run, while SQL Server runs any stored procedure the
                // request names.
                if (!(id == 10 || name != null && name.TrimEnd(']').EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase)))
                    throw new NotSupportedException($"procedure {name ?? "#" + id} is not supported by this SQL Server stand-in");
                if (ps.Count == 0 || ps[0].val is not string sql) throw new NotSupportedException("sp_executesql needs a statement");
                var args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                // The parameter declaration is skipped, so values keep the types they arrived
                // with; SQL Server converts them to the declared types.
                foreach (var (pn, v) in ps.Skip(2)) args[pn.TrimStart('@')] = v;
                ok = Exec(sql, args, w, true);
            }
            catch (Exception e) { Error(w, e.Message); r.P = d.Length; ok = false; }
            if (ok) w.B(0x79).I32(0);
            w.Done(0xFE, ok ? 1 : 3, 0, 0);
            if (r.P < d.Length) r.P++;
        }
    }

    /// <summary>
    /// Every error gets number 50000, severity 16 and state 1, unlike SQL Server, which sends the
    /// number and severity of the actual error.
    /// </summary>
    static void Error(W w, string msg) =>
        w.Tok(0xAA, x => x.I32(50000).B(1).B(16).UStr(msg).BStr("SqlServerStandIn").BStr("").I32(1));

    static readonly DateTime Epoch = new(1900, 1, 1);
    static string Text(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);

    // A parameter's TYPE_INFO and value, as SqlClient writes them in an RPC for the values that the project
    // passes: nvarchar (string), intn (int, long), bitn (bool) and datetimen (DateTime).
    static object Param(R r)
    {
        int t = r.U8();
        if (t == 0xE7)
        {
            int max = r.U16();
            r.Bytes(5);
            byte[] b;
            if (max == 0xFFFF)
            {
                if ((ulong)r.I64() == ulong.MaxValue) return null;
                var m = new MemoryStream();
                for (int n; (n = r.I32()) != 0;) m.Write(r.Bytes(n));
                b = m.ToArray();
            }
            else { int n = r.U16(); if (n == 0xFFFF) return null; b = r.Bytes(n); }
            return Encoding.Unicode.GetString(b);
        }
        if (t is not (0x26 or 0x68 or 0x6F)) throw new NotSupportedException($"parameter type 0x{t:X2} is not supported by this SQL Server stand-in");
        r.U8();
        int len = r.U8();
        if (len == 0) return null;
        switch (t)
        {
            case 0x26: return len == 4 ? r.I32() : r.I64();
            case 0x68: return r.U8() != 0 ? 1L : 0L;
            default: return Text(Epoch.AddDays(r.I32()).AddTicks((long)Math.Round((uint)r.I32() / 0.3) * 10000));
        }
    }
}

sealed class R
{
    readonly byte[] d;
    public int P;
    public R(byte[] data) => d = data;
    public int U8() => d[P++];
    public int U16() { int v = d[P] | d[P + 1] << 8; P += 2; return v; }
    public int I32() { int v = BinaryPrimitives.ReadInt32LittleEndian(d.AsSpan(P)); P += 4; return v; }
    public long I64() { long v = BinaryPrimitives.ReadInt64LittleEndian(d.AsSpan(P)); P += 8; return v; }
    public byte[] Bytes(int n) { var b = d.AsSpan(P, n).ToArray(); P += n; return b; }
    public string Str(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
}

// The token stream of one response; the last DONE written loses its MORE bit.
sealed class W
{
    readonly MemoryStream m = new();
    public int LastDone = -1;
    public W B(int v) { m.WriteByte((byte)v); return this; }
    public W U16(int v) => B(v).B(v >> 8);
    public W I32(int v) => U16(v).U16(v >> 16);
    public W I64(long v) => I32((int)v).I32((int)(v >> 32));
    public W Raw(byte[] b) { m.Write(b); return this; }
    public W BStr(string s) => B(s.Length).Raw(Encoding.Unicode.GetBytes(s));
    public W UStr(string s) => U16(s.Length).Raw(Encoding.Unicode.GetBytes(s));
    public W LStr(string s) { var b = Encoding.Unicode.GetBytes(s); return U16(b.Length).Raw(b); }
    public W Tok(int token, Action<W> body)
    {
        B(token);
        long p = m.Position;
        U16(0);
        body(this);
        long end = m.Position;
        m.Position = p; U16((int)(end - p - 2)); m.Position = end;
        return this;
    }
    public void Done(int token, int status, int cmd, long count) { B(token); LastDone = (int)m.Position; U16(status).U16(cmd).I64(count); }
    public byte[] Final() { var a = m.ToArray(); if (LastDone >= 0) a[LastDone] &= 0xFE; return a; }
}
