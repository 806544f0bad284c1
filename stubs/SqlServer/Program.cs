// SQL Server stand-in, for this project's tests and example only: not SQL Server.
// Usage: SqlServer PORT [SCHEMA]. It listens on 127.0.0.1:PORT, builds a new SQLite database
// from the T-SQL schema (db/schema.sql by default), speaks the part of TDS 7.4 ([MS-TDS]) that
// System.Data.SqlClient uses for the calls in src/ and runs the statements on SQLite.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

var port = int.Parse(args[0]);
var file = Path.Combine(Path.GetTempPath(), $"sqlserver-stand-in-{port}.db");
// The database file is deleted and rebuilt from the schema at each start, so no data outlives the
// process, unlike SQL Server, which keeps its databases.
File.Delete(file);
var connectionString = "Data Source=" + file;
using (var setup = new Session(null, connectionString))
{
    var schema = File.ReadAllText(args.Length > 1 ? args[1] : "db/schema.sql");
    foreach (var batch in Regex.Split(schema, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
        setup.Run(batch, new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase));
}
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => new Session(client, connectionString).Serve()) { IsBackground = true }.Start();
}

class SqlError(int number, string message) : Exception(message)
{
    public int Number = number;
}

record Procedure(string Name, string[] Parameters, string Body);

