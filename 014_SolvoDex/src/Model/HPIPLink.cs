using AppDataWrapperNS;
using SolvoDex.Model.Services;

namespace SolvoDex.Model
{
    /// <summary>
    /// The application's link to the imaging engine: its data folder and the engine's render and
    /// print queue (m_pAppData), which is started by Init.
    /// </summary>
    public class HPIPLink
    {
        public readonly string m_solvoDexAppDataDir;
        public readonly IHPIPEngineService m_pAppData = new HPIPEngineService();

        public HPIPLink(string solvoDexAppDataDir)
        {
            m_solvoDexAppDataDir = solvoDexAppDataDir;
        }

        public void Init()
        {
            m_pAppData.AppData = new AppDataWrapper();
        }

        /// <summary>
        /// Queues a job file for analysis; the engine raises endRenderEventHandler with the job of
        /// that ID when it is done.
        /// </summary>
        public bool SendToTALREVIA2(string path, int jobID)
        {
            return m_pAppData.SendRenderJob(path, jobID);
        }
    }
}
