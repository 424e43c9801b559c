// Stand-in for HPePSPrinterManager.exe, the printer manager that SyveLor's printer detector (007)
// starts beside its assembly with the printers to connect ("+name") and to disconnect ("-name").
// It keeps the printers it has connected in $HOME/.config/HPePSPrinterManager/printers.txt, one a
// line: a "+" adds the printer, a "-" removes it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PrinterManager
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "HPePSPrinterManager");
            string file = Path.Combine(folder, "printers.txt");
            Directory.CreateDirectory(folder);
            var printers = new List<string>(File.Exists(file) ? File.ReadAllLines(file) : new string[0]);
            foreach (string arg in args.Where(a => a.Length > 1))
            {
                printers.Remove(arg.Substring(1));
                if (arg[0] == '+')
                {
                    printers.Add(arg.Substring(1));
                }
            }
            File.WriteAllLines(file, printers);
            return 0;
        }
    }
}
