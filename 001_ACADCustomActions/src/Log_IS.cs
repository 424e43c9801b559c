/*
 * Appends timestamped lines to a fixed log file in the temp folder, opening and closing the writer
 * on each call, while Clean empties that file.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;
namespace ACADCustomActions
{

	public class Log_IS
	{
	    private StreamWriter fich;
	    private String file = Path.GetTempPath() + "Zalleza_Install.log";
		
		public Log_IS()
		{
		}
		public void Clean()
		{
		    if(File.Exists(file))
			{
				File.Delete(file);
				fich = File.CreateText(file);
				fich.Close();
			}
		}
		public void WriteLog_IS(string msg)
		{
		    // Writes nothing unless the file already exists, and neither method creates it when it
		    // is absent.
		    if (File.Exists(file))
		    {
		       	fich = File.AppendText(file);
		       	String dateStr = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
		       	String LogMessage = "[" + dateStr + "]" + "-->" + msg;
		       	fich.WriteLine(LogMessage);
		       	fich.Close();
		    }
		}
	}

	
}
