namespace BelteRix.Bridge.Core;

/// <summary>
/// This class will return an object with the outcome of the Configuration() call.
/// Each call must have a call to Set() so the UI can be painted correctly
/// </summary>
public class ClientResult
{
    /// <summary>
    /// Starts in the same neutral state as Clear(), so a result nobody has Set() paints nothing.
    /// </summary>
    public ClientResult() { Clear(); }

    /// <summary>
    /// This is the code to tell the user interface what status the result should be set as.
    /// </summary>
    public ResultCode Code { get; set; }

    /// <summary>
    /// This holds any message returned from the result.
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// This is any text to be put in the top right of the screen.
    /// </summary>
    public string? ResultText { get; set; }

    /// <summary>
    /// This is the background color for the ResultText
    /// </summary>
    public System.Drawing.Color ResultColor { get; set; }

    /// <summary>
    /// This setting is used to tell the library whether or not the ResultText is visible.
    /// </summary>
    public bool ResultVisible { get; set; }

    /// <summary>
    /// This method will clear the result after each call
    /// </summary>
    public void Clear()
    {
        // Unknown with black, hidden text is the "nothing to show" state; the Unknown case in
        // Set() restores the same values.
        Code = ResultCode.Unknown;
        Message = string.Empty;
        ResultText = string.Empty;
        ResultColor = System.Drawing.Color.Black;
        ResultVisible = false;
    }

    /// <summary>
    /// This method will send back a multitude of settings.
    /// </summary>
    /// <param name="code"></param>
    public void Set(ResultCode code) { Set(code, string.Empty, false); }

    /// <summary>
    /// Handing returnValue straight back lets a caller write "return result.Set(code, false);" in
    /// one line.
    /// </summary>
    public bool Set(ResultCode code, bool returnValue) { return Set(code, string.Empty, returnValue); }
    public bool Set(ResultCode code, string message, bool returnValue)
    {
        Code = code;
        Message = message;

        // Each case sets the text, colour and visibility together, so the screen never shows one
        // status's label in another's colour.
        switch (code)
        {
            case ResultCode.Unknown:

                // Unknown drops any message the caller passed, so an unknown result never shows
                // stale text.
                Message = string.Empty;
                ResultText = string.Empty;
                ResultColor = System.Drawing.Color.Black;
                ResultVisible = false;

                return returnValue;

            case ResultCode.NotConfigured:

                // The caller's message wins; the default wording is used only when the message is
                // empty. A null message would throw on Length here.
                if (message.Length == 0) { Message = "The Business Central Bridge is not yet configured."; }
                ResultText = "Not Configured";
                ResultColor = System.Drawing.Color.Black;
                ResultVisible = true;

                return returnValue;

            case ResultCode.SecurityFailure:

                if (message.Length == 0) { Message = "The provided security credentials have failed to authenticate with Business Central."; }
                ResultText = "Security Error";
                ResultColor = System.Drawing.Color.Red;
                ResultVisible = true;

                return returnValue;

            case ResultCode.ConnectionFailure:

                if (message.Length == 0) { Message = "Failed to connect to Business Central. Please ensure the Business Central Bridge is installed and configured correctly."; }
                ResultText = "Connection Error";
                ResultColor = System.Drawing.Color.Red;
                ResultVisible = true;

                return returnValue;

            case ResultCode.CompanyFailure:

                if (message.Length == 0) { Message = "No companies were found in the connected Business Central environment. Please ensure the Business Central Bridge is installed and configured correctly."; }
                ResultText = "No Companies Error";
                ResultColor = System.Drawing.Color.Red;
                ResultVisible = true;

                return returnValue;

            case ResultCode.ConfigurationFailure:

                if (message.Length == 0) { Message = "No services were found in the connected Business Central environment. Please ensure the Business Central Bridge is installed and configured correctly."; }
                ResultText = "Configuration Error";
                ResultColor = System.Drawing.Color.Red;
                ResultVisible = true;

                return returnValue;

            case ResultCode.Connected:

                // Connected, Configured and Exception have no default wording, so Message stays
                // whatever was passed, even empty.
                ResultText = "Connected";
                ResultColor = System.Drawing.Color.Blue;
                ResultVisible = true;

                return returnValue;

            case ResultCode.Configured:

                ResultText = "Configured";
                ResultColor = System.Drawing.Color.White;
                ResultVisible = true;

                return returnValue;

            case ResultCode.Exception:

                ResultText = "Error";
                ResultColor = System.Drawing.Color.Red;
                ResultVisible = true;

                return returnValue;
        }

        // A code with no case leaves ResultText, ResultColor and ResultVisible as they were, while
        // Code and Message are still replaced.
        return returnValue;
    }
}
