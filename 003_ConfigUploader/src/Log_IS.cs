using System;
using System.IO;
using System.Configuration.Install;

namespace ConfigUploader
{
    /// <summary>
    /// Fichero de Log, que guarda el log en la carpeta temporal
    /// Solo se escribe si el fichero ya existe
    /// </summary>
    public class Log_IS
    {
        /// <summary>
        /// GetTempPath already ends with a separator, so the file name is appended directly.
        /// </summary>
        private string file = System.IO.Path.GetTempPath() + @"Zalleza_Install.log";
        private StreamWriter fich;
        public Log_IS()
        {
        }

        //Vacía el fichero de log. Si existe, lo borra y lo crea de nuevo
        public void Clean()
        {
            // Clean never creates the log; it only empties one that already exists.
            if (File.Exists(file))
            {
                File.Delete(file);
                // Create fichero de log
                fich = File.CreateText(file);
                fich.Close();
            }
        }

        //Escribe una una línea al final del fichero de log, con la fecha indicada.
        public void WriteLog_IS(string msg)
        {
            // If the file does not exist, messages are dropped silently, so logging is turned on
            // only by creating this file beforehand.
            if (File.Exists(file))
            {
                //cada vez que se escribe se abre para escritura y se cierra luego
                fich = File.AppendText(file);
                    //Formato fecha y hora actual
                string now = DateTime.Now.ToString(@"dd/MM/yyyy HH:mm:ss");               
                fich.WriteLine("[" + now + "]-->" + msg);
                fich.Close();
            }
        }
    }
}
