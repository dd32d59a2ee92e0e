/*
 * Declares an empty device marker interface and the handler signatures for connect, received-data
 * and connection-lost events.
 */
namespace CalnoRix
{
    public interface ICommDevice
    {
    }

    public delegate void ConnectedEventHandler(ICommDevice sender);

    public delegate void DataReceivedEventHandler(ICommDevice sender, byte[] data);

    public delegate void ConnectionLostEventHandler(ICommDevice sender);
}
