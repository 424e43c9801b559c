/*
 * Reads and writes the uploader's per-user settings under one HKCU key: the server address,
 * default user, trace and http flags, a manual proxy, encoded proxy credentials, the CIP flag, and
 * a session value in a Cookies subkey. InitDefaultValues creates the key and subkey with defaults,
 * or fills in only the missing values, so that the getters and setters can find the key when they
 * open it later. Each bool setter returns false and writes nothing when the key is absent.
 * GetCipValue falls back through a settings XML file and two other registry locations, then stores
 * its answer with SetCipValue.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using GalriRix;

namespace EldaRel
{
    public class ConfigRegistry
    {
        /// <summary>
        /// On first run this creates the key with every default. On later runs it reopens the key
        /// writable and adds only the values that are missing, so values already set are kept. The
        /// Cookies subkey is ensured in both cases.
        /// </summary>
        public static void InitDefaultValues()
        {
            // This opens the key read-only only to test whether it exists. The else branch closes
            // that handle and reopens the key with write access.
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"Software\\MellaDor\\HPrintUploader");
            if (regKey == null)
            {
                regKey = Registry.CurrentUser.CreateSubKey(@"Software\\MellaDor\\HPrintUploader");
                if (regKey != null)
                {
                    regKey.SetValue("Default-ServerURL", "printservice.example");
                    regKey.SetValue("Default-User", "");
                    regKey.SetValue("ManualHttpProxy", "");
                    regKey.SetValue("traces", 0, RegistryValueKind.DWord);
                    regKey.SetValue("http", 0, RegistryValueKind.DWord);
                    // Records the full path of the running executable, taken from the main module
                    // of the current process.
                    var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
                    regKey.SetValue("Proxy-UI-Exe-Path", currentProcess.MainModule.FileName, RegistryValueKind.String);
                    // The key is closed before SetHttpProxyCredentials is called, because that
                    // method opens its own writable handle to store the encoded empty pair.
                    regKey.Close();
                    //User name and password only stored encrypted
                    SetHttpProxyCredentials(string.Empty, string.Empty);
                }

            }
            else
            {
                regKey.Close();

                // The key is reopened with writable set to true, because the first handle was
                // read-only and SetValue needs write access.
                regKey = Registry.CurrentUser.OpenSubKey(@"Software\\MellaDor\\HPrintUploader", true);
                if (regKey != null)
                {
                    //This info is commonly stored in HKLM, but setting it at the HKCU too in order to have it in the expected place
                    //for China users
                    if (regKey.GetValue("Default-ServerURL") == null)
                    {
                        regKey.SetValue("Default-ServerURL", "printservice.example");
                    }
                    if (regKey.GetValue("Default-User") == null)
                    {
                        regKey.SetValue("Default-User", "");
                    }

                    if (regKey.GetValue("traces") == null)
                    {
                        regKey.SetValue("traces", 0, RegistryValueKind.DWord);
                    }
                    if (regKey.GetValue("http") == null)
                    {
                        regKey.SetValue("http", 0, RegistryValueKind.DWord);
                    }
                    if (regKey.GetValue("ManualHttpProxy") == null)
                    {
                        regKey.SetValue("ManualHttpProxy", "");
                    }
                    // Missing credentials are stored as an encoded empty user and password. That
                    // stored string is 11 characters, so GetHttpProxyCredentials can decode it and
                    // returns true with two empty strings.
                    if (regKey.GetValue("HttpProxyCredentials") == null)
                    {
                        SetHttpProxyCredentials(string.Empty, string.Empty);
                    }
                    if (regKey.GetValue("Proxy-UI-Exe-Path") == null)
                    {
                        
                        var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
                        regKey.SetValue("Proxy-UI-Exe-Path", currentProcess.MainModule.FileName, RegistryValueKind.String);
                    }
                    regKey.Close();
                }
            }
            // CreateSubKey is reached only when the Cookies subkey is absent, and the handle is
            // closed on both paths.
            var cookies = Registry.CurrentUser.OpenSubKey(@"Software\\MellaDor\\HPrintUploader\\Cookies");
            if (cookies == null)
            {
                cookies = Registry.CurrentUser.CreateSubKey(@"Software\\MellaDor\\HPrintUploader\\Cookies");
                if (cookies != null)
                {
                    cookies.Close();
                }
            }
            else
            {
                cookies.Close();
            }
        }
        /// <summary>
        /// Returns the default user name stored in the registry
        /// </summary>
        /// <returns></returns>
        public static string GetUserName()
        {
            // Returns an empty string when either the key or the Default-User value is missing.
            string userName;
            var regKey = Registry.CurrentUser.OpenSubKey(@"Software\\MellaDor\\HPrintUploader");
            if (regKey == null)
            {
                userName = "";
            }
            else
            {
                userName = (string) regKey.GetValue("Default-User") ?? "";
                regKey.Close();
            }
            
            return userName;
        }
        /// <summary>
        /// Returns the default FQDN name stored in the registry
        /// </summary>
        /// <returns></returns>
        public static string GetServiceUri()
        {
            // When nothing is stored, this falls back to the same literal that InitDefaultValues
            // writes as the default.
            string serviceUri;
            var regKey = Registry.CurrentUser.OpenSubKey(@"Software\\MellaDor\\HPrintUploader");
            if (regKey == null)
            {
                serviceUri = "printservice.example";
            }
            else
            {
                serviceUri = (string) regKey.GetValue("Default-ServerURL") ?? "printservice.example";
                regKey.Close();
            }
            return serviceUri;
        }

        /// <summary>
        /// Returns the address of the uploader's service (UploaderService), where the uploader
        /// serves it and its clients reach it
        /// </summary>
        /// <returns></returns>
        public static string GetUploaderServiceAddress()
        {
            // The named-pipe address is the default, and an UploaderServiceAddress value in the
            // key overrides it. InitDefaultValues never writes this value, so the default applies
            // unless the value is set by other means.
            string address = "net.pipe://localhost/DesignjetUploadManager";
            var regKey = Registry.CurrentUser.OpenSubKey(@"Software\\MellaDor\\HPrintUploader");
            if (regKey != null)
            {
                address = (string) regKey.GetValue("UploaderServiceAddress") ?? address;
                regKey.Close();
            }
            return address;
        }
        /// <summary>
        /// Named pipes serve the default net.pipe address; an http:// address is served with
        /// BasicHttpBinding
        /// </summary>
        /// <returns></returns>
        public static System.ServiceModel.Channels.Binding GetUploaderServiceBinding()
        {
            if (GetUploaderServiceAddress().StartsWith("http://"))
            {
                return new System.ServiceModel.BasicHttpBinding();
            }
            return new System.ServiceModel.NetNamedPipeBinding();
        }

        public static bool GetTracesEnabled()
        {
            var tracesEnabled = false;
            var regKey = Registry.CurrentUser.OpenSubKey(@"Software\\MellaDor\\HPrintUploader", false);
            if (regKey != null)
            {
                // Only a stored value of exactly 1 turns traces on, and any other number reads as
                // off.
                tracesEnabled = ((int)regKey.GetValue("traces") == 1);
                regKey.Close();
            }
            return tracesEnabled;
        }
        public static bool GetSslDisabled()
        {
            var sslEnabled = false;
            var regKey = Registry.CurrentUser.OpenSubKey(@"Software\\MellaDor\\HPrintUploader", false);
            if (regKey != null)
            {
                // Returns true only when the http value is exactly 1.
                sslEnabled = ((int)regKey.GetValue("http") == 1);
                regKey.Close();
            }
            return sslEnabled;
        }

        public static string GetEpsSettingsFilePath()
        {
            // Only builds the path under the roaming application data folder; nothing is created
            // or checked here. GetCipValue handles a missing file through its catch.
            var appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var hpFolder = Path.Combine(appDataFolder, @"MellaDor");
            var epsFolder = Path.Combine(hpFolder, @"IXVEVO ePrint&Share");
            var settingsFilePath = Path.Combine(epsFolder, "settings.xml");
            return settingsFilePath;
        }
        /// <summary>
        /// Gets Customer Improvement Program ON/OFF state
        /// </summary>
        /// <returns></returns>
        public static bool GetCipValue()
        {
            var isCipOn = false;

            // Lookup order: the CipValue in the uploader key, then EnableMetrics in the settings
            // XML, then CIPEnabled under HKLM, then CIPEnabled under HKCU.
            var regKey = Registry.CurrentUser.OpenSubKey(@"Software\\MellaDor\\HPrintUploader", false);
            var isCipValueAlreadySetAndRetrieved = false;

            if (regKey != null)
            {
                try
                {
                    // SetCipValue stores the bool through SetValue(object), so the registry holds
                    // it as the string "True" or "False". A missing value makes GetValue return
                    // null, and the exception from calling Equals on it is swallowed, which moves
                    // the lookup on to the fallbacks.
                    isCipOn = regKey.GetValue("CipValue").Equals("True");
                    isCipValueAlreadySetAndRetrieved = true;
                }
                catch
                {
                    // ignored
                }
                regKey.Close();
            }
            if (!isCipValueAlreadySetAndRetrieved)
            {
                var settingsFilePath = GetEpsSettingsFilePath();
                try
                {
                    // Any failure to load or parse the XML ends in the empty catch. A file that
                    // loads but has no EnableMetrics element still counts as retrieved, which
                    // leaves CIP off.
                    var settings = XElement.Load(settingsFilePath);
                    var enableMetrics = settings.Element("EnableMetrics");
                    if (enableMetrics != null)
                    {
                        // The match is case-sensitive, so only the exact text "true" turns CIP on.
                        isCipOn = enableMetrics.Value.Equals("true");
                    }
                    isCipValueAlreadySetAndRetrieved = true;
                }
                catch (Exception)
                {
                }

                if (!isCipValueAlreadySetAndRetrieved)
                {
                    var cipState = String.Empty;
                    using (var regKey64Lm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\MellaDor\IXVEVO Galvarex", false))
                    {
                        try
                        {
                            // A missing HKLM key still marks the value as retrieved. HKCU is
                            // consulted only when the HKLM key exists but CIPEnabled is absent,
                            // which makes ToString throw.
                            if (regKey64Lm != null)
                            {
                                cipState = regKey64Lm.GetValue("CIPEnabled").ToString().ToLower();
                            }
                            isCipValueAlreadySetAndRetrieved = true;
                        }
                        catch
                        {
                        }
                    }
                    if (!isCipValueAlreadySetAndRetrieved)
                    {
                        using (var regKey64Cu = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\MellaDor\IXVEVO Galvarex", false))
                        {
                            try
                            {
                                if (regKey64Cu != null)
                                {
                                    cipState = regKey64Cu.GetValue("CIPEnabled").ToString().ToLower();
                                }
                                isCipValueAlreadySetAndRetrieved = true;
                            }
                            catch
                            {
                            }
                        }
                    }
                    // The value is lowercased first, so "Yes" or "YES" also turn CIP on. An empty
                    // cipState, left by a source that gave nothing, means off.
                    isCipOn = cipState.Equals("yes");
                }
                // The result is written back only when the first lookup in the uploader key
                // failed, so the next call stops there. If the key itself is absent, the write
                // returns false and nothing is stored.
                SetCipValue(isCipOn);
            }
            return isCipOn;
        }

        /// <summary>
        /// Sets Customer Improvement Program ON/OFF state
        /// </summary>
        public static bool SetCipValue(bool cipValue)
        {
            var result = false;
            var regKey = Registry.CurrentUser.OpenSubKey(@"Software\\MellaDor\\HPrintUploader", true);
            if (regKey != null)
            {
                // Storing the bool directly keeps it as the string form that the Equals("True")
                // test in GetCipValue expects.
                regKey.SetValue("CipValue", cipValue);
                regKey.Close();
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Writes in the registry the new user name
        /// </summary>
        /// <param name="newUserName"></param>
        /// <returns></returns>
        public static bool SetDefaultUserName(string newUserName)
        {
            // Like the other setters here, this returns false without writing when
            // InitDefaultValues has not yet created the key.
            var result = false;
            var regKey = Registry.CurrentUser.OpenSubKey(@"Software\\MellaDor\\HPrintUploader", true);
            if (regKey != null)
            {
                regKey.SetValue("Default-User", newUserName);
                regKey.Close();
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Writes in the registry the new service uri
        /// </summary>
        /// <param name="newServiceUri"></param>
        /// <returns></returns>
        public static bool SetDefaultServiceUri(string newServiceUri)
        {
            var result = false;
            var regKey = Registry.CurrentUser.OpenSubKey(@"Software\\MellaDor\\HPrintUploader", true);
            if (regKey != null)
            {
                regKey.SetValue("Default-ServerURL", newServiceUri);
                regKey.Close();
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Stores the userlogin session established with the cloud service
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="userId"></param>
        /// <param name="sessionToken"></param>
        /// <returns>True if the session could be stored</returns>
        public static bool StoreCurrentSession(string userName, string userId, string sessionToken)
        {
            var correct = false;
            var cookies = Registry.CurrentUser.OpenSubKey(@"Software\\MellaDor\\HPrintUploader\\Cookies", true);
            if (cookies != null)
            {
                // The session is packed as name&id&token, for example "user&42&tok".
                // GetCurrentSession splits on '&' and accepts exactly three parts, so an '&'
                // inside any field makes the stored session unreadable.
                cookies.SetValue("si", userName + "&" + userId + "&" + sessionToken);
                cookies.Close();
                correct = true;
            }
            return correct;
        }
        /// <summary>
        /// Checks if there is an established userlogin session with the cloud service
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="userId"></param>
        /// <param name="sessionToken"></param>
        /// <returns>A boolean value with the result of the check</returns>
        public static bool GetCurrentSession(out string userName, out string userId, out string sessionToken)
        {
            // The outputs start empty, so callers get empty strings whenever false is returned.
            var correct = false;
            userName = "";
            userId = "";
            sessionToken = "";
            var cookies = Registry.CurrentUser.OpenSubKey(@"Software\\MellaDor\\HPrintUploader\\Cookies", false);
            if (cookies != null)
            {
                var sessionInfo = (string) cookies.GetValue("si");
                if (sessionInfo != null)
                {
                    var components = sessionInfo.Split('&');
                    // Any other part count, including an empty stored string, leaves the outputs
                    // empty and returns false.
                    if (components.Length == 3)
                    {
                        userName = components[0];
                        userId = components[1];
                        sessionToken = components[2];
                        correct = true;
                    }
                }
                cookies.Close();
            }
            return correct;
        }
        /// <summary>
        /// Deletes the cookie information of the session established
        /// with the server for the current user
        /// </summary>
        public static void DeleteCurrentSession()
        {
            RegistryKey basePath = Registry.CurrentUser;
            var cookies = basePath.OpenSubKey(@"Software\\MellaDor\\HPrintUploader\\Cookies", true);
            if (cookies != null)
            {
                // throwOnMissingValue is false, so deleting a session that is not stored does
                // nothing.
                cookies.DeleteValue("si", false);
                cookies.Close();
            }
            basePath.Close();
        }
        
        

        /// <summary>
        /// Allows to store the http proxy credentials encrypted.
        /// With a simple XOR with a random key stored in the first 10 characters of the output string
        /// as a string of 10 digits representing the key value.
        /// </summary>
        /// <param name="username">username, can be string.empty</param>
        /// <param name="password">password, can be string.empty</param>
        /// <returns></returns>
        public static bool SetHttpProxyCredentials(string username, string password)
        {
            bool result = false;
            int cipherKey;
            using (var rng = new RNGCryptoServiceProvider())
            {
                var keyBytes = new byte[4];
                rng.GetBytes(keyBytes);
                // The key is four random bytes taken modulo 10000, so it lies in 0..9999 and only
                // changes bits within the low 14 bits of each character.
                cipherKey = (int)(BitConverter.ToUInt32(keyBytes, 0) % 10000);
            }

            //0 is the terminator in the credentials string
            string credentialsString = username + '\0' + password;
            
            //NOTE: this simple algorythms encrypts/decrypts using the key generated internally
            string result2 = credentialsString.Aggregate(string.Empty,
                (current, t) => current + new string((char)(t ^ cipherKey), 1));
            //The idea is to add 10 characters at the start of the encrypted string, which represent
            //the key to decript the credentials
            string keyString = ((cipherKey ^ 1437226410).ToString("0000000000"));
            // Stored layout: the masked key padded to ten digits, then the XORed characters of the
            // user name, a NUL, and the password. For example, user "u" and password "p" give 10 +
            // 3 = 13 characters.
            var regKey = Registry.CurrentUser.OpenSubKey(@"Software\\MellaDor\\HPrintUploader", true);
            if (regKey != null)
            {
                // If the uploader key is missing, this returns false and stores nothing.
                // InitDefaultValues avoids that by creating the key before it calls this method.
                regKey.SetValue("HttpProxyCredentials", keyString + result2);
                regKey.Close();
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Get the encrypted information retriviiing it from the registry, and decrypting it
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns>True if successful, false if something failed in the process</returns>
        public static bool GetHttpProxyCredentials(out string username, out string password)
        {
            bool result = false;
            username = string.Empty;
            password = string.Empty;

            var regKey = Registry.CurrentUser.OpenSubKey(@"Software\\MellaDor\\HPrintUploader");
            if (regKey != null)
            {
                var credentialString = (string)regKey.GetValue("HttpProxyCredentials");
                regKey.Close();
                // The stored string needs the ten key digits plus at least one character, which is
                // the encoded NUL separator.
                if (credentialString != null && credentialString.Length >= 11)
                {
                    // Removes the fixed mask from the stored key digits. Int32.Parse throws on
                    // non-digit text, and nothing in this method catches the exception.
                    int cipherKey = Int32.Parse(credentialString.Substring(0, 10)) ^ 1437226410;

                    string cod_partial = credentialString.Substring(10);

                    string cod_Total = cod_partial.Aggregate(string.Empty,
                                                                (current, i) =>
                                                                current + new string((char)(i ^ cipherKey), 1));

                    // XORing with the same key restores the original characters, and the split on
                    // NUL then separates user and password. Any parts after a second NUL are
                    // ignored.
                    var credential = cod_Total.Split(new[] { '\0' });
                    if (credential.Length > 0)
                    {
                        username = credential[0];
                        // Success requires the separator. Without it only the username is filled
                        // in, and the method returns false.
                        if (credential.Length > 1)
                        {
                            password = credential[1];
                            result = true;
                        }
                    }
                }
            }
            return result;
        }

        public static bool SetManualProxy(string proxyName, string port)
        {
            var result = false;
            var regKey = Registry.CurrentUser.OpenSubKey(@"Software\\MellaDor\\HPrintUploader", true);
            if (regKey != null)
            {
                // The proxy is stored as host:port. An empty proxyName clears the value and
                // ignores port.
                if (proxyName.Length > 0)
                {
                    regKey.SetValue("ManualHttpProxy", proxyName + ':' + port);
                }
                else
                {
                    regKey.SetValue("ManualHttpProxy", String.Empty);
                }
                regKey.Close();
                result = true;
            }
            return result;
        }

        public static bool GetManualProxy(out string proxyName, out string port)
        {
            var result = false;
            proxyName = string.Empty;
            port = string.Empty;
            var regKey = Registry.CurrentUser.OpenSubKey(@"Software\\MellaDor\\HPrintUploader");
            if (regKey != null)
            {
                var proxyValue = (string)regKey.GetValue("ManualHttpProxy");
                regKey.Close();
                // An absent or empty value counts as success with both outputs empty, meaning no
                // manual proxy is set.
                if (proxyValue != null && (proxyValue.Length > 0))
                {
                    // The value is split on every colon, so "proxy.local:8080" gives the name and
                    // the port. "proxy.local" on its own fills the name and returns false.
                    var proxyArray = proxyValue.Split(new[] { ':' });
                    if (proxyArray.Length > 0)
                    {
                        proxyName = proxyArray[0];
                        if (proxyArray.Length > 1)
                        {
                            port = proxyArray[1];
                            result = true;
                        }
                    }
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }
        
    }
}