class Session : IDisposable
{
    static readonly Dictionary<string, Procedure> Procedures = new(StringComparer.OrdinalIgnoreCase);
    static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];
    const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
    const ushort More = 0x01, Error = 0x02, Count = 0x10;

    readonly TcpClient? client;
    readonly SqliteConnection db;
    readonly MemoryStream output = new();
    readonly BinaryWriter w;
    byte[] data = [];
    int p;
    long transaction;

    public Session(TcpClient? client, string connectionString)
    {
        this.client = client;
        db = new SqliteConnection(connectionString);
        db.Open();
        w = new BinaryWriter(output, Encoding.Unicode);
    }

    public void Dispose() => db.Dispose();

    public void Serve()
    {
        using (this)
        using (var stream = client!.GetStream())
        {
            try
            {
                while (Receive(stream, out var type))
                {
                    p = 0;
                    switch (type)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: Login(); break;
                        case 0x01: Batch(); break;
                        case 0x03: Rpc(); break;
                        case 0x0E: TransactionManager(); break;
                        // Any other packet type, such as an attention packet sent to cancel a
                        // running request, ends the connection here, where SQL Server would handle
                        // it.
                        default: throw new NotSupportedException($"TDS packet type 0x{type:X2}");
                    }
                    Send(stream);
                }
            }
            catch (Exception e) when (e is IOException or NotSupportedException)
            {
                Console.Error.WriteLine(e.Message);
            }
        }
    }

    // One request: the packets up to the one whose status has End Of Message.
    bool Receive(NetworkStream stream, out byte type)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        type = 0;
        do
        {
            if (!ReadExactly(stream, header)) return false;
            type = header[0];
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            if (!ReadExactly(stream, body)) return false;
            message.Write(body);
        } while ((header[1] & 0x01) == 0);
        data = message.ToArray();
        return true;
    }

    static bool ReadExactly(NetworkStream stream, byte[] buffer)
    {
        try { stream.ReadExactly(buffer); return true; }
        catch (EndOfStreamException) { return false; }
    }

    void Send(NetworkStream stream)
    {
        var bytes = output.ToArray();
        output.SetLength(0);
        byte id = 1;
        var pos = 0;
        do
        {
            var n = Math.Min(4096 - 8, bytes.Length - pos);
            var last = pos + n == bytes.Length;
            stream.Write([0x04, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0x33, id++, 0]);
            stream.Write(bytes, pos, n);
            pos += n;
        } while (pos < bytes.Length);
    }

    void PreLogin()
    {
        // VERSION, ENCRYPTION (2: not supported), INSTOPT, MARS; each token, offset, length.
        byte[][] options = [[16, 0, 0, 0, 0, 0], [2], [0], [0]];
        var offset = options.Length * 5 + 1;
        for (byte i = 0; i < options.Length; i++)
        {
            w.Write(i == 3 ? (byte)4 : i);
            w.Write((byte)(offset >> 8)); w.Write((byte)offset);
            w.Write((byte)0); w.Write((byte)options[i].Length);
            offset += options[i].Length;
        }
        w.Write((byte)0xFF);
        foreach (var option in options) w.Write(option);
    }

    /// <summary>
    /// The login record is never read: any user name and password are accepted, unlike SQL Server,
    /// which rejects a failed login with an error.
    /// </summary>
    void Login()
    {
        const string program = "SQLite stand-in";
        w.Write((byte)0xAD);
        w.Write((ushort)(1 + 4 + 1 + program.Length * 2 + 4));
        w.Write((byte)1);
        w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        BVarChar(program);
        w.Write(new byte[] { 16, 0, 0, 0 });
        EnvChange(7, [(byte)Collation.Length, .. Collation], [0]);
        // The packet size is always reported as 4096, whatever size the client asked for, while
        // SQL Server answers with the size it agreed to.
        EnvChange(4, [4, .. Encoding.Unicode.GetBytes("4096")], [4, .. Encoding.Unicode.GetBytes("4096")]);
        DoneToken(Done, 0, 0);
    }

    void EnvChange(byte type, byte[] newValue, byte[] oldValue)
    {
        w.Write((byte)0xE3);
        w.Write((ushort)(1 + newValue.Length + oldValue.Length));
        w.Write(type);
        w.Write(newValue);
        w.Write(oldValue);
    }

    void SkipAllHeaders() => p = BitConverter.ToInt32(data, 0);

    void Batch()
    {
        SkipAllHeaders();
        Execute(Done, () => Run(Encoding.Unicode.GetString(data, p, data.Length - p), new(StringComparer.OrdinalIgnoreCase)));
    }

    void Rpc()
    {
        SkipAllHeaders();
        int nameLength = U16();
        var name = nameLength == 0xFFFF ? (U16() == 10 ? "sp_executesql" : "?") : Unicode(nameLength * 2);
        p += 2;
        var parameters = new List<(string Name, object? Value, bool NotSupplied)>();
        while (p < data.Length)
        {
            var parameterName = Unicode(data[p++] * 2);
            var status = data[p++];
            parameters.Add((parameterName, Value(), (status & 0x02) != 0));
        }
        Execute(DoneProc, () =>
        {
            var values = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
            string sql;
            if (name == "sp_executesql")
            {
                sql = (string)parameters[0].Value!;
                foreach (var parameter in parameters.Skip(2))
                {
                    if (parameter.NotSupplied)
                        throw new SqlError(8178, $"The parameterized query '({parameters[1].Value})' expects the parameter '{parameter.Name}', which was not supplied.");
                    values[parameter.Name] = parameter.Value;
                }
            }
            else
            {
                if (!Procedures.TryGetValue(name, out var procedure))
                    throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
                // Every declared parameter must be passed here, even one with a default value,
                // which SQL Server would fill in from the default.
                foreach (var declared in procedure.Parameters)
                {
                    // Arguments are matched by name only, so one sent without a name counts as not
                    // supplied, whereas SQL Server binds it by position.
                    var supplied = parameters.FindIndex(x => !x.NotSupplied && string.Equals(x.Name, declared, StringComparison.OrdinalIgnoreCase));
                    if (supplied < 0)
                        throw new SqlError(201, $"Procedure or function '{procedure.Name}' expects parameter '{declared}', which was not supplied.");
                    values[declared] = parameters[supplied].Value;
                }
                sql = procedure.Body;
            }
            Run(sql, values, DoneInProc);
        });
    }

    void TransactionManager()
    {
        SkipAllHeaders();
        var request = U16();
        Execute(Done, () =>
        {
            var descriptor = BitConverter.GetBytes(transaction);
            switch (request)
            {
                case 5:
                    Run("BEGIN", []);
                    descriptor = BitConverter.GetBytes(++transaction);
                    EnvChange(8, [8, .. descriptor], [0]);
                    break;
                case 7:
                    Run("COMMIT", []);
                    EnvChange(9, [0], [8, .. descriptor]);
                    break;
                case 8:
                    Run("ROLLBACK", []);
                    EnvChange(10, [0], [8, .. descriptor]);
                    break;
                // Only begin, commit and rollback are served; SQL Server also handles other
                // requests, such as savepoints.
                default:
                    throw new SqlError(3933, $"Transaction manager request {request} is not supported.");
            }
        });
    }

    // Runs a request's work; an error becomes an ERROR token, as SQL Server sends it.
    void Execute(byte doneToken, Action work)
    {
        ushort status = 0;
        try
        {
            work();
        }
        catch (Exception e) when (e is SqlError or SqliteException)
        {
            Console.Error.WriteLine(e.Message);
            // Every error raised by SQLite gets number 50000 and, below, severity 16, while SQL
            // Server reports each error's own number and severity.
            var number = e is SqlError error ? error.Number : 50000;
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + e.Message.Length * 2 + 1 + 1 + 4));
            w.Write(number);
            w.Write((byte)1);
            w.Write((byte)16);
            w.Write((ushort)e.Message.Length);
            w.Write(Encoding.Unicode.GetBytes(e.Message));
            BVarChar("");
            BVarChar("");
            w.Write(1);
            status = Error;
        }
        DoneToken(doneToken, status, 0);
    }

    // Runs T-SQL on SQLite: names of the form [db].[dbo].[table] lose their prefix, an IDENTITY
    // key becomes SQLite's AUTOINCREMENT key, @names are matched to the values without regard to
    // case, CREATE PROCEDURE is kept for calls by name and CREATE DATABASE is one database here.
    public void Run(string sql, Dictionary<string, object?> values, byte doneToken = Done)
    {
        sql = Regex.Replace(sql, @"(\[\w+\]\.|\b\w+\.)?(\[dbo\]|\bdbo)\.", "", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bINT\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
        var create = Regex.Match(sql, @"^\s*CREATE\s+PROC(?:EDURE)?\s+\[?(\w+)\]?(.*?)\bAS\s+BEGIN\b(.*)\bEND\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        if (create.Success)
        {
            var parameters = Regex.Matches(create.Groups[2].Value, @"@\w+").Select(m => m.Value).ToArray();
            Procedures[create.Groups[1].Value] = new Procedure(create.Groups[1].Value, parameters, create.Groups[3].Value);
            return;
        }
        if (string.IsNullOrWhiteSpace(sql) || Regex.IsMatch(sql, @"\bCREATE\s+DATABASE\b", RegexOptions.IgnoreCase)) return;
        using var command = db.CreateCommand();
        command.CommandText = sql;
        foreach (Match m in Regex.Matches(sql, @"@\w+"))
        {
            if (command.Parameters.Contains(m.Value)) continue;
            if (!values.TryGetValue(m.Value, out var value))
                throw new SqlError(137, $"Must declare the scalar variable \"{m.Value}\".");
            command.Parameters.AddWithValue(m.Value, value ?? DBNull.Value);
        }
        using var reader = command.ExecuteReader();
        do
        {
            if (reader.FieldCount > 0) ResultSet(reader, doneToken);
        } while (reader.NextResult());
        if (reader.RecordsAffected >= 0) DoneToken(doneToken, More | Count, reader.RecordsAffected, 0xC3);
    }

    // Each column gets one TDS type: bigint, float, or nvarchar(max) for text and anything else.
    void ResultSet(SqliteDataReader reader, byte doneToken)
    {
        var columns = reader.FieldCount;
        var declared = new string[columns];
        for (var i = 0; i < columns; i++)
        {
            try { declared[i] = reader.GetDataTypeName(i); } catch (InvalidOperationException) { declared[i] = ""; }
        }
        var rows = new List<object[]>();
        while (reader.Read())
        {
            var row = new object[columns];
            reader.GetValues(row);
            rows.Add(row);
        }
        var types = new byte[columns];
        w.Write((byte)0x81);
        w.Write((ushort)columns);
        for (var i = 0; i < columns; i++)
        {
            var values = rows.Select(r => r[i]).Where(v => v is not DBNull).ToList();
            types[i] = values.Count == 0 ? (declared[i].Contains("INT", StringComparison.OrdinalIgnoreCase) ? (byte)0x26 : (byte)0xE7)
                : values.All(v => v is long) ? (byte)0x26
                : values.All(v => v is long or double) ? (byte)0x6D : (byte)0xE7;
            w.Write(0);
            w.Write((ushort)1);
            w.Write(types[i]);
            if (types[i] == 0xE7) { w.Write((ushort)0xFFFF); w.Write(Collation); }
            else w.Write((byte)8);
            BVarChar(reader.GetName(i));
        }
        foreach (var row in rows)
        {
            w.Write((byte)0xD1);
            for (var i = 0; i < columns; i++)
            {
                var value = row[i];
                if (types[i] != 0xE7)
                {
                    w.Write((byte)(value is DBNull ? 0 : 8));
                    if (value is DBNull) continue;
                    if (types[i] == 0x26) w.Write((long)value);
                    else w.Write(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                }
                else if (value is DBNull) w.Write(ulong.MaxValue);
                else
                {
                    var text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture)!);
                    w.Write((ulong)text.Length);
                    if (text.Length > 0) { w.Write(text.Length); w.Write(text); }
                    w.Write(0);
                }
            }
        }
        DoneToken(doneToken, More | Count, rows.Count, 0xC1);
    }

    void DoneToken(byte token, ushort status, long count, ushort command = 0)
    {
        w.Write(token);
        w.Write(status);
        w.Write(command);
        w.Write(count);
    }

    void BVarChar(string text)
    {
        w.Write((byte)text.Length);
        w.Write(Encoding.Unicode.GetBytes(text));
    }

    ushort U16() { p += 2; return BitConverter.ToUInt16(data, p - 2); }

    string Unicode(int bytes) { p += bytes; return Encoding.Unicode.GetString(data, p - bytes, bytes); }

    // A parameter's TYPE_INFO and value: nvarchar (also max) and intn, the types SqlClient
    // sends for the string and integer values of the calls in src/.
    object? Value()
    {
        var type = data[p++];
        if (type == 0x26)
        {
            p++;
            var length = data[p++];
            p += length;
            return length switch { 0 => null, 1 => data[p - 1], 2 => BitConverter.ToInt16(data, p - 2), 4 => BitConverter.ToInt32(data, p - 4), _ => BitConverter.ToInt64(data, p - 8) };
        }
        if (type != 0xE7) throw new NotSupportedException($"TDS parameter type 0x{type:X2}");
        var max = U16();
        p += Collation.Length;
        if (max != 0xFFFF)
        {
            var length = U16();
            return length == 0xFFFF ? null : Unicode(length);
        }
        var total = BitConverter.ToUInt64(data, p);
        p += 8;
        if (total == ulong.MaxValue) return null;
        var text = new StringBuilder();
        for (int chunk; (chunk = BitConverter.ToInt32(data, p)) > 0;)
        {
            p += 4;
            text.Append(Unicode(chunk));
        }
        p += 4;
        return text.ToString();
    }
}
