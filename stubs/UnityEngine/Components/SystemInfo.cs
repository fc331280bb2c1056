// Stand-in for UnityEngine.SystemInfo: this machine's real values, and a device id stable per machine.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        static string s_Id;

        // SHA-1 of the machine's id (or its name), in hex: the same on every run on this machine.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id != null) return s_Id;
                string seed = Environment.MachineName;
                try { if (File.Exists("/etc/machine-id")) seed = File.ReadAllText("/etc/machine-id").Trim() + seed; } catch (Exception) { }
                using (SHA1 sha = SHA1.Create())
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(seed))) sb.Append(b.ToString("x2"));
                    return s_Id = sb.ToString();
                }
            }
        }
        public static string deviceModel { get { return "PC (" + RuntimeInformation.OSArchitecture + ")"; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static bool supportsImageEffects { get { return true; } }
    }
}
