/*
 * Derives a per-machine AES key string: the Windows MachineGuid registry value is parsed as a
 * GUID, its 16 bytes are hashed with SHA-256, and the 32-byte digest is Base64-encoded. The
 * constructor computes it once, and GetMachineKey returns that stored value.
 */
using System;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace MYCCommon {
    public class KeyGen
    {
        private readonly string _machineKey;
        /// <summary>
        /// Initializes a new instance of the KeyGen class for generating a unique machine key.
        /// </summary>
        public KeyGen()
        {
            _machineKey = GenerateMachineKeyUsingGuid();
        }

        public string GetMachineKey()
        {
            return _machineKey;
        }


        private static string GenerateMachineKeyUsingGuid()
        {
            var machineGuid = GetMachineGuid();
            return Convert.ToBase64String(GenerateHash(Guid.Parse(machineGuid).ToByteArray())); // Generate hash from GUID
        }

        /// <summary>
        /// A missing subkey yields an empty string and a missing value yields null; either one
        /// makes Guid.Parse throw, so the KeyGen constructor fails.
        /// </summary>
        private static string GetMachineGuid()
        {
            using var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");
            if (key == null) return string.Empty;
            return (string)key.GetValue("MachineGuid");
        }

        private static byte[] GenerateHash(byte[] input)
        {
            return SHA256.HashData(input);
        }
    }
}
