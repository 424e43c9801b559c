using SyveLor;

namespace AlviVo.SharedIPC
{
    /// <summary>
    /// Command status values of the channels that peer programs share with the uploader
    /// (AccountIPC, RepositoryIPC). The first three match CIPC's status codes: a peer posts a
    /// command with Break (pending) and reads back Ok or ProcessFailed.
    /// </summary>
    enum State
    {
        Break = CIPC.m_StatusPendingCommand,
        Ok = CIPC.m_StatusCompletedOK,
        ProcessFailed = CIPC.m_StatusCompletedERROR,
        IPCFail,
        CompatibilityMode
    }
}
