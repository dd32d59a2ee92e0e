// Stand-in for the ZALBEFEN classroom controller, the device CalnoRix configures over Ethernet (the device is not here).
// It listens on 127.0.0.1 at the port given on its command line, reads the frames JALRATRARemoteControl builds and
// answers them as JALRATRARemoteControl parses them (CalnoRix/JALRATRARemoteControl.PacketProcessing.cs,
// CalnoRix/JALRATRARemoteControl.IWB.cs). What it is sent it keeps in memory, and the next inquiry answers with it.
//   PC -> controller    [LEN, 0C, FF, CMD, params..., CS]      IWB: [LEN, 0C, FF, 70|72|75, msgId, subId, 00, payload..., CS]
//   controller -> PC    [03, 0C, CS] ack (keep-alive, sets, controls), [03, 0B, CS] bad checksum,
//                       [07, 08, x, cdc, x, x, CS] status, [07, 09, major, minor, model, flags, CS] version,
//                       [LEN, 0A, x, CODE, data..., CS] answer, IWB: [LEN, 0A, x, 71|73|75, id, subId, respCode, payload..., CS]
// LEN counts the whole frame, CS makes all its bytes sum to 0 mod 256; byte 2 (x) is 0C and is not read by the program.
// Legacy values are little-endian, IWB payloads big-endian.
// Usage: ZalbefenController --port 5000 [--model 2] [--firmware 1.80] [--ftp-helper-port 7000]
//   model: 0 IAP, 1 ZALBEFEN_1000, 2 ZALBEFEN_2000, 3 RLC_3000, 8 BLED_SW86
// Firmware update (serial: a pty or virtual COM port bridged to the TCP port): after the update-mode command 03 44|45 CS
// (acked like any short frame) the connection carries a YMODEM transfer, handed to Debian's lrzsz `rz --ymodem -y` (file
// into the current folder; bytes read with the command go to rz first). When rz succeeds the firmware (44) or RMS micom
// (45) minor version is raised; either way the protocol is answered again on that connection. Without rz: logged only.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace ZalbefenController
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = 5000, ftpHelperPort = 0;
            byte model = 2, major = 1, minor = 80;
            try
            {
                for (int i = 0; i < args.Length; i += 2)
                {
                    switch (args[i])
                    {
                        case "--port": port = int.Parse(args[i + 1]); break;
                        case "--model": model = byte.Parse(args[i + 1]); break;
                        case "--firmware":
                            string[] v = args[i + 1].Split('.');
                            major = byte.Parse(v[0]);
                            minor = byte.Parse(v[1]);
                            break;
                        case "--ftp-helper-port": ftpHelperPort = int.Parse(args[i + 1]); break;
                        default: throw new ArgumentException(args[i]);
                    }
                }
            }
            catch (Exception)
            {
                Console.Error.WriteLine("usage: ZalbefenController --port 5000 [--model 0|1|2|3|8] [--firmware 1.80] [--ftp-helper-port 7000]");
                return 2;
            }

            var controller = new Controller(model, major, minor, (ushort)port);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("ZALBEFEN controller stand-in (model {0}, firmware {1}.{2}) on 127.0.0.1:{3}", model, major, minor, port);
            if (ftpHelperPort != 0)
                FtpDriveHelper.Start(ftpHelperPort);

            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Task.Run(() => controller.Serve(client));
            }
        }
    }

    class Controller
    {
        const byte PACKET_STATUS = 0x08, PACKET_VERSION = 0x09, PACKET_ANSWER = 0x0A, PACKET_ERROR = 0x0B, PACKET_RESPONSE = 0x0C;
        const byte IWB_REQUEST_RESPONSE = 0x71, IWB_INQUIRY = 0x72, IWB_INQUIRY_RESPONSE = 0x73, IWB_NOTIFICATION = 0x75;
        const byte SUCCESS = 0x00, PENDING = 0x01, NO_SUCH_RECORD = 0x82, NOT_SUPPORTED = 0x88, FAILURE = 0xFF;
        const byte SELF = 0x0C;

        // Command -> index in the GET_STATUS answer (input, projector, gooseneck, mic1, mic2, HDMI line, AV player)
        static readonly Dictionary<byte, int> StatusIndex = new Dictionary<byte, int>
        {
            [0x10] = 0, [0x11] = 1, [0x15] = 2, [0x16] = 3, [0x17] = 4, [0x18] = 5,
            [0x19] = 6, [0x1A] = 7, [0x1B] = 8, [0x1C] = 9, [0x1D] = 10,
        };

        readonly object sync = new object();
        readonly byte model;
        readonly ushort port;
        byte fwMajor, fwMinor;
        byte iwbId;
        int irCommand;

        // Versions and what the USB memory holds (not reset by InitializeSetup)
        byte[] rmsVersion = { 1, 2, 3, 4, 0, 6 };                  // RMS app 1.2.3.4, RMS micom 0.6
        byte[] usbRMSApp = { 1, 2, 3, 5 }, usbRMSMicom = { 0, 7 };
        byte[] iwbApp = { 1, 0, 4 }, iwbUpdateVersion = { 1, 0, 5 };
        const string IwbUpdateFile = "IWBApp_1.0.5.pkg";
        // Recordings on the RMS board's disk, free space on the USB memory, the file being moved
        List<(string name, long size)> files = new List<(string, long)> { ("20240311_090000.mp4", 734003200L), ("20240311_101500.mp4", 1258291200L) };
        long usbFree = 8589934592L;
        int moving = -1;

        // Configuration (payloads as the answers carry them, from byte 4 or, for IWB, from byte 7)
        byte[] status, general, mac, ip, rmsIp, screen, osd, ftp, camera, display, pip;
        byte[][] audio, projector, ir;
        byte[] iwbDisplay, streaming, recording, profiles;
        List<(string ssid, bool secured, byte strength)> aps;
        int apConnected;
        byte[][] platforms;
        byte platform;
        bool linked, linking;

        public Controller(byte model, byte fwMajor, byte fwMinor, ushort port)
        {
            this.model = model;
            this.fwMajor = fwMajor;
            this.fwMinor = fwMinor;
            this.port = port;
            Defaults();
        }

        void Defaults()
        {
            status = new byte[] { 0, 0, 20, 0, 20, 0, 20, 0, 20, 0, 0 };
            // start input, USB, EDID, PC/projector power on start and off on exit, WOL MAC and port,
            // password, auto screen off and its time, auto exit and its time (steps of 600: 30 minutes), then by model
            general = B(0, 0, 0, 1, 1, 1, 1, 0x02, 0, 0, 0, 0, 0x10, LE16(9), 0, 1, LE16(10), 0, LE16(1800),
                model == 1 ? B(1)                               // start page
                           : B(0, 0, 0, 0, 1, 1, 0, 1, 0));     // HDMI1-3 source, aux, amp on/off, sub board, start page, projector 2
            int numofAudioSource = model == 1 ? 8 : model == 3 ? 4 : model == 8 ? 1 : 7;
            audio = Enumerable.Range(0, numofAudioSource).Select(i => B(20, 7, 7, 7, 0x80 | 15, 0)).ToArray();
            mac = B(0x02, 0, 0, 0, 0, 0x01);
            ip = B(0, 127, 0, 0, 1, 255, 0, 0, 0, 127, 0, 0, 1, LE16(port));
            rmsIp = B(0, 192, 168, 0, 101, 255, 255, 255, 0, 192, 168, 0, 1, 0, 8, 8, 8, 8, 8, 8, 4, 4, 0x02, 0, 0, 0, 0, 0x02);
            projector = new byte[7][];
            // RS232, model name, baud rate, 8 bits, no parity, 1 stop bit, source for PC/laptop/HDMI3/VGA1/VGA2, repeat for IR power off
            projector[0] = B(0, "Generic Projector".PadRight(24, '\0'), BitConverter.GetBytes(9600), 0, 0, 0, 1, 2, 0, 1, 2, 0);
            string[] codes = { "PWR ON\r", "PWR OFF\r", "SOURCE 10\r", "SOURCE 30\r", "MUTE ON\r", "MUTE OFF\r" };
            for (int i = 0; i < 6; i++)
                projector[i + 1] = B(codes[i].Length, codes[i].PadRight(24, '\0'), 0, 0);   // codes, repeat 1, interval 0.5 s
            screen = B(0x0F, 0, 20, 0, 20, 0, 20, 0, 20);
            ir = Enumerable.Range(0, 6).Select(i => new byte[0]).ToArray();
            osd = B(1, 1, 10, 10, 10, 10, 2, 0, 1, 10, 10, 10, 10, 0, 2);  // OSD on; logo right top; title left bottom
            ftp = B(127, 0, 0, 1, LE16(21), Str("/recording"));
            camera = B(0, 0, LE16(96), 0);                              // 0, protocol 0, 9600 baud (/100), port 0
            display = B(1, 0);
            pip = B(255, 255, 255, 2,
                Enumerable.Repeat(B(LE16(0), LE16(0), LE16(1920), LE16(1080)), 4).SelectMany(x => x).ToArray(),
                LE16(480), LE16(270), LE16(640), LE16(360), LE16(960), LE16(540),
                Enumerable.Repeat(B(LE16(20), LE16(20)), 12).SelectMany(x => x).ToArray());

            iwbDisplay = B(1, 0, 1, 2, 3);
            streaming = B(1, BE16(120), 0, 0, 3);                       // allowed, 120 minutes, qualities, count-down 3 s
            recording = B(0, BE16(120), 0, 0);
            profiles = B(0, BE16(8000), 1, BE16(4000), 1, BE16(2000));  // high 60 fps (0), medium and low 30 fps (1), kbps
            aps = new List<(string, bool, byte)> { ("Classroom-5G", true, 3), ("School-Guest", false, 2), ("Office-AP", true, 1) };
            apConnected = 0;
            platforms = new[] { B(0, 0), B(0), B(0, 0) };              // YouTube, Facebook, Custom
            platform = 0;
            linked = linking = false;
        }

        public void Serve(TcpClient client)
        {
            var remote = client.Client.RemoteEndPoint;
            Console.WriteLine("{0} connected", remote);
            var frame = new byte[256];
            var buffer = new byte[1024];
            int wp = 0, n, update = 0;
            byte[] rest = null;
            try
            {
                using (client)
                using (NetworkStream ns = client.GetStream())
                {
                    while ((n = ns.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        var output = new List<byte[]>();
                        for (int i = 0; i < n; i++)
                        {
                            if (wp == 0 && buffer[i] <= 2)
                                continue;
                            frame[wp++] = buffer[i];
                            if (wp < frame[0])
                                continue;
                            byte[] f = frame[..wp];
                            wp = 0;
                            Log("<-", f);
                            try
                            {
                                if (f.Sum(b => b) % 256 != 0)
                                    throw new InvalidDataException();
                                lock (sync)
                                    Handle(f, output);
                                if (f[0] == 3 && (f[1] == 0x44 || f[1] == 0x45))
                                {
                                    update = f[1];                    // update mode: the rest of the chunk is YMODEM
                                    rest = buffer[(i + 1)..n];
                                    break;
                                }
                            }
                            catch (Exception e) when (e is InvalidDataException || e is ArgumentException || e is IndexOutOfRangeException)
                            {
                                output.Add(Frame(PACKET_ERROR));     // bad checksum or a frame too short for its command
                            }
                        }
                        foreach (byte[] r in output)
                        {
                            Log("->", r);
                            ns.Write(r, 0, r.Length);
                        }
                        if (update != 0 && Receive(client.Client, ns, rest))
                            lock (sync)
                                if (update == 0x44) fwMinor++; else rmsVersion[5]++;
                        update = 0;
                    }
                }
            }
            catch (IOException)
            {
            }
            Console.WriteLine("{0} disconnected", remote);
        }

        // YMODEM through rz, joined to the connection by pipes (not a pty: rz flushes its terminal on exit, its last ACK with it)
        static bool Receive(Socket socket, NetworkStream ns, byte[] rest)
        {
            try
            {
                using Process rz = Process.Start(new ProcessStartInfo("rz", "--ymodem -y") { RedirectStandardInput = true, RedirectStandardOutput = true });
                Stream input = rz.StandardInput.BaseStream;
                Task output = rz.StandardOutput.BaseStream.CopyToAsync(ns);
                var buffer = new byte[1024];
                input.Write(rest);
                input.Flush();
                while (!rz.HasExited)
                {
                    if (!socket.Poll(100000, SelectMode.SelectRead) || rz.HasExited)
                        continue;                                       // what comes after rz's end is the protocol's
                    int n = ns.Read(buffer, 0, buffer.Length);
                    if (n == 0)
                    {
                        rz.Kill();                                      // the connection is gone
                        break;
                    }
                    try
                    {
                        input.Write(buffer, 0, n);
                        input.Flush();
                    }
                    catch (IOException)
                    {
                        break;                                          // rz has ended: bytes sent after its last ACK are lost
                    }
                }
                rz.WaitForExit();
                output.Wait();                                          // rz's last ACK
                Console.WriteLine("rz exited with {0}", rz.ExitCode);
                return rz.ExitCode == 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("rz: {0}", e.Message);                // not installed, or the connection is lost
                return false;
            }
        }

        void Handle(byte[] f, List<byte[]> o)
        {
            int len = f[0];
            if (len < 5 || f[1] != 0x0C)
            {
                // keep-alive 03 09 F4, update mode 03 44|45 CS (serial only), AppsTestCommand [LEN, 12, command, param..., CS]
                if (f[1] == 0x12 && f[2] == 21)                         // InitializeSetup
                    Defaults();
                o.Add(Frame(PACKET_RESPONSE));
                return;
            }

            byte cmd = f[3];
            byte[] data = f[4..(len - 1)];
            byte p = data.Length > 0 ? data[0] : (byte)0;
            switch (cmd)
            {
                case 0x08: o.Add(Frame(PACKET_STATUS, SELF, 0, 0, 0)); break;                            // GET_MODEL_ID
                case 0x09: o.Add(Frame(PACKET_VERSION, fwMajor, fwMinor, model, model == 2 ? 1 : 0)); break; // GET_VERSION (flags: matrix switching)
                case 0x40: o.Add(Answer(cmd, status)); break;                                            // GET_STATUS
                case 0x57: o.Add(Answer(cmd, general)); break;                                           // GET_GENERAL_CONFIGURATION
                case 0x58: Store(general, data); Ack(o); break;                                          // SET_GENERAL_CONFIGURATION
                case 0x47: o.Add(Answer(cmd, audio.SelectMany(a => a).ToArray())); break;                // GET_AUDIO_STATUS
                case 0x41: case 0x42: case 0x43: case 0x44: case 0x45: case 0x46:                        // AUDIO_VOLUME ... AUDIO_MUTE
                    if (data.Length > 1 && p < audio.Length)
                        audio[p][cmd - 0x41] = data[1];
                    Ack(o);
                    break;
                case 0x48: o.Add(Answer(cmd, mac)); break;                                               // GET_MAC_ADDRESS
                case 0x49: o.Add(Answer(cmd, ip)); break;                                                // GET_IP_CONFIGURATION
                case 0x4C: o.Add(Answer(cmd, rmsIp)); break;                                             // GET_RMS_IP_CONFIGURATION
                case 0x4D:                                                                               // GET_PROJECTOR_CONFIGURATION 0..6
                    if (p < 7) o.Add(Answer(cmd, p, projector[p])); else Ack(o);
                    break;
                case 0x4E:                                                                               // SET_PROJECTOR_CONFIGURATION
                    if (p < 7) Store(projector[p], data[1..]);
                    Ack(o);
                    break;
                case 0x4F: o.Add(Answer(cmd, screen)); break;                                            // GET_SCREEN_ELEVATOR_CONFIGURATION
                case 0x50: Store(screen, data); Ack(o); break;                                           // SET_SCREEN_ELEVATOR_CONFIGURATION
                case 0x51:                                                                               // START_IR_LEARNING: "learns" a code
                    Ack(o);
                    if (p < 6)
                    {
                        ir[p] = Enumerable.Range(0, 96).Select(i => (byte)(i * 7 + p * 13)).ToArray();
                        o.AddRange(IRBlocks(p));
                    }
                    break;
                case 0x52: if (p < 6) o.AddRange(IRBlocks(p)); else Ack(o); break;                       // GET_IR_DATA 0..5
                case 0x53:                                                                               // SET_IR_DATA, blocks as GET_IR_DATA
                    if (p == 0 && data.Length >= 4 && data[1] < 6)
                    {
                        irCommand = data[1];
                        ir[irCommand] = new byte[Math.Min(data[2] | data[3] << 8, 480)];
                        Array.Copy(data, 4, ir[irCommand], 0, Math.Min(data.Length - 4, ir[irCommand].Length));
                    }
                    else if (p == 1 && data.Length >= 3 && data[1] < ir[irCommand].Length)
                        Array.Copy(data, 3, ir[irCommand], data[1], Math.Min(Math.Min(data[2], data.Length - 3), ir[irCommand].Length - data[1]));
                    Ack(o);
                    break;
                case 0x56: if (p < 6) ir[p] = new byte[0]; Ack(o); break;                                // DELETE_IR_DATA
                case 0x59: o.Add(Answer(cmd, rmsVersion)); break;                                        // GET_RMS_FIRMWARE_VERSION
                case 0x5A:                                                                               // CHECK_RMS_USB_MEMORY (0 RMS app, 1 all)
                    o.Add(Answer(cmd, p == 0 ? 0x04 : 0x07, 0, fwMajor, fwMinor + 1, 0, usbRMSMicom, 0, usbRMSApp));
                    break;
                case 0x5B:                                                                               // START_RMS_FIRMWARE_UPDATE
                    Ack(o);
                    if (p == 2)                                                                          // main board: the program reconnects
                        fwMinor++;
                    else
                    {
                        Array.Copy(p == 0 ? usbRMSApp : usbRMSMicom, 0, rmsVersion, p == 0 ? 0 : 4, p == 0 ? 4 : 2);
                        o.Add(Answer(0x59, rmsVersion));                                                 // the RMS board is back
                    }
                    break;
                case 0x5C: o.Add(Answer(cmd, camera)); break;                                            // GET_CAMERA_CONFIGURATION [0, protocol, baud, port]
                case 0x5D: Store(camera, data); Ack(o); break;                                           // SET_CAMERA_CONFIGURATION, same layout
                case 0x60: o.Add(Answer(cmd, osd)); break;                                               // GET_STREAMING_OSD_CONFIGURATION
                case 0x61: Store(osd, data); Ack(o); break;                                              // SET_STREAMING_OSD_CONFIGURATION
                case 0x63: o.Add(Answer(cmd, ftp)); break;                                               // GET_FILE_TRANSFER_CONFIGURATION
                case 0x64: ftp = data; Ack(o); break;                                                    // SET_FILE_TRANSFER_CONFIGURATION
                case 0x66:                                                                               // DELETE_ALL_RECORDING_FILES
                    files.Clear();
                    o.Add(Answer(0x82, 1, 0));                                                           // all files deleted
                    break;
                case 0x67: o.Add(Answer(cmd, display)); break;                                           // GET_STREAMING_DISPLAY_CONFIGURATION
                case 0x68: Store(display, data); Ack(o); break;                                          // SET_STREAMING_DISPLAY_CONFIGURATION
                case 0x30: o.Add(Answer(cmd, 0, files.Count, usbFree)); break;                           // GET_RECORDING_DISK_INFORMATION
                case 0x31:                                                                               // GET_RECORDING_FILE_INFORMATION
                    o.Add(p < files.Count ? Answer(cmd, 0, files[p].size, Str(files[p].name)) : Answer(cmd, 1));
                    break;
                case 0x32:                                                                               // MOVE_RECORDING_FILE_TO_USB: started
                    moving = p < files.Count ? p : -1;
                    o.Add(moving >= 0 ? Answer(0x89, 1, 0) : Answer(0x89, 2, 1));
                    break;
                case 0x33:                                                                               // GET_MOVING_RECORDING_FILE_STATUS
                    if (moving < 0)
                        o.Add(Answer(cmd, 0, 0L));
                    else
                    {
                        long size = files[moving].size;                                                  // done: copied all, result 0 (ended)
                        o.Add(Answer(cmd, 0, size));
                        o.Add(Answer(0x89, 0, 0));
                        files.RemoveAt(moving);
                        usbFree -= size;
                        moving = -1;
                    }
                    break;
                case 0x35: o.Add(Answer(cmd, pip)); break;                                               // GET_PIP_CONFIGURATION
                case 0x36:                                                                               // SET_PIP_CONFIGURATION
                    if (p == 0)                                                                          // border colour, thickness
                        Array.Copy(data, 1, pip, 0, 4);
                    else if (p <= 4)                                                                     // main view of position p - 1
                        Array.Copy(data, 1, pip, 4 + 8 * (p - 1), 8);
                    else if (p <= 7)                                                                     // size p - 5, margin at position data[5]
                    {
                        Array.Copy(data, 1, pip, 36 + 4 * (p - 5), 4);
                        if (data[5] < 4)
                            Array.Copy(data, 6, pip, 48 + 16 * (p - 5) + 4 * data[5], 4);
                    }
                    Ack(o);
                    break;
                case 0x70: case IWB_INQUIRY: case IWB_NOTIFICATION: HandleIWB(f, o); break;
                default:        // controls (input, projector, audio levels, AV player, screen, elevator, light, PC power), tests, clock, camera, OSD image copy
                    if (StatusIndex.TryGetValue(cmd, out int index))
                        status[index] = p;
                    Ack(o);
                    break;
            }
        }

        void HandleIWB(byte[] f, List<byte[]> o)
        {
            byte type = f[3], id = f[4], msg = f[5];
            byte[] d = f[7..(f[0] - 1)];
            if (type == IWB_INQUIRY)
            {
                o.Add(Inquiry(id, msg, d));
                return;
            }
            if (type == IWB_NOTIFICATION)
            {
                if (msg == 16)                                          // YOUTUBE_ACCOUNT_AUTH_WAIT_PULSE -> the link request's result:
                {                                                       // the user has entered the code on the auth site by now
                    linked |= linking;
                    linking = false;
                    o.Add(Notify(146, 0, id, linked ? SUCCESS : PENDING));
                }
                return;
            }

            o.Add(IWB(IWB_REQUEST_RESPONSE, id, msg, SUCCESS));
            switch (msg)
            {
                case 0:                                                 // START_WIFI_SCAN -> WIFI_SCAN_RESULT
                    o.Add(Notify(129, aps.Count, apConnected < 0 ? 255 : apConnected));
                    break;
                case 1:                                                 // CONNECT_WIFI_AP [index, password] -> WIFI_AP_CONNECTION_RESULT
                    bool known = d.Length > 0 && d[0] < aps.Count;
                    if (known)
                        apConnected = d[0];
                    o.Add(Notify(130, d.Length > 0 ? d[0] : 0, known ? SUCCESS : NO_SUCH_RECORD));
                    break;
                case 3:                                                 // DISPLAY_CONFIGURATION -> DISPLAY_CONFIGURATION_CHANGED (all)
                    Store(iwbDisplay, d);
                    o.Add(Notify(162, 0x07, iwbDisplay));
                    break;
                case 4:                                                 // START_APP_UPDATE -> APP_UPDATE_RESULT
                    iwbApp = (byte[])iwbUpdateVersion.Clone();
                    o.Add(Notify(131, SUCCESS));
                    break;
                case 16: o.Add(Notify(144, 1, 0)); break;               // START_STREAMING -> STREAMING_STATUS_CHANGED on
                case 17: o.Add(Notify(144, 0, 0)); break;               // STOP_STREAMING -> off
                case 18:                                                // START_LINK_YOUTUBE_ACCOUNT -> YOUTUBE_ACCOUNT_REQ_RESULT pending:
                    linking = true;                                     // the program shows the auth site and sends wait pulses
                    o.Add(Notify(146, 0, id, PENDING));
                    break;
                case 19: o.Add(Notify(146, 1, id, linked ? SUCCESS : FAILURE)); break;   // START_VERIFY_YOUTUBE_ACCOUNT
                case 20:                                                // START_UNLINK_YOUTUBE_ACCOUNT
                    linked = false;
                    o.Add(Notify(146, 2, id, SUCCESS));
                    break;
                case 21: linking = false; break;                        // CANCEL_LIVECAST_ACCOUNT_LINK
                case 23:                                                // STREAMING_CONFIGURATION -> STREAMING_CONFIGURATION_CHANGED (all)
                    Store(streaming, d);
                    o.Add(Notify(160, 0x0F, streaming));
                    break;
                case 24:                                                // STREAMING_PLATFORM_SETTINGS [platform, current, settings...]
                    if (d.Length >= 2 && d[0] < 3)
                    {
                        platforms[d[0]] = d[2..];
                        if (d[1] != 0)
                            platform = d[0];
                    }
                    break;
                case 25:                                                // RECORDING_CONFIGURATION -> RECORDING_CONFIGURATION_CHANGED
                    Store(recording, d);
                    o.Add(Notify(161, 0x06, recording));                // duration and qualities
                    break;
                case 27: o.Add(Notify(147, SUCCESS)); break;            // TEST_INTERNET_CONNECTION -> INTERNET_CONNECTION_TEST_RESULT
                case 28: Store(profiles, d); break;                     // RECORDING_PROFILE_CONFIGURATION
            }
        }

        byte[] Inquiry(byte id, byte msg, byte[] d)
        {
            byte[] r;
            switch (msg)
            {
                case 0: r = B(); break;                                 // SERVICE_READY
                case 1: r = B(aps.Count, apConnected < 0 ? 255 : apConnected); break;   // WIFI_AP_LIST
                case 2:                                                 // WIFI_AP [index]: flags 1 secured, 2 selected, 4 connected
                    if (d.Length < 1 || d[0] >= aps.Count)
                        return IWB(IWB_INQUIRY_RESPONSE, id, msg, NO_SUCH_RECORD);
                    var ap = aps[d[0]];
                    r = B(d[0], Str(ap.ssid), (ap.secured ? 1 : 0) | (d[0] == apConnected ? 6 : 0), ap.strength);
                    break;
                case 4: r = iwbDisplay; break;                          // DISPLAY_CONFIGURATION
                case 5: r = iwbApp; break;                              // INSTALLED_APP_INFO
                case 6: r = B(Str(IwbUpdateFile), iwbUpdateVersion); break;   // APP_UPDATE_FILE_INFO
                case 17: r = streaming; break;                          // STREAMING_CONFIGURATION
                case 18: r = recording; break;                          // RECORDING_CONFIGURATION (size code, duration, qualities)
                case 20: r = B(1, linked, Str(linked ? "teacher@example.com" : "")); break;   // YOUTUBE_USER_ACCOUNT
                case 21:                                                // YOUTUBE_AUTH_SITE_INFO: [total, offset, size, (count, url, user code)]
                    const string url = "https://www.google.com/device";
                    byte[] s = B(1, BE16(url.Length), url, Str("ABCD-EFGH"));
                    r = B(BE16(s.Length), BE16(0), s.Length, s);
                    break;
                case 24:                                                // STREAMING_PLATFORM_SETTINGS [platform or FF for the current one]
                    byte pf = d.Length > 0 && d[0] < 3 ? d[0] : platform;
                    r = B(pf, pf == platform, platforms[pf]);
                    break;
                case 28: r = profiles; break;                           // RECORDING_PROFILE_CONFIGURATION
                case 32: r = B(1); break;                               // IWB_INFORMATION: board present
                default: return IWB(IWB_INQUIRY_RESPONSE, id, msg, NOT_SUPPORTED);
            }
            return IWB(IWB_INQUIRY_RESPONSE, id, msg, SUCCESS, r);
        }

        IEnumerable<byte[]> IRBlocks(byte p)
        {
            byte[] d = ir[p];
            int m = Math.Min(d.Length, 231);
            yield return Answer(0x52, 0, p, LE16(d.Length), d[..m]);
            for (int offset = m; offset < d.Length; offset += 232)
            {
                int k = Math.Min(d.Length - offset, 232);
                yield return Answer(0x52, 1, (byte)offset, k, d[offset..(offset + k)]);
            }
        }

        void Ack(List<byte[]> o) { o.Add(Frame(PACKET_RESPONSE)); }

        byte[] Answer(byte code, params object[] data) { return Frame(PACKET_ANSWER, SELF, code, B(data)); }

        byte[] IWB(byte type, byte id, byte subId, byte responseCode, params object[] payload)
        {
            return Frame(PACKET_ANSWER, SELF, type, id, subId, responseCode, B(payload));
        }

        byte[] Notify(byte subId, params object[] payload) { return IWB(IWB_NOTIFICATION, iwbId++, subId, 0, payload); }

        static void Store(byte[] into, byte[] from) { Array.Copy(from, into, Math.Min(from.Length, into.Length)); }

        static byte[] Frame(params object[] body)
        {
            byte[] b = B(body);
            var frame = new byte[b.Length + 2];
            frame[0] = (byte)frame.Length;
            b.CopyTo(frame, 1);
            frame[^1] = (byte)(0 - frame.Sum(x => x));
            return frame;
        }

        static byte[] B(params object[] parts)
        {
            var l = new List<byte>();
            foreach (object x in parts)
            {
                switch (x)
                {
                    case byte[] a: l.AddRange(a); break;
                    case string s: l.AddRange(Encoding.ASCII.GetBytes(s)); break;
                    case long v: l.AddRange(BitConverter.GetBytes(v)); break;
                    default: l.Add(Convert.ToByte(x)); break;
                }
            }
            return l.ToArray();
        }

        static byte[] Str(string s) { return B(s.Length, s); }
        static byte[] LE16(int v) { return new[] { (byte)v, (byte)(v >> 8) }; }
        static byte[] BE16(int v) { return new[] { (byte)(v >> 8), (byte)v }; }

        static void Log(string direction, byte[] frame)
        {
            Console.WriteLine("{0} {1}", direction, BitConverter.ToString(frame).Replace('-', ' '));
        }
    }
}
