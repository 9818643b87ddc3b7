using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO.Compression;
using GenericUnits.CodeHierarchy;
using GenericUnits.Utils;

namespace GenericUnits.CodeImporters
{
    /// <summary>
    /// Basic implementation of the content inside Main
    /// </summary>
    public class DefaultEntryPoint : GenericDefaultEntryPoint
    {
        /// <summary>
        /// Open a project and select the device wanted by the user
        /// (only if more than ione device is available inside the project)
        /// </summary>
        /// <param name="exporter"></param>
        private static bool SelectTheDevice(GenericImporter importer)
        {
            // Device finding
            OutputFormatter.OutputLowlevelStep("Devices_Finding");
            // Progress values rise from 2 to 100 across the whole import, with device finding at
            // 10.
            OutputFormatter.OutputProgressIndication("Finding devices (may take a while)...", 10);
            // A null or empty list stops the import before any POU is touched.
            string[] list = importer.ListDevices();

            // Index of the device on which we can operate
            int index = 0;

            // In case only one device is detected, use it.
            // In case none device are found in the project, there is a problem, must stop
            if (list == null || list.Length == 0)
            {
                OutputFormatter.OutputFatalError("There is no device inside the project, cannot proceed with exportation");
                return false;
            }

            // In case more than one device is detected, ask console input
            if (list.Length > 1)
            {
                // ask the user to select an index in the list
                index = ReadDeviceNumber(list);
            }

            // Index 0 is used when there is exactly one device. The caller imports only if
            // SetDevice succeeds.
            return importer.SetDevice(index);
        }



        /// <summary>
        /// Get the virtual location (the names of the directory containing the element) from a leaf
        /// </summary>
        /// <param name="leaf"></param>
        /// <returns></returns>
        private static string[] GetVirtualLoc(AbstractedTreeLeaf leaf)
        {
            // Starting from the parent excludes the leaf's own name. Inserting at the front makes
            // the result root-first.
            AbstractedTreeElement node = leaf.Parent;
            List<string> directories = new List<string>();

            // Device > A > B > leaf gives ["A", "B"]. A leaf directly under the device gives an
            // empty array, not null, which ResolverPOU requires.
            while (node != null && !(node is AbstractedTreeDevice))
            {
                directories.Insert(0, node.Name);
                node = node.Parent;
            }

            return directories.ToArray();
        }



        /// <summary>
        /// Tries to get the unit type of the leaf using its name and comparing it to the unittype enum
        /// </summary>
        /// <param name="leaf"></param>
        /// <returns></returns>
        private static UnitType GetStandardUnitType(AbstractedTreeLeaf leaf)
        {
            // Matching is case-insensitive against the enum names, so "udt" gives UnitType.UDT.
            // Anything unmatched or empty becomes UNKNOWN.
            if(leaf.Type == null || leaf.Type.Length == 0) {
                return UnitType.UNKNOWN;
            }

            foreach(UnitType candidate in Enum.GetValues(typeof(UnitType)))
            {
                if(candidate.ToString().ToLower().Equals(leaf.Type.ToLower()))
                {
                    return candidate;
                }
            }

            return UnitType.UNKNOWN;
        }



