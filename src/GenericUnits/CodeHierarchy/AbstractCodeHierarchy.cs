using System;
using System.IO;
using System.Linq;
using System.Xml;
using GenericUnits.Utils;

namespace GenericUnits.CodeHierarchy
{
    /// <summary>
    /// Static entry points that build an AbstractedTreeDevice: empty, from an XML file path, or
    /// from XML text.
    /// </summary>
    public class AbstractCodeHierarchy
    {
        /// <summary>
        /// Creates an new empty device
        /// </summary>
        /// <param name="Identifier"></param>
        /// <returns></returns>
        public static AbstractedTreeDevice NewDevice(
            string WorbenchVersionIdentifier,
            string ProjectName = null,
            string DeviceName = null,
            string CpuType = null,
            string Extension = null)
        {
            return new AbstractedTreeDevice(WorbenchVersionIdentifier,
                ProjectName, DeviceName, CpuType, Extension);
        }



        /// <summary>
        /// Create a abstracted tree device from a file opening code hierarchy
        /// xml file
        /// </summary>
        /// <param name="CodeHierarchyXmlPath"></param>
        /// <returns></returns>
        public static AbstractedTreeDevice FromCodeHierarchy(string CodeHierarchyXmlPath)
        {
            // Read the input file
            XmlReader ReadCode = XmlReader.Create(CodeHierarchyXmlPath);

            // Parse the code structure of the code hierarchy file
            AbstractedTreeDevice device = null;

            // Any exception during parsing is reported and turned into a null result, so callers
            // test for null instead of catching. An exception from XmlReader.Create itself happens
            // before this block and still propagates.
            try
            {
                device = AbstractedTreeDevice.FromCodeHierarchy(ref ReadCode);
            }
            catch(Exception ex)
            {
                OutputFormatter.OutputException(ex);
                device = null;
            }

            // Close the file
            ReadCode.Close();

            return device;
        }



        /// <summary>
        /// Create an abstracted tree device based on the XML text formating (so using the main Importer entry point, not the instance based) 
        /// </summary>
        /// <param name="CodeHierarchyXmlContent"></param>
        /// <returns></returns>
        public static AbstractedTreeDevice FromCodeHierarchyString(string CodeHierarchyXmlContent)
        {
            // The text goes through a temporary file so the path-based parser above is reused.
            // Parse failures come back as null rather than an exception, so the delete below still
            // runs in that case.
            string temporaryPath = Path.GetTempFileName();
            File.WriteAllText(temporaryPath, CodeHierarchyXmlContent);

            AbstractedTreeDevice renderedTree = FromCodeHierarchy(temporaryPath);
            File.Delete(temporaryPath);

            return renderedTree;
        }
    }
}
