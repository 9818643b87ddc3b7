using System;
using System.IO;
using System.Linq;
using System.Threading;
using GenericUnits.Utils;

namespace GenericUnits
{
    /// <summary>
    /// Console handling shared by the entry points of the tools: failures, Ctrl+C, arguments and user input
    /// </summary>
    public class GenericDefaultEntryPoint
    {
        /// <summary>
        /// Set by Ctrl+C, the running process stops on it
        /// </summary>
        private static volatile bool AbortRequested = false;



        /// <summary>
        /// An unhandled exception is reported and the process exits with a failure code, with no crash report
        /// </summary>
        protected static void NoCrashReportOnFailure()
        {
            AppDomain.CurrentDomain.UnhandledException -= ExitOnUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += ExitOnUnhandledException;
        }



        private static void ExitOnUnhandledException(object Sender, UnhandledExceptionEventArgs Arguments)
        {
            OutputFormatter.OutputException((Exception)Arguments.ExceptionObject);
            Environment.Exit(1);
        }



        /// <summary>
        /// Ctrl+C does not kill the process anymore, it requests the abort instead
        /// </summary>
        protected static void HandleCTRLC()
        {
            Console.CancelKeyPress -= RequestAbort;
            Console.CancelKeyPress += RequestAbort;
        }



        private static void RequestAbort(object Sender, ConsoleCancelEventArgs Arguments)
        {
            Arguments.Cancel = true;
            AbortRequested = true;
        }



        /// <summary>
        /// Clears the abort request
        /// </summary>
        protected static void ResetAbortionState()
        {
            AbortRequested = false;
        }



        /// <summary>
        /// Returns wether or not the abort has been requested (Ctrl+C)
        /// </summary>
        /// <returns></returns>
        protected static bool IsAbortRequested()
        {
            return AbortRequested;
        }



        /// <summary>
        /// Handles the arguments asking for help by printing the usage.
        /// Returns true when the arguments have been handled
        /// </summary>
        /// <param name="Args"></param>
        /// <param name="Processor"></param>
        /// <returns></returns>
        protected static bool HandleDefaultArgs(string[] Args, GenericCodeProcessor Processor)
        {
            if (Args == null || !Args.Any(arg => arg == "-h" || arg == "--help" || arg == "/?"))
            {
                return false;
            }

            Console.WriteLine("Usage: " + Path.GetFileName(Processor.GetType().Assembly.Location) + " <project file> <code zip file>");
            return true;
        }



        /// <summary>
        /// Lists the devices and reads the number of the chosen one on the standard input until it is valid.
        /// Returns the position of the device, -1 at the end of the input
        /// </summary>
        /// <param name="Devices"></param>
        /// <returns></returns>
        protected static int ReadDeviceNumber(string[] Devices)
        {
            for (int i = 0; i < Devices.Length; ++i)
            {
                OutputFormatter.OutputInformation((i + 1) + ": " + Devices[i]);
            }

            for (; ; )
            {
                OutputFormatter.OutputInformation("Enter the number of the device to work with (1 to " + Devices.Length + "):");
                string line = Console.ReadLine();
                int number;

                if (line == null)
                {
                    return -1;
                }

                if (int.TryParse(line.Trim(), out number) && number >= 1 && number <= Devices.Length)
                {
                    return number - 1;
                }
            }
        }



        /// <summary>
        /// On an interactive console, waits until Ctrl+C is hit so that the user can read the output.
        /// Returns at once when the input is redirected
        /// </summary>
        protected static void WaitUntilAbortRequest()
        {
            if (Console.IsInputRedirected)
            {
                return;
            }

            OutputFormatter.OutputInformation("Press Ctrl+C to close the program");

            while (!AbortRequested)
            {
                Thread.Sleep(100);
            }
        }
    }
}
