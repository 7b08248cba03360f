/*
 * Wrapper pairing a context string with an array of setup rows.
 */
namespace BelteRix.Bridge.Core.API.Setup
{
    public class Root
    {
        public string odatacontext { get; set; }
        public Value[] value { get; set; }
    }
}
