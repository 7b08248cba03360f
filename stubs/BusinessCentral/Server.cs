// Stands in for Business Central's bridge API (…/api/prinenix/bridge/v1.0/companies(<id>)/<api>) and
// its company list (…/api/v2.0/companies). State lives in memory, seeded from a JSON file, and each
// call the Bridge's Client makes does its real work on it. Answers carry the field names and types
// the Client reads (API/Setup, API/Queue); errors have Business Central's {"error":{code,message}} shape.
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BusinessCentral;

/// <summary>
/// Answers HTTP requests on one background listener thread: each path is matched against the bridge
/// and company-list patterns, then handled under a lock on the JSON state, where Dispatch routes it
/// to the configs, queue, logs, sync and queue-creation handlers. Unlike Business Central, which
/// keeps its records in its database, every change here lives only in memory and is lost when the
/// process ends. That state is seeded from a JSON file, or from JSON text passed in directly.
/// </summary>
public sealed class Server : IDisposable
{
    public const string DefaultPrefix = "http://127.0.0.1:7048/";

    // The fields the Client reads, with the defaults served when a row lacks one. Served rows are
    // cut to these shapes and their types, because the Client deserializes them with
    // System.Text.Json, which fails on a null bool/int or a number where a string belongs.
    static readonly JObject ConfigShape = Shape("{primaryKey:'',bridgeEnabled:true,mode:'Standard',logDebugData:false,bridgeVersion:''}");
    static readonly JObject ServiceShape = Shape("{code:'',description:'',type:'Print',maxDataSize:0,processingInterval:0,held:false,direction:'Outbound'}");
    static readonly JObject PrinterShape = Shape("{id:'',serviceCode:'',description:'',name:'',codebase:'ZPL',payload:'',paperSource:'',paperKind:'',units:'Millimeters',height:0,width:0,enabled:false,landscape:false,online:false,status:'',testPrinter:false,defaultPaperSize:''}");
    static readonly JObject PaperSizeShape = Shape("{id:'',code:'',name:'',dimensions:'',width:0,height:0}");
    static readonly JObject JobShape = Shape("{code:'',serviceCode:'',direction:'Outbound',name:'',processingCodeunitID:0,processingCodeunitName:'',assemblyName:'',className:'',fileName:'',recurringJob:false,noOfSecondsBetweenRuns:0,runOnMondays:false,runOnTuesdays:false,runOnWednesdays:false,runOnThursdays:false,runOnFridays:false,runOnSaturdays:false,runOnSundays:false,startingTime:'00:00:00',endingTime:'00:00:00',enabled:false}");
    static readonly JObject QueueShape = Shape("{id:0,service:'',type:'Print',code:'',printer:'',codebase:'',filename:'',userid:'',dataisBase64:false,data:''}");

    // A printers sync overwrites these Windows-side fields of a known printer; enabled, description,
    // codebase and testPrinter stay as set in Business Central.
    static readonly string[] WindowsPrinterFields = { "name", "payload", "paperSource", "paperKind", "units", "height", "width", "landscape", "online", "status", "defaultPaperSize" };
    // A jobs sync overwrites these; the schedule, codeunit and enabled fields stay as held.
    static readonly string[] SyncedJobFields = { "direction", "name", "assemblyName", "className", "fileName" };
    static readonly string[] CompanyTables = { "services", "printers", "paperSizes", "jobs", "queue", "logs" };

    // {server}{tenant}/{environment}/api/… on premise, {server}{environment}/api/… in the cloud form.
    static readonly Regex BridgePath = new(@"^/(?:[^/]*/)?(?<env>[^/]*)/api/prinenix/bridge/v1\.0/companies\('?(?<company>[^)']*)'?\)/(?<api>[^/]+?)/?$", RegexOptions.IgnoreCase);
    static readonly Regex CompanyListPath = new(@"^/(?:[^/]*/)?(?<env>[^/]*)/api/v2\.0/companies/?$", RegexOptions.IgnoreCase);
    static readonly Regex ServiceFilter = new(@"^\s*service\s+eq\s+'(?<code>(?:[^']|'')*)'\s*$", RegexOptions.IgnoreCase);
    static readonly JsonSerializerSettings JsonSettings = new() { DateParseHandling = DateParseHandling.None };

