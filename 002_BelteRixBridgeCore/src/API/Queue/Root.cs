/*
 * Wrapper pairing a context string with an array of queue entries.
 */
namespace BelteRix.Bridge.Core.API.Queue;
public class Root
{
    public string odatacontext { get; set; }
    public Value[] value { get; set; }
}
