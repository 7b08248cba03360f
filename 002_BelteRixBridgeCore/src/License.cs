using System.Text.Json.Nodes;

namespace BelteRix.Bridge.Core;

/// <summary>
/// Represents a license for the application. 
/// </summary>
/// <remarks>This class provides the functionality to manage and interact with the application's license
/// information. It includes properties and methods for handling licensing details, validation, and related
/// operations.</remarks>
public class License()
{
    private const string _licenseURL = "https://licensing.example/api/license";
    private const string _serverKey = "YOUR-SERVER-KEY";

    /// <summary>
    /// This method attempts to update the license with the provided details.
    /// </summary>
    public async Task<bool> UpdateLicenseAsync(string tenantID)
    {
        try
        {
            // get the current version of the app
            Version? version = System.Reflection.Assembly.GetEntryAssembly()?.GetName()?.Version;
            // Used when the entry assembly or its version cannot be read, so the payload always
            // carries a version string.
            string appVersion = "0.0.0.0";

            if (version != null) { appVersion = version.ToString(); }

            // Build request payload matching published API contract.
            string reqContent = new JsonObject
            {
                ["aadtenantid"] = tenantID,
                ["applicationid"] = "YOUR-APPLICATION-ID",
                ["companyname"] = string.Empty,
                ["address1"] = string.Empty,
                ["address2"] = string.Empty,
                ["city"] = string.Empty,
                ["state"] = string.Empty,
                ["postcode"] = string.Empty,
                ["country"] = string.Empty,
                ["appfamily"] = string.Empty,
                ["environment"] = string.Empty,
                ["isonpremise"] = "false",
                ["appname"] = "BelteRix Bridge Executable",
                ["appversion"] = appVersion,
                ["licensed"] = "true",
                ["trial"] = "true",
                ["expiry"] = "2050-12-31",
                ["installed"] = "2026-01-01",
                ["key"] = "00000000-0000-0000-0000-000000000000"
            }.ToJsonString();

            // Call API
            string strInformation = await CallAzureFunctionAsync(reqContent);

            if ((strInformation != null) && (strInformation.Length > 0))
            {
                JsonObject? jResult = JsonNode.Parse(strInformation)?.AsObject();
                // A missing or non-string status falls back to an empty string, which is then
                // treated as not successful.
                string statusValue = jResult?["status"]?.GetValue<string>() ?? string.Empty;

                if (string.Equals(statusValue, "success", StringComparison.OrdinalIgnoreCase))
                {
                    JsonObject? jData = jResult?["data"]?.AsObject();

                    if (jData != null)
                    {
                        string trialValue = string.Empty;
                        string expiryRaw = string.Empty;

                        if (jData["trial"] != null) { trialValue = (jData["trial"]?.GetValue<string>() ?? string.Empty).ToLowerInvariant(); }
                        if (jData["licensed"] != null) { string licensedValue = (jData["licensed"]?.GetValue<string>() ?? string.Empty).ToLowerInvariant(); }
                        if (jData["expiry"] != null)
                        {
                            expiryRaw = jData["expiry"]?.GetValue<string>() ?? string.Empty;

                            // The expiry value is cut to at most 50 characters before parsing;
                            // only the first 10 are used anyway.
                            if (expiryRaw.Length > 50)
                            {
                                expiryRaw = expiryRaw.Substring(0, 50);
                            }
                        }

                        if (!string.IsNullOrEmpty(expiryRaw))
                        {
                            ConvertUtcFormatDateTimeToDate(expiryRaw);
                        }
                    }
                }
            }
        }
        catch
        {
            // silent catch
        }

        // Always reports true, whether the call or the parse succeeded, failed or threw; the catch
        // above swallows every exception.
        return true;
    }

    /// <summary>
    /// This method will convert a UTC Format DateTime Value to a Date.
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private DateTime? ConvertUtcFormatDateTimeToDate(string data)
    {
        // Fewer than 10 characters cannot hold the yyyy-MM-dd prefix, so null is returned without
        // trying to parse.
        if (string.IsNullOrWhiteSpace(data) || data.Length < 10)
        {
            return null;
        }

        // Parse yyyy-MM-dd portion only, e.g. 2019-03-31T19:58:56.7030+00:00
        if (DateTime.TryParseExact(data.Substring(0, 10), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime parsedDate))
        {
            return parsedDate.Date;
        }

        return null;
    }

    /// <summary>
    /// The license function to call
    /// </summary>
    private async Task<string> CallAzureFunctionAsync(string reqContent)
    {
        // A fresh client per call, with a 10-second limit, so a slow licensing service cannot hold
        // the caller for long.
        using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        using var request = new HttpRequestMessage(HttpMethod.Post, _licenseURL);

        request.Headers.Add("peltano-token", _serverKey);
        request.Content = new StringContent(reqContent, System.Text.Encoding.UTF8, "application/json");

        var response = await client.SendAsync(request);

        if (!response.IsSuccessStatusCode)
        {
            // Any non-success HTTP status becomes an empty string, which the caller treats as "no
            // data".
            return string.Empty;
        }

        var result = await response.Content.ReadAsStringAsync();
        // Trailing double quotes are trimmed from the response body before it is parsed as JSON.
        return result.TrimEnd('"');
    }
}
