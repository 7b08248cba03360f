using System.Diagnostics;
using System.Text.RegularExpressions;

namespace BelteRix.Bridge.Core;

public static class WindowsServiceHelper
{
    // used by CLI CheckAndUpdate mechanism to install a service from a plugin directory
    public static int InstallService(string serviceName, string displayName, string binaryPath, out string errorData, string startType = "auto", string description = null, bool startAfterInstall = false)
    {
        if (string.IsNullOrWhiteSpace(serviceName))
        {
            errorData = "Service name is required";
            return -1;
        }
        if (string.IsNullOrWhiteSpace(binaryPath))
        {
            errorData = "Service path is required";
            return -1;
        }

        // sc.exe needs the space after each "name=" and a value after it, so each value is quoted
        // and escaped as one argument.
        var exitCode = RunScCommand(
            $"create \"{EscapeArgument(serviceName)}\" " +
            $"binPath= \"{EscapeArgument(binaryPath)}\" " +
            $"DisplayName= \"{EscapeArgument(displayName)}\" " +
            $"start= \"{EscapeArgument(startType)}\"",
            out errorData
        );
        // A failed create stops here, and errorData holds sc.exe's message for the caller.
        if (exitCode != 0)
            return exitCode;

        // create description attribute
        if (!string.IsNullOrWhiteSpace(description))
        {
            exitCode = RunScCommand(
                $"description \"{EscapeArgument(serviceName)}\" \"{EscapeArgument(description)}\"",
                out errorData
            );
            if (exitCode != 0)
                return exitCode;
        }

        // if we want to say start the service after install
        if (startAfterInstall)
        {
            exitCode = RunScCommand(
                $"start \"{EscapeArgument(serviceName)}\"",
                out errorData
            );

            // The result of start is returned, so a service that installed but did not start still
            // reports failure.
            return exitCode;
        }

        return exitCode;
    }

    // sme as above but uninstalls in case we are starting over with new service registration
    public static int UninstallService(string serviceName, out string errorData)
    {
        if (string.IsNullOrWhiteSpace(serviceName))
        {
            errorData = "Service name is required";
            return -1;
        }

        // The stop result is ignored because a service that is already stopped makes stop fail,
        // and the delete should still run.
        RunScCommand(
            $"stop \"{EscapeArgument(serviceName)}\"",
            out errorData
        );

        return RunScCommand($"delete \"{EscapeArgument(serviceName)}\"", out errorData);
    }

    // run a command with sc.exe to manage windows service (create, description, start)
    public static int RunScCommand(string arguments, out string errorData)
    {
        var psi = new ProcessStartInfo
        {
            FileName = "sc.exe",
            Arguments = arguments,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            CreateNoWindow = true,
        };

        errorData = string.Empty;

        using var process = Process.Start(psi);
        var result = process.StandardOutput.ReadToEnd();
        // Both streams are read to the end before waiting, and stderr is used unless it is empty,
        // then stdout is used instead.
        var errorResult = process.StandardError.ReadToEnd();
        process.WaitForExit();
        errorData = errorResult;
        if (errorData == string.Empty)
            errorData = result;

        return process.ExitCode;
    }

    // escape a value so it stays a single argument inside double quotes
    private static string EscapeArgument(string value)
    {
        // Null or empty input is returned as is, and the caller's quotes then make it an empty
        // argument.
        if (string.IsNullOrEmpty(value))
            return value;

        // Backslashes before a quote are doubled and the quote is escaped, so a\"b becomes a\\\"b.
        var escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
        // Trailing backslashes are doubled so they do not escape the closing quote the caller
        // adds.
        return Regex.Replace(escaped, @"(\\+)$", "$1$1");
    }
}
