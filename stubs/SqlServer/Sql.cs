// A stand-in for Microsoft SQL Server for this project's tests and local runs: it speaks TDS and hands statements to SQLite (here: statements and result sets).
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using SQLitePCL;

static class Sql
{
    public static SqliteConnection Open(string file)
    {
        var c = new SqliteConnection($"Data Source={file};Pooling=False;Default Timeout=30");
        c.Open();
        using var cmd = c.CreateCommand();
        cmd.CommandText = "PRAGMA busy_timeout=10000";
        cmd.ExecuteNonQuery();
        return c;
    }

    public static void Register(SqliteConnection c)
    {
        // Gives a 64-bit integer rather than SQL Server's numeric(38,0), and the last rowid
        // inserted on the connection even in a later batch, where SQL Server's SCOPE_IDENTITY
        // gives NULL for a scope without an insert.
        c.CreateFunction("SCOPE_IDENTITY", () => { long id = raw.sqlite3_last_insert_rowid(c.Handle); return id == 0 ? (long?)null : id; });
    }
}

sealed partial class Session
{
    enum K { Int, Big, Bit, Flt, Dt, Str }
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly Regex FirstWord = new(@"^(?:\s+|--[^\n]*\n?|/\*.*?\*/)*(\w+)", RegexOptions.Singleline);

    // Runs a batch statement by statement (SQLite's prepare tail splits it); false after a statement failed.
    bool Exec(string sql, Dictionary<string, object> args, W w, bool inProc)
    {
        int doneToken = inProc ? 0xFF : 0xFD;
        var bytes = Encoding.UTF8.GetBytes(sql);
        int pos = 0;
        while (pos < bytes.Length)
        {
            string text;
            string[] decl;
            var names = new List<string>();
            int rc = raw.sqlite3_prepare_v2(db.Handle, bytes.AsSpan(pos), out sqlite3_stmt stmt, out ReadOnlySpan<byte> tail);
            using (stmt)
            {
                if (rc != 0)
                {
                    Error(w, raw.sqlite3_errmsg(db.Handle).utf8_to_string());
                    w.Done(doneToken, 2, 0, 0);
                    return false;
                }
                int used = bytes.Length - pos - tail.Length;
                text = Encoding.UTF8.GetString(bytes, pos, used);
                pos += used;
                if (stmt == null || stmt.IsInvalid) break;
                decl = new string[raw.sqlite3_column_count(stmt)];
                for (int i = 0; i < decl.Length; i++) decl[i] = raw.sqlite3_column_decltype(stmt, i).utf8_to_string();
                for (int i = 1; i <= raw.sqlite3_bind_parameter_count(stmt); i++) names.Add(raw.sqlite3_bind_parameter_name(stmt, i).utf8_to_string());
            }
            try
            {
                using var cmd = db.CreateCommand();
                cmd.CommandText = text;
                foreach (var n in names)
                    if (n != null && args.TryGetValue(n.Substring(1), out var v)) cmd.Parameters.AddWithValue(n, v ?? DBNull.Value);
                using var r = cmd.ExecuteReader();
                if (r.FieldCount == 0)
                {
                    string kw = FirstWord.Match(text).Groups[1].Value.ToUpperInvariant();
                    int code = kw switch { "INSERT" or "REPLACE" => 0xC3, "DELETE" => 0xC4, "UPDATE" or "WITH" => 0xC5, _ => 0 };
                    if (code != 0) w.Done(doneToken, 0x11, code, Math.Max(0, r.RecordsAffected));
                    else w.Done(doneToken, 0x01, 0, 0);
                    continue;
                }
                var cols = new string[r.FieldCount];
                for (int i = 0; i < cols.Length; i++) cols[i] = r.GetName(i);
                var rows = new List<object[]>();
                while (r.Read()) { var row = new object[cols.Length]; r.GetValues(row); rows.Add(row); }
                Result(w, cols, decl, rows);
                w.Done(doneToken, 0x11, 0xC1, rows.Count);
            }
            catch (Exception e)
            {
                // Any failing statement ends the whole batch here, whereas SQL Server goes on with
                // the next statement after most statement errors, such as a constraint violation.
                Error(w, e.Message);
                w.Done(doneToken, 2, 0, 0);
                return false;
            }
        }
        return true;
    }

    static K Declared(string d)
    {
        d = d.ToLowerInvariant();
        if (d.Contains("bigint")) return K.Big;
        if (d.Contains("int")) return K.Int;
        if (d.StartsWith("bit")) return K.Bit;
        if (d.Contains("date")) return K.Dt;
        // Decimal, numeric and money columns go out as float, where SQL Server sends exact decimal
        // values.
        if (d.Contains("float") || d.Contains("real") || d.Contains("double") || d.Contains("decimal") || d.Contains("numeric") || d.Contains("money")) return K.Flt;
        return K.Str;
    }