    readonly HttpListener _listener = new();
    readonly string _prefixPath;
    Thread _thread;
    int _nextQueueId;

    /// <param name="seed">A seed file path, or the seed's JSON text itself (text starting with '{').</param>
    /// <param name="prefix">The HttpListener prefix to answer on.</param>
    public Server(string seed, string prefix = DefaultPrefix)
    {
        State = Parse(seed.TrimStart().StartsWith("{") ? seed : File.ReadAllText(seed));
        if (!(State["users"] is JArray)) State["users"] = new JArray();
        if (!(State["companies"] is JArray)) State["companies"] = new JArray();
        foreach (JObject company in Companies.OfType<JObject>())
        {
            if (!(company["config"] is JObject)) company["config"] = new JObject();
            if (company["displayName"] == null) company["displayName"] = company["name"];
            foreach (string table in CompanyTables)
                if (!(company[table] is JArray)) company[table] = new JArray();
            foreach (JObject entry in company["queue"].OfType<JObject>())
            {
                if (entry["status"] == null) entry["status"] = "Pending";
                _nextQueueId = Math.Max(_nextQueueId, (int?)entry["id"] ?? 0);
            }
        }
        foreach (JObject entry in Companies.SelectMany(c => c["queue"].OfType<JObject>()).Where(e => ((int?)e["id"] ?? 0) == 0))
            entry["id"] = ++_nextQueueId;   // seed entries without an id get the next free one
        Prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
        _prefixPath = new Uri(Prefix.Replace("*", "localhost").Replace("+", "localhost")).AbsolutePath;
        _listener.Prefixes.Add(Prefix);
    }

    public string Prefix { get; }

    /// <summary>The whole live state: users[] and companies[], each company with id, name, displayName,
    /// environment, config{} and the tables services, printers, paperSizes, jobs, queue (entries carry
    /// status Pending/Printed/Complete/Error and result) and logs (the bodies posted, as received).
    /// Lock SyncRoot while touching it as the server runs.</summary>
    public JObject State { get; }
    public object SyncRoot => State;
    /// <summary>"METHOD path?query" of every request, in order.</summary>
    public List<string> Requests { get; } = new();
    /// <summary>Called with one line per answered request.</summary>
    public Action<string> Trace { get; set; }

    public JArray Users => (JArray)State["users"];
    public JArray Companies => (JArray)State["companies"];
    public JObject Company(string idOrName) => Companies.OfType<JObject>().FirstOrDefault(c => Eq(c["id"], idOrName) || Eq(c["name"], idOrName));
    public JArray Services(string company) => Table(company, "services");
    public JArray Printers(string company) => Table(company, "printers");
    public JArray PaperSizes(string company) => Table(company, "paperSizes");
    public JArray Jobs(string company) => Table(company, "jobs");
    public JArray Queue(string company) => Table(company, "queue");
    public JArray Logs(string company) => Table(company, "logs");
    public JObject QueueEntry(int id) => Companies.SelectMany(c => c["queue"].OfType<JObject>()).FirstOrDefault(e => (int?)e["id"] == id);
    public string QueueStatus(int id) { lock (SyncRoot) return (string)QueueEntry(id)?["status"]; }

    /// <summary>Queues a pending entry (fields as in API/Queue/Value: service, type, code, printer,
    /// codebase, filename, userid, dataisBase64, data) for a company; returns its new id.</summary>
    public int AddQueueEntry(string company, JObject fields)
    {
        lock (SyncRoot) return AddQueueEntry(Company(company) ?? throw new ArgumentException("Unknown company " + company), fields);
    }

    public void Start()
    {
        _listener.Start();
        _thread = new Thread(Listen) { IsBackground = true, Name = "BusinessCentral" };
        _thread.Start();
    }

    public void Stop()
    {
        if (_listener.IsListening) _listener.Stop();
        _thread?.Join(5000);
        _thread = null;
    }

    public void Dispose()
    {
        Stop();
        _listener.Close();
    }

