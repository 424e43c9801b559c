using System.Collections.Generic;
using SysIO = System.IO;
using System;

namespace SolvoDex.Model
{
	/// <summary>
	/// Only stores its arguments; Run always throws and Cancel does nothing.
	/// </summary>
	public class RemoteJobRemotePrinterJob : ScheduledJob
	{
		private readonly IProxy m_proxy;
		private readonly List<RemoteJob> m_jobs;
		private readonly RemotePrinter m_printer;
		private readonly string m_userName;
		private readonly string m_packageName;

		#region Constructors (1)

		/// <summary>
		/// Initializes a new instance of the <see cref="RemoteJobRemotePrinterJob" /> class.
		/// </summary>
		/// <param name="proxy">The proxy.</param>
		/// <param name="jobs">The jobs.</param>
		/// <param name="printer">The printer.</param>
		/// <param name="userName">Name of the user.</param>
		/// <param name="packageName">Name of the package.</param>
		public RemoteJobRemotePrinterJob(IProxy proxy, List<RemoteJob> jobs, RemotePrinter printer, string userName,
			string packageName)
		{
			m_proxy = proxy;
			m_jobs = jobs;
			m_printer = printer;
			m_userName = userName;
			m_packageName = packageName;
		}

		#endregion Constructors

		#region Methods (2)

		// Public Methods (2) 

		public bool Run()
		{
			throw new NotSupportedException();
		}

		public void Cancel()
		{
		}

		#endregion Methods

		#region Events (1)

		// Public Events (1) 

		/// <summary>
		/// Occurs when the progress of the job changes.
		/// </summary>
		public event EventHandler<ScheduledJobProgressChangedEventArgs> ProgressChanged = (object s, ScheduledJobProgressChangedEventArgs e) => { };

		#endregion Events
	}
}
