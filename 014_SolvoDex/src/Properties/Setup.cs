namespace HPrint.Properties
{
    /// <summary>
    /// The program's version (major.minor) and build, from the assembly's version.
    /// </summary>
    public static class Setup
    {
        private static readonly System.Version m_version = typeof(Setup).Assembly.GetName().Version;

        public static string Version
        {
            get { return m_version.Major + "." + m_version.Minor; }
        }

        public static string Build
        {
            get { return m_version.Build.ToString(); }
        }
    }
}
