/*
 * InitializeAsFirstInstance decides by creating a mutex named from the given name plus the user
 * name; the same string plus _Pipe names the pipe. The first process starts a background thread
 * that loops. Each pass opens a pipe server, waits for one client and reads lines until the client
 * closes. It then queues SignalExternalCommandLineArgs on the WPF dispatcher, so the application
 * gets the list on its UI thread. A later process sends its own arguments and gets false, so its
 * caller can end. Cleanup clears the loop flag, disposes the waiting pipe to break its blocking
 * wait, then releases the mutex; a mutex can only be released by the thread that owns it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;

namespace DT_195
{
    /// <summary>
    /// Lets one instance of the application run per user. The first instance holds a named mutex
    /// and listens on a named pipe; a later start sends its command-line arguments through the
    /// pipe, one per line, and ends.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private static Mutex singleInstanceMutex;
        private static string pipeName;
        private static NamedPipeServerStream pipeServer;
        private static bool listening;

        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            string applicationIdentifier = uniqueName + Environment.UserName;
            pipeName = applicationIdentifier + "_Pipe";
            bool firstInstance;
            // firstInstance is true only when this call created the mutex, and initiallyOwned then
            // gives it to the calling thread.
            singleInstanceMutex = new Mutex(true, applicationIdentifier, out firstInstance);
            if (firstInstance)
            {
                listening = true;
                Thread listener = new Thread(Listen);
                // A background thread does not keep the process alive once the foreground threads
                // end.
                listener.IsBackground = true;
                listener.Start();
            }
            else
            {
                SignalFirstInstance(Environment.GetCommandLineArgs());
            }
            return firstInstance;
        }

        public static void Cleanup()
        {
            listening = false;
            if (pipeServer != null)
            {
                pipeServer.Dispose();
            }
            if (singleInstanceMutex != null)
            {
                singleInstanceMutex.ReleaseMutex();
                singleInstanceMutex.Close();
                singleInstanceMutex = null;
            }
        }

        private static void Listen()
        {
            while (listening)
            {
                try
                {
                    // Stored in the static field so Cleanup can dispose the server that is
                    // currently waiting.
                    using (pipeServer = new NamedPipeServerStream(pipeName, PipeDirection.In))
                    {
                        // Blocks until a client connects; a dispose from Cleanup makes it throw,
                        // the catch absorbs that, and the loop then finds listening false.
                        pipeServer.WaitForConnection();
                        List<string> args = new List<string>();
                        using (StreamReader reader = new StreamReader(pipeServer))
                        {
                            string line;
                            // ReadLine returns null once the client disposes its writer, which
                            // ends this connection's argument list.
                            while ((line = reader.ReadLine()) != null)
                            {
                                args.Add(line);
                            }
                        }
                        Application application = Application.Current;
                        if (application != null)
                        {
                            // BeginInvoke queues the call without waiting; each connection builds
                            // its own list, so no list is shared between calls.
                            application.Dispatcher.BeginInvoke(new Action(() =>
                                ((TApplication)application).SignalExternalCommandLineArgs(args)));
                        }
                    }
                }
                catch (Exception)
                {
                    // Cleanup disposes the pipe to end the wait.
                }
            }
        }

        private static void SignalFirstInstance(IList<string> args)
        {
            try
            {
                using (NamedPipeClientStream client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
                {
                    // Waits at most 1000 ms; a timeout throws and the arguments are dropped.
                    client.Connect(1000);
                    using (StreamWriter writer = new StreamWriter(client))
                    {
                        // GetCommandLineArgs puts the program path first, so the receiver gets it
                        // as args[0].
                        foreach (string arg in args)
                        {
                            writer.WriteLine(arg);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The first instance is closing or not listening: nothing to hand on.
            }
        }
    }
}
