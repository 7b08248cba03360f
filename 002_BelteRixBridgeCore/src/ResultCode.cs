/*
 * Numbered outcome codes; Unknown is 0 and so is the default, and Exception stands apart at 99,
 * well after Configured at 7.
 */
using System;

namespace BelteRix.Bridge.Core
{
    public enum ResultCode
    {
        Unknown = 0,
        NotConfigured = 1,
        SecurityFailure = 2,
        ConnectionFailure = 3,
        CompanyFailure = 4,
        ConfigurationFailure = 5,
        Connected = 6,
        Configured = 7,
        Exception = 99,
    }
}
