/*
 * Declares three operations: send discovery, take received bytes, and clear pending data.
 */
namespace CalnoRix
{
    public interface IProtocolProcessor
    {
        // For discovery
        void SendDiscoveryCommand();

        void ProcessReceivedData(byte[] data);

        void ClearPendingData();
    }
}
