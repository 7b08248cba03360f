/*
 * One shared fixture for the BusinessCentral collection. It starts a Business Central server on a
 * fixed local port, seeded from seed.json, and gives tests ready-made settings, queue entries, log
 * reads and a time-bounded Worker run. Because one instance serves every test class in the
 * collection, changes a test makes to the server's data stay visible to the tests that follow.
 */
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;

namespace BelteRix.Tests;

/// <summary>The Business Central stand-in, in-process, seeded from its own seed file.</summary>
public sealed class BusinessCentralFixture : IDisposable
{
    public const string Url = "http://127.0.0.1:7148/";
    public const string Standard = "CRONUS Standard";
    public const string Enhanced = "CRONUS Enhanced";

    /// <summary>
    /// Every test class in the collection reaches the same server through this property.
    /// </summary>
    public BusinessCentral.Server BC { get; } = new(Path.Combine(AppContext.BaseDirectory, "seed.json"), Url);

    public BusinessCentralFixture()
    {
        BC.Start();
        // The Worker's version check reads the install folder's Bridge, one folder up.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "BelteRix Bridge.exe"), Path.Combine(AppContext.BaseDirectory, "..", "BelteRix Bridge.exe"), true);
    }

    public void Dispose()
    {
        BC.Dispose();
        // Removes the copy the constructor placed in the parent folder.
        File.Delete(Path.Combine(AppContext.BaseDirectory, "..", "BelteRix Bridge.exe"));
    }

    /// <summary>Settings as the Manager saves them for a service of the stand-in.</summary>
    public Settings SettingsFor(string company, string service = "", string password = "Bridge-2025")
    {
        JObject c = BC.Company(company);
        // EnhancedMode follows from the service code alone: an empty code gives Standard mode, any
        // other code Enhanced.
        return new Settings
        {
            LoadedOkay = true, Server = Url, TenantID = "default", Environment = (string)c["environment"],
            CredentialType = CredentialType.Basic, Username = "BRIDGE", Password = password,
            CompanyID = (string)c["id"], CompanyName = (string)c["name"], ServiceCode = service,
            EnhancedMode = service.Length > 0, ServiceName = "BelteRix Bridge Test", LogName = "BelteRix Bridge Test"
        };
    }

    public int Queue(string company, string type, string code, string printer = "", string data = "", string service = "")
    {
        // Entries are stored with the ZPL codebase and plain data, not Base64. AddQueueEntry
        // returns the id that QueueStatus later takes.
        return BC.AddQueueEntry(company, JObject.FromObject(new { service, type, code, printer, codebase = "ZPL", filename = "test.zpl", userid = "TEST", dataisBase64 = false, data }));
    }

    /// <summary>Runs a Worker for the settings until the entries are settled (or 60 seconds pass).</summary>
    public Bridge.Worker RunWorker(Settings settings, params int[] entries)
    {
        Configuration.Settings = settings;
        // Null leaves the Worker to choose its service from the settings, which the Enhanced-mode
        // test then checks.
        Configuration.Service = null;
        var worker = new Bridge.Worker(NullLogger<Bridge.Worker>.Instance);
        using var cts = new CancellationTokenSource();
        worker.StartAsync(cts.Token).Wait();
        // Polls every 100 ms up to 600 times, about 60 seconds, and stops early once no given
        // entry is Pending. With no ids the loop does not wait at all.
        for (int i = 0; i < 600 && entries.Any(id => BC.QueueStatus(id) == "Pending"); i++)
            Thread.Sleep(100);
        worker.StopAsync(CancellationToken.None).Wait();
        return worker;
    }

    public JObject[] LogEntries(string company)
    {
        // Reads under the server's SyncRoot. Each log object holds either logEntries or
        // companyLogEntries, and all their entries are flattened into one array.
        lock (BC.SyncRoot)
            return BC.Logs(company).SelectMany(l => (l["logEntries"] ?? l["companyLogEntries"]).OfType<JObject>()).ToArray();
    }
}

[CollectionDefinition("BusinessCentral")]
public class BusinessCentralCollection : ICollectionFixture<BusinessCentralFixture>
{
}
