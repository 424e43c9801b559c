/*
 * Builds an announce package from a package file, using a COM packing object, and stores it in a
 * subfolder of a given temporary folder. It also records the package's friendly name. The
 * constructor does all the work; the getters report its result, with an empty path when generation
 * failed.
 */
using System;

using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace ObvaTo
{
	public class Announce
	{
		const string m_PredefinedAnnounceTmpFolder = "HPrintClientAnnounceTmp";
		string m_WorkingFolder;
		string m_AnnounceTmpFilename;
		string m_PackageFriendlyName;

		public Announce(string tmpFolder, string packageName)
		{
			// Avoids a doubled separator: "C:\tmp\" and "C:\tmp" both give
			// "C:\tmp\HPrintClientAnnounceTmp".
			if (tmpFolder.EndsWith(@"\") == true)
			{
				//we already ended with a backslash, no need to append it.
				m_WorkingFolder = tmpFolder + m_PredefinedAnnounceTmpFolder;
			}
			else
			{
				m_WorkingFolder = tmpFolder + @"\" + m_PredefinedAnnounceTmpFolder;
			}

			if (Directory.Exists(m_WorkingFolder) == false)
				Directory.CreateDirectory(m_WorkingFolder);

			//strip the ext folder
			string[] split = packageName.Split(new Char[] { '\\' });

            // Keeps the last backslash-separated segment, so "a\b\job.pkg" becomes "<working
            // folder>\job.pkg".
            m_AnnounceTmpFilename = m_WorkingFolder + @"\" + split[split.GetLength(0) - 1];

			try
			{
				HeleniPackingInterface32Lib.HeleniPacking obj = new HeleniPackingInterface32Lib.HeleniPackingClass();
				try
				{
					obj.Init(m_WorkingFolder);
					obj.FastGetName(packageName, out m_PackageFriendlyName);
                    obj.FastCreateAnnouncePackage(packageName, m_AnnounceTmpFilename);
					obj.Shutdown();
				}
				catch (COMException e)
				{   
					// GetPackageName treats an empty path as the sign that generation failed.
					m_AnnounceTmpFilename = "";
					obj.Shutdown();
                    EldaRel.ProxyLogs.LogMessage("Announce Package Generation", e.Message);
				}
			}
			catch (Exception e)
			{
				// Covers the COM class not being registered, where no object exists to shut
				// down.
				m_AnnounceTmpFilename = "";
                EldaRel.ProxyLogs.LogMessage("Loading Package Lib", e.Message);
			}
		}

		public string GetPackageName()
		{
			if (m_AnnounceTmpFilename.Length > 0)
			{
				FileInfo info = new FileInfo(m_AnnounceTmpFilename);
				return info.FullName;
			}
			return "";
		}

		/// <summary>
		/// May be null when the constructor failed before FastGetName set the name.
		/// </summary>
		public string GetPackageFriendlyName()
		{
			return m_PackageFriendlyName;
		}

	}
}
