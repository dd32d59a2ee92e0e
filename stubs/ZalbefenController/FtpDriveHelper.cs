// Stand-in for the FTP server's drive helper: the small program beside the FTP server that CalnoRix asks, on TCP port 7000
// of the FTP server's address, which drive the recordings go to (TcpRequest in NetWorkSocket/TcpRequest.cs, used by
// cs/IWBConfigurationPanel.cs). It keeps a drive list in memory. One request per connection, one reply:
//   10 01             drive list      -> 50 01 n letter...
//   10 02             current drive   -> 50 02 01 letter
//   20 01 01 letter   change drive    -> 60 01 letter (changed) | 60 00 letter (no such drive)
// IWBConfigurationPanel reads only replies of 3 bytes or more, so the change reply carries the letter.
// Started by ZalbefenController --ftp-helper-port 7000; it listens on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ZalbefenController
{
    static class FtpDriveHelper
    {
        static readonly object sync = new object();
        static readonly List<byte> drives = new List<byte> { (byte)'C', (byte)'D' };
        static byte current = (byte)'D';

        public static void Start(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("FTP server drive helper stand-in on 127.0.0.1:{0}", port);
            Task.Run(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    Task.Run(() => Serve(client));
                }
            });
        }

        static void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream ns = client.GetStream())
                {
                    var request = new byte[16];
                    int n = ns.Read(request, 0, request.Length);
                    byte[] reply;
                    lock (sync)
                    {
                        if (n >= 2 && request[0] == 0x10 && request[1] == 0x01)
                            reply = new byte[] { 0x50, 0x01, (byte)drives.Count }.Concat(drives).ToArray();
                        else if (n >= 2 && request[0] == 0x10 && request[1] == 0x02)
                            reply = new byte[] { 0x50, 0x02, 0x01, current };
                        else if (n >= 4 && request[0] == 0x20 && request[1] == 0x01)
                        {
                            bool known = drives.Contains(request[3]);
                            if (known)
                                current = request[3];
                            reply = new byte[] { 0x60, (byte)(known ? 0x01 : 0x00), request[3] };
                        }
                        else
                            return;
                    }
                    Console.WriteLine("ftp helper: {0} -> {1}", BitConverter.ToString(request, 0, n), BitConverter.ToString(reply));
                    ns.Write(reply, 0, reply.Length);
                }
            }
            catch (IOException)
            {
            }
        }
    }
}
