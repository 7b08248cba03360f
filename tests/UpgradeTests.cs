/*
 * Tests the upgrade check and the upgrader against real files on disk. The first test puts a copy
 * of the bundled Bridge, then an assembly with a higher product version, at the parent-folder path
 * the check reads. It then saves a failed record in the output folder to see that version skipped.
 * The second test builds a temporary install with a service subfolder and runs the upgrader, first
 * without and then with an installed service.
 */
using System.Diagnostics;
using Upgrader = BelteRix.Bridge.Upgrader.Program;

namespace BelteRix.Tests;

public class UpgradeTests : IDisposable
{
    // UpgradeCheck compares the Bridge beside this assembly with the one in the parent folder.
    private readonly string _master = Path.Combine(Directory.GetParent(AppContext.BaseDirectory.TrimEnd('/')).FullName, "BelteRix Bridge.exe");
    private readonly string _here = AppContext.BaseDirectory;

    /// <summary>
    /// xUnit calls this after each test, so the parent-folder copy and the failed record from the
    /// first test do not leak into the next.
    /// </summary>
    public void Dispose()
    {
        File.Delete(_master);
        new UpgradeStateManager(_here).Clear();
    }

    [Fact]
    public void UpgradeCheck_SeesANewerInstallOnly_AndSkipsAFailedVersion()
    {
        // The same file in both places gives equal versions, so no upgrade is offered.
        File.Copy(Path.Combine(_here, "BelteRix Bridge.exe"), _master, true);
        Assert.False(new UpgradeCheck().IsUpgradeAvailable(out _));

        // Any assembly of a higher product version stands for a newer install.
        File.Copy(Path.Combine(_here, "Newtonsoft.Json.dll"), _master, true);
        var check = new UpgradeCheck();
        Assert.True(check.IsUpgradeAvailable(out string notes));
        Assert.Equal(string.Empty, notes);
        // The version comes from the parent file's product version, here 13.0.3 from the copied
        // assembly.
        Assert.Equal(new Version(13, 0, 3), check.MasterVersion());

        // A Failed record matching the master version makes the check decline and explain why in
        // the notes.
        new UpgradeStateManager(_here).Save(new UpgradeStatus { Version = "13.0.3", Status = UpgradeState.Failed });
        Assert.False(new UpgradeCheck().IsUpgradeAvailable(out notes));
        Assert.Equal("Version 13.0.3 previously failed.", notes);
    }

    [Fact]
    public void Upgrader_CopiesTheInstallKeepsTheServiceSettingsAndClearsTheState_AFailureIsRecorded()
    {
        string install = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        string service = Directory.CreateDirectory(Path.Combine(install, "SVC")).FullName;
        File.Copy(Path.Combine(_here, "BelteRix Bridge.exe"), Path.Combine(install, "BelteRix Bridge.exe"));
        foreach (string name in new[] { "securesettings.json", "defaultsecuresettings.json", "BelteRix Bridge Manager.exe" })
            File.WriteAllText(Path.Combine(install, name), "install");
        File.WriteAllText(Path.Combine(service, "securesettings.json"), "service");
        var state = new UpgradeStateManager(service);
        // The InProgress record lets the test see the failed run rewrite it as Failed with an
        // attempt count of 1.
        state.Save(new UpgradeStatus { Version = "2.0.0", Status = UpgradeState.InProgress });

        // The service control stand-in (sc.exe beside the programs) keeps its services in a folder of the test's own.
        Environment.SetEnvironmentVariable("BELTERIX_SERVICE_STATE_DIR", Path.Combine(install, "services"));
        // The install folder is put first on PATH so its service tool is found before any other.
        Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(Path.Combine(_here, "..", "..", "..", "install")) + ":" + Environment.GetEnvironmentVariable("PATH"));

        Assert.False(Upgrader.Upgrade(install, service, "BelteRix Bridge Not Installed"));
        UpgradeStatus failed = state.Load();
        Assert.Equal((UpgradeState.Failed, "2.0.0", 1), (failed.Status, failed.Version, failed.AttemptCount));

        // Zero means the service was installed; the error text becomes the next assertion's
        // message.
        Assert.Equal(0, WindowsServiceHelper.InstallService("BelteRix Bridge SVC", "BelteRix Bridge SVC", service + "\\BelteRix Bridge.exe", out string error));
        Assert.True(Upgrader.Upgrade(install, service, "BelteRix Bridge SVC"), error);
        Assert.True(File.Exists(Path.Combine(service, "BelteRix Bridge.exe")));
        // The service's own settings survive, while the install's default settings and manager
        // program are not carried over.
        Assert.Equal("service", File.ReadAllText(Path.Combine(service, "securesettings.json")));
        Assert.False(File.Exists(Path.Combine(service, "defaultsecuresettings.json")));
        Assert.False(File.Exists(Path.Combine(service, "BelteRix Bridge Manager.exe")));
        Assert.Equal(UpgradeState.None, state.Load().Status);

        WindowsServiceHelper.UninstallService("BelteRix Bridge SVC", out _);
        Directory.Delete(install, true);
    }
}