    static bool Convert(K k, object v, out object o)
    {
        o = null;
        switch (k)
        {
            case K.Int or K.Big:
                if (v is long l) { o = l; return true; }
                if (v is double d && d == Math.Floor(d) && Math.Abs(d) < 9e18) { o = (long)d; return true; }
                if (v is string s && long.TryParse(s.Trim(), NumberStyles.Integer, Inv, out l)) { o = l; return true; }
                return false;
            case K.Bit:
                if (v is long b) { o = b != 0; return true; }
                if (v is double f) { o = f != 0; return true; }
                if (v is string t) { t = t.Trim(); if (t is "1" or "0") { o = t == "1"; return true; } if (bool.TryParse(t, out var x)) { o = x; return true; } }
                return false;
            case K.Flt:
                if (v is long i) { o = (double)i; return true; }
                if (v is double g) { o = g; return true; }
                if (v is string u && double.TryParse(u, NumberStyles.Float, Inv, out g)) { o = g; return true; }
                return false;
            case K.Dt:
                if (v is string q)
                {
                    if (q.Trim() == "") { o = Epoch; return true; }
                    if (DateTime.TryParse(q, Inv, DateTimeStyles.AllowWhiteSpaces, out var dt)) { o = dt; return true; }
                }
                return false;
            default:
                // Binary values come back as text starting with 0x instead of the binary data SQL
                // Server sends.
                o = v switch { byte[] bytes => "0x" + System.Convert.ToHexString(bytes), double e => e.ToString("R", Inv), _ => System.Convert.ToString(v, Inv) };
                return true;
        }
    }

    // COLMETADATA and ROWs of one result set; a column's type comes from its declared type, else from its first non-NULL value.
    static void Result(W w, string[] cols, string[] decl, List<object[]> rows)
    {
        int n = cols.Length;
        var kinds = new K[n];
        var maxLen = new int[n];
        for (int c = 0; c < n; c++)
        {
            object first = rows.Select(r => r[c]).FirstOrDefault(v => v is not DBNull);
            // Without a declared type the column's type is guessed from its first value, an int
            // column holding a larger value becomes bigint, and any value that does not convert
            // turns the whole column into text; SQL Server sends each column's declared type.
            K k = decl[c] != null ? Declared(decl[c]) : first switch { long => K.Int, double => K.Flt, _ => K.Str };
            foreach (var row in rows)
            {
                if (row[c] is DBNull) continue;
                if (!Convert(k, row[c], out var o)) { k = K.Str; break; }
                if (k == K.Int && (long)o is > int.MaxValue or < int.MinValue) k = K.Big;
            }
            int chars = 0;
            foreach (var row in rows)
            {
                if (row[c] is DBNull) { row[c] = null; continue; }
                Convert(k, row[c], out row[c]);
                if (k == K.Str) chars = Math.Max(chars, ((string)row[c]).Length);
            }
            var m = decl[c] == null ? null : Regex.Match(decl[c], @"\((\d+)\)");
            int declared = m != null && m.Success && int.TryParse(m.Groups[1].Value, out var dn) ? dn : 4000;
            maxLen[c] = chars > 4000 ? 0xFFFF : Math.Clamp(Math.Max(declared, chars), 1, 4000) * 2;
            kinds[c] = k;
        }
        w.B(0x81).U16(n);
        for (int c = 0; c < n; c++)
        {
            w.I32(0).U16(0x0009);
            switch (kinds[c])
            {
                case K.Int: w.B(0x26).B(4); break;
                case K.Big: w.B(0x26).B(8); break;
                case K.Bit: w.B(0x68).B(1); break;
                case K.Flt: w.B(0x6D).B(8); break;
                case K.Dt: w.B(0x6F).B(8); break;
                default: w.B(0xE7).U16(maxLen[c]).Raw(Collation); break;
            }
            w.BStr(cols[c]);
        }
        foreach (var row in rows)
        {
            w.B(0xD1);
            for (int c = 0; c < n; c++)
            {
                object v = row[c];
                switch (kinds[c])
                {
                    case K.Int: if (v == null) w.B(0); else w.B(4).I32((int)(long)v); break;
                    case K.Big: if (v == null) w.B(0); else w.B(8).I64((long)v); break;
                    case K.Bit: if (v == null) w.B(0); else w.B(1).B((bool)v ? 1 : 0); break;
                    case K.Flt: if (v == null) w.B(0); else w.B(8).I64(BitConverter.DoubleToInt64Bits((double)v)); break;
                    case K.Dt:
                        if (v == null) { w.B(0); break; }
                        var t = (DateTime)v;
                        int days = (t.Date - Epoch).Days;
                        long ticks = (long)Math.Round(t.TimeOfDay.Ticks / 10000.0 * 0.3);
                        if (ticks >= 300L * 86400) { days++; ticks = 0; }
                        w.B(8).I32(days).I32((int)ticks);
                        break;
                    default:
                        var s = (string)v;
                        if (maxLen[c] != 0xFFFF) { if (s == null) w.U16(0xFFFF); else w.LStr(s); }
                        else if (s == null) w.I64(-1);
                        else { var b = Encoding.Unicode.GetBytes(s); w.I64(b.Length); if (b.Length > 0) w.I32(b.Length).Raw(b); w.I32(0); }
                        break;
                }
            }
        }
    }
}
