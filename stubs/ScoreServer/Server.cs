// Stands in for the game's online score server (the one RaltaVex.EDD_HighScoreService talks to).
// It keeps each table's rows in memory, best score first, and answers over HTTP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace ScoreServer
{
    public class Row
    {
        public double score;
        public string by_whom;
        public double when_happened;
        public string locale;
    }

    public class Server
    {
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };

        readonly Dictionary<string, string> _tableKeys;
        readonly Dictionary<string, List<Row>> _rows = new Dictionary<string, List<Row>>();
        readonly int _maxRows;
        readonly object _lock = new object();
        HttpListener _listener;
        Thread _thread;

        /// <summary>tableKeys maps each table name to the key its requests must carry.</summary>
        public Server(Dictionary<string, string> tableKeys, int maxRows)
        {
            _tableKeys = new Dictionary<string, string>(tableKeys);
            _maxRows = maxRows;
            foreach (string table in _tableKeys.Keys) _rows[table] = new List<Row>();
        }

        /// <summary>
        /// Table names and keys from the game's settings file (R_SETTINGS.json): every
        /// _highscoreKeys row holds a JSON key with _tableName, _tableKey and _urlBase.
        /// urlBase is the first row's.
        /// </summary>
        public static Dictionary<string, string> TableKeysFromSettings(string settingsJson, out string urlBase)
        {
            var keys = new Dictionary<string, string>();
            urlBase = null;
            using (JsonDocument doc = JsonDocument.Parse(settingsJson))
            {
                foreach (JsonElement row in doc.RootElement.GetProperty("_highscoreKeys").EnumerateArray())
                {
                    using (JsonDocument key = JsonDocument.Parse(row.GetProperty("JsonKey").GetString()))
                    {
                        JsonElement k = key.RootElement;
                        keys[k.GetProperty("_tableName").GetString()] = k.GetProperty("_tableKey").GetString();
                        if (urlBase == null && k.TryGetProperty("_urlBase", out JsonElement u)) urlBase = u.GetString();
                    }
                }
            }
            return keys;
        }

        public void Start(int port)
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            _thread = new Thread(Loop) { IsBackground = true, Name = "ScoreServer" };
            _thread.Start();
        }

        public void Stop()
        {
            if (_listener == null) return;
            _listener.Close();
            _thread.Join(2000);
            _listener = null;
        }

        void Loop()
        {
            HttpListener listener = _listener;
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(ctx); }
                catch (Exception e)
                {
                    try { Reply(ctx, 500, Error(e.Message)); } catch (Exception) { }
                }
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string[] parts = req.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries);

            if (req.HttpMethod == "GET" && parts.Length == 1 && parts[0] == "timestamp")
            {
                Reply(ctx, 200, "{\"timestamp\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "}");
                return;
            }
            if (parts.Length < 2 || parts.Length > 3 || parts[0] != "api")
            {
                Reply(ctx, 404, Error("no such route"));
                return;
            }

            string table = Uri.UnescapeDataString(parts[1]);
            if (!_tableKeys.TryGetValue(table, out string key))
            {
                Reply(ctx, 404, Error("no such table"));
                return;
            }
            // GETs carry the key in the query, the POST only in the Tablekey header.
            string given = req.QueryString["table_key"] ?? req.Headers["Tablekey"];
            if (given != key)
            {
                Reply(ctx, 403, Error("wrong table key"));
                return;
            }

            lock (_lock)
            {
                List<Row> rows = _rows[table];
                if (req.HttpMethod == "GET" && parts.Length == 2)
                {
                    Reply(ctx, 200, JsonSerializer.Serialize(rows, Json));
                }
                else if (req.HttpMethod == "GET" && parts[2] == "check")
                {
                    if (!double.TryParse(req.QueryString["score"], NumberStyles.Float, CultureInfo.InvariantCulture, out double score))
                    {
                        Reply(ctx, 400, Error("score is not a number"));
                        return;
                    }
                    bool elegible = rows.Count < _maxRows || score > rows[rows.Count - 1].score;
                    Reply(ctx, 200, "{\"is_elegible\":" + (elegible ? "true" : "false") + "}");
                }
                else if (req.HttpMethod == "POST" && parts.Length == 2)
                {
                    Row row;
                    try
                    {
                        string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
                        row = JsonSerializer.Deserialize<Row>(body, Json);
                    }
                    catch (JsonException)
                    {
                        row = null;
                    }
                    if (row == null || string.IsNullOrEmpty(row.by_whom))
                    {
                        Reply(ctx, 400, Error("body needs score and by_whom"));
                        return;
                    }
                    // Equal scores keep their arrival order: the new row goes after them.
                    int position = 0;
                    while (position < rows.Count && rows[position].score >= row.score) position++;
                    rows.Insert(position, row);
                    if (rows.Count > _maxRows) rows.RemoveAt(rows.Count - 1);
                    Reply(ctx, 200, "{\"position\":" + position + "}");
                }
                else
                {
                    Reply(ctx, 404, Error("no such route"));
                }
            }
        }

        static string Error(string message)
        {
            return JsonSerializer.Serialize(new Dictionary<string, string> { { "error", message } });
        }

        static void Reply(HttpListenerContext ctx, int status, string json)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
    }
}
