/*
 * Starts the WPF application. It takes a UI culture from the first line of a locale file next to
 * the executable, stops with a warning if another program's named mutex exists, then takes its own
 * named mutex, loads settings and shows the main window. OnExit saves the settings and releases
 * the mutex only if startup got that far.
 */
using System;
using System.Windows;
using System.Threading;
using System.Net.Sockets;
using System.IO;
using System.Globalization;

namespace CalnoRix
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        Settings settings;

        CultureInfo cultureInfo;

        Mutex mutex;

        bool createdNewInstance;

        void App_Startup(object sender, StartupEventArgs e)
        {
            // Matching is by prefix, so a first line "ko-KR" or "ko-KR # text" selects ko-KR,
            // while "ko" or an empty file keeps the default culture.
            string[] supportedLocaleCodes = new string[] { "en-US", "ko-KR" };
            string localefile = Utilities.StartupPath + "\\locale.txt";
            string localeCode = "";

            if (File.Exists(localefile))
            {
                foreach(string line in File.ReadLines(localefile))
                {
                    foreach(string s in supportedLocaleCodes)
                    {
                        if (line.StartsWith(s))
                            localeCode = s;
                    }
                    // Only the first line is examined; the break leaves after it whether or not it
                    // matched.
                    break;
                }
            }

            if (localeCode != "")
            {
                cultureInfo = new CultureInfo(localeCode);
                Thread.CurrentThread.CurrentCulture = cultureInfo;
                Thread.CurrentThread.CurrentUICulture = cultureInfo;
            }

            if (IsZendaNoRunning())
            {
                MessageBox.Show("ZendaNo 프로그램과 동시에 실행할 수 없습니다.\nZendaNo 프로그램을 종료하고 다시 실행하시기 바랍니다.",
                    "CalnoRix", MessageBoxButton.OK, MessageBoxImage.Warning);
                Current.Shutdown();
                return;
            }

            mutex = new Mutex(true, "CalnoRix", out createdNewInstance);

            settings = new Settings();
            settings.Load();

            this.MainWindow = new MainWindow();
            this.MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (settings != null)
                settings.Save();

            if (mutex != null)
            {
                // ReleaseMutex throws when this thread does not own the mutex, and it owns it only
                // when it created it; Close frees the handle either way.
                if (createdNewInstance)
                    mutex.ReleaseMutex();

                mutex.Close();
            }

            base.OnExit(e);
        }

        private bool IsZendaNoRunning()
        {
            try
            {
                // OpenExisting throws when no such mutex exists, and any exception, including
                // denied access, counts as not running; the handle is closed at once because only
                // its existence matters.
                Mutex mutex = Mutex.OpenExisting("ZendaNo Plus");
                mutex.Close();
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }
    }
}
