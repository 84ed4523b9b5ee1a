// Stand-in for Simple.CredentialManager (the Windows Credential Manager): credentials are kept in
// a per-user file, <ApplicationData>/Simple.CredentialManager/credentials (~/.config under Mono),
// one line per target; the password is protected with ProtectedData for the current user
// (under Mono its key is kept in ~/.config/.mono/keypairs, readable by the user only).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Simple.CredentialManager
{
    public enum CredentialType
    {
        Generic = 1
    }

    public enum PersistenceType
    {
        Enterprise = 3
    }

    public class Credential
    {
        private static readonly object FileLock = new object();

        private static readonly string FilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Simple.CredentialManager", "credentials");

        public string Target { get; set; }
        public CredentialType Type { get; set; }
        public PersistenceType PersistenceType { get; set; }
        public string Username { get; set; }
        public SecureString SecurePassword { get; set; }

        /// <summary>
        /// Reads the user name and password saved for Target and Type; false if none is saved.
        /// </summary>
        public bool Load()
        {
            lock (FileLock)
            {
                var fields = ReadLines().Select(l => l.Split('\t')).FirstOrDefault(IsThis);
                if (fields == null)
                    return false;

                Username = Decode(fields[2]);
                var password = Encoding.UTF8.GetString(
                    ProtectedData.Unprotect(Convert.FromBase64String(fields[3]), null, DataProtectionScope.CurrentUser));
                SecurePassword = new SecureString();
                foreach (var c in password)
                    SecurePassword.AppendChar(c);
                return true;
            }
        }

        /// <summary>
        /// Saves the user name and password for Target and Type, replacing what was saved before.
        /// </summary>
        public bool Save()
        {
            lock (FileLock)
            {
                var protectedPassword = ProtectedData.Protect(
                    Encoding.UTF8.GetBytes(ReadPassword()), null, DataProtectionScope.CurrentUser);
                var lines = ReadLines().Where(l => !IsThis(l.Split('\t'))).ToList();
                lines.Add(string.Join("\t", (int)Type, Encode(Target), Encode(Username), Convert.ToBase64String(protectedPassword)));

                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllLines(FilePath, lines);
                return true;
            }
        }

        private bool IsThis(string[] fields)
        {
            return fields.Length == 4 && fields[0] == ((int)Type).ToString() && Decode(fields[1]) == Target;
        }

        private string ReadPassword()
        {
            if (SecurePassword == null)
                return "";

            var ptr = Marshal.SecureStringToGlobalAllocUnicode(SecurePassword);
            try
            {
                return Marshal.PtrToStringUni(ptr);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
        }

        private static IEnumerable<string> ReadLines()
        {
            return File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0];
        }

        private static string Encode(string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value ?? ""));
        }

        private static string Decode(string value)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }
    }
}
