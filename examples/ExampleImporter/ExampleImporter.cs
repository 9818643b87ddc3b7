// Stand-in for the engineering workbench (TIA Portal and its API, which can't be had here).
// It works plainly on disk: the project file is a text file with one device name a line, a
// device is a folder beside the project file (<project file without extension>_<device name>),
// the root folders are three folders in it, and importing a block copies its files there.
using System.IO;
using System.Linq;
using GenericUnits.CodeImporters;

namespace GenericUnits.Examples
{
    /// <summary>
    /// Example importer working on folders instead of a workbench project
    /// </summary>
    public class ExampleImporter : GenericImporter
    {
        /// <summary>
        /// The project is the list of the device names of the project file
        /// </summary>
        /// <param name="ProjectPath"></param>
        /// <returns></returns>
        protected override object OpenProjectImplementation(string ProjectPath)
        {
            return File.ReadAllLines(ProjectPath).Where(line => line.Trim().Length > 0).ToArray();
        }

        protected override void CloseProjectImplementation(object ProjectInstance)
        {
        }

        protected override object[] GetDevicesImplementation(object ProjectInstance)
        {
            return (string[])ProjectInstance;
        }

        protected override string GetDeviceNameImplementation(object DeviceInstance)
        {
            return (string)DeviceInstance;
        }



        /// <summary>
        /// Root folders of the code, the tag tables and the data types in the device folder
        /// </summary>
        /// <param name="deviceInstance"></param>
        /// <returns></returns>
        protected override object GetCodeRootFolderImplementation(object deviceInstance)
        {
            return RootFolder(deviceInstance, "Program blocks");
        }

        protected override object GetTagTablesRootFolderImplementation(object deviceInstance)
        {
            return RootFolder(deviceInstance, "PLC tags");
        }

        protected override object GetUDTRootFolderImplementation(object deviceInstance)
        {
            return RootFolder(deviceInstance, "PLC data types");
        }

        private string RootFolder(object DeviceInstance, string Name)
        {
            return Directory.CreateDirectory(Path.Combine(Path.ChangeExtension(ProjectPath, null) + "_" + DeviceInstance, Name)).FullName;
        }



        /// <summary>
        /// Creates the folder hierarchy under the root folder and copies the block's files into it
        /// </summary>
        /// <param name="rootFolder"></param>
        /// <param name="foldersHierarchy"></param>
        /// <param name="xmlFilePath"></param>
        /// <param name="sclFilePath"></param>
        /// <returns></returns>
        public override bool ImportImplementation(object rootFolder, string[] foldersHierarchy, string xmlFilePath, string sclFilePath = null)
        {
            string folder = Directory.CreateDirectory(Path.Combine(new[] { (string)rootFolder }.Concat(foldersHierarchy).ToArray())).FullName;

            foreach (string file in new[] { xmlFilePath, sclFilePath }.Where(file => file != null))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
            }

            return true;
        }
    }
}
