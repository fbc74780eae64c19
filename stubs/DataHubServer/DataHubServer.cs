// Stand-in for the DataHub web service, written from the add-in's client (DataHubAdapter):
// an HttpListener on 127.0.0.1 that signs in with a JWT and answers every other v2 call from
// a data folder of JSON records, one file per endpoint; it also serves the files of {dataFolder}/updates
// for the add-in's updates centre, in place of its update server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DataHubStandIn
{
    /// <summary>
    /// The DataHub stand-in. Endpoint "Controller/Method" is answered from
    /// {dataFolder}/Controller/Method.json (an array of records, the reply is an array) or
    /// {dataFolder}/Controller/Method.one.json (the reply is the first matching record).
    /// </summary>
    public sealed class DataHubServer : IDisposable
    {
        private const string Issuer = "DataHubServer";
        // A field named with "from" or "to" as a word (from_date, up_to_date, FromDate, UpToDate) bounds a period of the record's own.
        private static readonly Regex PeriodBound = new Regex("(?i:(^|_)(from|to)(_|$))|(From|To)([A-Z]|$)");
        private static readonly string[] ReservedFields = { "requestId", "pageNum", "pageSize", "fields", "filter", "sort", "dbExpression" };
        // The key is the same for every instance, so a token issued before a restart stays readable.
        private static readonly SymmetricSecurityKey SigningKey = new SymmetricSecurityKey(
            SHA512.Create().ComputeHash(Encoding.UTF8.GetBytes("DataHub service stand-in signing key")));

        private readonly HttpListener _listener = new HttpListener();
        private readonly List<string> _telemetry = new List<string>();
        private readonly List<string> _support = new List<string>();
        private readonly List<(string Code, string Name, string Role)> _privileges = new List<(string, string, string)>();

        public int Port { get; }
        public string DataFolder { get; }
        public string Address => $"http://127.0.0.1:{Port}/";
        /// <summary>Lifetime of the issued tokens.</summary>
        public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromHours(8);
        /// <summary>Receives one line per request when set.</summary>
        public Action<string> Log { get; set; }

        private DataHubServer(int port, string dataFolder)
        {
            Port = port;
            DataFolder = Path.GetFullPath(dataFolder);
        }

        /// <summary>Starts listening on http://127.0.0.1:{port}/; port 0 takes a free one.</summary>
        public static DataHubServer Start(int port, string dataFolder)
        {
            var server = new DataHubServer(port == 0 ? FreePort() : port, dataFolder);
            Directory.CreateDirectory(server.DataFolder);
            server._listener.Prefixes.Add(server.Address);
            server._listener.Start();
            Task.Run(server.Listen);
            return server;
        }

        public void Stop()
        {
            if (_listener.IsListening)
                _listener.Stop();
            _listener.Close();
        }

        public void Dispose() => Stop();

        /// <summary>
        /// Writes the records of an endpoint such as "Archive/CurrencyRate"; oneObject makes the
        /// endpoint answer its first matching record instead of an array.
        /// </summary>
        public void WriteRecords(string endpoint, IEnumerable<object> records, bool oneObject = false)
        {
            var file = Path.Combine(DataFolder, endpoint.Replace('/', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.Delete(file + (oneObject ? ".json" : ".one.json"));
            File.WriteAllText(file + (oneObject ? ".one.json" : ".json"), JsonConvert.SerializeObject(records, Formatting.Indented));
        }

        /// <summary>
        /// Grants a subscription privilege, e.g. "GET /Info/FintoolReferenceData"; Account/Subscription
        /// lists only what was granted this way.
        /// </summary>
        public void GrantPrivilege(string code, string name = null, string role = "RennoTra")
        {
            lock (_privileges)
                _privileges.Add((code, name ?? code, role));
        }

        /// <summary>Bodies of the telemetry and statistics posts, in arrival order.</summary>
        public IReadOnlyList<string> TelemetryPosts { get { lock (_telemetry) return _telemetry.ToArray(); } }

        /// <summary>Bodies of the support requests, in arrival order.</summary>
        public IReadOnlyList<string> SupportPosts { get { lock (_support) return _support.ToArray(); } }

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    continue;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            if (request.HttpMethod == "GET" && request.Url.AbsolutePath.StartsWith("/updates/", StringComparison.OrdinalIgnoreCase))
            {
                UpdateFile(context);
                return;
            }
            var (status, reply) = (HttpStatusCode.OK, (JToken)null);
            try
            {
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                (status, reply) = Answer(request.Url.AbsolutePath, request.Headers["Authorization"], body);
            }
            catch (Exception ex)
            {
                // Values of the wrong type in a request (e.g. "pageSize": "x") are the caller's fault.
                (status, reply) = Error(ex is FormatException || ex is InvalidCastException || ex is OverflowException
                    ? HttpStatusCode.BadRequest : HttpStatusCode.InternalServerError, ex.Message);
            }
            Reply(context, status, Encoding.UTF8.GetBytes(reply?.ToString(Formatting.None) ?? "null"), "application/json; charset=utf-8");
        }

        /// <summary>
        /// The add-in's updates centre (Configs/UpdatesSettings.json points it here) downloads its catalogs, version
        /// descriptions and archives by URL: GET /updates/... answers the file of that path under the data folder as it is.
        /// </summary>
        private void UpdateFile(HttpListenerContext context)
        {
            var file = Path.GetFullPath(Path.Combine(DataFolder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
            if (file.StartsWith(DataFolder + Path.DirectorySeparatorChar) && File.Exists(file))
                Reply(context, HttpStatusCode.OK, File.ReadAllBytes(file), file.EndsWith(".json") ? "application/json; charset=utf-8" : "application/octet-stream");
            else
                Reply(context, HttpStatusCode.NotFound, Encoding.UTF8.GetBytes(Error(HttpStatusCode.NotFound, "No file " + context.Request.Url.AbsolutePath).Item2.ToString()), "application/json; charset=utf-8");
        }

        private void Reply(HttpListenerContext context, HttpStatusCode status, byte[] bytes, string contentType)
        {
            Log?.Invoke($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath} -> {(int)status}");
            try
            {
                context.Response.StatusCode = (int)status;
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        private (HttpStatusCode, JToken) Answer(string path, string authorization, string body)
        {
            var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToList();
            if (segments.Count < 2 || !segments[0].Equals("v2", StringComparison.OrdinalIgnoreCase))
                return Error(HttpStatusCode.NotFound, $"Unknown path {path}");

            JToken json;
            try
            {
                json = string.IsNullOrWhiteSpace(body) ? null : Parse(body);
            }
            catch (JsonException ex)
            {
                return Error(HttpStatusCode.BadRequest, "The request body is not valid JSON: " + ex.Message);
            }
            var fields = json as JObject ?? new JObject();
            var controller = segments[1];
            var route = string.Join("/", segments.Skip(1));

            if (Is(route, "Account/Login"))
                return Login(fields);
            if (Is(route, "System/ping"))
                return Ping();
            // System calls run before logon; every other call needs a token from Account/Login.
            string login = null;
            if (!Is(controller, "System") && (login = ValidLogin(authorization)) == null)
                return Error(HttpStatusCode.Unauthorized, "Login failed: the request has no valid token");

            if (Is(route, "Account/Subscription"))
                return (HttpStatusCode.OK, Subscription(login));
            if (Is(route, "System/telemetry") || Is(route, "System/statistics"))
                return (HttpStatusCode.OK, new JObject { ["received"] = Keep(_telemetry, body) });
            if (Is(route, "BridaZo/support"))
            {
                var n = Keep(_support, body);
                return (HttpStatusCode.OK, new JObject { ["id"] = n.ToString(), ["key"] = "SUP-" + n });
            }
            return Query(controller, segments.Skip(2).ToList(), fields);
        }

        #region Sign-in

        private (HttpStatusCode, JToken) Login(JObject request)
        {
            var login = (string)Get(request, "login");
            if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty((string)Get(request, "password")))
                return Error(HttpStatusCode.Unauthorized, "Login failed: login and password are required");

            var now = DateTime.UtcNow;
            var token = new JwtSecurityToken(Issuer, Issuer, new[] { new Claim(JwtRegisteredClaimNames.Sub, login) },
                now.AddMinutes(-1), now.Add(TokenLifetime), new SigningCredentials(SigningKey, SecurityAlgorithms.HmacSha256));
            return (HttpStatusCode.OK, new JObject { ["token"] = new JwtSecurityTokenHandler().WriteToken(token) });
        }

        private static string ValidLogin(string authorization)
        {
            const string bearer = "Bearer ";
            if (authorization == null || !authorization.StartsWith(bearer, StringComparison.OrdinalIgnoreCase))
                return null;
            try
            {
                var handler = new JwtSecurityTokenHandler { MapInboundClaims = false };
                var principal = handler.ValidateToken(authorization.Substring(bearer.Length).Trim(), new TokenValidationParameters
                {
                    ValidIssuer = Issuer,
                    ValidAudience = Issuer,
                    IssuerSigningKey = SigningKey,
                    ClockSkew = TimeSpan.FromMinutes(1),
                }, out _);
                return principal.FindFirst(JwtRegisteredClaimNames.Sub)?.Value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private JToken Subscription(string login)
        {
            lock (_privileges)
            {
                var roles = _privileges.Select(p => p.Role).Distinct().ToList();
                return new JObject
                {
                    ["user"] = new JObject { ["email"] = login, ["fullName"] = login },
                    ["roles"] = new JArray(roles.Select((r, i) => new JObject { ["roleId"] = i + 1, ["name"] = r })),
                    ["privilegies"] = new JArray(_privileges.Select((p, i) => new JObject
                    {
                        ["privilegeId"] = i + 1,
                        ["name"] = p.Name,
                        ["roleId"] = roles.IndexOf(p.Role) + 1,
                        ["userId"] = 1,
                        ["code"] = p.Code,
                    })),
                };
            }
        }

        private (HttpStatusCode, JToken) Ping()
        {
            // Fields of System/ping.json (such as modelsVersion) come along with the server time.
            var file = FindFile(new[] { "System", "ping.json" });
            var reply = file == null ? new JObject() : (JObject)((JArray)Parse(File.ReadAllText(file))).FirstOrDefault() ?? new JObject();
            reply["utcNow"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
            if (Get(reply, "modelsVersion") == null)
                reply["modelsVersion"] = typeof(DataHubServer).Assembly.GetName().Version.ToString();
            return (HttpStatusCode.OK, reply);
        }

        private static int Keep(List<string> list, string body)
        {
            lock (list)
            {
                list.Add(body);
                return list.Count;
            }
        }

        #endregion

        #region Records

        private (HttpStatusCode, JToken) Query(string controller, List<string> rest, JObject request)
        {
            // Numbers and GUIDs in the path are ids; the other segments name the method. A number before the
            // method is its version when records are written under it (Solvency/2/RatingAggCompany).
            var version = rest.Count > 1 && IsId(rest[0]) && FindRecords(controller, rest.Where((s, i) => i == 0 || !IsId(s)).ToList()).File != null;
            var ids = rest.Where((s, i) => IsId(s) && !(version && i == 0)).ToList();
            var names = rest.Where((s, i) => !IsId(s) || version && i == 0).ToList();
            var (file, one) = FindRecords(controller, names);
            if (file == null && names.Count > 1)
            {
                // A last segment that names no file is an id too, e.g. Info/ShareDividend/{code}.
                ids.Add(names.Last());
                names.RemoveAt(names.Count - 1);
                (file, one) = FindRecords(controller, names);
            }
            if (file == null)
                return Error(HttpStatusCode.NotFound, $"No records for {controller}/{string.Join("/", names)}");

            var conditions = new List<Func<JObject, bool>>();
            var filter = Get(request, "filter");
            var expression = Get(request, "dbExpression") as JObject;
            var where = Get(expression, "where");
            // The filter string, and the conditions of an expression's "where" (all must hold).
            var texts = new[] { filter, where }.OfType<JValue>()
                .Concat((where as JContainer)?.Descendants().OfType<JValue>() ?? Enumerable.Empty<JValue>())
                .Where(v => v.Type == JTokenType.String).Select(v => (string)v);
            foreach (var text in texts)
            {
                if (string.IsNullOrWhiteSpace(text))
                    continue;
                try
                {
                    conditions.Add(FilterExpression.Parse(text));
                }
                catch (FormatException ex)
                {
                    return Error(HttpStatusCode.BadRequest, $"Filter \"{text}\": {ex.Message}");
                }
            }

            var matched = ((JArray)Parse(File.ReadAllText(file)))
                .Where(r => !(r is JObject o) || MatchesFields(o, request) && InPeriod(o, request) && MatchesIds(o, ids) && conditions.All(c => c(o)))
                .ToList();
            var columns = (Get(request, "fields") ?? Get(expression, "columns")) as JArray;

            var pageSize = (int?)Get(request, "pageSize") ?? 0;
            var pageNum = Math.Max((int?)Get(request, "pageNum") ?? 1, 1);
            if (one)
            {
                if (matched.Count == 0)
                    return Error(HttpStatusCode.NotFound, $"No record of {controller}/{string.Join("/", names)} matches the request");
                // A paged request for one record that holds lists of records (such as a calendar's rows) pages those lists.
                var reply = Project(matched[0], columns);
                if (pageSize > 0 && reply is JObject wrapper)
                    foreach (var list in wrapper.Properties().Where(p => p.Value is JArray a && a.Count > 0 && a.All(i => i is JObject)).ToList())
                        list.Value = new JArray(list.Value.Skip((pageNum - 1) * pageSize).Take(pageSize));
                return (HttpStatusCode.OK, reply);
            }

            var page = pageSize > 0
                ? matched.Skip((pageNum - 1) * pageSize).Take(pageSize)
                : matched;
            return (HttpStatusCode.OK, new JArray(page.Select(r =>
            {
                var row = Project(r, columns);
                // Each row carries the number of all matching records; the client pages by it.
                if (row is JObject o)
                    o["counter"] = matched.Count;
                return row;
            })));
        }

        private (string File, bool One) FindRecords(string controller, List<string> names)
        {
            var path = new[] { controller }.Concat(names.Count == 0 ? new[] { controller } : names).ToArray();
            foreach (var one in new[] { false, true })
            {
                var last = path.Length - 1;
                var file = FindFile(path.Take(last).Append(path[last] + (one ? ".one.json" : ".json")));
                if (file != null)
                    return (file, one);
            }
            return (null, false);
        }

        /// <summary>Finds a file under the data folder, ignoring the case of every name.</summary>
        private string FindFile(IEnumerable<string> names)
        {
            var path = DataFolder;
            var list = names.ToList();
            for (var i = 0; i < list.Count; i++)
            {
                if (!Directory.Exists(path))
                    return null;
                path = (i < list.Count - 1 ? Directory.GetDirectories(path) : Directory.GetFiles(path))
                    .FirstOrDefault(p => Path.GetFileName(p).Equals(list[i], StringComparison.OrdinalIgnoreCase));
                if (path == null)
                    return null;
            }
            return path;
        }

        /// <summary>
        /// Request fields that a record also has must match it: equal to a scalar, or among the
        /// values of an array. Paging, projection and filter fields, nulls, empty lists and an id of 0
        /// (the client's "no id" of a long) don't count.
        /// </summary>
        private static bool MatchesFields(JObject record, JObject request)
        {
            foreach (var field in request.Properties())
            {
                if (ReservedFields.Contains(field.Name, StringComparer.OrdinalIgnoreCase) || field.Value.Type == JTokenType.Null
                    || field.Name.EndsWith("id", StringComparison.OrdinalIgnoreCase) && field.Value.Type == JTokenType.Integer && (long)field.Value == 0)
                    continue;
                var value = Get(record, field.Name);
                if (value == null)
                    continue;
                if (field.Value is JArray list)
                {
                    if (list.Count > 0 && !list.Any(v => SameValue(value, v)))
                        return false;
                }
                else if (field.Value is JValue && !SameValue(value, field.Value))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A request's period (dateFrom/dateTo, any case; an end left null sets no bound) keeps the records whose own date, their
        /// first date-valued field that is no bound of a period of their own (from_date, UpToDate), lies within it; a record
        /// without one stays. A record that holds lists of records (such as an instrument's history) keeps their items within
        /// it, and is left out when none is.
        /// </summary>
        private static bool InPeriod(JObject record, JObject request)
        {
            var (from, to) = (FilterExpression.ToValue(Get(request, "dateFrom")), FilterExpression.ToValue(Get(request, "dateTo")));
            if (from == null && to == null)
                return true;
            foreach (var list in record.Properties().Select(p => p.Value).OfType<JArray>().Where(a => a.Count > 0 && a.All(i => i is JObject)).ToList())
            {
                foreach (var item in list.Where(i => !InPeriod((JObject)i, request)).ToList())
                    item.Remove();
                if (list.Count == 0)
                    return false;
            }
            var own = record.Properties().Where(p => p.Value is JValue && !PeriodBound.IsMatch(p.Name)).Select(p => FilterExpression.ToValue(p.Value))
                .FirstOrDefault(v => FilterExpression.AsDate(v, out _));
            return own == null || !(FilterExpression.Compare(own, from) < 0 || FilterExpression.Compare(own, to) > 0);
        }

        /// <summary>A path id matches the record's "id" field, or, when it has none, any field ending in "id".</summary>
        private static bool MatchesIds(JObject record, List<string> ids)
        {
            return ids.All(id => (Get(record, "id") is JToken own ? new[] { own } : record.Properties()
                    .Where(p => p.Name.EndsWith("id", StringComparison.OrdinalIgnoreCase)).Select(p => p.Value))
                .Any(v => SameValue(v, new JValue(id))));
        }

        private static bool SameValue(JToken a, JToken b)
        {
            if (a is JArray items)
                return items.Any(v => SameValue(v, b));
            var x = FilterExpression.ToValue(a);
            var y = FilterExpression.ToValue(b);
            if (x is string s && y is string t)
                return FilterExpression.Compare(x, y) == 0 || s.Equals(t, StringComparison.OrdinalIgnoreCase);
            return FilterExpression.Compare(x, y) == 0;
        }

        private static JToken Project(JToken record, JArray columns)
        {
            if (columns == null || columns.Count == 0 || !(record is JObject o))
                return record.DeepClone();
            var row = new JObject();
            foreach (var name in columns.Select(c => (string)c))
                if (o.Property(name, StringComparison.OrdinalIgnoreCase) is JProperty p && row[p.Name] == null)
                    row[p.Name] = p.Value.DeepClone();
            // The fields of a record that holds a list of records (such as dataList) may name the fields of its items;
            // the record then keeps its own values (such as a group's keys) beside the list.
            foreach (var p in o.Properties().Where(p => row[p.Name] == null && p.Value is JArray a && a.Count > 0 && a.All(i => i is JObject)))
            {
                var items = p.Value.Select(i => Project(i, columns)).ToList();
                if (items.Any(i => i.HasValues))
                    row[p.Name] = new JArray(items);
            }
            if (o.Properties().Any(p => p.Value is JArray && row[p.Name] != null && !columns.Any(c => p.Name.Equals((string)c, StringComparison.OrdinalIgnoreCase))))
                foreach (var p in o.Properties().Where(p => row[p.Name] == null && p.Value is JValue))
                    row[p.Name] = p.Value.DeepClone();
            return row;
        }

        #endregion

        private static bool Is(string a, string b) => a.Equals(b, StringComparison.OrdinalIgnoreCase);

        private static bool IsId(string segment) => long.TryParse(segment, NumberStyles.Integer, CultureInfo.InvariantCulture, out _) || Guid.TryParse(segment, out _);

        internal static JToken Get(JObject o, string name) => o?.GetValue(name, StringComparison.OrdinalIgnoreCase);

        private static JToken Parse(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal })
            {
                var token = JToken.ReadFrom(reader, new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });
                while (reader.Read())
                    if (reader.TokenType != JsonToken.Comment)
                        throw new JsonReaderException("Unexpected content after the JSON value.");
                return token;
            }
        }

        /// <summary>The error body the client reads (DataHubError: error, status).</summary>
        private static (HttpStatusCode, JToken) Error(HttpStatusCode status, string message) =>
            (status, new JObject { ["error"] = message, ["status"] = (int)status });
    }
}
