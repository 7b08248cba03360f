/*
 * Queue entry kinds; the values are explicit, so System is 9, not 2.
 */
namespace BelteRix.Bridge.Core
{
    public enum QueueType
    {
        Print = 0,
        Job = 1,
        System = 9,
    }
}
