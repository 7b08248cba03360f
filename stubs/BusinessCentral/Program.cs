// Stands in for Business Central's bridge API: the command line that runs the stand-in server.
//   mono BusinessCentral.exe <seed.json> [prefix]     (prefix defaults to http://127.0.0.1:7048/)
// It answers until Ctrl+C or until its standard input closes.
namespace BusinessCentral;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 1 || args[0] == "-h" || args[0] == "--help")
        {
            Console.Error.WriteLine("usage: mono BusinessCentral.exe <seed.json> [prefix]   (default prefix " + Server.DefaultPrefix + ")");
            return 2;
        }

        using var server = new Server(args[0], args.Length > 1 ? args[1] : Server.DefaultPrefix);
        server.Trace = line => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss ") + line);
        server.Start();
        Console.WriteLine($"Business Central stand-in answering on {server.Prefix} for {server.Companies.Count} companies; Ctrl+C or end of input stops it.");

        var stop = new ManualResetEvent(false);
        Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
        new Thread(() =>
        {
            try { while (Console.In.ReadLine() != null) { } }
            catch (Exception) { }
            stop.Set();
        }) { IsBackground = true }.Start();

        stop.WaitOne();
        Console.WriteLine("Business Central stand-in stopped.");
        return 0;
    }
}