        /// <summary>
        /// This function takes the abstracted tree described as an importer and call the 
        /// collect function of the resolver. The algorithm is cross-OS and is recursive
        /// </summary>
        /// <param name="tree"></param>
        /// <param name="resolver"></param>
        /// <param name="baseFilePath"></param>
        private static void DoTheCollectionForResolution(AbstractedTreeTrunk codeHierarchy, ref GenericResolver resolver, string baseFilePath)
        {
            foreach (AbstractedTreeElement child in codeHierarchy.Children)
            {
                // Recursive sub exploration
                if (child is AbstractedTreeTrunk)
                {
                    DoTheCollectionForResolution(child as AbstractedTreeTrunk, ref resolver, baseFilePath);
                }
                else
                {
                    AbstractedTreeLeaf leaf = (AbstractedTreeLeaf)child;

                    // A null XmlFilename yields a path ending in the separator. File.Exists fails
                    // on it, and the leaf is only reported.
                    string xmlPath = baseFilePath + Path.DirectorySeparatorChar + leaf.XmlFilename;
                    string scl = String.IsNullOrEmpty(leaf.SclFilename) ? null : baseFilePath + Path.DirectorySeparatorChar + leaf.SclFilename;

                    // Collect even on non existing files to inform the user that an error has occured
                    if (File.Exists(xmlPath))
                    {
                        // Forget about the SCL if the file doesnt exist
                        if (scl != null && !File.Exists(scl))
                        {
                            // A missing SCL file only drops the SCL part; the POU is still
                            // collected with its XML.
                            OutputFormatter.OutputInformation("Cannot find the file " + scl + " for resolution (will not be submitted)");
                            scl = null;
                        }

                        // Collect and inform the resolver of the file paths
                        resolver.Collect(xmlPath, GetVirtualLoc(leaf), leaf.Name, GetStandardUnitType(leaf), scl);
                    }
                    else
                    {
                        OutputFormatter.OutputInformation("Cannot find the file " + xmlPath + " for resolution");
                    }
                }
            }
        }



        /// <summary>
        /// Inside the default entry point, is located the heart of the importation process
        /// It is called by the main method, importation process imports blocks into devices
        /// 
        /// It opens the tia project, selects the device and import the UDT and FBs, TTs and other
        /// miscellanous objects (folders). It ends the process by a compilation try. The process rely on a .zip archive
        /// and extract the archive using .NET
        /// 
        /// Process acts the same on all the type of importers, its just using a different
        /// instance where the concrete implementation is done
        /// </summary>
        /// <param name="ProjectPath"></param>
        protected static void ImportationProcess(string APXXPath, string ZIPPath, GenericImporter importer, GenericResolver resolver = null)
        {
            ResetAbortionState();

            OutputFormatter.OutputProgressIndication("Importation starting...", 2);

            // Extraction of the archive
            try
            {
                // ExtractToDirectory throws if a file it would write already exists in the temp
                // folder, and that also ends the import here.
                ZipFile.ExtractToDirectory(ZIPPath, importer.TempFolderPath);
            }
            catch (Exception ex)
            {
                OutputFormatter.OutputException(ex);
                OutputFormatter.OutputFatalError("Cannot extract the ZIP file to import its content");
                return;
            }

            // Create the code hierarchy file path
            string CodeHierarchyXmlPath = importer.TempFolderPath + Path.DirectorySeparatorChar + "codeHierarchy.xml";

            // Parse the hierarchy
            AbstractedTreeDevice data = AbstractCodeHierarchy.FromCodeHierarchy(CodeHierarchyXmlPath);

            // Not valid structure or cannot be read, leave the function
            if (data == null || data.Children.Count == 0)
            {
                // A null here covers every parse failure, because the hierarchy reader returns
                // null instead of throwing.
                OutputFormatter.OutputFatalError("Cannot find any file to import");
                return;
            }

            if(resolver == null)
            {
                // DefaultResolver finds no dependencies at all.
                resolver = new DefaultResolver();
            }

            OutputFormatter.OutputProgressIndication("Running the Workbench API", 5);

            // Defines the project to open to the API Importer
            importer.SetProject(APXXPath);

            // Abort is checked once before opening the project and again before each POU import.
            if(IsAbortRequested()) {
                return;
            }

            // Open the project
            if (!importer.OpenProject())
            {
                OutputFormatter.OutputFatalError("Cannot open the project at " + APXXPath);
                return;
            }

            OutputFormatter.OutputProgressIndication("Project Opened", 10);

            // Result of the importation process in percents
            int res = 0;

            // Work on the device
            if (SelectTheDevice(importer))
            {
                OutputFormatter.OutputProgressIndication("Device selected, resolving the POUs", 12);
                // Collection happens only after a device is selected, because the files are on
                // disk but the import target is not known until then.
                DoTheCollectionForResolution(data, ref resolver, importer.TempFolderPath);
                resolver.Resolve();

                OutputFormatter.OutputProgressIndication("Resolved " + resolver.Collected.Count + " POUs", 15);
                OutputFormatter.OutputProgressIndication("Importing POUs...", 255);

                ResolverPOUList resolvedPOUs = resolver.GetResolvedPOUsList();
                int success = 0;
                int percents = 15;

                foreach(ResolverPOU pou in resolvedPOUs)
                {
                    // The loop stops at the first null entry or abort request, and any remaining
                    // POUs are not imported.
                    if(IsAbortRequested() || pou == null)
                    {
                        break;
                    }

                    OutputFormatter.OutputInformation("Try to import " + pou.POUName);
                    if (importer.Import(pou))
                    {
                        resolvedPOUs.SucessfullyHandled(pou);
                        ++success;
                        // Integer progress: 15 + success * 75 / count, so 4 of 8 gives 15 + 300 /
                        // 8 = 52 and all of them give 90, the value used for closing.
                        percents = 15 + success * 75 / resolver.Collected.Count;

                        // Import that object worked !
                        OutputFormatter.OutputProgressIndication("Imported " + pou.POUName, (byte)percents);
                    }
                    else
                    {
                        resolvedPOUs.FailedToHandle(pou);
                    }
                }

                // The final percentage below truncates, e.g. 6 of 8 gives 75. With nothing
                // collected it is 0.
                OutputFormatter.OutputProgressIndication("Imported " + success + " on " + resolver.Collected.Count, 255);
                Thread.Sleep(2000);

                // Percentage of imported objets among total objects
                res = resolver.Collected.Count == 0 ? 0 : (success * 100) / resolver.Collected.Count;
            }

            // Closing the project
            OutputFormatter.OutputLowlevelStep("Project_Closing");
            OutputFormatter.OutputProgressIndication("Closing the project...", 90);
            // The project is closed even when device selection failed.
            importer.CloseProject();

            // Displaying information wrapper
            OutputFormatter.OutputLowlevelStep("Import_Location");
            OutputFormatter.OutputInformation(APXXPath);

            // Process finishes
            OutputFormatter.OutputProgressIndication("Finished, imported " + res + "% of the code", 100);
            OutputFormatter.OutputLowlevelStep("Job_Done");
        }




