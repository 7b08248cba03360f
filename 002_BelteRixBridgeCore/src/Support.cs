/*
 * Static helpers: UTF-8 text to and from Base64 (as a string or wrapped in HTTP content),
 * unpacking API responses whose payload sits in a top-level value array, and finding the install
 * root from the running directory. The JSON helpers deserialize into dynamic ExpandoObject graphs,
 * so nested objects come back as ExpandoObject and arrays as lists. A failure becomes null rather
 * than an exception.
 */
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Dynamic;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BelteRix.Bridge.Core
{
    public class Support
    {
        [DebuggerStepThrough]
        public static string ConvertToBase64(string data)
        {
            // For example, hi becomes the bytes 0x68 0x69 and then aGk=.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
            return System.Convert.ToBase64String(bytes);
        }

        [DebuggerStepThrough]
        public static StringContent ConvertToBase64Content(string data)
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
            return new StringContent(System.Convert.ToBase64String(bytes));
        }

        [DebuggerStepThrough]
        public static string ConvertFromBase64(string data)
        {
            // Text that is not valid Base64 throws FormatException.
            byte[] bytes = System.Convert.FromBase64String(data);
            return System.Text.Encoding.UTF8.GetString(bytes);
        }

        [DebuggerStepThrough]
        public static object? ExtractObjectFromAPIResultJson(string jsonData)
        {
            try
            {
                var settings = new JsonSerializerSettings();
                settings.Converters.Add(new Newtonsoft.Json.Converters.ExpandoObjectConverter());
                settings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());
                dynamic? deserializedObject = Newtonsoft.Json.JsonConvert.DeserializeObject<ExpandoObject>(jsonData, settings);

                // Only the first element of value is returned. A missing value property or an
                // empty array throws inside the dynamic access and lands in the catch.
                if (deserializedObject != null)
                    return deserializedObject.value[0];

                return null;
            }
            catch
            {
                return null; // data was not in the value property that we were expecting
            }
        }

        [DebuggerStepThrough]
        public static List<object?> ExtractObjectListFromAPIResultJson(string jsonData)
        {
            try
            {
                // Now deserialize
                var settings = new JsonSerializerSettings();
                settings.Converters.Add(new Newtonsoft.Json.Converters.ExpandoObjectConverter());
                settings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());
                dynamic? deserializedObject = Newtonsoft.Json.JsonConvert.DeserializeObject<ExpandoObject>(jsonData, settings);

                List<object?> result = new List<object?>();

                if (deserializedObject != null)
                {
                    foreach (var item in deserializedObject.value)
                    {
                        result.Add(item);
                    }
                }
                return result;

            }
            catch
            {
                // An empty value array gives an empty list, but a missing value or bad JSON gives
                // null, so callers need both checks.
                return null; // data was not in the value property that we were expecting
            }
        }

        [DebuggerStepThrough]
        public static string GetBaseDirectory()
        {          
            // Resolve this software's root directory.
            string startupDirectory = AppContext.BaseDirectory;

            // For example, C:\App\Manager\ gives pos 7 and becomes C:\App\ and then C:\App. A
            // match at index 0 is ignored by the pos > 0 test, and only backslashes are trimmed
            // afterwards.
            int pos = startupDirectory.LastIndexOf("Manager");

            // Strip off any Manager suffix that might exist
            if (pos > 0)
            {
                startupDirectory = startupDirectory.Substring(0, pos);
                startupDirectory = startupDirectory.TrimEnd(' ');
            }

            // remove any trailing slash we might have added if we were in the root
            startupDirectory = startupDirectory.TrimEnd('\\');
            return startupDirectory;
        }


    }
}
