namespace CalnoRix
{
    public enum ConnectionStatus
    {
        Disconnected = 0,
        Connecting,
        Connected,

        NotConnected = Disconnected,
        Closed = Disconnected,
    }

    public enum ConnectionType 
    {
        Serial = 0,
        Ethernet,
    }
}
