namespace BrariTro.Network
{
    /// <summary>
    /// Receives the end, the errors and the state changes of the tasks of a SecPKIServerAPI.
    /// </summary>
    public interface SecPKIServerAPIListener
    {
        void taskEnded(SecPKIServerAPI pkiServerAPI);

        void handleError(SecPKIServerAPI pkiServerAPI, string errorTitle, string message);

        void stateChanged(SecPKIServerAPI pkiServerAPI, int task, SecPKIServerAPI.PKITaskState newState, SecPKIServerAPI.PKITaskState oldState);
    }
}
