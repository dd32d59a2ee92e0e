/*
 * Holds network address settings as byte arrays; the RMS variant adds a DNS choice and a MAC
 * address but has no port.
 */
namespace CalnoRix
{
    public struct IPConfiguration
    {
        public bool isDHCPEnabled;

        public byte[] ipAddress;

        public byte[] subnetMask;

        public byte[] gateway;

        public ushort connectionPort;
    }

    public struct IPConfigurationRMS
    {
        public bool isDHCPEnabled;
        public byte[] ipAddress;
        public byte[] subnetMask;
        public byte[] gateway;
        public bool isDNSAuto;
        public byte[] preferredDNS;
        public byte[] alternateDNS;
        public byte[] macAddress;
    }
}
