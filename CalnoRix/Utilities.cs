using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace CalnoRix
{
    /// <summary>
    /// Some utility methods.
    /// </summary>
    public class Utilities
    {
        /// <summary>
        /// Gets the connected state of the Internet.
        /// </summary>
        /// <param name="description">Out. Returns connection state.</param>
        /// <param name="reservedValue">Reserved.</param>
        /// <returns>true if connected; otherwise false.</returns>
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int description, int reservedValue);

        /// <summary>
        /// Converts string to Int32.
        /// </summary>
        /// <param name="str">"abc"</param>
        /// <param name="defaultValue">Value to use if convert failed.</param>
        /// <returns></returns>
        public static int StringToInt32(string str, int defaultValue)
        {
            // Null and empty strings return the default without throwing.
            if (str == null || str == "")
            {
                return defaultValue;
            }

            int value = defaultValue;

            try
            {
                // Format and overflow errors are swallowed, so "12a" and "3000000000" both give
                // defaultValue.
                value = Convert.ToInt32(str);
            }
            catch (Exception)
            {
            }

            return value;
        }

        /// <summary>
        /// Gets the path of this program.
        /// </summary>
        /// <value>The startup path.</value>
        public static string StartupPath
        {
            get
            {
                string path = Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]);
                // This only changes a root directory, e.g. "C:\" becomes "C:", so callers can
                // always append "\name".
                path = path.TrimEnd('\\');

                return path;
            }
        }

        /// <summary>
        /// Parses the IP address to bytes. 
        /// If fail, all elements in returned array are zeros.
        /// </summary>
        /// <param name="ipText">An IP address.</param>
        /// <returns>The array of bytes that represents an IP address</returns>
        public static byte[] ParseIPAddress(string ipText)
        {
            try
            {
                // This gives 4 bytes for IPv4 and 16 for IPv6.
                return IPAddress.Parse(ipText).GetAddressBytes();
            }
            catch
            {
                // Any parse failure yields 4 zero bytes, whatever address family was intended.
                byte[] address = new byte[4];
                return address;
            }
        }

        /// <summary>
        /// Determines whether Internet is available.
        /// </summary>
        /// <returns>true if the Internet is available; otherwise, false.</returns>
        public static bool IsInternetAvailable()
        {
            int description;

            // The connection flags are discarded; only the overall result is used.
            return InternetGetConnectedState(out description, 0);
        }

        /// <summary>
        /// Gets the system default browser full path.
        /// </summary>
        /// <returns>String if get full path of the system default browser successfully, otherwise null. </returns>
        public static string GetSystemDefaultBrowser()
        {
            try
            {
                string browserName;
                const string userChoice = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";
                using (RegistryKey userChoiceKey = Registry.CurrentUser.OpenSubKey(userChoice))
                {
                    if (userChoiceKey == null)
                    {
                        return null;
                    }

                    object progIdValue = userChoiceKey.GetValue("Progid");
                    if (progIdValue == null)
                    {
                        return null;
                    }

                    browserName = progIdValue.ToString();
                    // The ProgId leads to HKCR\{ProgId}\shell\open\command, whose default value
                    // holds the browser command line.
                    string browserPathKey = String.Format(@"{0}\shell\open\command", browserName);

                    using (var pathKey = Registry.ClassesRoot.OpenSubKey(browserPathKey))
                    {
                        if (pathKey == null)
                        {
                            return null;
                        }

                        try
                        {
                            // Trim parameters.
                            // e.g. "C:\Program Files\Mozilla Firefox\firefox.exe" -osint -url "%1"
                            String filePath = pathKey.GetValue(null).ToString().ToLower().Replace("\"", "");

                            if (!filePath.EndsWith(".exe"))
                            {
                                // Everything after the last ".exe" is cut, e.g.
                                // "c:\...\firefox.exe -osint -url %1" becomes
                                // "c:\...\firefox.exe". The path is lowercased first.
                                filePath = filePath.Substring(0, filePath.LastIndexOf(".exe", StringComparison.Ordinal) + ".exe".Length);
                            }
                            FileInfo fileInfo = new FileInfo(filePath);
                            return fileInfo.FullName;
                        }
                        catch (Exception e)
                        {
                            // Rethrown into the outer catch, so any failure ends as null.
                            throw e;
                        }
                    }
                }
            }
                // ReSharper disable once EmptyGeneralCatchClause
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Returns false on any start failure. Disposing the Process only releases the handle and
        /// leaves the browser running.
        /// </summary>
        public static bool OpenUrlInWebBrowser(string url)
        {
            var browserFullPath = GetSystemDefaultBrowser();

            Process process = null;

            try
            {
                if (String.IsNullOrEmpty(browserFullPath))
                {
                    // With no browser path, the shell opens the URL with its registered handler.
                    process = Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                }
                else
                {
                    ProcessStartInfo processStartInfo = new ProcessStartInfo
                                                            {
                                                                FileName = browserFullPath,
                                                                Arguments = url == null ? null : "\"" + url.Replace("\"", "%22") + "\"",
                                                                UseShellExecute = false
                                                            };
                    process = Process.Start(processStartInfo);
                    // Process.Start returns null when no new process is started. Throwing turns
                    // that into false.
                    if (process == null)
                    {
                        throw new Exception("Failed to start webbrowser process");
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (process != null)
                {
                    process.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs the specified action asynchronously on a thread pool thread.
        /// </summary>
        /// <param name="action">An <see cref="T:System.Action"/> to execute when the <see cref="P:System.Threading.Tasks.Task.Status"/> of the return value is set to <see cref="F:System.Threading.Tasks.TaskStatus.RanToCompletion"/>.</param>
        /// <returns>A task that represents the work queued to execute in the ThreadPool.</returns>
        /// <exception cref="System.ArgumentNullException">The <paramref name="action"/> parameter is null.</exception>
        public static Task RunTask(Action action)
        {
            // Naming TaskScheduler.Default keeps the action on the thread pool even when called
            // from a task running on another scheduler.
            return Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Formats the string for file size.
        /// </summary>
        /// <param name="size">The file size in byte.</param>
        /// <returns>Returns the size in proper unit.</returns>
        public static string FormatStringForFileSize(long size)
        {
            string[] unit = { "B", "KB" };

            int index = 0;
            while (size >= 1024)
            {
                // Units stop at KB, so 5,242,880 bytes shows as "5,120 KB". Integer division
                // truncates, so 1536 gives "1 KB".
                if (index + 1 == unit.Length) break;
                size = size / 1024;
                ++index;
            }

            return string.Format("{0:n0} {1}", size, unit[index]);
        }

        /// <summary>
        /// Returns the names without duplicates, sorted by their number, so COM10 comes after COM2.
        /// Each name must be three letters followed by a number, or int.Parse throws.
        /// </summary>
        public static List<string> ScanSerialPort()
        {
            var serialPortNames = new List<string>();

            var s = SerialPort.GetPortNames();
            foreach (string p in s)
            {
                if (serialPortNames.IndexOf(p) != -1) continue;

                var portNum = int.Parse(p.Substring(3));
                int i = 0;
                for (; i < serialPortNames.Count; ++i)
                {
                    if (portNum < int.Parse(serialPortNames[i].Substring(3)))
                    {
                        serialPortNames.Insert(i, p);
                        break;
                    }
                }
                // Reaching the end means no larger number was found, so the port goes last.
                if (i == serialPortNames.Count)
                {
                    serialPortNames.Add(p);                    
                }
                
            }

            return serialPortNames;
        }

        /// <summary>
        /// Determines whether the caller is in ui thread.
        /// </summary>
        /// <returns>true if the caller is in ui thread; otherwise, false.</returns>
        public static bool IsCallerInUIThread()
        {
            // This needs a running WPF Application, since Application.Current is null otherwise.
            return System.Windows.Application.Current.Dispatcher.CheckAccess();
        }

    }
}
