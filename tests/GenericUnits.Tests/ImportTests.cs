/*
 * Runs the ExampleImporter program as a separate process on a temporary project with two devices
 * and a code zip. It feeds device choices through standard input, then checks where the block
 * files land on disk and what the console output says. The field initializer and the constructor
 * build the files, and Dispose deletes them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using GenericUnits.CodeHierarchy;
using GenericUnits.Examples;
using Xunit;

namespace GenericUnits.Tests
{
    public class ImportTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own random folder.
        /// </summary>
        private readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        /// <summary>
        /// A code zip with two blocks in nested folders, a UDT and a tag table, and a project with two devices
        /// </summary>
        public ImportTests()
        {
            AbstractedTreeDevice device = AbstractCodeHierarchy.NewDevice("V14");
            AbstractedTreeTrunk motors = device.CreateBranch("Program").CreateBranch("Motors");
            motors.AddChild(new AbstractedTreeLeaf("Motor", "SCL", "FB", XmlFilename: "Motor.xml", SclFilename: "Motor.scl"));
            // motors.Parent is the Program branch, so Main sits beside the Motors folder and lands
            // in Program blocks/Program.
            motors.Parent.AddChild(new AbstractedTreeLeaf("Main", "LAD", "OB", XmlFilename: "Main.xml"));
            // The UDT and the TT leaves are expected under the "PLC data types" and "PLC tags"
            // roots instead of "Program blocks".
            device.CreateBranch("Types").AddChild(new AbstractedTreeLeaf("Valve", "UDT", "UDT", XmlFilename: "Valve.xml"));
            device.CreateBranch("Tags").AddChild(new AbstractedTreeLeaf("IO", "TT", "TT", XmlFilename: "IO.xml"));

            string code = Directory.CreateDirectory(Path.Combine(Folder, "code")).FullName;
            File.WriteAllText(Path.Combine(code, "codeHierarchy.xml"), device.ToCodeHierarchy());

            foreach (string file in new[] { "Motor.xml", "Motor.scl", "Main.xml", "Valve.xml", "IO.xml" })
            {
                // Each file holds only its own name, since the tests check only where the files
                // land.
                File.WriteAllText(Path.Combine(code, file), file);
            }

            // The folder's contents go to the root of the zip, so codeHierarchy.xml sits at the
            // top level.
            ZipFile.CreateFromDirectory(code, Path.Combine(Folder, "code.zip"));
            // ExampleImporter reads one device per line, so PLC_1 and PLC_2 become positions 0 and
            // 1, with device folders plant_PLC_1 and plant_PLC_2 beside this file.
            File.WriteAllText(Path.Combine(Folder, "plant.txt"), "PLC_1\nPLC_2\n");
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Runs the example importer's program on the project with the zip, giving it the input
        /// </summary>
        private string Import(string Input, string Zip)
        {
            // Each path is quoted so that a temp path with spaces stays a single argument.
            ProcessStartInfo start = new ProcessStartInfo(typeof(ExampleImporter).Assembly.Location,
                "\"" + Path.Combine(Folder, "plant.txt") + "\" \"" + Path.Combine(Folder, Zip) + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };

            using (Process process = Process.Start(start))
            {
                process.StandardInput.Write(Input);
                // Closing the input makes Console.ReadLine return null once Input is used up, and
                // ReadDeviceNumber then returns -1.
                process.StandardInput.Close();
                // The output is read to its end before WaitForExit, so the child cannot block on a
                // full output pipe.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void EachBlockLandsUnderItsFoldersInItsRootFolderOfTheChosenDevice()
        {
            // "3" is outside 1 to 2, so the prompt repeats, and "2" then picks PLC_2 at position
            // 1.
            string output = Import("3\n2\n", "code.zip");

            string device = Path.Combine(Folder, "plant_PLC_2");
            foreach (string file in new[] { "Program blocks/Program/Motors/Motor.xml", "Program blocks/Program/Motors/Motor.scl",
                "Program blocks/Program/Main.xml", "PLC data types/Types/Valve.xml", "PLC tags/Tags/IO.xml" })
            {
                Assert.True(File.Exists(Path.Combine(device, file)), file);
            }

            // PLC_1 was never chosen, so no root folder may be created for it.
            Assert.False(Directory.Exists(Path.Combine(Folder, "plant_PLC_1")));
            // Split gives one more piece than there are matches, so subtracting one counts the
            // prompts: one for the rejected 3 and one for 2.
            Assert.Equal(2, output.Split(new[] { "Enter the number of the device" }, StringSplitOptions.None).Length - 1);
            Assert.EndsWith("[PROGRESS 100%] Finished, imported 100% of the code" + Environment.NewLine + "[STEP] Job_Done" + Environment.NewLine, output);
        }

        [Theory]
        [InlineData("2\n", "missing.zip", "[FATAL] Invalid File path")]
        [InlineData("", "code.zip", "[FATAL] There is no device at position -1")]
        public void NothingIsImportedWhenTheZipOrTheDeviceIsMissing(string Input, string Zip, string Error)
        {
            string output = Import(Input, Zip);

            Assert.Contains(Error, output);
            // In both cases no device folder may exist at all.
            Assert.Empty(Directory.GetDirectories(Folder, "plant_*"));
        }
    }
}
