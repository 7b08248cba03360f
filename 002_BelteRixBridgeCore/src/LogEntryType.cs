/*
 * Log severity levels, Debug through Error, with implicit values 0 to 3.
 */
namespace BelteRix.Bridge.Core
{
    public enum LogEntryType { Debug, Information, Warning, Error }
}
