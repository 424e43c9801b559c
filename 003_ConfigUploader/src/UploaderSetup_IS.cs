/*
 * Gives an installer its entry points. Install registers the uploader executable under the install
 * folder to run at logon. Uninstall stops the related processes and then removes that autorun
 * entry. Both write their steps to the temp log. Install returns the error message, which is empty
 * on success. Uninstall returns a trail of step markers that ends in FIN_OK or FIN_ERROR.
 */
using System.Configuration.Install;
using Microsoft.Win32;
using System.Resources;

namespace ConfigUploader
{
    public class UploaderSetup_IS
    {

       public UploaderSetup_IS()
        {
      
        }
      
        /// <summary>
        /// Removal runs only if stopping the processes succeeded, and cRetorno records how far the
        /// steps got. For example, a stop failure gives "1._FIN_ERROR", a failed removal gives
        /// "1._2._FIN_ERROR", and full success gives "1._2._3._FIN_OK".
        /// </summary>
        public string Uninstall()
        {
            Log_IS myLogger_IS = new Log_IS();
            myLogger_IS.WriteLog_IS("*******************************************************");
            myLogger_IS.WriteLog_IS("***********************UNINSTALL***********************");
            myLogger_IS.WriteLog_IS("*******************************************************");
            myLogger_IS.WriteLog_IS("BEGIN UNINSTALL:The Uninstall method has been called" + "  [ ConfigUploader:UNInstall]");

            bool is_ok = false;
            string cRetorno = "1._";
            string err_msg = "";
            myLogger_IS.WriteLog_IS("1.-Calling StopUploaderProcess" + "  [ ConfigUploader:UNInstall]");
            if (UploaderConfigOperations.StopUploaderProcess(ref err_msg))
            {
                cRetorno += "2._";
                myLogger_IS.WriteLog_IS("2.-Calling RemoveRunAtOnce" + "  [ ConfigUploader:UNInstall]");
                if (UploaderConfigOperations.RemoveRunAtOnce(ref err_msg))
                {
                    cRetorno += "3._";
                    myLogger_IS.WriteLog_IS("3.-After RemoveRunAtOnce:OK" + "  [ ConfigUploader:UNInstall]");
                    is_ok = true;
                }
            }
            if (!is_ok)
            {
                // err_msg holds the message from the step that failed, because each operation
                // first resets it to empty.
                myLogger_IS.WriteLog_IS("[ERROR] Failure on disable autorun:" + err_msg + " [ ConfigUploader:UNInstall]");
                cRetorno += "FIN_ERROR";
            }
            else
            {
                // err_msg is empty here, because the successful RemoveRunAtOnce reset it.
                myLogger_IS.WriteLog_IS("4.- Disable autorun: OK" + err_msg + " [ ConfigUploader:UNInstall]");
                cRetorno += "FIN_OK";
            }

            myLogger_IS.WriteLog_IS("END UNINSTALL:returning:" + cRetorno + " [ ConfigUploader:UNInstall]");
            return cRetorno;
        }

        /// <summary>
        /// The caller sees only err_msg, so an empty string means success. A true result from
        /// SetRunAtOnce when the Run key couldn't be opened also returns an empty string.
        /// </summary>
        public string Install(string sour)
        {

            Log_IS myLogger_IS = new Log_IS();
            myLogger_IS.WriteLog_IS("BEGIN INSTALL:The Install method has been called" + "  [ ConfigUploader:INSTALL]");

            string targetDirectory=sour;

            // sour must end with a path separator, for example "C:\App\" gives
            // "C:\App\ProxyUploader\CyriZo.exe".
            string upExec = targetDirectory + Definitions.CyriZoFileName;

            bool is_ok = false;
            string err_msg = "";
            myLogger_IS.WriteLog_IS("Calling SetRunAtOnce with:"+upExec+ " [ ConfigUploader:INSTALL]");
            if (UploaderConfigOperations.SetRunAtOnce(upExec, ref err_msg))
            {
                myLogger_IS.WriteLog_IS("After call SetRunAtOnce-->OK" + " [ ConfigUploader:INSTALL]");
                is_ok = true;
            }

            if (!is_ok)
            {
                myLogger_IS.WriteLog_IS("[ERROR]Failure on set autorun:" + err_msg + " [ ConfigUploader:INSTALL]");
            }

            myLogger_IS.WriteLog_IS("END INSTALL returning:" + err_msg + " [ ConfigUploader:INSTALL]");
            return err_msg;
        }

        
        
    }
}
