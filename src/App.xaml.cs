/*
 * Starts the WPF application only when no other instance holds the Unique name, logs and shows
 * unhandled exceptions, brings the already running window forward when a second launch is
 * signalled, and reorders merged resource dictionaries to switch language. Main is the entry
 * point: it creates App, whose constructor hooks both exception events, runs the message loop,
 * then calls SingleInstance cleanup once Run returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;

namespace DT_195
{
    public partial class App : Application, ISingleInstanceApp
    {
        /// <summary>
        /// Name passed to SingleInstance&lt;App&gt; in Main; a second process started with the same
        /// string fails InitializeAsFirstInstance and exits without showing a window.
        /// </summary>
        private const string Unique = "My_Unique_Application_String_DT_195";
        public App()
        {
            // Exceptions thrown on the UI thread arrive here and can be marked handled; those from
            // other threads reach only the AppDomain event, which cannot keep the process alive.
            Current.DispatcherUnhandledException += App_OnDispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // ExceptionObject is typed as object and need not be an Exception; in that case
                // nothing is logged or shown.
                Exception ex = e.ExceptionObject as Exception;
                if (ex!=null)
                {
                    logging err = new logging();
                    // Message is written before the stack trace here, the reverse of the order in
                    // the dispatcher handler.
                    err.WriterLine(ex.Message,true);
                    err.WriterLine(ex.StackTrace, true);
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }
            catch (Exception)
            {
                // Reached only if logging or the first message box throws; the original exception
                // text is not shown then.
                System.Windows.MessageBox.Show("The application has an unrecoverable exception and will exit!");
            }
        }
        void App_OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                logging err = new logging();
                err.WriterLine(e.Exception.StackTrace, true);
                err.WriterLine(e.Exception.Message, true);
                System.Windows.MessageBox.Show(e.Exception.Message);
                // Marking the exception handled keeps the application running after the message
                // box closes instead of ending the dispatcher loop.
                e.Handled = true;
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("The application has an unrecoverable exception and will exit!");
            }
        }
        #region One Instance
        [DllImport("user32", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string cls, string win);

        [DllImport("user32")]
        private static extern IntPtr SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32")]
        private static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32")]
        private static extern bool OpenIcon(IntPtr hWnd);

        private static void ActivateOtherWindow()
        {
            // The running window's title is what FindWindow matches.
            string title = Current.MainWindow.Title;
            // A null class name makes FindWindow match any top-level window whose title equals
            // this text exactly; if none matches, nothing is activated.
            IntPtr mainWindow = FindWindow(null, title);
            if (mainWindow != IntPtr.Zero)
            {
                // Set the real intended top-level window as foreground.
                SetForegroundWindow(mainWindow);
                // A minimized window is restored as well, since bringing it to the foreground
                // alone leaves it minimized.
                if (IsIconic(mainWindow))
                    OpenIcon(mainWindow);
            }
        }

        /// <summary>
        /// Entry point.
        /// Creates the single instance application and starts processing.
        /// </summary>
        [STAThread()]
        public static void Main()
        {
            // Only the first instance builds and runs App; a later launch returns from Main at
            // once.
            if (SingleInstance<App>.InitializeAsFirstInstance(Unique))
            {
                var application = new App();
                application.InitializeComponent();
                application.Run();

                // Allow single instance code to perform cleanup operations
                SingleInstance<App>.Cleanup();
            }
        }

        /// <summary>
        /// Implements ISingleInstanceApp.SignalExternalCommandLineArgs
        /// This is called when another instance of the application is trying to start up.
        /// <returns>Always true.</returns>
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            // Activate the already running window.
            ActivateOtherWindow();
            return true;
        }
        #endregion 

        #region language setting
        public static void UpdateCulture(string LanguageType)
        {
            // A snapshot of the merged dictionaries is searched, so the live collection is changed
            // only after the lookup ends.
            var dictionaries = new List<ResourceDictionary>();
            foreach (ResourceDictionary item in Application.Current.Resources.MergedDictionaries)
            {
                dictionaries.Add(item);
            }
            string requestedCulture = string.Format("pack://application:,,,/Resource/{0}/{1}.xaml", LanguageType.Substring(0, 2), LanguageType);
            // Match is an exact, case-sensitive comparison of the Source string; a dictionary not
            // already merged is not loaded, so an unknown culture leaves resources unchanged.
            ResourceDictionary resourceDictionary = dictionaries.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
            if (resourceDictionary != null)
            {
                // If we have the requested resource, remove it and add it again at the end
                Application.Current.Resources.MergedDictionaries.Remove(resourceDictionary);
                // WPF searches merged dictionaries from last to first, so re-adding it at the end
                // makes its keys override those of every other language dictionary.
                Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
            }
        }
        #endregion
    }
}
