/*
 * Entry point that logs and shows a start message, gets a GUID from UnInstallHPIP with argument
 * 32, passes it back with 32, then logs and shows an end message.
 */
using System.Windows.Forms;

using System.Security.Principal;
using Microsoft.Win32;

namespace ACADCustomActions
{
	class Program
	{
		static void Main(string[] args)
		{
		    Log_IS miLog= new Log_IS();
            // Clean runs first so this run's lines start in an emptied log, but only when a log
            // file is already present.
            miLog.Clean();
		    miLog.WriteLog_IS("HELLO NEW INstall_ACAD_IS  [Install_MAIN]");
		    System.Windows.Forms.MessageBox.Show("HELLO NEW INstall_ACAD_IS", " [Install_MAIN]");
		
		    UnInstallHPIP ACAD_UnInstallHPIP =  new UnInstallHPIP();
		
		    string guid = ACAD_UnInstallHPIP.ExistOldHPIP(32);
		    ACAD_UnInstallHPIP.GetUninstallationHPIPType(32, guid);
		
		    miLog.WriteLog_IS("BYE NEW INstall_ACAD_IS  [Install_MAIN]");
		    System.Windows.Forms.MessageBox.Show("BYE NEW INstall_ACAD_IS", " [Install_MAIN]");
		}
	}
	
}
