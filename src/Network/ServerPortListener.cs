namespace BrariTro.Network
{
    /// <summary>
    /// Receives the data and the state changes of a ServerPort.
    /// </summary>
    public interface ServerPortListener
    {
        /// <summary>
        /// Returns the number of octets consumed; the rest is passed again with the next data.
        /// </summary>
        int receivedMessage(ServerPort port, byte[] data);

        void changedState(ServerPort port, ServerPort.ServerPortState newState, ServerPort.ServerPortState oldState);
    }
}
