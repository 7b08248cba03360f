namespace BelteRix.Bridge.Core;

/// <summary>Direction of the integration job</summary>
public enum JobDirection { Outbound, Inbound }
