/*
 * Checks the Bridge's job plug-in path against the shared Business Central server. It covers job
 * synchronisation, the inbound job loop, outbound queue entries run by the Worker, and plug-in
 * discovery. StartService first loads the client's service and that service's jobs into the static
 * Configuration, which InboundJob and SynchroniseJobs then work from. The inbound test moves files
 * in an inbox folder beside the test binaries. The jobs found are FILE.IN and FILE.OUT from the
 * sample plug-in assembly.
 */
using BelteRix.Bridge;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;

namespace BelteRix.Tests;

[Collection("BusinessCentral")]
public class JobTests
{
    private readonly BusinessCentralFixture _fixture;
    private readonly LogEntries _log = new(NullLogger.Instance);
    /// <summary>
    /// Passed to InboundJob as its second log; the inbound test checks its entries by id.
    /// </summary>
    private readonly LogEntries _systemLog = new(NullLogger.Instance);
    private readonly string _inbox = Path.Combine(AppContext.BaseDirectory, "inbox");

    public JobTests(BusinessCentralFixture fixture)
    {
        _fixture = fixture;
    }

    private Client StartService(string code)
    {
        // Enhanced settings for the given service code; TestConnection must succeed before
        // ServiceObjects and Jobs are read below.
        Configuration.Settings = _fixture.SettingsFor(BusinessCentralFixture.Enhanced, code);
        var client = new Client(Configuration.Settings);
        Assert.True(client.TestConnection());
        // Configuration.Service becomes the client's object for that code, and only that service's
        // jobs are added to it. Single fails if the code is missing or appears twice.
        Configuration.Service = client.ServiceObjects.Single(s => s.Key == code).Value;
        Configuration.Service.Jobs.AddRange(client.Jobs.Where(j => j.ServiceCode == code));
        return client;
    }

    [Fact]
    public void SynchroniseJobs_OffersThePlugInsOfTheServiceDirection_KeepsBusinessCentralsEnabledFlag()
    {
        Client client = StartService("JOBIN");
        JObject held = _fixture.BC.Jobs(BusinessCentralFixture.Enhanced).OfType<JObject>().Single(j => (string)j["code"] == "FILE.IN");
        // The server's FILE.IN record is switched off under SyncRoot to show that synchronisation
        // keeps the server's flag. The test turns it back on at the end because later tests share
        // the fixture's data.
        lock (_fixture.BC.SyncRoot) held["enabled"] = false;

        // Execute returns a task, and .Result blocks until the job list is built.
        List<Job> jobs = new SynchroniseJobs().Execute(client).Result;

        Job job = Assert.Single(jobs);
        Assert.Equal(("FILE.IN", "FileInbound", "BelteRix.Bridge.SamplePlugIn.dll"), (job.Code, job.ClassName, job.FileName));
        Assert.False(job.Enabled);
        // The server's schedule value is left at 30 by the synchronisation.
        Assert.Equal(30, (int)held["noOfSecondsBetweenRuns"]);
        lock (_fixture.BC.SyncRoot) held["enabled"] = true;
    }

    [Fact]
    public void InboundJob_ADueJobRunsItsPlugInAndIsRescheduled_AHeldServiceRunsNone()
    {
        Client client = StartService("JOBIN");
        Directory.CreateDirectory(_inbox);
        File.WriteAllText(Path.Combine(_inbox, "order.txt"), "order 1");
        var inbound = new InboundJob(_log, _systemLog, client);
        // After LoadJobs the static service holds exactly one job, which Single below requires.
        inbound.LoadJobs();
        Job job = Configuration.Service.Jobs.Single();

        // While the service is Held, Process runs no job, so the inbox file stays where it is.
        Configuration.Service.Held = true;
        inbound.Process();
        Assert.True(File.Exists(Path.Combine(_inbox, "order.txt")));

        Configuration.Service.Held = false;
        // Once released, the due job moves the file into done and queues it on the server as a
        // FILE.OUT entry for JOBOUT.
        inbound.Process();
        Assert.True(File.Exists(Path.Combine(_inbox, "done", "order.txt")));
        Assert.Contains(_fixture.BC.Queue(BusinessCentralFixture.Enhanced).OfType<JObject>(), e => (string)e["filename"] == "order.txt" && (string)e["code"] == "FILE.OUT" && (string)e["service"] == "JOBOUT");
        // The job is rescheduled about 30 seconds ahead, matching FILE.IN's interval.
        Assert.InRange(job.NextRunDateTime, DateTime.Now.AddSeconds(25), DateTime.Now.AddSeconds(30));
        // The system log holds exactly these four ids, in this order, from the two Process calls.
        Assert.Equal(new[] { 400, 403, 406, 408 }, _systemLog.Logs().Select(e => e.EventId));

        // A next run time of MinValue means no further run.
        job.NextRunDateTime = DateTime.MinValue;
        File.WriteAllText(Path.Combine(_inbox, "order2.txt"), "order 2");
        // The job does not run, so order2.txt stays in the inbox.
        inbound.Process();
        Assert.True(File.Exists(Path.Combine(_inbox, "order2.txt")));
        Directory.Delete(_inbox, true);
    }

