namespace BelteRix.Bridge.Core;

/// <summary>The kind of data to send to this printer setup</summary>
public enum PrinterCodebase { ZPL, PDF, SBPL }
