using GenericUnits.CodeImporters;

namespace GenericUnits.Examples
{
    public static class Program
    {
        /// <summary>
        /// Runs a whole import: ExampleImporter.exe &lt;project file&gt; &lt;code zip file&gt;
        /// </summary>
        /// <param name="args"></param>
        public static void Main(string[] args)
        {
            DefaultEntryPoint.Main(args, new ExampleImporter());
        }
    }
}
