/*
 * End-to-end checks of the Bridge against the in-process Business Central server that the
 * BusinessCentral collection fixture shares. Each test seeds queue entries or settings through the
 * fixture, then drives either the Worker or a Client. It then reads the server's stored records
 * back to see how entries were settled and what was written. Several tests set the static
 * Configuration.Settings and Configuration.Service, directly or through RunWorker, so they depend
 * on the assembly running its tests one at a time.
 */
namespace BelteRix.Tests;

[Collection("BusinessCentral")]
public class BridgeTests(BusinessCentralFixture fixture)
{
    [Fact]
    public void Worker_SettlesPrintEntries_PrintedOnTestPrinter_ErrorForUnknownPrinterOrErrorData()
    {
        // Three Print entries for the Standard company: valid ZPL on TEST_PRINTER, ZPL on a queue
        // name expected not to exist, and data that begins with "Error:". Only the first is
        // expected to end as Printed.
        int test = fixture.Queue(BusinessCentralFixture.Standard, "Print", "", "TEST_PRINTER", "^XA^FDtest^FS^XZ");
        int unknown = fixture.Queue(BusinessCentralFixture.Standard, "Print", "", "NO_SUCH_PRINTER", "^XA^XZ");
        int error = fixture.Queue(BusinessCentralFixture.Standard, "Print", "", "TEST_PRINTER", "Error: no label");

        // RunWorker returns once none of the three ids is still Pending on the server, or when its
        // polling limit runs out.
        fixture.RunWorker(fixture.SettingsFor(BusinessCentralFixture.Standard), test, unknown, error);

        Assert.Equal("Printed", fixture.BC.QueueStatus(test));
        Assert.Equal("Error", fixture.BC.QueueStatus(unknown));
        Assert.Equal("Error", fixture.BC.QueueStatus(error));
        // Started, executing, version checked, printers synchronised and stopping, as system logs.
        int[] events = fixture.LogEntries(BusinessCentralFixture.Standard).Select(e => (int)e["eventID"]).ToArray();
        // Assert.Subset only needs these ids to appear somewhere among the logged ones. Order and
        // extra ids do not matter, and turning both sides into sets drops repeated ids.
        Assert.Subset(new HashSet<int>(events), new HashSet<int> { 103, 203, 208, 211, 205, 307 });
    }

    [Fact]
    public void Worker_EnhancedModePicksItsService_ReloadConfigComplete_UnknownSystemCodeError()
    {
        // In Enhanced mode entries are queued by service code. Both System entries belong to
        // PRINT, which is also the service the Worker is given below.
        int reload = fixture.Queue(BusinessCentralFixture.Enhanced, "System", "RELOAD.CONFIG", service: "PRINT");
        int unknown = fixture.Queue(BusinessCentralFixture.Enhanced, "System", "NO.SUCH.JOB", service: "PRINT");

        fixture.RunWorker(fixture.SettingsFor(BusinessCentralFixture.Enhanced, "PRINT"), reload, unknown);

        // RunWorker sets Configuration.Service to null before starting, so these values show the
        // Worker chose PRINT itself and recorded its queue type as Print.
        Assert.Equal("PRINT", Configuration.Service.Code);
        Assert.Equal(QueueType.Print, Configuration.Service.Type);
        Assert.Equal("Complete", fixture.BC.QueueStatus(reload));
        Assert.Equal("Error", fixture.BC.QueueStatus(unknown));
    }

    [Fact]
    public void TestConnection_WrongPassword_IsASecurityFailureWithBusinessCentralsMessage()
    {
        // Only the password differs from working settings, so any failure here comes from the
        // credentials being refused.
        var client = new Client(fixture.SettingsFor(BusinessCentralFixture.Standard, password: "wrong"));

        Assert.False(client.TestConnection());
        Assert.Equal(ResultCode.SecurityFailure, client.Result.Code);
        // The phrase is matched as a substring, so the message may carry other text around the
        // server's wording.
        Assert.Contains("rejected the client credentials", client.Result.Message);
    }

    [Fact]
    public void TestConnection_EnhancedWithoutACompany_AsksForOneAndLeavesNoneSelected()
    {
        Settings settings = fixture.SettingsFor(BusinessCentralFixture.Enhanced, "PRINT");
        // Clearing CompanyID leaves an Enhanced setup that can log in but has no company to work
        // in.
        settings.CompanyID = null;

        var client = new Client(settings);
        Assert.False(client.TestConnection());
        // The code stays Connected even though TestConnection returns false: the login worked and
        // only the company choice is missing.
        Assert.Equal(ResultCode.Connected, client.Result.Code);
        Assert.Contains("no company has been selected", client.Result.Message);
        // The client does not pick a company by itself, so CompanyID is still null or empty after
        // the call.
        Assert.True(string.IsNullOrEmpty(settings.CompanyID));
    }

