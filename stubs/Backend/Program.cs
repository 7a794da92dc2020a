// Backend replacement: stands in for the app's cloud service. GET api/version and api/userinfo answer from
// version.json and users.json; /tables/{name} keeps each user's rows in SQLite (the data folder is --data or
// DALLENOR_BACKEND_DATA, else a folder under the temp dir). The user is the "sub" of the unsigned JWT-shaped bearer
// token; a missing or expired token gets 401. Listens on 127.0.0.1 only (--urls or --port, default 5080).
// A version.json or users.json in the data folder is read in place of the one beside the program.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

// Each table route finds the caller with UserOf, then reads or writes one SQLite table keyed by
// user, table name and row id, opening a new connection per call through Open and Command, which
// binds its arguments as $0, $1 and so on. POST, PATCH and DELETE all go through Write, which
// works under writeGate and stamps updatedAt as the larger of the current UTC ticks and lastTicks
// plus one, so stamps keep rising within the process even when two writes fall in the same tick.
// GET turns a $filter of the form updatedAt ge datetimeoffset'…' into ticks. It returns rows at or
// after that stamp, deleted ones included, in stamp order, and Row adds each row's id, ISO time
// and deleted flag.
var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var urls = builder.Configuration["urls"] ?? "http://127.0.0.1:" + (builder.Configuration["port"] ?? "5080");
if (urls.Split(';').Any(u => new Uri(u).Host is not ("127.0.0.1" or "localhost")))
{
    Console.Error.WriteLine("The backend listens on 127.0.0.1 only: " + urls);
    return 2;
}
builder.WebHost.UseUrls(urls);

var dataDir = builder.Configuration["data"] ?? Environment.GetEnvironmentVariable("DALLENOR_BACKEND_DATA")
    ?? Path.Combine(Path.GetTempPath(), "dallenor-backend");
Directory.CreateDirectory(dataDir);
var connectionString = new SqliteConnectionStringBuilder { DataSource = Path.Combine(dataDir, "rows.db") }.ToString();
Exec("CREATE TABLE IF NOT EXISTS rows (usr TEXT, tbl TEXT, id TEXT, json TEXT, updatedAt INTEGER, deleted INTEGER, " +
    "PRIMARY KEY (usr, tbl, id))");
var jsonOptions = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip };
JsonNode ReadData(string file) => JsonNode.Parse(File.ReadAllText(File.Exists(Path.Combine(dataDir, file))
    ? Path.Combine(dataDir, file) : Path.Combine(AppContext.BaseDirectory, file)), null, jsonOptions)!;
long lastTicks = 0;
var writeGate = new object();
var app = builder.Build();

app.MapGet("/api/version", () => Results.Text(ReadData("version.json").ToJsonString(), "application/json"));

app.MapGet("/api/userinfo", (HttpRequest request) =>
{
    var user = UserOf(request);
    if (user == null) return Results.Unauthorized();
    var details = ReadData("users.json")[user];
    return details == null ? Results.NotFound() : Results.Text(details.ToJsonString(), "application/json");
});

app.MapGet("/tables/{table}", (HttpRequest request, string table) =>
{
    var user = UserOf(request);
    if (user == null) return Results.Unauthorized();
    long since = 0;
    var filter = Regex.Match(request.Query["$filter"].ToString(), @"updatedAt ge datetimeoffset'([^']+)'");
    if (filter.Success) since = DateTimeOffset.Parse(filter.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture).UtcTicks;
    var rows = new JsonArray();
    using var connection = Open();
    using var command = Command(connection, "SELECT id, json, updatedAt, deleted FROM rows WHERE usr = $0 AND tbl = $1 " +
        "AND updatedAt >= $2 ORDER BY updatedAt", user, table, since);
    using var reader = command.ExecuteReader();
    while (reader.Read()) rows.Add(Row(reader.GetString(0), reader.GetString(1), reader.GetInt64(2), reader.GetInt64(3) != 0));
    return Results.Text(rows.ToJsonString(), "application/json");
});

