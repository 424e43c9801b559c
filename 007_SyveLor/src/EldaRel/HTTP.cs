/*
 * Builds the User-Agent string sent to the service. It includes the product name and a version
 * read from HPDesignjetServiceDriver.exe next to the entry assembly, the OS version, a 64-bit
 * marker, the culture tag, and a short hash of a per-user id kept in the registry. GetAppUUID
 * creates and stores that id on first use, and GetHashedUuidInBase64 reduces it to four bytes in
 * Base64. GetInstalledSource returns an empty string when its value is missing.
 */
using System;
using System.Reflection;
using System.Threading;

namespace EldaRel
{
    public static class HTTP
    {
        private static string GetInstalledSource()
        {
            string source = "";
            using (var restriction_registry = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\\MellaDor\\IXVEVO ePrint & Share installer", true))
            {
                if (restriction_registry != null)
                {
                    try
                    {
                        source = restriction_registry.GetValue("InstallSource").ToString();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return source;
        }

        private static string GetAppUUID()
        {
            string appUUID = "";
            using (var uuid_guid_registry = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\\MellaDor\\HPrint", true))
            {
                if (uuid_guid_registry != null)
                {
                    try
                    {
                        // A missing Uuid value makes GetValue return null and ToString throw. The
                        // catch then generates and saves a new GUID, so later calls return the
                        // same id.
                        appUUID = uuid_guid_registry.GetValue("Uuid").ToString();
                    }
                    catch (Exception)
                    {
                        Guid hpConnectorGuid = Guid.NewGuid();
                        appUUID = hpConnectorGuid.ToString();
                        uuid_guid_registry.SetValue("Uuid", appUUID);
                    }
                }
                else
                {
                    // When the key does not exist yet, CreateSubKey makes it and the new GUID is
                    // stored there.
                    appUUID = Guid.NewGuid().ToString();
                    var registry_subkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\\MellaDor\\HPrint");
                    registry_subkey.SetValue("Uuid", appUUID);
                }
            }
            return appUUID;
        }

        private static string GetHashedUuidInBase64()
        {
            var uuid = GetAppUUID();

            var chars = uuid.ToCharArray();
            var hash = 0;
            // Each character's low byte is added and then mixed with a shift-add and a shift-xor.
            // The three steps after the loop spread the bits further.
            for (uint i = 0; i < chars.Length; i++)
            {
                unchecked
                {
                    hash += (byte) chars[i];
                }
                hash += hash << 10;
                // hash is a signed int, so >> is an arithmetic shift that copies the sign bit.
                hash ^= hash >> 6;
            }

            hash += hash << 3;
            hash ^= hash >> 11;
            hash += (hash << 15);
            // Only the four bytes of the int are encoded, giving eight Base64 characters that end
            // in "==".
            var bytes = BitConverter.GetBytes(hash);
            return Convert.ToBase64String(bytes);
        }
        #region User-Agent simulating galvarex

        public static Version GetGalvarexVersion()
        {
            Version version;
            try
            {
                // Falls back to the entry assembly's own version when the driver file is missing
                // or is not a .NET assembly, because GetAssemblyName throws in those cases.
                var folder = System.IO.Path.GetDirectoryName(
                    Assembly.GetEntryAssembly().Location);
                string theLibrayFilePath =
                    System.IO.Path.Combine(folder,
                                    string.Format("HPDesignjetServiceDriver.exe"));
                version = AssemblyName.GetAssemblyName(theLibrayFilePath).Version;
            }
            catch (Exception)
            {
                ProxyLogs.LogMessage("Get Version", "Could not get assembly version of HPDesignjetServiceDriver.exe");
                version = Assembly.GetEntryAssembly().GetName().Version;
            }

            return version;
        }

        public static string GetGalvarexVersionString()
        {
            var galvarexVersion = GetGalvarexVersion();
            if (galvarexVersion != null)
            {
                return String.Format("{0}.{1}.{2}.{3}", galvarexVersion.Major, galvarexVersion.Minor, galvarexVersion.Build,
                                     galvarexVersion.Revision);
            }
            else
            {
                return "1.0.0.0";
            }
        }

        public static string GetUserAgent()
        {
            var userAgent = "Designjet ePrintAndShare/" + GetGalvarexVersionString();
            userAgent += " ( ";
            userAgent += "Windows NT " + Environment.OSVersion.Version.Major + "." + Environment.OSVersion.Version.Minor + "; ";
            if (IntPtr.Size == 8)
            {
                userAgent += "x64; ";
            }
            userAgent += Thread.CurrentThread.CurrentCulture.IetfLanguageTag + "; ";
            userAgent += GetHashedUuidInBase64() + " ";
            userAgent += ")";
            return userAgent;
        }
        #endregion
    }
}
