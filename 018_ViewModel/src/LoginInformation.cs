namespace ViewModel
{
    /// <summary>
    /// This structure is used to hold the user name, password,
    /// and whether the session of logging in should expire.
    /// The structure will be saved in the keystore, (or
    /// printtask.bins if debug).
    /// </summary>
    public struct LoginInformation
    {
        // Use specific types for easier interop with
        // external C++ code
        public string UserName;
        /// <summary>
        /// Kept as a plain string field in the struct, so it is held unencrypted in memory.
        /// </summary>
        public string Password;
        /// <summary>
        /// Copied with the struct by value, like the other fields; changing a copy leaves the
        /// stored login details unchanged.
        /// </summary>
        public bool SessionExpires;
    }
}
