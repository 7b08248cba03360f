/*
 * Component records for a setup row: services, printers and jobs, with each printer and job
 * holding a serviceCode string next to the Service record's own code.
 */
namespace BelteRix.Bridge.Core.API.Setup
{
    public class Service
    {
        public string odataetag { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string type { get; set; }
        /// <summary>
        /// Plain integers with no unit or range check here, so zero and negative values pass
        /// through unchanged.
        /// </summary>
        public int maxDataSize { get; set; }
        public int processingInterval { get; set; }
        public bool held { get; set; }
        public string direction { get; set; }
    }

    public class Printer
    {
        public string odataetag { get; set; }
        public string id { get; set; }
        public string serviceCode { get; set; }
        public string description { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Codebase is a free string here, unlike the PrinterCodebase enum of ZPL, PDF and SBPL, so
        /// any text is accepted.
        /// </summary>
        public string codebase { get; set; }
        public string payload { get; set; }
        public string paperSource { get; set; }
        public string paperKind { get; set; }
        public string units { get; set; }
        public int height { get; set; }
        public int width { get; set; }
        public bool enabled { get; set; }
        public bool landscape { get; set; }
        public bool online { get; set; }
        public string status { get; set; }
        public bool testPrinter { get; set; }
        public string defaultPaperSize { get; set; }
    }

    public class Job
    {
        public string odataetag { get; set; }
        public string code { get; set; }
        public string serviceCode { get; set; }
        public string direction { get; set; }
        public string name { get; set; }
        public int processingCodeunitID { get; set; }
        public string processingCodeunitName { get; set; }
        /// <summary>
        /// These three strings match the AssemblyName, ClassName and FileName properties declared
        /// on IPlugIn.
        /// </summary>
        public string assemblyName { get; set; }
        public string className { get; set; }
        public string fileName { get; set; }
        public bool recurringJob { get; set; }
        public int noOfSecondsBetweenRuns { get; set; }
        /// <summary>
        /// Seven independent day flags; nothing in this type requires any of them to be true.
        /// </summary>
        public bool runOnMondays { get; set; }
        public bool runOnTuesdays { get; set; }
        public bool runOnWednesdays { get; set; }
        public bool runOnThursdays { get; set; }
        public bool runOnFridays { get; set; }
        public bool runOnSaturdays { get; set; }
        public bool runOnSundays { get; set; }
        /// <summary>
        /// Times are kept as raw strings, with no parsing or validation in this type.
        /// </summary>
        public string startingTime { get; set; }
        public string endingTime { get; set; }
        public bool enabled { get; set; }
    }
}
