using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using SolvoDex.Utils;

namespace SolvoDex.Model
{
    /// <summary>
    /// The user-agent string the application sends with its web requests.
    /// </summary>
    public interface IUserAgent
    {
        string UserAgent { get; }
        string CurrentReferrer { get; set; }
        event EventHandler<UserAgentChangedEventArgs> UserAgentChanged;
    }

    /// <summary>
    /// The identity of this installation.
    /// </summary>
    public interface IUuid
    {
        bool AppInstalledFromDriver { get; }
        string Uuid { get; }
    }

    public interface IHash
    {
        string Hash(char[] value);
    }

    /// <summary>
    /// The installation's identity: a GUID made once and kept in the application's data folder.
    /// The service-driver build of the application is the one installed with a driver.
    /// </summary>
    public class RealUuid : IUuid
    {
        private readonly string m_uuid;

        public RealUuid(string appDataDir)
        {
            string fileName = Path.Combine(appDataDir, "uuid");
            if (!File.Exists(fileName))
            {
                File.WriteAllText(fileName, Guid.NewGuid().ToString());
            }
            m_uuid = File.ReadAllText(fileName).Trim();
        }

        public bool AppInstalledFromDriver
        {
            get { return ConfigMgr.Instance.ReadString("/Config/Values/AppSymbolName").Equals("HPServiceDriver"); }
        }

        public string Uuid
        {
            get { return m_uuid; }
        }
    }

    /// <summary>
    /// SHA-1 of the characters' UTF-8 bytes, in hexadecimal.
    /// </summary>
    public class RealHash : IHash
    {
        public string Hash(char[] value)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                return BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(value))).Replace("-", "");
            }
        }
    }
}
