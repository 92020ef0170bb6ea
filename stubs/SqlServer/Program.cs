// A stand-in for Microsoft SQL Server for this project's tests and local runs: it speaks TDS and hands statements to SQLite.
using System.Net;
using System.Net.Sockets;
using Microsoft.Data.Sqlite;

if (args.Length < 3) { Console.Error.WriteLine("usage: SqlServer <port> <database-file> <schema-file>"); return 2; }
int port = int.Parse(args[0]);
string file = Path.GetFullPath(args[1]);
bool fresh = !File.Exists(file);
try
{
    using var c = Sql.Open(file);
    using (var cmd = c.CreateCommand()) { cmd.CommandText = "PRAGMA journal_mode=WAL"; cmd.ExecuteNonQuery(); }
    if (fresh)
    {
        using var cmd = c.CreateCommand();
        cmd.CommandText = File.ReadAllText(args[2]);
        cmd.ExecuteNonQuery();
    }
}
catch (Exception e)
{
    Console.Error.WriteLine("cannot prepare " + file + ": " + e.Message);
    if (fresh) { SqliteConnection.ClearAllPools(); foreach (var f in new[] { "", "-wal", "-shm" }) File.Delete(file + f); }
    return 1;
}
// Accepts connections only from this machine, unlike SQL Server, which can listen on every network
// address.
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"listening on 127.0.0.1:{port}");
int spid = 50;
while (true)
{
    var client = listener.AcceptTcpClient();
    client.NoDelay = true;
    var s = new Session(client, file, Interlocked.Increment(ref spid));
    new Thread(s.Run) { IsBackground = true }.Start();
}
