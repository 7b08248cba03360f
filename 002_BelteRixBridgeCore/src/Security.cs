/*
 * Keeps the bridge's settings in a JSON file named securesettings.json, stored as AES ciphertext.
 * Reading decrypts the file, or treats it as plain JSON when decryption yields nothing, and copies
 * known keys into a Settings object. A plain file is rewritten encrypted on its first successful
 * load. Writing merges a Settings object into the file's existing JSON, then encrypts the result.
 * Encrypt and Decrypt share a key derived from the encryptKey field, so both must use the same
 * field value for a file to round-trip.
 */
using System;
using System.Dynamic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace BelteRix.Bridge.Core
{
    public class Security
    {
        /// <summary>
        /// Not used as the key directly: Encrypt and Decrypt hash its UTF-8 bytes with SHA-512 and
        /// keep the first 24 of the 64 hash bytes, giving a 192-bit AES key.
        /// </summary>
        private string encryptKey = "ENCRYPTION_KEY_PLACEHOLDER";

        /// <summary>
        /// Looks for the settings file in the application's base directory.
        /// </summary>
        public Settings LoadSecureSettings() => LoadSecureSettings(AppContext.BaseDirectory);

        /// <summary>
        /// filePath names a directory; the file name is appended to it. Any exception, including a
        /// missing file or a JSON key absent from the file, is caught and reported only through
        /// LoadedOkay being false.
        /// </summary>
        public Settings LoadSecureSettings(string filePath)
        {
            Settings settings = new Settings();

            try
            {
                bool encrypted = true;
                string fileName = Path.Combine(filePath, "securesettings.json");
                string secureSettingsString = File.ReadAllText(fileName);

                // Decrypt returns an empty string on any failure. Plain JSON is normally not valid
                // Base64, so an empty result is taken to mean the file is still unencrypted.
                string fileString = Decrypt(secureSettingsString);
                if (fileString == String.Empty)
                {
                    fileString = secureSettingsString;
                    encrypted = false;
                }

                JsonSerializerSettings deserializerSettings = new JsonSerializerSettings();
                deserializerSettings.Converters.Add(new Newtonsoft.Json.Converters.ExpandoObjectConverter());
                deserializerSettings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());
                // Each property is read from an ExpandoObject through dynamic access, so a key
                // missing from the file throws at its assignment below, and the catch marks the
                // load as failed.
                dynamic config = JsonConvert.DeserializeObject<ExpandoObject>(fileString, deserializerSettings);

                // A file whose JSON is the literal null returns defaults without setting
                // LoadedOkay here.
                if (config == null) return settings;

                settings.Server = config.Server;
                settings.TenantID = config.TenantID;
                settings.Environment = config.Environment;
                settings.TrustAllCertificates = config.TrustAllCertificates;

                // A missing or unrecognised credential name leaves CredentialType at its default
                // value.
                switch (config.CredentialType as string)
                {
                    case "Basic":
                        settings.CredentialType = CredentialType.Basic;
                        break;
                    case "Windows":
                        settings.CredentialType = CredentialType.Windows;
                        break;
                    case "OAuth2":
                        settings.CredentialType = CredentialType.OAuth2;
                        break;
                }

                settings.Username = config.Username;
                settings.Password = config.Password;
                settings.Domain = config.Domain;
                settings.CompanyID = config.CompanyID;
                settings.CompanyName = config.CompanyName;
                settings.ServiceCode = config.ServiceCode;
                settings.ServiceName = config.ServiceName;
                settings.EnhancedMode = config.EnhancedMode;
                settings.LogName = config.LogName;
                settings.FullPath = config.FullPath;
                settings.DirectoryName = config.DirectoryName;

                // The file is rewritten only after every field has been read, so a plain file that
                // fails to parse stays on disk unchanged.
                if (!encrypted)
                {
                    secureSettingsString = Encrypt(fileString);
                    File.WriteAllText(fileName, secureSettingsString);
                }

                settings.LoadedOkay = true;
            }
            catch
            {
                settings.LoadedOkay = false;
            }

            return settings;
        }

        /// <summary>
        /// Unlike loading, this has no catch: a missing file or a decryption or JSON error reaches
        /// the caller. Keys in the file that Settings does not map are kept, because values are
        /// written into the parsed object rather than into a new one.
        /// </summary>
        public bool WriteSettings(string filePath, Settings settings)
        {
            string fileName = Path.Combine(filePath, "securesettings.json");

            string secureSettingsString = File.ReadAllText(fileName);
            string fileString = Decrypt(secureSettingsString);
            if (fileString == String.Empty) fileString = secureSettingsString;

            JsonSerializerSettings deserializerSettings = new JsonSerializerSettings();
            deserializerSettings.Converters.Add(new Newtonsoft.Json.Converters.ExpandoObjectConverter());
            deserializerSettings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());
            dynamic config = JsonConvert.DeserializeObject<ExpandoObject>(fileString, deserializerSettings);

            // Returns false without touching the file when its JSON is null.
            if (config == null) return false;

            config.Server = settings.Server;
            config.TenantID = settings.TenantID;
            config.Environment = settings.Environment;
            config.TrustAllCertificates = settings.TrustAllCertificates;

            switch (settings.CredentialType)
            {
                case CredentialType.Basic:
                    config.CredentialType = "Basic";
                    break;
                case CredentialType.Windows:
                    config.CredentialType = "Windows";
                    break;
                case CredentialType.OAuth2:
                    config.CredentialType = "OAuth2";
                    break;
            }

            config.Username = settings.Username;
            config.Password = settings.Password;
            config.Domain = settings.Domain;
            config.CompanyID = settings.CompanyID;
            config.CompanyName = settings.CompanyName;
            config.ServiceCode = settings.ServiceCode;
            config.ServiceName = settings.ServiceName;
            config.EnhancedMode = settings.EnhancedMode;
            config.LogName = settings.LogName;
            config.FullPath = settings.FullPath;
            config.DirectoryName = settings.DirectoryName;

            // The same converter settings are passed back for serialising the merged object.
            fileString = JsonConvert.SerializeObject(config, deserializerSettings);

            secureSettingsString = Encrypt(fileString);
            File.WriteAllText(fileName, secureSettingsString);

            return true;
        }

        /// <summary>
        /// Aes.Create makes a fresh random IV for each call, so encrypting the same text twice
        /// gives different output. With the default CBC mode and PKCS7 padding, 10 bytes of UTF-8
        /// pad to 16 bytes of ciphertext; the 16-byte IV is added in front, giving 32 bytes, or 44
        /// Base64 characters.
        /// </summary>
        public string Encrypt(string text)
        {
            byte[] encryptedArray;
            byte[] input = Encoding.UTF8.GetBytes(text);
            SHA512 shaM = SHA512.Create();
            byte[] keyBytes = new byte[24];
            Buffer.BlockCopy(shaM.ComputeHash(Encoding.UTF8.GetBytes(encryptKey)), 0, keyBytes, 0, 24);

            using (Aes aes = Aes.Create())
            {
                aes.Key = keyBytes;

                using ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
                using (MemoryStream encryptedStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(encryptedStream, encryptor, CryptoStreamMode.Write))
                    {
                        using (MemoryStream plainStream = new MemoryStream(input))
                        {
                            plainStream.CopyTo(cryptoStream);
                        }
                    }

                    encryptedArray = encryptedStream.ToArray();
                }

                // The IV is stored in front of the ciphertext, where Decrypt expects to find it.
                byte[] encryptedText = new byte[aes.IV.Length + encryptedArray.Length];
                Array.ConstrainedCopy(aes.IV, 0, encryptedText, 0, aes.IV.Length);
                Array.ConstrainedCopy(encryptedArray, 0, encryptedText, aes.IV.Length, encryptedArray.Length);

                return Convert.ToBase64String(encryptedText);
            }
        }

        /// <summary>
        /// Splits the Base64-decoded bytes into a leading IV and the ciphertext behind it. Input
        /// shorter than one IV, a wrong key or bad padding all end in the catch and an empty
        /// string. A file that decrypts to empty text cannot be told apart from a failure.
        /// </summary>
        public string Decrypt(string encryptedText)
        {
            try
            {
                byte[] fullText = Convert.FromBase64String(encryptedText);
                // Only this array's length, the full input length, is used, to size the ciphertext
                // below.
                byte[] decryptedText = new byte[fullText.Length];
                byte[] keyBytes = new byte[24];
                SHA512 shaM = SHA512.Create();
                Buffer.BlockCopy(shaM.ComputeHash(Encoding.UTF8.GetBytes(encryptKey)), 0, keyBytes, 0, 24);

                using (Aes aes = Aes.Create())
                {
                    aes.Key = keyBytes;

                    byte[] iv = new byte[aes.IV.Length];
                    // For 32 decoded bytes, this leaves 32 − 16 = 16 bytes of ciphertext.
                    byte[] encryptedArray = new byte[decryptedText.Length - iv.Length];
                    Array.ConstrainedCopy(fullText, 0, iv, 0, iv.Length);
                    Array.ConstrainedCopy(fullText, iv.Length, encryptedArray, 0, encryptedArray.Length);
                    aes.IV = iv;

                    using ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                    using (MemoryStream outputStream = new MemoryStream())
                    {
                        // The final block and its padding are processed when this stream is
                        // disposed at the end of the block. The output is read only after that.
                        using (CryptoStream cryptoStream = new CryptoStream(outputStream, decryptor, CryptoStreamMode.Write))
                        {
                            using (MemoryStream inputStream = new MemoryStream(encryptedArray))
                                inputStream.CopyTo(cryptoStream);
                        }

                        return Encoding.UTF8.GetString(outputStream.ToArray());
                    }
                }
            }
            catch
            {
                return String.Empty;
            }
        }
    }
}
