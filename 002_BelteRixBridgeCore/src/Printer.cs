/*
 * Holds one printer's settings and state as plain properties, with a nested PaperSize type for the
 * paper formats it lists.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace BelteRix.Bridge.Core
{
    public class Printer
    {
        /// <summary>
        /// PaperSizes starts as an empty list, so callers can add sizes without a null check.
        /// </summary>
        public Printer() 
        {
            this.PaperSizes = new List<PaperSize>();
        }

        public string ID { get; set; }
        public string Name { get; set; }
        public string ServiceCode { get; set; }
        public string Description { get; set; }
        public PrinterCodebase Codebase { get; set; }
        public string Payload { get; set; }
        public string PaperSource { get; set; }
        public string PaperKind { get; set; }
        public string Units { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public bool Enabled { get; set; }
        public bool Landscape { get; set; }
        public bool Online { get; set; }
        public string Status { get; set; }
        public string DefaultPaperSize { get; set; }
        public bool TestPrinter { get; set; }

        public List<PaperSize> PaperSizes { get; set; }
        /// <summary>
        /// Each PaperSize keeps a free-text Dimensions value alongside its numeric Width and
        /// Height.
        /// </summary>
        public class PaperSize
        {
            public string ID {get; set; }
            public string Code { get; set; }
            public string Name { get; set; }
            public string Dimensions { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
    }
}
