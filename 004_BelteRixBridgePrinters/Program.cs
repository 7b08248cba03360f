using BelteRix.Bridge.Core;

namespace BelteRix.Bridge.Printers
{
    /// <summary>
    /// Run by the Manager as SYSTEM, so it sees the machine's printers: writes their payloads to
    /// Printers.json in the common application data folder, where the Manager reads them back.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BelteRix Bridge");
            Directory.CreateDirectory(folder);

            var payloads = new PrinterPayloadService().BuildPayloadsForAllInstalledPrinters();
            File.WriteAllText(Path.Combine(folder, "Printers.json"), System.Text.Json.JsonSerializer.Serialize(payloads));
        }
    }
}
