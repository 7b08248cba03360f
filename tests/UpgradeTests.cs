using System.Diagnostics;
using BelteRix.Bridge.Upgrader;

namespace BelteRix.Tests;

public class UpgradeTests : IDisposable
{
    // UpgradeCheck compares the Bridge beside this assembly with the one in the parent folder.
    private readonly string _master = Path.Combine(Directory.GetParent(AppContext.BaseDirectory.TrimEnd('/')).FullName, "BelteRix Bridge.exe");
    private readonly string _here = AppContext.BaseDirectory;

    public void Dispose()
    {
        File.Delete(_master);
        new UpgradeStateManager(_here).Clear();
    }

    [Fact]
    public void UpgradeCheck_SeesANewerInstallOnly_AndSkipsAFailedVersion()
    {
        File.Copy(Path.Combine(_here, "BelteRix Bridge.exe"), _master, true);
        Assert.False(new UpgradeCheck().IsUpgradeAvailable(out _));

        // Any assembly of a higher product version stands for a newer install.
        File.Copy(Path.Combine(_here, "Newtonsoft.Json.dll"), _master, true);
        var check = new UpgradeCheck();
        Assert.True(check.IsUpgradeAvailable(out string notes));
        Assert.Equal(string.Empty, notes);
        Assert.Equal(new Version(13, 0, 3), check.MasterVersion());

        new UpgradeStateManager(_here).Save(new UpgradeStatus { Version = "13.0.3", Status = UpgradeState.Failed });
        Assert.False(new UpgradeCheck().IsUpgradeAvailable(out notes));
        Assert.Equal("Version 13.0.3 previously failed.", notes);
    }
}