    void Listen()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = _listener.GetContext(); }
            catch (Exception) { break; }
            try { Handle(context); }
            catch (Exception ex)
            {
                try { Send(context, 500, Error("Internal_ServerError", ex.Message)); } catch (Exception) { }
            }
        }
    }

    void Handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string body;
        using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
        string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
        if (path.StartsWith(_prefixPath, StringComparison.OrdinalIgnoreCase)) path = "/" + path.Substring(_prefixPath.Length);
        var query = request.Url.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Split(new[] { '=' }, 2))
            .ToDictionary(p => Uri.UnescapeDataString(p[0].Replace('+', ' ')).ToLowerInvariant(), p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "");

        lock (SyncRoot)
        {
            Requests.Add(request.HttpMethod + " " + request.Url.PathAndQuery);
            Match match;
            if (!Authorized(request.Headers["Authorization"]))
                Send(context, 401, Error("Authentication_InvalidCredentials", "The server has rejected the client credentials."));
            else if (request.HttpMethod == "GET" && (match = CompanyListPath.Match(path)).Success)
                Send(context, 200, List(CompaniesIn(match.Groups["env"].Value).Select(c => new JObject { ["id"] = c["id"], ["name"] = c["name"], ["displayName"] = c["displayName"] })));
            else if (!(match = BridgePath.Match(path)).Success)
                Send(context, 404, NoResource(request));
            else
            {
                string id = match.Groups["company"].Value;
                JObject company = CompaniesIn(match.Groups["env"].Value).FirstOrDefault(c => Eq(c["id"], id));
                if (company == null)
                    Send(context, 404, Error("Internal_CompanyNotFound", $"Cannot process the request because the company '{id}' does not exist."));
                else
                {
                    try
                    {
                        var (status, answer) = Dispatch(request.HttpMethod + " " + match.Groups["api"].Value.ToLowerInvariant(), company, query, body);
                        Send(context, status, answer ?? NoResource(request));
                    }
                    catch (JsonException ex)
                    {
                        Send(context, 400, Error("BadRequest", "The request body is not valid JSON: " + ex.Message));
                    }
                }
            }
        }
    }

    (int, JToken) Dispatch(string call, JObject company, Dictionary<string, string> query, string body)
    {
        switch (call)
        {
            case "GET configs": return (200, Configs(company, query));
            case "GET queue":
            case "GET companyqueue": return PendingEntries(company, query);
            case "POST logs":
            case "POST companylogs": return ReceiveLog(company, Body(body));
            case "POST syncprinters": return (200, SyncPrinters(company, Body(body)));
            case "POST syncjobs": return (200, SyncJobs(company, Body(body)));
            case "POST createqueueentries":
                // The Client takes the text between "queueID": and the next comma, so queueID is
                // never the last field.
                int id = AddQueueEntry(company, Body(body));
                return (201, new JObject { ["queueID"] = id, ["status"] = "Pending" });
            default: return (404, null);
        }
    }

    JObject Configs(JObject company, Dictionary<string, string> query)
    {
        JObject config = Cut(ConfigShape, (JObject)company["config"]);
        query.TryGetValue("$expand", out string expand);
        var expanded = (expand ?? "").Split(',').Select(e => e.Trim().ToLowerInvariant()).ToList();
        foreach (var (table, shape) in new[] { ("services", ServiceShape), ("printers", PrinterShape), ("jobs", JobShape) })
            if (expanded.Contains(table))
                config[table] = new JArray(company[table].OfType<JObject>().Select(row => Cut(shape, row)));
        return List(new[] { config });
    }

    (int, JToken) PendingEntries(JObject company, Dictionary<string, string> query)
    {
        string service = null;
        if (query.TryGetValue("$filter", out string filter))
        {
            Match match = ServiceFilter.Match(filter);
            // Only the single form service eq '<code>' is understood; any other $filter gets 400,
            // whereas Business Central's OData APIs accept a much wider range of filter
            // expressions.
            if (!match.Success) return (400, Error("BadRequest", $"The filter '{filter}' is not supported; use service eq '<code>'."));
            service = match.Groups["code"].Value.Replace("''", "'");
        }
        var entries = company["queue"].OfType<JObject>()
            .Where(e => Eq(e["status"], "Pending") && (service == null || Eq(e["service"], service)));
        return (200, List(entries.Select(e => Cut(QueueShape, e))));
    }

    // A job log's id is the queue entry it reports on: its status settles that entry, so it is not
    // served again. System logs carry id 0 and no status.
    (int, JToken) ReceiveLog(JObject company, JObject log)
    {
        ((JArray)company["logs"]).Add(log);
        long.TryParse(log["id"]?.ToString(), out long id);
        JObject entry = company["queue"].OfType<JObject>().FirstOrDefault(e => id != 0 && (long?)e["id"] == id);
        if (entry != null && !string.IsNullOrEmpty((string)log["status"]))
        {
            entry["status"] = log["status"];
            entry["result"] = log["result"];
            entry["resultIsBase64"] = log["isBase64"];
        }
        foreach (JObject line in (log["logEntries"] ?? log["companyLogEntries"])?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            Trace?.Invoke($"  [{line["eventID"]}] {line["level"]}: {((bool?)line["isBase64"] == true ? Encoding.UTF8.GetString(Convert.FromBase64String((string)line["message"])) : line["message"])}");
        if (entry != null)
            Trace?.Invoke($"  queue entry {id}: {entry["status"]}");
        return (201, log);
    }

    JObject SyncPrinters(JObject company, JObject body)
    {
        var printers = (JArray)company["printers"];
        int added = 0, updated = 0, removed = 0;
        var rows = (body["printers"] as JArray)?.OfType<JObject>().ToList() ?? new List<JObject>();
        var sent = rows.Where(p => !Eq(p["id"], "SP.CLEANUP")).ToList();
        foreach (JObject printer in sent)
        {
            JObject known = printers.OfType<JObject>().FirstOrDefault(p => Eq(p["id"], printer["id"]));
            if (known == null)
            {
                JObject created = Cut(PrinterShape, printer);
                created["enabled"] = false;   // a new printer waits until someone enables it
                created["testPrinter"] = false;
                printers.Add(created);
                added++;
            }
            else
            {
                foreach (string field in WindowsPrinterFields)
                    if (printer[field] != null) known[field] = printer[field].DeepClone();
                updated++;
            }
        }
        // The cleanup row removes its service's printers the list no longer has; test printers
        // exist only in Business Central and stay.
        foreach (JObject cleanup in rows.Where(p => Eq(p["id"], "SP.CLEANUP")))
            foreach (JObject gone in printers.OfType<JObject>().Where(p => SameService(p["serviceCode"], cleanup["serviceCode"])
                         && (bool?)p["testPrinter"] != true && !sent.Any(s => Eq(s["id"], p["id"]))).ToList())
            {
                gone.Remove();
                foreach (JToken size in company["paperSizes"].Where(s => Eq(s["id"], gone["id"])).ToList()) size.Remove();
                removed++;
            }
        if (body["paperSizes"] is JArray sizes)
        {
            var sizePrinters = sizes.Select(s => (string)s["id"]).ToList();
            foreach (JToken old in company["paperSizes"].Where(s => sizePrinters.Any(id => Eq(s["id"], id))).ToList()) old.Remove();
            foreach (JObject size in sizes.OfType<JObject>()) ((JArray)company["paperSizes"]).Add(Cut(PaperSizeShape, size));
        }
        foreach (JObject status in (body["printerStatuses"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
        {
            JObject known = printers.OfType<JObject>().FirstOrDefault(p => Eq(p["id"], status["id"]));
            if (known == null) continue;
            known["online"] = status["online"]?.DeepClone() ?? false;
            known["status"] = status["status"]?.DeepClone() ?? "";
            updated++;
        }
        return new JObject { ["added"] = added, ["updated"] = updated, ["removed"] = removed };
    }

    JObject SyncJobs(JObject company, JObject body)
    {
        var jobs = (JArray)company["jobs"];
        int added = 0, updated = 0;
        foreach (JObject job in (body["jobs"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
        {
            JObject known = jobs.OfType<JObject>().FirstOrDefault(j => Eq(j["code"], job["code"]) && SameService(j["serviceCode"], job["serviceCode"]));
            if (known == null)
            {
                jobs.Add(Cut(JobShape, job));   // not scheduled and not enabled until set up
                added++;
            }
            else
            {
                foreach (string field in SyncedJobFields)
                    if (job[field] != null) known[field] = job[field].DeepClone();
                updated++;
            }
        }
        return new JObject { ["added"] = added, ["updated"] = updated };
    }

    int AddQueueEntry(JObject company, JObject fields)
    {
        JObject entry = Cut(QueueShape, fields);
        entry["id"] = ++_nextQueueId;
        entry["status"] = "Pending";
        ((JArray)company["queue"]).Add(entry);
        return _nextQueueId;
    }

    bool Authorized(string header)
    {
        if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return false;
        string pair;
        try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())); }
        catch (FormatException) { return false; }
        int colon = pair.IndexOf(':');
        return colon > 0 && Users.OfType<JObject>().Any(u => Eq(u["name"], pair.Substring(0, colon)) && (string)u["password"] == pair.Substring(colon + 1));
    }

    // A company with an environment is listed and found only under that environment's URLs.
    IEnumerable<JObject> CompaniesIn(string environment) =>
        Companies.OfType<JObject>().Where(c => string.IsNullOrEmpty((string)c["environment"]) || Eq(c["environment"], environment));

    JArray Table(string company, string table) => (JArray)(Company(company) ?? throw new ArgumentException("Unknown company " + company))[table];

    void Send(HttpListenerContext context, int status, JToken body)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
        HttpListenerResponse response = context.Response;
        response.StatusCode = status;
        response.ContentType = "application/json; charset=utf-8";
        response.Headers["OData-Version"] = "4.0";
        response.ContentLength64 = bytes.Length;
        response.OutputStream.Write(bytes, 0, bytes.Length);
        response.Close();
        Trace?.Invoke($"{context.Request.HttpMethod} {context.Request.Url.PathAndQuery} -> {status}");
    }

    // Compact JSON matters: the Client finds the code and message by fixed offsets from "code" and "message".
    static JObject Error(string code, string message) =>
        new() { ["error"] = new JObject { ["code"] = code, ["message"] = $"{message}  CorrelationId: {Guid.NewGuid()}." } };

    static JObject NoResource(HttpListenerRequest request) =>
        Error("BadRequest_NotFound", $"No HTTP resource was found that matches the request URI '{request.Url}'.");

    static JObject List(IEnumerable<JObject> rows) => new() { ["value"] = new JArray(rows) };

    // The template's fields in the template's types, taken from row (names matched ignoring case).
    static JObject Cut(JObject template, JObject row)
    {
        var result = new JObject();
        foreach (JProperty field in template.Properties())
        {
            JToken value = row?.GetValue(field.Name, StringComparison.OrdinalIgnoreCase);
            var fallback = (JValue)field.Value;
            if (value == null || value.Type == JTokenType.Null) result[field.Name] = fallback.DeepClone();
            else if (value.Type == fallback.Type) result[field.Name] = value.DeepClone();
            else
            {
                try { result[field.Name] = new JValue(Convert.ChangeType(((JValue)value).Value, fallback.Value.GetType(), System.Globalization.CultureInfo.InvariantCulture)); }
                catch (Exception) { result[field.Name] = fallback.DeepClone(); }
            }
        }
        return result;
    }

    static JObject Body(string text) =>
        (string.IsNullOrWhiteSpace(text) ? null : JsonConvert.DeserializeObject<JObject>(text, JsonSettings)) ?? throw new JsonReaderException("The body is empty.");

    static JObject Parse(string text) => JsonConvert.DeserializeObject<JObject>(text, JsonSettings);
    static JObject Shape(string text) => JObject.Parse(text);

    static bool Eq(JToken a, JToken b) => string.Equals(a?.ToString(), b?.ToString(), StringComparison.OrdinalIgnoreCase) && a != null && b != null;

    static bool SameService(JToken a, JToken b) => string.Equals(a?.ToString() ?? "", b?.ToString() ?? "", StringComparison.OrdinalIgnoreCase);
}
