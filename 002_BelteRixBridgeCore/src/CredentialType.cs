/*
 * Authentication schemes with fixed values: Basic 0, Windows 1, OAuth2 2.
 */
namespace BelteRix.Bridge.Core
{
    public enum CredentialType
    {
        Basic = 0,
        Windows = 1,
        OAuth2 = 2,
    }
}
