using System;
using GenericUnits.CodeHierarchy;
using GenericUnits.Utils;

namespace GenericUnits.CodeImporters
{
    /// <summary>
    /// A concrete importer supplies the three root folders and ImportImplementation. The folders
    /// stay null until SetDevice succeeds.
    /// </summary>
    public abstract class GenericImporter : GenericCodeProcessor
    {
        /// <summary>
        /// Stores the root folders in which to store the different code types
        /// </summary>
        private object CodeRootFolder;
        private object TagTablesRootFolder;
        private object UDTRootFolder;



        /// <summary>
        /// Abstract methods that must be implemented by the concrete implementation
        /// in order to work
        /// </summary>
        /// <param name="deviceInstance"></param>
        /// <returns></returns>
        protected abstract object GetCodeRootFolderImplementation(object deviceInstance);
        protected abstract object GetTagTablesRootFolderImplementation(object deviceInstance);
        protected abstract object GetUDTRootFolderImplementation(object deviceInstance);



        /// <summary>
        /// Base constructor
        /// </summary>
        public GenericImporter() : base()
        {
            // Initialize is virtual, so a subclass override runs here before that subclass's
            // constructor body.
            Initialize();
        }



        /// <summary>
        /// Initialization by the default constructor
        /// </summary>
        protected override void Initialize()
        {
            // Base initialisation runs first, then the folders are cleared.
            base.Initialize();

            CodeRootFolder = null;
            TagTablesRootFolder = null;
            UDTRootFolder = null;
        }



        /// <summary>
        /// Overriden method setting the device to work with, and then
        /// it will get access to the specific hierarchy of each code types
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public override bool SetDevice(int position)
        {
            // Root folders are looked up only after the base class has selected the device
            // instance.
            if (base.SetDevice(position))
            {
                // Try to find the root folder for UDT and Code
                try
                {
                    // The lookups run in order: code, tag tables, UDT. If a later lookup throws,
                    // SetDevice returns false, but folders assigned before it keep their values.
                    CodeRootFolder = GetCodeRootFolderImplementation(DeviceInstance);
                    TagTablesRootFolder = GetTagTablesRootFolderImplementation(DeviceInstance);
                    UDTRootFolder = GetUDTRootFolderImplementation(DeviceInstance);
                }
                catch (Exception ex)
                {
                    OutputFormatter.OutputException(ex);
                    Log.AppendLine("SetDevice (e): " + ex.ToString(), "SetDevice");
                    return false;
                }

                return true;
            }

            return false;
        }



        /// <summary>
        /// Import overriden by the adaptor
        /// </summary>
        /// <param name="type"></param>
        /// <param name="foldersHierarchy"></param>
        /// <param name="xmlFilePath"></param>
        public virtual bool Import(ResolverPOU pou)
        {
            // A null pou throws NullReferenceException here. The log entry is written before the
            // import is attempted.
            Log.AppendLine("Import " + pou.POUName, "Import");
            return Import(pou.POUType, pou.POUVirtualLocation, pou.POUFilePath, pou.POUSclFilePath);
        }



        /// <summary>
        /// Select the right root folder based on the type given by the user, does the mapping with TT, UDT and Others
        /// Call the concrete adapator to perform the basic import.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="foldersHierarchy"></param>
        /// <param name="xmlFilePath"></param>
        /// <returns></returns>
        public virtual bool Import(
            UnitType type, 
            string[] foldersHierarchy, 
            string xmlFilePath, 
            string sclFilePath = null)
        {
            // An empty folder array is accepted. A null SCL path is allowed, but a null array or
            // an empty XML path throws.
            if(foldersHierarchy == null || String.IsNullOrEmpty(xmlFilePath))
            {
                throw new InvalidOperationException("Neither holdersHierarchy nor xmlFilePath can be null");
            }

            // Prepare the root folder on which to launch the concrete implementation of
            // the importer
            object RootFolder = null;

            // Select the right root folder for users data blocks
            if (type == UnitType.UDT)
            {
                // UDT and TT each have their own root. Every other type, UNKNOWN included, goes to
                // CodeRootFolder.
                RootFolder = UDTRootFolder;
            }
            // Select the right root folder for tag tables
            else if(type == UnitType.TT)
            {
                RootFolder = TagTablesRootFolder;
            }
            // Select the right root folder for all the other blocks
            else
            {
                RootFolder = CodeRootFolder;
            }


            // If the concrete implementation provided a root folder depending on the data type given in parameter
            bool result;

            // A null root means the device was never set or the implementation returned null. The
            // import then fails without calling the implementation.
            if (RootFolder != null)
            {
                // Try to call the concrete implementation of the import
                try
                {
                    // Exceptions become false so one failing POU does not stop the import loop.
                    result = ImportImplementation(RootFolder, foldersHierarchy, xmlFilePath, sclFilePath);
                }
                catch (Exception ex)
                {
                    OutputFormatter.OutputException(ex);
                    Log.AppendLine("Import (e): " + ex.ToString(), "Import");
                    result = false;
                }
            }
            // Failed to find a valid root folder to import data
            else
            {
                OutputFormatter.OutputInformation("No valid root folders for POU datatype " + type.ToString() + " have been provided by the importer");
                Log.AppendLine("Import (e): Failed to find a root folder for the POU datatype " + type.ToString() + " (POU file name is " + xmlFilePath + ")", "Import");
                return false;
            }

            return result;
        }



        /// <summary>
        /// This is the method that does the concrete implementation of the import.
        /// It takes as parameter the name of the folder hierarchy to ensure nested folders are created. 
        /// It gets a precise root folder on which to work on (code, TT or UDT) and gets the xml path to work on and import
        /// It does not take any datatype parameter and return wether or not the import succeeded
        /// 
        /// Returning false does not mean a fatal failure
        /// </summary>
        /// <param name="rootFolder"></param>
        /// <param name="foldersHierarchy"></param>
        /// <param name="xmlFilePath"></param>
        /// <returns></returns>
        public abstract bool ImportImplementation(
            object rootFolder, 
            string[] foldersHierarchy, 
            string xmlFilePath, 
            string sclFilePath = null);

    }
}
