/*
 * Persists the gateway and connection settings held in MYCGlobals, together with a stored key and
 * a timestamp, as an AES-encrypted JSON file keyed by KeyGen's per-machine value. WriteConfigCache
 * copies the globals into the private Config shape, serializes it, encrypts it with a fresh random
 * IV and writes the IV followed by the ciphertext. ReadConfigCache reverses those steps and, only
 * when a stored key is present, copies the values back into MYCGlobals and its ref parameters.
 * Both methods catch exceptions and log to the console, so a missing, corrupt or other-machine
 * file reads as false rather than throwing. CheckServiceStatus is a separate HTTPS liveness probe.
 */
using MYCData;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Threading.Tasks;
using System.Net.Security;
using System.Net.Http;


namespace MYCCommon {
    public class ConfigCacheHelper
    {
        /// <summary>
        /// Serialization shape of the cache file; its property names become the JSON keys, so
        /// renaming one makes existing files read back with that field at its default.
        /// </summary>
        private class Config
        {
            public string GatewayDomain { get; set; }
            public int GatewayPort { get; set; }
            public string ConnsDomain { get; set; }
            public int ConnsPort { get; set; }
            public string ConnsEndPoint { get; set; }
            public string StoredKey { get; set; }
            public DateTime ConfigDate { get; set; }
        }

        /// <summary>
        /// Returns true only when the file exists, decrypts, parses and carries a non-null
        /// StoredKey; in every other case key, ConfigDate and the globals are left as they were. A
        /// file written under a different machine key fails in Decrypt, and that exception is
        /// caught below.
        /// </summary>
        public static bool ReadConfigCache(string filePath, ref string key, ref DateTime ConfigDate)
        {
            try
            {
                if (!File.Exists(filePath)) return false;

                byte[] encryptedData = File.ReadAllBytes(filePath);

                var keygen = new KeyGen();
                byte[] decryptedData = Decrypt(encryptedData, keygen.GetMachineKey());

                string json = System.Text.Encoding.UTF8.GetString(decryptedData);
                var config = JsonSerializer.Deserialize<Config>(json);

                // A file whose JSON is the literal null deserializes to a null object and is
                // treated as no cache.
                if (config == null) return false;

                // A file without a stored key counts as no cache, and none of its gateway or
                // connection values are applied.
                if (config.StoredKey != null)
                {
                    key = config.StoredKey;
                    MYCGlobals.gMYCGatewayDomain = config.GatewayDomain;
                    MYCGlobals.gMYCGatewayPort = config.GatewayPort;
                    MYCGlobals.gMYCConnsDomain = config.ConnsDomain;
                    MYCGlobals.gMYCConnsPort = config.ConnsPort;
                    MYCGlobals.gMYCConnsEndpoints = config.ConnsEndPoint;
                    ConfigDate = config.ConfigDate;
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error reading config cache: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Returns true for a success status whose body, trimmed, is exactly OK, and false for any
        /// other success body. It throws HttpRequestException for a non-success status, and network
        /// errors from GetAsync are not caught here, so callers must handle both.
        /// </summary>
        public static async Task<bool> CheckServiceStatus(string Domain, int Port)
        {
            using var httpClient = new HttpClient();

            string confURL = $"https://{Domain}:{Port}/api/Alive";

            HttpResponseMessage response = await httpClient.GetAsync(confURL);

            if (response.IsSuccessStatusCode)
            {
                // Validate that the response contains "OK"
                string content = await response.Content.ReadAsStringAsync();
                if (content.Trim() == "OK")
                {
                    return true; // Service is alive
                }
                else
                {
                    Console.WriteLine($"Unexpected response from service. Expected 'OK', received: {content}");
                    return false;
                }
            }

            // If unsuccessful, throw with a detailed exception
            throw new HttpRequestException($"Service check failed with status code {(int)response.StatusCode} - {response.ReasonPhrase}");
        }

        /// <summary>
        /// Reads MYCGlobals at call time, so the globals must already hold the values to save. The
        /// file is overwritten in full, and a failure is only logged, which leaves any earlier file
        /// in place.
        /// </summary>
        public static void WriteConfigCache(string filePath, string key, DateTime LatestUpdateTime)
        {
            try
            {
                var config = new Config
                {
                    GatewayDomain = MYCGlobals.gMYCGatewayDomain,
                    GatewayPort = MYCGlobals.gMYCGatewayPort,
                    ConnsDomain = MYCGlobals.gMYCConnsDomain,
                    ConnsPort = MYCGlobals.gMYCConnsPort,
                    ConnsEndPoint = MYCGlobals.gMYCConnsEndpoints,
                    StoredKey = key,
                    ConfigDate = LatestUpdateTime
                };
                string json = JsonSerializer.Serialize(config);
                byte[] data = System.Text.Encoding.UTF8.GetBytes(json);

                var keygen = new KeyGen();
                byte[] encryptedData = Encrypt(data, keygen.GetMachineKey());

                File.WriteAllBytes(filePath, encryptedData);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error writing config cache: {ex.Message}");
            }
        }

        /// <summary>
        /// The key string must be Base64 for a valid AES key length; KeyGen supplies a 32-byte
        /// SHA-256 digest, which gives AES-256 with the library's default mode and padding.
        /// </summary>
        private static byte[] Encrypt(byte[] data, string key)
        {
            using var aes = Aes.Create();
            aes.Key = Convert.FromBase64String(key);
            aes.GenerateIV(); // Generate a random Initialization Vector (IV)
            byte[] iv = aes.IV;

            using var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
            byte[] encryptedData = encryptor.TransformFinalBlock(data, 0, data.Length);

            // Combine IV and encrypted data for storage
            byte[] encryptedPayload = new byte[iv.Length + encryptedData.Length];
            // File layout is the 16-byte IV followed by the ciphertext, and Decrypt depends on
            // this fixed prefix. For example, 40 bytes of JSON pad to 48 bytes of ciphertext, so
            // the file is 64 bytes.
            iv.CopyTo(encryptedPayload, 0);
            encryptedData.CopyTo(encryptedPayload, iv.Length);

            return encryptedPayload;
        }


        /// <summary>
        /// Takes the first 16 bytes as the IV and decrypts the rest. Input shorter than 16 bytes
        /// makes Array.Copy throw, and a wrong key usually fails with a padding
        /// CryptographicException; ReadConfigCache catches both.
        /// </summary>
        private static byte[] Decrypt(byte[] data, string key)
        {
            using var aes = Aes.Create();
            aes.Key = Convert.FromBase64String(key);

            // Extract IV from the beginning of the data
            byte[] iv = new byte[16];
            Array.Copy(data, iv, 16);
            aes.IV = iv;

            using var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
            return decryptor.TransformFinalBlock(data, 16, data.Length - 16);
        }
    }
}
