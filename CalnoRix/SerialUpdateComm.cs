/*
 * Adapts a serial port and a background worker to IUpdateComm, so update code can exchange bytes
 * over the port and report progress through the worker.
 */
using System;

namespace CalnoRix
{
    class SerialUpdateComm : IUpdateComm
    {
        System.IO.Ports.SerialPort port;
        System.ComponentModel.BackgroundWorker updateWorker;

        public SerialUpdateComm(System.IO.Ports.SerialPort port, System.ComponentModel.BackgroundWorker updateWorker)
        {
            this.updateWorker = updateWorker;
            this.port = port;
            // Reads wait at most 4000 ms before timing out.
            this.port.ReadTimeout = 4000;
        }

        public int Get()
        {
            // -1 marks failure: any exception from the read, including a timeout, is swallowed and
            // this value is returned instead of a byte from 0 to 255.
            int b = -1;
            try
            {
                b = port.ReadByte();
            }
            catch (Exception) { }
            return b;
        }

        public void Write(byte[] data, int count)
        {
            // Sends only the first count bytes of data.
            port.Write(data, 0, count);
        }

        public void ReportProgress(int progress)
        {
            updateWorker.ReportProgress(progress);
        }
    }
}
