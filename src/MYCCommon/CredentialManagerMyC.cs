/*
 * Saves, reads and deletes one secret string per application name in a .sec file under the user's
 * local application data folder. The string is encrypted with AES, using a key built from the
 * class constant and the same fixed IV in both directions, so any file written by SaveMyCKey can
 * be read back by GetMyCKey. Every public method except GenerateMyCKey catches its exceptions and
 * reports them only on the console. GenerateMyCKey makes random Base64 values and does not touch
 * storage.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MYCCommon {
    public class CredentialManagerMyC
    {
        /// <summary>
        /// EncryptData and DecryptData pad or cut this to 32 characters to form the AES key;
        /// changing it makes existing .sec files unreadable.
        /// </summary>
        private const string EncryptionKey = "YourEncryptionKey123";
        private const string FileExtension = ".sec";

        // Save MyCKey securely
        public static void SaveMyCKey(string applicationName, string myCKey)
        {
            try
            {
                string filePath = GetFilePath(applicationName);
                byte[] encryptedData = EncryptData(myCKey, EncryptionKey);
                File.WriteAllBytes(filePath, encryptedData);
                Console.WriteLine("MyCKey saved successfully.");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error saving MyCKey: {ex.Message}");
            }
        }

        // Retrieve MyCKey securely
        public static string GetMyCKey(string applicationName)
        {
            try
            {
                string filePath = GetFilePath(applicationName);
                if (!File.Exists(filePath))
                {
                    Console.WriteLine("MyCKey not found.");
                    return null;
                }

                byte[] encryptedData = File.ReadAllBytes(filePath);
                return DecryptData(encryptedData, EncryptionKey);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error retrieving MyCKey: {ex.Message}");
                return null;
            }
        }

        // Delete MyCKey
        public static void DeleteMyCKey(string applicationName)
        {
            try
            {
                string filePath = GetFilePath(applicationName);
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                    Console.WriteLine("MyCKey deleted successfully.");
                }
                else
                {
                    Console.WriteLine("MyCKey not found.");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error deleting MyCKey: {ex.Message}");
            }
        }
        // Generate a Unique MyCKey
        public static string GenerateMyCKey(int length = 32)
        {
            if (length <= 0)
            {
                throw new ArgumentException("Length must be greater than zero.", nameof(length));
            }

            using var rng = RandomNumberGenerator.Create();
            var bytes = new byte[length];
            rng.GetBytes(bytes);

            return Convert.ToBase64String(bytes);
        }
        // Helper: Get MyCKey file path
        private static string GetFilePath(string applicationName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                applicationName + FileExtension);
        }

        // Helper: Encrypt data
        private static byte[] EncryptData(string data, string key)
        {
            using (Aes aes = Aes.Create())
            {
                // The key string is right-padded with spaces to 32 characters, cut at 32 and UTF-8
                // encoded. ASCII text gives exactly 32 bytes, but non-ASCII characters would
                // produce more bytes and an invalid key size.
                aes.Key = Encoding.UTF8.GetBytes(key.PadRight(32).Substring(0, 32)); // 256-bit key
                aes.IV = new byte[16]; // 16-byte IV

                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                using (MemoryStream ms = new MemoryStream())
                using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                using (StreamWriter writer = new StreamWriter(cs))
                {
                    // StreamWriter writes UTF-8. FlushFinalBlock pads and writes the last block
                    // before ms is read; without it the returned bytes would lack their final
                    // block.
                    writer.Write(data);
                    writer.Flush();
                    cs.FlushFinalBlock();
                    return ms.ToArray();
                }
            }
        }

        // Helper: Decrypt data
        private static string DecryptData(byte[] encryptedData, string key)
        {
            using (Aes aes = Aes.Create())
            {
                // Key and IV must match EncryptData exactly; any difference usually makes
                // ReadToEnd throw on padding, which GetMyCKey catches.
                aes.Key = Encoding.UTF8.GetBytes(key.PadRight(32).Substring(0, 32)); // 256-bit key
                aes.IV = new byte[16]; // 16-byte IV

                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                using (MemoryStream ms = new MemoryStream(encryptedData))
                using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                using (StreamReader reader = new StreamReader(cs))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
