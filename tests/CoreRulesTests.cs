/*
 * Unit checks of Core rules that need no server. They cover scheduling by SetNextRunDateTime,
 * settings files that are encrypted on first load, ClientResult's default messages, and debug
 * filtering in PrepareLogs. They also cover SqlClient logging a bad connection string and the rule
 * for skipping an upgrade. Some tests assign the static Configuration.Settings or
 * Configuration.Service, which is why the attribute below turns off parallel runs for the whole
 * assembly.
 */
using Microsoft.Extensions.Logging.Abstractions;

// The Core keeps its settings in static members, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelteRix.Tests;

public class CoreRulesTests
{
    [Fact]
    public void NextRunDateTime_FollowsRecurrenceWeekdaysAndStartingTime()
    {
        var once = new Job { RecurringJob = false };
        // A job that does not recur gets DateTime.MaxValue as its next run.
        Assert.Equal(DateTime.MaxValue, once.SetNextRunDateTime(true));

        // Only tomorrow's weekday is enabled, so the run moves to tomorrow at the starting time.
        DateTime tomorrow = DateTime.Now.AddDays(1);
        var weekly = new Job { RecurringJob = true, NoOfSecondsBetweenRuns = 60, StartingTime = new TimeSpan(8, 30, 0), EndingTime = new TimeSpan(17, 0, 0) };
        // Builds the property name from the weekday, e.g. Tuesday gives RunOnTuesdays, so exactly
        // tomorrow's day is enabled whichever day the test runs.
        typeof(Job).GetProperty("RunOn" + tomorrow.DayOfWeek + "s").SetValue(weekly, true);
        // Today is not enabled, so the expected result is tomorrow's date plus 8:30, the starting
        // time, and not now plus 60 seconds.
        Assert.Equal(tomorrow.Date.AddHours(8).AddMinutes(30), weekly.SetNextRunDateTime(false));

        var noDays = new Job { RecurringJob = true, NoOfSecondsBetweenRuns = 60 };
        // With no weekday enabled there is no day to run on, so the job gets DateTime.MaxValue.
        Assert.Equal(DateTime.MaxValue, noDays.SetNextRunDateTime(false));

        // An unset ending time (zero) does not end the day, and today's run waits for the starting time.
        var today = new Job { RecurringJob = true, NoOfSecondsBetweenRuns = 30 };
        typeof(Job).GetProperty("RunOn" + DateTime.Now.DayOfWeek + "s").SetValue(today, true);
        // The result is computed before the bounds are read, so now plus 30 seconds can fall up to
        // one second behind the later Now+30, hence the 29-second lower bound.
        Assert.InRange(today.SetNextRunDateTime(false), DateTime.Now.AddSeconds(29), DateTime.Now.AddSeconds(30));
        today.StartingTime = new TimeSpan(23, 59, 59);
        // 23:59:59 is still ahead today, so the run waits for it and the next run is today at that
        // time.
        Assert.Equal(DateTime.Today.Add(today.StartingTime), today.SetNextRunDateTime(true));
    }

    [Fact]
    public void NextRunDateTime_ZeroSecondsBecomesOne()
    {
        var job = new Job
        {
            RecurringJob = true, NoOfSecondsBetweenRuns = 0, EndingTime = new TimeSpan(23, 59, 59),
            RunOnMondays = true, RunOnTuesdays = true, RunOnWednesdays = true, RunOnThursdays = true,
            RunOnFridays = true, RunOnSaturdays = true, RunOnSundays = true
        };
        DateTime before = DateTime.Now;
        // Example: NoOfSecondsBetweenRuns of zero is raised to one and stored back on the job, so
        // the run is now plus one second.
        DateTime next = job.SetNextRunDateTime(false);

        Assert.Equal(1, job.NoOfSecondsBetweenRuns);
        // before is read ahead of the call, so the result lies between before plus one second and
        // the current time plus one second.
        Assert.InRange(next, before.AddSeconds(1), DateTime.Now.AddSeconds(1));
    }

