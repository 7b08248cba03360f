/*
 * One queue entry: a numeric id, the service, type, code and printer strings, and a data string
 * with a dataisBase64 flag carried beside it.
 */
namespace BelteRix.Bridge.Core.API.Queue;
public class Value
{
    public string odataetag { get; set; }
    public int id { get; set; }
    public string service { get; set; }
    public string type { get; set; }
    public string code { get; set; }
    public string printer { get; set; }
    public string codebase { get; set; }
    public string filename { get; set; }
    public string userid { get; set; }
    public bool dataisBase64 { get; set; }
    public string data { get; set; }
}
