/*
 * Sends one file by YMODEM with 16-bit CRC blocks through IUpdateComm. Send reads the whole file
 * and sends a header block, then 1024 or 128 byte data blocks. It follows these with end of file
 * and an empty header that ends the batch, reporting progress from 0 to 100. SendBlock frames,
 * checksums and resends a block; WaitFor skips bytes until the receiver's request character
 * arrives.
 */
using System;
using System.IO;
using System.Text;

namespace CalnoRix
{
    /// <summary>
    /// YMODEM batch sender (CRC-16, 128/1024 byte blocks) over IUpdateComm, used for the firmware update.
    /// </summary>
    internal class Ymodem
    {
        const byte SOH = 0x01;      // 128 byte block
        const byte STX = 0x02;      // 1024 byte block
        const byte EOT = 0x04;
        const byte ACK = 0x06;
        const byte NAK = 0x15;
        const byte CAN = 0x18;
        const byte CRC = 0x43;      // 'C': receiver asks for CRC-16 blocks
        const byte CPMEOF = 0x1A;   // padding of the last data block

        const int MaxRetries = 10;

        IUpdateComm comm;

        public Ymodem(IUpdateComm comm)
        {
            this.comm = comm;
        }

        public bool Send(string file)
        {
            byte[] data = File.ReadAllBytes(file);

            // block 0: file name, NUL, size in decimal
            byte[] header = new byte[128];
            byte[] info = Encoding.ASCII.GetBytes(Path.GetFileName(file) + "\0" + data.Length.ToString());
            // At most 127 bytes are copied, so the header always keeps a terminating NUL. The name
            // "fw.bin", a NUL and the size "65536" fill 12 bytes, and the rest stays zero.
            Array.Copy(info, header, Math.Min(info.Length, header.Length - 1));

            if (!WaitFor(CRC) || !SendBlock(0, header, 0, header.Length))
            {
                return false;
            }

            comm.ReportProgress(0);

            // data blocks, numbered from 1
            byte number = 1;
            int offset = 0;
            while (offset < data.Length)
            {
                // The receiver asks with 'C' again after acknowledging block 0, which is awaited
                // only before the first data block. An empty file skips this loop and goes
                // straight to EOT.
                if (offset == 0 && !WaitFor(CRC))
                {
                    return false;
                }

                int count = Math.Min(data.Length - offset, 1024);
                if (!SendBlock(number, data, offset, count))
                {
                    Cancel();
                    return false;
                }

                offset += count;
                // The byte block number wraps from 255 to 0 on long files.
                number++;
                // The long cast keeps offset * 100 from overflowing; 3072 of 10000 bytes reports
                // 30.
                comm.ReportProgress((int)((long)offset * 100 / data.Length));
            }

            // end of file: EOT until acknowledged (the receiver may NAK the first one)
            bool acknowledged = false;
            for (int retry = 0; retry < MaxRetries && !acknowledged; retry++)
            {
                comm.Write(new byte[] { EOT }, 1);
                int c = comm.Get();
                if (c == CAN)
                {
                    // A single CAN ends the transfer here, while SendBlock and WaitFor need two in
                    // a row.
                    return false;
                }
                acknowledged = (c == ACK);
            }
            if (!acknowledged)
            {
                return false;
            }

            // end of batch: empty block 0
            return WaitFor(CRC) && SendBlock(0, new byte[128], 0, 128);
        }

        bool SendBlock(byte number, byte[] data, int offset, int count)
        {
            // Anything over 128 bytes gets a 1024 byte block. A 1000 byte tail goes out as STX
            // with 24 pad bytes, and a 100 byte tail as SOH with 28.
            int size = (count > 128) ? 1024 : 128;
            byte[] block = new byte[3 + size + 2];

            block[0] = (size == 1024) ? STX : SOH;
            block[1] = number;
            block[2] = (byte)~number;
            Array.Copy(data, offset, block, 3, count);
            for (int i = count; i < size; i++)
            {
                block[3 + i] = CPMEOF;
            }

            // The CRC covers only the data field, not the three header bytes, and is stored high
            // byte first.
            ushort crc = Crc16(block, 3, size);
            block[3 + size] = (byte)(crc >> 8);
            block[4 + size] = (byte)crc;

            for (int retry = 0; retry < MaxRetries; retry++)
            {
                comm.Write(block, block.Length);

                int c = comm.Get();
                if (c == ACK)
                {
                    return true;
                }
                // A CAN must be followed by a second CAN to abort; a lone CAN is treated like NAK
                // and the block is resent.
                if (c == CAN && comm.Get() == CAN)
                {
                    return false;
                }
                // NAK, 'C' or no answer: send the block again
            }
            return false;
        }

        bool WaitFor(byte expected)
        {
            int timeouts = 0;
            // Gives up after 1024 unexpected bytes or after ten negative returns from Get, which
            // are counted as timeouts.
            for (int n = 0; n < 1024 && timeouts < MaxRetries; n++)
            {
                int c = comm.Get();
                if (c == expected)
                {
                    return true;
                }
                if (c < 0)
                {
                    timeouts++;
                }
                else if (c == CAN && comm.Get() == CAN)
                {
                    return false;
                }
            }
            return false;
        }

        void Cancel()
        {
            comm.Write(new byte[] { CAN, CAN }, 2);
        }

        /// <summary>
        /// CRC-16 with polynomial 0x1021, start value 0 and most significant bit first, as XMODEM
        /// uses; the ASCII text "123456789" yields 0x31C3.
        /// </summary>
        static ushort Crc16(byte[] data, int offset, int count)
        {
            ushort crc = 0;
            for (int i = 0; i < count; i++)
            {
                crc ^= (ushort)(data[offset + i] << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = ((crc & 0x8000) != 0) ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return crc;
        }
    }
}
