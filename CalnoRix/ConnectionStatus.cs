/*
 * Enumerates connection states and whether a link is serial or Ethernet.
 */
namespace CalnoRix
{
    public enum ConnectionStatus
    {
        Disconnected = 0,
        Connecting,
        Connected,
    }

    public enum ConnectionType 
    {
        Serial = 0,
        Ethernet,
    }
}