    [Fact]
    public void Worker_OutboundEntryRunsThePlugInAndSettlesComplete_UnknownCodeSettlesError()
    {
        // The data is sent as Base64 with dataisBase64 set, and the plug-in writes the decoded
        // text to outbox/out.txt.
        int entry = _fixture.BC.AddQueueEntry(BusinessCentralFixture.Enhanced, JObject.FromObject(new { service = "JOBOUT", type = "Job", code = "FILE.OUT", filename = "out.txt", dataisBase64 = true, data = Support.ConvertToBase64("shipped") }));
        // No plug-in provides this code, so the Worker settles the entry as Error.
        int unknown = _fixture.BC.AddQueueEntry(BusinessCentralFixture.Enhanced, JObject.FromObject(new { service = "JOBOUT", type = "Job", code = "NO.SUCH.JOB", filename = "x.txt", data = "x" }));

        _fixture.RunWorker(_fixture.SettingsFor(BusinessCentralFixture.Enhanced, "JOBOUT"), entry, unknown);

        Assert.Equal("Complete", _fixture.BC.QueueStatus(entry));
        Assert.Equal("shipped", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "outbox", "out.txt")));
        Assert.Equal("Error", _fixture.BC.QueueStatus(unknown));
    }

    [Fact]
    public void PlugIns_OnlyPlugInFilesAreScanned_ObjectFactoryResolvesOrReturnsNull()
    {
        // Symbols beside a plug-in are not loaded as an assembly, nor is an abstract plug-in class created.
        string symbols = Path.Combine(AppContext.BaseDirectory, "BelteRix.Bridge.SamplePlugIn.pdb");
        // A text file with the plug-in's base name and a .pdb extension exists only while
        // Initialise runs, and is deleted straight after.
        File.WriteAllText(symbols, "not an assembly");
        var manager = new PlugInManager();
        manager.Initialise(string.Empty, false);
        File.Delete(symbols);
        // The test assembly's only plug-in class is abstract, so scanning that assembly finds
        // none.
        Assert.Empty(ObjectFactory.GetPlugInClasses(typeof(AbstractPlugIn).Assembly.Location));

        // Initialise found both jobs of the sample assembly, and both report the same file name.
        Assert.Equal(new[] { "FILE.IN", "FILE.OUT" }, manager.PlugIns.Select(p => p.JobCode).OrderBy(c => c));
        Assert.All(manager.PlugIns, p => Assert.Equal("BelteRix.Bridge.SamplePlugIn.dll", p.FileName));

        string folder = AppContext.BaseDirectory;
        // Create takes an assembly-qualified type name and a folder. It returns an instance for a
        // known class and null for an unknown class or an unknown assembly.
        Assert.IsAssignableFrom<IPlugIn>(ObjectFactory.Create("BelteRix.Bridge.SamplePlugIn.FileOutbound,BelteRix.Bridge.SamplePlugIn", folder));
        Assert.Null(ObjectFactory.Create("BelteRix.Bridge.SamplePlugIn.NoSuchJob,BelteRix.Bridge.SamplePlugIn", folder));
        Assert.Null(ObjectFactory.Create("Other.Job,NoSuchPlugIn", folder));
    }
}

/// <summary>
/// An abstract subclass of a real plug-in, placed in the test assembly for the scan check above.
/// </summary>
public abstract class AbstractPlugIn : BelteRix.Bridge.SamplePlugIn.FileOutbound
{
}
