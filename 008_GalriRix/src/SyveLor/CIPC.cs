using System;
using Microsoft.Win32;


namespace SyveLor
{
	// interprocess communication.
	class CIPC
	{
        // IPC Status codes.
		public const int m_StatusPendingCommand = 0;
		public const int m_StatusCompletedOK = 1;
		public const int m_StatusCompletedERROR = 2;

        private const string m_IPCCommandValue = "Command";
        private const string m_IPCParamsValue = "Params";
        private const string m_IPCReturnValue = "Return";
        private const string m_IPCStatusValue = "Status";

        RegistryKey m_Rk;
        string m_IPCKeyPath;

		/// <summary>
		/// If the key already exists it is left unchanged, so statusInitValue applies only on first
		/// creation and leftover values from an earlier run survive.
		/// </summary>
		public CIPC(int statusInitValue, string ipcKey)
		{

            // Create new IPC area in Regirstry.
            m_Rk = Registry.CurrentUser;

            // Create IPC registry area.
            m_IPCKeyPath = @"Software\Fabrikam\SolvoDexUploader\" + ipcKey;
            // Each call reopens the key and closes it again, so no registry handle stays open
            // between calls.
            RegistryKey l_Rk = m_Rk.OpenSubKey(m_IPCKeyPath);
            if (l_Rk != null)
            {
                 // Close.
                l_Rk.Close();
                return;
            }
            // create IPC area.
            l_Rk = m_Rk.CreateSubKey(m_IPCKeyPath);
            if (l_Rk != null)
            {
                l_Rk.SetValue( m_IPCCommandValue, "", RegistryValueKind.String);
                l_Rk.SetValue(m_IPCParamsValue, "", RegistryValueKind.String);
                l_Rk.SetValue(m_IPCReturnValue, "", RegistryValueKind.String);
                l_Rk.SetValue(m_IPCStatusValue, statusInitValue, RegistryValueKind.DWord);
                l_Rk.Close();
            }
		}

		// set command completed status. 
		public bool SetCommandStatus( int status)
		{
            bool bResult = false;

            // Write to Registry.
            RegistryKey l_Rk = m_Rk.OpenSubKey(m_IPCKeyPath,true);
            if (l_Rk != null)
            {
                // Written without a value kind, so an int is stored as a DWord, which matches the
                // cast in GetCommandStatus.
                l_Rk.SetValue(m_IPCStatusValue, status);
                l_Rk.Close();
                bResult = true;
            }
            return bResult;
		}

		// get command completed status
		public bool GetCommandStatus(ref int status)
		{
			bool bResult=false;

			// Read value from Registry.
			RegistryKey l_Rk = m_Rk.OpenSubKey(m_IPCKeyPath);
			if (l_Rk != null)
			{
                 object value = l_Rk.GetValue(m_IPCStatusValue);
                 l_Rk.Close();
                 // Under Mono each key is a file that the other process rewrites: a read that
                 // catches it half written misses the value, so it is read again.
                 for (int nRetries = 10; value == null && nRetries > 0; nRetries--)
                 {
                     System.Threading.Thread.Sleep(10);
                     l_Rk = m_Rk.OpenSubKey(m_IPCKeyPath);
                     value = l_Rk.GetValue(m_IPCStatusValue);
                     l_Rk.Close();
                 }
                 // The unboxing cast throws if the Status value is missing or is not a DWord.
                 status = (int) value;
                 bResult = true;
			}
			return bResult;
		}

		// post command.
		public bool PostCommandStr( string commandStr)
		{
            bool bResult = false;

            // Write to Registry.
			RegistryKey l_Rk = m_Rk.OpenSubKey( m_IPCKeyPath, true);
			if (l_Rk != null)
			{
                l_Rk.SetValue(m_IPCCommandValue, commandStr);
                l_Rk.Close();
                bResult = true;
			}
            return bResult;
		}


		// get command.
		public bool GetCommandStr( ref string commandStr)
		{
			bool bResult=false;

			// Read value from Registry.
			RegistryKey l_Rk = m_Rk.OpenSubKey(m_IPCKeyPath);
			if (l_Rk != null)
			{
                commandStr = (string)l_Rk.GetValue(m_IPCCommandValue);
                l_Rk.Close();
                bResult = true;
			}
			return bResult;
		}

		// clear IPC values for next command.
		public bool ClearIPCValues()
		{
			bool bResult=false;

            // Write to Registry.
            RegistryKey l_Rk = m_Rk.OpenSubKey(m_IPCKeyPath, true);
            if (l_Rk != null)
            {
                // Status is not reset here; callers set it separately with SetCommandStatus.
                l_Rk.SetValue(m_IPCCommandValue, "");
                l_Rk.SetValue(m_IPCParamsValue, "" );
                l_Rk.SetValue(m_IPCReturnValue, "");
                l_Rk.Close();
                bResult = true;
            }
			return bResult;
		}

		// set parameters.
		public bool SetParams( string [] parms)
		{
			bool bResult=false;            
			// An empty array writes nothing and returns false, so old Params stay in the registry.
			if( parms.Length > 0)
            {
                // Add params.
                string paramStr="";
				for( int i=0; i < parms.Length; i++)
				{
					// Check if > 1 param - add delimiter if so.
					if( i > 0)
					{
                        // Joined with newlines, so a parameter that contains a newline splits into
                        // several on reading.
                        paramStr += '\n';
					}

					// Add it.
					paramStr += parms[i];

				}

                RegistryKey l_Rk = m_Rk.OpenSubKey(m_IPCKeyPath, true);
                if (l_Rk != null)
                {
                    l_Rk.SetValue(m_IPCParamsValue, paramStr);
                    l_Rk.Close();
                    bResult = true;
                }
			}
			return bResult;
		}

		// get parameters.
		public bool GetParams( ref string [] parms)
		{
			bool bResult=false;

			// Read value from Registry.
			RegistryKey l_Rk = m_Rk.OpenSubKey(m_IPCKeyPath);
			if (l_Rk != null)
			{
                string paramStr = (string) l_Rk.GetValue(m_IPCParamsValue);
                l_Rk.Close();
                // An empty Params value comes back as one empty string, not an empty array. A
                // missing value gives null and makes Split throw.
                parms = paramStr.Split(new char[] { '\n' });
                bResult = true;
			}
			return bResult;
		}

		// get result.
		public bool GetResult( ref string result)
		{
			bool bResult=false;

			// clear result.
			result = "";

			// Read value from Registry.
			RegistryKey l_Rk = m_Rk.OpenSubKey(m_IPCKeyPath);
			if (l_Rk != null)
			{
                result = (string)l_Rk.GetValue(m_IPCReturnValue);
                l_Rk.Close();
                // Reports false when the Return value is missing, even though the key opened.
                bResult = (result != null);
			}
			return bResult;
		}

		
		// set result.
		public bool SetResult( string result)
		{
			bool bResult=false;
            

            // Write to Registry.
            RegistryKey l_Rk = m_Rk.OpenSubKey(m_IPCKeyPath, true);
            if (l_Rk != null)
            {
                l_Rk.SetValue(m_IPCReturnValue, result);
                l_Rk.Close();
                bResult = true;
            }
			return bResult;
		}
     
    }// end CIPC
}