    [Fact]
    public void Synchronise_CutsLongValuesBeforeTheyAreQuoted()
    {
        // Settings for the LONG service of the Enhanced company; the printer and job below carry
        // the same service code.
        var client = new Client(fixture.SettingsFor(BusinessCentralFixture.Enhanced, "LONG"));
        // 300 characters, 50 more than the 250 the server is expected to keep.
        string text = new string('x', 300);

        Assert.True(client.SynchronisePrinters(new List<Printer> { new Printer { ID = "LONG-1", ServiceCode = "LONG", Name = "Long", Description = text } }));
        Assert.True(client.SynchroniseJobs(new List<Job> { new Job { Code = "LONG.JOB", ServiceCode = "LONG", Name = text } }));

        // Both the printer description and the job name are stored as exactly their first 250
        // characters.
        Assert.Equal(text.Substring(0, 250), (string)fixture.BC.Printers(BusinessCentralFixture.Enhanced).Single(p => (string)p["id"] == "LONG-1")["description"]);
        Assert.Equal(text.Substring(0, 250), (string)fixture.BC.Jobs(BusinessCentralFixture.Enhanced).Single(j => (string)j["code"] == "LONG.JOB")["name"]);
    }

    [Fact]
    public void GetJobs_TurnsBusinessCentralsScheduleIntoTheJobs()
    {
        var client = new Client(fixture.SettingsFor(BusinessCentralFixture.Enhanced, "JOBIN"));
        // Jobs is read straight after TestConnection, with no separate load call in between.
        Assert.True(client.TestConnection());

        Job inbound = client.Jobs.Single(j => j.Code == "FILE.IN");
        Assert.Equal(JobDirection.Inbound, inbound.Direction);
        Assert.True(inbound.RecurringJob && inbound.RunOnMondays && inbound.RunOnSundays);
        Assert.Equal(30, inbound.NoOfSecondsBetweenRuns);
        // An unset starting time is expected as TimeSpan.MinValue rather than a zero TimeSpan.
        Assert.Equal(TimeSpan.MinValue, inbound.StartingTime);
        // A recurring job that has not run yet is due now, so its next run lies within the last
        // five seconds.
        Assert.InRange(inbound.NextRunDateTime, DateTime.Now.AddSeconds(-5), DateTime.Now);
        // FILE.OUT gets DateTime.MaxValue, the value CoreRulesTests expects for a job that does
        // not recur or has no weekday enabled.
        Assert.Equal(DateTime.MaxValue, client.Jobs.Single(j => j.Code == "FILE.OUT").NextRunDateTime);
    }

    [Fact]
    public void SendJobLogs_SendsJsonThatSettlesTheEntryWithItsStatusAndLastMessage()
    {
        // The static configuration is put in Standard mode with an empty service code before the
        // client is built and the log is sent.
        Configuration.Settings = fixture.SettingsFor(BusinessCentralFixture.Standard);
        Configuration.Service = new Service { Code = "" };
        var client = new Client(Configuration.Settings);
        Assert.True(client.TestConnection());
        int entry = fixture.Queue(BusinessCentralFixture.Standard, "Print", "", "TEST_PRINTER", "^XA^XZ");
        var log = new LogEntries(Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance);
        // The information entry is expected to reach the server as a log row. The error added
        // after it, being the last message, becomes the entry's result.
        log.Add(new LogEntry { EventId = 302, Message = "Label \"A\" sent", Type = LogEntryType.Information });
        log.AddError(303, "Printer \"X\" not found");

        // SendJobLogs settles the queue entry from the collected log; here the log holds an error
        // entry, and the entry is expected to end as Error.
        client.SendJobLogs(log, entry, QueueType.Print, false, true);

        Assert.Equal("Error", fixture.BC.QueueStatus(entry));
        Assert.Contains(fixture.LogEntries(BusinessCentralFixture.Standard), e => (string)e["message"] == "Label \"A\" sent");
        // The result field holds the last message Base64-encoded, quotes included, not the plain
        // text.
        Assert.Equal(Support.ConvertToBase64("Printer \"X\" not found"), (string)fixture.BC.QueueEntry(entry)["result"]);
        // Sending empties the collection, so the same LogEntries object can be reused for the next
        // entry.
        Assert.Empty(log.Logs());
    }
}