        // Simple defaulted implementation of the entry point
        public static void Main(string[] args, GenericImporter importer, GenericResolver resolver=null)
        {
            // Should not break whenever Ctrl+C is hit, it is poorly managed by the importer APIs
            NoCrashReportOnFailure();
            // Crash reporting and Ctrl+C handling are set up before any argument parsing, so they
            // cover the whole run.
            HandleCTRLC();

            // Try to handle default args and put instance parameters
            if (!HandleDefaultArgs(args, importer))
            {
                // Tests if args are given and correct
                if (args == null || args.Length != 2)
                {
                    // Without default-argument handling, exactly two arguments are needed: the
                    // project path first, then the ZIP archive.
                    OutputFormatter.OutputFatalError("Parameters are not provided as expected");
                    return;
                }

                // Tests if the args are givent and file exists
                if (!File.Exists(args[0]))
                {
                    // After a bad path the program still waits for the abort request instead of
                    // exiting at once.
                    OutputFormatter.OutputFatalError("Invalid file path: " + args[0]);
                }
                else if (!File.Exists(args[1]))
                {
                    OutputFormatter.OutputFatalError("Invalid File path: " + args[1]);
                }
                else
                {
                    // Call the importation process
                    ImportationProcess(args[0], args[1], importer, resolver);
                }

                // Wait for the user go advancement and display information if requierd
                WaitUntilAbortRequest();
            }
        }
    }
}