app.MapPost("/tables/{table}", (HttpRequest request, string table) => Write(request, table, null, false));
app.MapMethods("/tables/{table}/{id}", ["PATCH"], (HttpRequest request, string table, string id) => Write(request, table, id, false));
app.MapDelete("/tables/{table}/{id}", (HttpRequest request, string table, string id) => Write(request, table, id, true));

app.Run();
return 0;

// POST (id null: taken from the body or new), PATCH (fields merged into the row) and DELETE (row marked deleted);
// each stamps a new updatedAt. Rows missing for PATCH are created, for DELETE ignored.
async Task<IResult> Write(HttpRequest request, string table, string? id, bool delete)
{
    var user = UserOf(request);
    if (user == null) return Results.Unauthorized();
    var body = delete ? new JsonObject() : JsonNode.Parse(await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync()) as JsonObject;
    if (body == null) return Results.BadRequest();
    foreach (var key in body.Select(p => p.Key).Where(k => k.Equals("id", StringComparison.OrdinalIgnoreCase)).ToList())
    {
        id ??= body[key]?.ToString();
        body.Remove(key);
    }
    id ??= Guid.NewGuid().ToString();
    lock (writeGate)
    {
        var ticks = lastTicks = Math.Max(DateTime.UtcNow.Ticks, lastTicks + 1);
        using var connection = Open();
        using var read = Command(connection, "SELECT json FROM rows WHERE usr = $0 AND tbl = $1 AND id = $2", user, table, id);
        var old = read.ExecuteScalar() as string;
        if (delete && old == null) return Results.NoContent();
        var row = old != null && request.Method != "POST" ? JsonNode.Parse(old)!.AsObject() : new JsonObject();
        foreach (var (key, value) in body.ToList())
        {
            body.Remove(key);
            row[key] = value;
        }
        using var upsert = Command(connection, "INSERT OR REPLACE INTO rows (usr, tbl, id, json, updatedAt, deleted) " +
            "VALUES ($0, $1, $2, $3, $4, $5)", user, table, id, row.ToJsonString(), ticks, delete ? 1 : 0);
        upsert.ExecuteNonQuery();
        return delete ? Results.NoContent() : Results.Text(Row(id, row.ToJsonString(), ticks, false).ToJsonString(),
            "application/json", statusCode: request.Method == "POST" ? 201 : 200);
    }
}

JsonObject Row(string id, string json, long ticks, bool deleted)
{
    var row = JsonNode.Parse(json)!.AsObject();
    row["id"] = id;
    row["updatedAt"] = new DateTimeOffset(ticks, TimeSpan.Zero).ToString("o");
    row["deleted"] = deleted;
    return row;
}

string? UserOf(HttpRequest request)
{
    var header = request.Headers.Authorization.ToString();
    if (!header.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase)) return null;
    var parts = header[7..].Trim().Split('.');
    if (parts.Length < 2) return null;
    try
    {
        var s = parts[1].Replace('-', '+').Replace('_', '/');
        var payload = JsonNode.Parse(Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '=')))!;
        var sub = (string?)payload["sub"];
        return sub != null && payload["exp"]!.GetValue<long>() > DateTimeOffset.UtcNow.ToUnixTimeSeconds() ? sub : null;
    }
    catch { return null; }
}

SqliteConnection Open()
{
    var connection = new SqliteConnection(connectionString);
    connection.Open();
    return connection;
}

SqliteCommand Command(SqliteConnection connection, string sql, params object[] args)
{
    var command = connection.CreateCommand();
    command.CommandText = sql;
    for (int i = 0; i < args.Length; i++) command.Parameters.AddWithValue("$" + i, args[i]);
    return command;
}

void Exec(string sql)
{
    using var connection = Open();
    using var command = Command(connection, sql);
    command.ExecuteNonQuery();
}
