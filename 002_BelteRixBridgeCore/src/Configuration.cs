namespace BelteRix.Bridge.Core;

/// <summary>
/// This class holds the configuration settings for the peltaNo Bridge.
/// It loads the configuration from the Configuration file.
/// It's available globally within the peltaNo Bridge application.
/// </summary>
public static class Configuration
{
    /// <summary>
    /// This property specifies whether enhanced mode is enabled for the peltaNo Bridge application.
    /// Enhanced mode unlocks additional features and functionality.
    /// </summary>
    public static bool EnhancedMode { get; set; }

    /// <summary>
    /// Property - The Started Date and Time peltaNo bridge.
    /// </summary>
    public static DateTime StartedDateTime { get; set; }

    /// <summary>
    /// object - The Settings settings.
    /// </summary>
    public static Settings? Settings { get; set; }

    /// <summary>
    /// object - The Service settings.
    /// </summary>
    public static Service? Service { get; set; }
}
