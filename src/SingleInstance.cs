using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;

namespace Microsoft.Shell
{
    /// <summary>
    /// The application that SingleInstance keeps to one instance: it receives the command line of
    /// a later start.
    /// </summary>
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }

    /// <summary>
    /// Lets one instance of the application run for each user. A named mutex marks the first
    /// instance; a later start hands its command line (the program path first) to it through a
    /// named pipe, and SignalExternalCommandLineArgs runs on the first instance's dispatcher.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private static Mutex singleInstanceMutex;
        private static string channelName;

        /// <summary>
        /// True for the first instance; false when another instance runs and has been given this
        /// instance's command line.
        /// </summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            string applicationIdentifier = uniqueName + Environment.UserName;
            channelName = applicationIdentifier + "SingleInstanceChannel";
            bool firstInstance;
            singleInstanceMutex = new Mutex(true, applicationIdentifier, out firstInstance);
            if (firstInstance)
            {
                Thread listener = new Thread(listenForCommandLines);
                listener.IsBackground = true;
                listener.Start();
            }
            else
            {
                signalFirstInstance(Environment.GetCommandLineArgs());
            }
            return firstInstance;
        }

        public static void Cleanup()
        {
            if (singleInstanceMutex != null)
            {
                singleInstanceMutex.Close();
                singleInstanceMutex = null;
            }
        }

        private static void listenForCommandLines()
        {
            while (true)
            {
                List<string> args = new List<string>();
                using (NamedPipeServerStream pipe = new NamedPipeServerStream(channelName, PipeDirection.In))
                {
                    pipe.WaitForConnection();
                    using (StreamReader reader = new StreamReader(pipe))
                    {
                        string arg;
                        while ((arg = reader.ReadLine()) != null)
                        {
                            args.Add(arg);
                        }
                    }
                }
                Application application = Application.Current;
                if (application != null)
                {
                    application.Dispatcher.BeginInvoke((Action)(() => ((TApplication)application).SignalExternalCommandLineArgs(args)));
                }
            }
        }

        private static void signalFirstInstance(IList<string> args)
        {
            try
            {
                using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", channelName, PipeDirection.Out))
                {
                    pipe.Connect(5000);
                    using (StreamWriter writer = new StreamWriter(pipe))
                    {
                        foreach (string arg in args)
                        {
                            writer.WriteLine(arg);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                BrariTro.Log.write("SingleInstance: cannot reach the first instance: " + e.Message);
            }
        }
    }
}
