/*
 * Treats the command line as a package file name, reads the package's jobs during Parse and adds
 * each one as an InputFile. Process has no work of its own and only reports whether Parse
 * succeeded.
 */
using System;
using System.Collections.Generic;

namespace SolvoDex.Model
{
    public class CommandPackage : Command
    {
        private readonly string m_packageFileName;

        public CommandPackage(string commandLine, IUserAgent userAgent)
            : base(userAgent)
        {
            m_packageFileName = commandLine;
        }

        public override bool Parse()
        {
            WasParsedOk = false;
            // Declared outside the try so the finally block can shut the package down even when
            // Open or ReadJobs throws.
            IPackage package = null;
            
            try
            {
                package = new FakeCPackage();
                package.Open(m_packageFileName);
                List<PackageJob> jobs = package.ReadJobs();

                foreach (PackageJob job in jobs)
                {
                    Add(new InputFile(job.Path, job.JobFileName, true, InputFile.ScaleMode.AsSpecifiedByFile));
                }

                // Reached only after every job was added; any exception skips it, so Parse returns
                // false.
                WasParsedOk = true; 
            }
            catch (Exception)
            {
            }
            finally
            {
                if (package != null)
                {
                    package.Shutdown();
                }
            }
            return WasParsedOk;
        }

        public override bool Process()
        {
            if (WasParsedOk == true)
            {
                // Do nothing. The job is done already.
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