    [Fact]
    public void SecureSettings_PlainFileIsEncryptedAndReadBack_CorruptFileFails()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        string file = Path.Combine(dir, "securesettings.json");
        // Starts from the shipped default file with a server address and Enhanced mode written in,
        // saved as plain unencrypted JSON.
        string plain = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "defaultsecuresettings.json"))
            .Replace("\"Server\": \"\"", "\"Server\": \"http://127.0.0.1:7048/\"").Replace("\"EnhancedMode\": false", "\"EnhancedMode\": true");
        File.WriteAllText(file, plain);

        var security = new Security();
        // Loading a plain file also rewrites it in encrypted form, which the checks after it
        // depend on.
        Settings first = security.LoadSecureSettings(dir);
        Assert.True(first.LoadedOkay);
        Assert.Equal("http://127.0.0.1:7048/", first.Server);
        Assert.True(first.EnhancedMode);
        Assert.Equal(CredentialType.Basic, first.CredentialType);

        string stored = File.ReadAllText(file);
        // The field name no longer appears in the stored file, yet decrypting that text gives the
        // address back.
        Assert.DoesNotContain("Server", stored);
        Assert.Contains("127.0.0.1:7048", security.Decrypt(stored));
        // A second load reads the now encrypted file and gives the same server.
        Assert.Equal(first.Server, security.LoadSecureSettings(dir).Server);

        File.WriteAllText(file, "not settings");
        // Text that is neither settings JSON nor decryptable gives LoadedOkay false rather than an
        // exception.
        Assert.False(security.LoadSecureSettings(dir).LoadedOkay);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void ClientResult_DefaultMessageOnlyWhenEmpty()
    {
        var result = new ClientResult();
        // Set returns false here, and the empty message is replaced by the default text for the
        // NotConfigured code.
        Assert.False(result.Set(ResultCode.NotConfigured, string.Empty, false));
        Assert.Equal("The Business Central Bridge is not yet configured.", result.Message);
        Assert.Equal("Not Configured", result.ResultText);

        // A non-empty message is kept as given, while ResultText follows the new code.
        result.Set(ResultCode.SecurityFailure, "denied", true);
        Assert.Equal("denied", result.Message);
        Assert.Equal("Security Error", result.ResultText);
    }

    [Fact]
    public void PrepareLogs_LeavesOutDebugUnlessLogDebug()
    {
        var log = new LogEntries(NullLogger.Instance);
        log.AddDebug(1, "debug");
        log.AddInformation(2, "info");

        Configuration.Settings = new Settings { LogDebug = false };
        // PrepareLogs reads the static Configuration.Settings, so the flag is switched by
        // replacing the settings object between calls.
        Assert.Equal(new[] { 2 }, log.PrepareLogs().Select(x => x.EventId));

        Configuration.Settings = new Settings { LogDebug = true };
        // With LogDebug on, both the debug and the information entry pass.
        Assert.Equal(2, log.PrepareLogs().Count);
    }

    [Fact]
    public void SqlClient_AMalformedConnectionStringIsLogged_AndTheClientStillDisposes()
    {
        // A plug-in uses it inside a running service.
        Configuration.Service = new Service { Code = "JOBIN" };
        var log = new LogEntries(NullLogger.Instance);
        // The connection string cannot be parsed. The constructor records this in the log instead
        // of throwing, and leaves IsConnected false.
        var sql = new SqlClient("not a connection string", log, "SQL");
        Assert.False(sql.IsConnected);

        sql.Dispose();
        // Dispose completes without throwing, and the log then holds exactly these two ids in this
        // order.
        Assert.Equal(new[] { 701, 703 }, log.Logs().Select(e => e.EventId));
    }

    [Fact]
    public void ShouldSkipUpgrade_OnlyForARecordedFailureOfThatVersion()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        var state = new UpgradeStateManager(dir);
        // With no state saved in the folder yet, no version is skipped.
        Assert.False(state.ShouldSkipUpgrade("2.0.0.0"));

        state.Save(new UpgradeStatus { Version = "2.0.0.0", Status = UpgradeState.Failed, AttemptCount = 1 });
        Assert.True(state.ShouldSkipUpgrade("2.0.0.0"));
        Assert.False(state.ShouldSkipUpgrade("2.1.0.0"));

        // Saving InProgress for the same version replaces the failure, so the version is no longer
        // skipped.
        state.Save(new UpgradeStatus { Version = "2.0.0.0", Status = UpgradeState.InProgress });
        Assert.False(state.ShouldSkipUpgrade("2.0.0.0"));
        Directory.Delete(dir, true);
    }
}
