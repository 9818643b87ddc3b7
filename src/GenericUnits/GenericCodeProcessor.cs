using System;
using System.IO;
using System.Linq;
using GenericUnits.Utils;

namespace GenericUnits
{
    /// <summary>
    /// Base of the tools working on a workbench project: opens the project and selects the device to work with.
    /// The workbench is reached only through the abstract ...Implementation methods of the concrete implementation
    /// </summary>
    public abstract class GenericCodeProcessor
    {
        /// <summary>
        /// Path of the project to work with
        /// </summary>
        protected string ProjectPath { get; private set; }

        /// <summary>
        /// Device selected to work with
        /// </summary>
        protected object DeviceInstance { get; private set; }

        /// <summary>
        /// New folder path under the system's temp folder, to work on files
        /// </summary>
        public string TempFolderPath { get; private set; }

        /// <summary>
        /// Project opened by the concrete implementation
        /// </summary>
        private object ProjectInstance;



        /// <summary>
        /// Abstract methods that must be implemented by the concrete implementation
        /// in order to work: open and close the project, get its devices and their names
        /// </summary>
        /// <param name="ProjectPath"></param>
        /// <returns></returns>
        protected abstract object OpenProjectImplementation(string ProjectPath);
        protected abstract void CloseProjectImplementation(object ProjectInstance);
        protected abstract object[] GetDevicesImplementation(object ProjectInstance);
        protected abstract string GetDeviceNameImplementation(object DeviceInstance);



        /// <summary>
        /// Initialization by the constructor of the concrete implementation
        /// </summary>
        protected virtual void Initialize()
        {
            ProjectPath = null;
            ProjectInstance = null;
            DeviceInstance = null;
            TempFolderPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        }



        /// <summary>
        /// Defines the project to work with
        /// </summary>
        /// <param name="ProjectPath"></param>
        public void SetProject(string ProjectPath)
        {
            this.ProjectPath = ProjectPath;
        }



        /// <summary>
        /// Opens the project, returns wether or not it is opened
        /// </summary>
        /// <returns></returns>
        public bool OpenProject()
        {
            try
            {
                ProjectInstance = OpenProjectImplementation(ProjectPath);
            }
            catch (Exception ex)
            {
                Report(ex, "OpenProject");
            }

            return ProjectInstance != null;
        }



        /// <summary>
        /// Closes the project
        /// </summary>
        public void CloseProject()
        {
            try
            {
                CloseProjectImplementation(ProjectInstance);
            }
            catch (Exception ex)
            {
                Report(ex, "CloseProject");
            }

            ProjectInstance = null;
            DeviceInstance = null;
        }



        /// <summary>
        /// Returns the names of the devices of the project, empty when there is none
        /// </summary>
        /// <returns></returns>
        public string[] ListDevices()
        {
            try
            {
                return GetDevicesImplementation(ProjectInstance).Select(GetDeviceNameImplementation).ToArray();
            }
            catch (Exception ex)
            {
                Report(ex, "ListDevices");
                return new string[0];
            }
        }



        /// <summary>
        /// Sets the device to work with from its position in the list of devices
        /// </summary>
        /// <param name="Position"></param>
        /// <returns></returns>
        public virtual bool SetDevice(int Position)
        {
            try
            {
                object[] devices = GetDevicesImplementation(ProjectInstance);

                if (Position < 0 || Position >= devices.Length)
                {
                    OutputFormatter.OutputFatalError("There is no device at position " + Position);
                    return false;
                }

                DeviceInstance = devices[Position];
                return true;
            }
            catch (Exception ex)
            {
                Report(ex, "SetDevice");
                return false;
            }
        }



        /// <summary>
        /// Reports and logs the failure of a concrete implementation
        /// </summary>
        /// <param name="Exception"></param>
        /// <param name="Origin"></param>
        private static void Report(Exception Exception, string Origin)
        {
            OutputFormatter.OutputException(Exception);
            Log.AppendLine(Origin + " (e): " + Exception.ToString(), Origin);
        }
    }
}
