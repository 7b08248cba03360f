/*
 * Upgrade states; None is the default, and ShouldSkipUpgrade acts only on Failed.
 */
namespace BelteRix.Bridge.Core
{
    public enum UpgradeState
    {
        None,
        InProgress,
        Failed,
        Completed,
    }
}
