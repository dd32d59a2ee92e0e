using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace CalnoRix.Tests
{
    /// <summary>
    /// Starts the controller stand-in (stubs/ZalbefenController) on a free port of 127.0.0.1 with the given model,
    /// in a temporary working folder, and stops it on Dispose.
    /// </summary>
    sealed class ControllerStandIn : IDisposable
    {
        public const int Timeout = 10000;

        readonly Process process;
        public readonly int Port, FtpHelperPort;
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "CalnoRixStandIn_" + Guid.NewGuid().ToString("N"));

        public ControllerStandIn(int model, bool ftpHelper = false)
        {
            Port = FreePort();
            FtpHelperPort = ftpHelper ? FreePort() : 0;
            Directory.CreateDirectory(Folder);
            // tests/bin/<configuration>/net10.0/ -> stubs/ZalbefenController/bin/<configuration>/net10.0/
            string dll = Path.Combine(AppContext.BaseDirectory.Replace(Path.Combine("tests", "bin"), Path.Combine("stubs", "ZalbefenController", "bin")), "ZalbefenController.dll");
            var info = new ProcessStartInfo("dotnet") { WorkingDirectory = Folder, RedirectStandardOutput = true, UseShellExecute = false };
            foreach (string a in new[] { dll, "--port", Port.ToString(), "--model", model.ToString() })
                info.ArgumentList.Add(a);
            if (ftpHelper)
            {
                info.ArgumentList.Add("--ftp-helper-port");
                info.ArgumentList.Add(FtpHelperPort.ToString());
            }
            var ready = new ManualResetEventSlim();
            // The output handler is attached after Start but before BeginOutputReadLine. Output is
            // only read once that call is made, so no early line is missed.
            process = Process.Start(info);
            // Readiness is a stdout line naming the awaited address. With the helper on, the
            // helper's port is the one awaited.
            process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains("127.0.0.1:" + (ftpHelper ? FtpHelperPort : Port))) ready.Set(); };
            process.BeginOutputReadLine();
            Assert.True(ready.Wait(Timeout), "the stand-in did not start");
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Connects as MainWindow does (Ethernet) and waits for Connected.</summary>
        public JALRATRARemoteControl Connect(Action<JALRATRARemoteControl> subscribe = null)
        {
            var remoteControl = new JALRATRARemoteControl();
            var status = new Events<ConnectionStatus>();
            remoteControl.ConnectionStatusChanged += (sender, s) => status.Add(s);
            // Handlers are subscribed before Connect, so the configuration events raised while
            // connecting reach them.
            subscribe?.Invoke(remoteControl);
            Assert.True(remoteControl.Connect("127.0.0.1", (ushort)Port));
            // Earlier statuses are skipped. If Connected never comes, this throws TimeoutException
            // after Timeout.
            status.Next(s => s == ConnectionStatus.Connected);
            return remoteControl;
        }

        // The device answers in order: once this answer is in, it has taken all that was sent before. (Closing the connection
        // with answers unread resets it, and the stand-in then drops the frames it has not handled yet.)
        public static void AwaitTaken(JALRATRARemoteControl remoteControl)
        {
            var answer = new Events<CameraConfiguration>();
            remoteControl.CameraConfigurationGot += (s, c) => answer.Add(c);
            // Only the arrival of the answer matters; its content is dropped.
            remoteControl.SendCameraConfigurationQuery();
            answer.Next();
        }

        public void Dispose()
        {
            try
            {
                // Any InvalidOperationException from stopping the process is ignored, so the
                // process is still disposed and the folder removed.
                process.Kill(true);
                process.WaitForExit();
            }
            catch (InvalidOperationException)
            {
            }
            process.Dispose();
            // This runs after the process has exited, because the folder is its working directory.
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>What an event brought, in order; Next waits (bounded) for the next one that matches.</summary>
    sealed class Events<T>
    {
        readonly BlockingCollection<T> items = new BlockingCollection<T>();

        public void Add(T item) { items.Add(item); }

        public T Next(Func<T, bool> match = null, int timeout = ControllerStandIn.Timeout)
        {
            var watch = Stopwatch.StartNew();
            // The remaining time is worked out again on each pass, so skipped items never stretch
            // the total wait past timeout. Example: with timeout 10000 and 9990 ms gone, it waits
            // 10 ms. Math.Max turns an overrun into 0, a plain poll, instead of a negative wait.
            while (items.TryTake(out T item, Math.Max(0, timeout - (int)watch.ElapsedMilliseconds)))
            {
                // Items that do not match are taken and lost, not put back.
                if (match == null || match(item))
                    return item;
            }
            throw new TimeoutException("no " + typeof(T).Name + " came");
        }
    }
}
