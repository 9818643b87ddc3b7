using System;

namespace GenericUnits.Utils
{
    /// <summary>
    /// Writes what the tools report on the console, one line each, as "[KIND] text"
    /// so that a front end can follow the process
    /// </summary>
    public static class OutputFormatter
    {
        /// <summary>
        /// Reports an exception: its type and its message
        /// </summary>
        /// <param name="Exception"></param>
        public static void OutputException(Exception Exception)
        {
            Output("EXCEPTION", Exception.GetType().Name + ": " + Exception.Message);
        }



        /// <summary>
        /// Reports an error that stops the process
        /// </summary>
        /// <param name="Message"></param>
        public static void OutputFatalError(string Message)
        {
            Output("FATAL", Message);
        }



        /// <summary>
        /// Reports a piece of information
        /// </summary>
        /// <param name="Message"></param>
        public static void OutputInformation(string Message)
        {
            Output("INFO", Message);
        }



        /// <summary>
        /// Reports the step the process reaches (Devices_Finding, Job_Done ...)
        /// </summary>
        /// <param name="Step"></param>
        public static void OutputLowlevelStep(string Step)
        {
            Output("STEP", Step);
        }



        /// <summary>
        /// Reports the progress of the process, 255 when no percentage applies
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="Percent"></param>
        public static void OutputProgressIndication(string Message, byte Percent)
        {
            Output(Percent == 255 ? "PROGRESS" : "PROGRESS " + Percent + "%", Message);
        }



        private static void Output(string Kind, string Message)
        {
            Console.WriteLine("[" + Kind + "] " + Message);
        }
    }
}
