using System;
using System.Reflection;
using System.Security;
using System.Xml;

namespace GenericUnits.CodeHierarchy
{
    /// <summary>
    /// Represnts a AbstractedTreeDevice, subclass of AbstractedTreeTrunk : AbstractedTreeElement
    /// </summary>
    public class AbstractedTreeDevice : AbstractedTreeTrunk
    {
        /// <summary>
        /// Name of the device generating the code hierarchy
        /// </summary>
        public string DeviceName { get; private set; }

        /// <summary>
        /// CPU type of the device generating the code hierarchy
        /// </summary>
        public string CPUType { get; private set; }

        /// <summary>
        /// Version of the workbench
        /// </summary>
        public string WorkbenchVersion { get; private set; }

        /// <summary>
        /// Target of the tool, V11, V12, V13, V14 etc ...
        /// </summary>
        public string PortalTarget { get; private set; }

        /// <summary>
        /// Object settings: A, B or nothing (special TIA versions ...)
        /// </summary>
        public string Extension { get; private set; }



        /// <summary>
        /// Header version is returned based on what information has been
        /// submitted.
        /// 
        /// If only the code was submitted: V1
        /// If code was submitted with work box version, V2
        /// If code was submitted with work box version and setting, V2.1
        /// </summary>
        public string Version 
        {
            // Worked values: PortalTarget null gives "1"; PortalTarget "V14" with an empty
            // Extension gives "2"; both set gives "2.1". A new device reports "1" until
            // ToCodeHierarchy assigns PortalTarget.
            get
            {
                if(String.IsNullOrEmpty(PortalTarget))
                {
                    return "1";
                }

                if(String.IsNullOrEmpty(Extension))
                {
                    return "2";
                }

                return "2.1";
            }
        }



        /// <summary>
        /// Creates a new node with the given name
        /// </summary>
        /// <param name="Name"></param>
        public AbstractedTreeDevice(
            string WorkbenchVersion = null, 
            string ProjectName = null, 
            string DeviceName = null, 
            string CPUType = null, 
            string Extension = null)
            : base(String.IsNullOrEmpty(ProjectName) ? "Unknow Project" : ProjectName)

        {
            // First parameter is the workbench version
            this.WorkbenchVersion = (String.IsNullOrEmpty(WorkbenchVersion) ? "V13SP1" : WorkbenchVersion);

            // Then the device name
            this.DeviceName = String.IsNullOrEmpty(DeviceName) ? "Unknow Station" : DeviceName;

            // then the cpu type
            this.CPUType = (String.IsNullOrEmpty(CPUType) ? "Unknow Device" : CPUType);

            // Null and empty are both stored as "", so a missing extension never leads to Version
            // "2.1".
            this.Extension = (String.IsNullOrEmpty(Extension) ? "" : Extension);

            // And leave the portal tool ... unknow
            this.PortalTarget = null;
        }



        /// <summary>
        /// Returns the xml representation of the structure, 
        /// this is the format expected by the TIA Importer to work correctly
        /// </summary>
        /// <returns></returns>
        public override string ToCodeHierarchy()
        {
            // HEADER OF THE FILE
            string xmltext = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n";
            // Values are escaped so quotes, ampersands and angle brackets in names cannot break
            // the generated XML.
            xmltext += "<Device name=\"" + SecurityElement.Escape(DeviceName) + "\" cputype=\"" + SecurityElement.Escape(CPUType) + "\">\r\n";

            // NAME OF PROJECT AND TOOL IDENTITY
            xmltext += "<Project name=\"" + SecurityElement.Escape(Name) + "\" />\r\n";

            // Extract tool name
            string toolname = AppDomain.CurrentDomain.FriendlyName.Substring(0, AppDomain.CurrentDomain.FriendlyName.IndexOf("."));

            // Tool release is set to YES
            string release = "yes";

            // toolname is the application domain's friendly name cut at its first dot, e.g.
            // "V14Importer.exe" gives "V14Importer". A name without a dot makes IndexOf return -1,
            // and Substring then throws.
            xmltext += "<Tool name=\"" + SecurityElement.Escape(toolname) + "\" version=\"" + SecurityElement.Escape(Assembly.GetEntryAssembly().GetName().Version.ToString()) + "\" release=\"" + release + "\" />\n";

            // In case the Workbench part of the portal has not been defined yet, evaluate on the name of the tool
            string ptarget = (PortalTarget == null ? (toolname.ToLower().Replace("exporter", "").Replace("importer", "")).ToUpper() : PortalTarget);
            // When no target is set it is derived from the tool name, e.g. "V14Importer" ->
            // "v14importer" -> "v14" -> "V14". Storing it back means serialising changes the
            // object: later calls and Version reuse this value.
            PortalTarget = ptarget;
            // The extension attribute is written only when non-empty. The parser reads a missing
            // attribute back as null.
            xmltext += "<Portal identifier=\"" + SecurityElement.Escape(WorkbenchVersion) + "\" tooltarget=\"" + ptarget + "\"" +
                (String.IsNullOrEmpty(Extension) ? "" : " extension=\"" + SecurityElement.Escape(Extension) + "\"") 
                + " />";

            // Children follow the Portal element, each prefixed with a line break and one space.
            xmltext += ChildrenCodeHieriarchy();
            xmltext += "\r\n</Device>";

            return xmltext;
        }



        /// <summary>
        /// This is the function responsible to convert an original code hierarchy xml file into a traversable tree.
        /// It is the function responsible to decided wether or not the original file is readable (so the file generated by the tool is readable)
        /// It is the function that first parses and reads the original code hierarchy
        /// </summary>
        /// <param name="XmlCode"></param>
        /// <returns></returns>
        public static AbstractedTreeDevice FromCodeHierarchy(ref XmlReader XmlCode)
        {
            // Input file MUST begin with "Device" tag
            AbstractedTreeElement.NextXmltag(ref XmlCode);

            // Create the structure progressively
            AbstractedTreeDevice device = null;

            // Mark the context of the device for which the hierarchy is for (name on the PC, CPU Type ...)
            string deviceName = null,
                deviceCpu = null,
                ProjectName = null,
                WorkbenchVersion = null,
                PortalTarget = null,
                Extension = null;


            // The opening Device tag is handled on the first pass. The end check runs only after
            // advancing, so the loop stops at the next tag named Device.
            for (; ; )
            {
                // Define the device name and CPU
                if (XmlCode.Name.Equals("Device"))
                {
                    // GetAttribute returns null for an absent attribute, and those nulls are kept
                    // to the end.
                    deviceName = XmlCode.GetAttribute("name");
                    deviceCpu = XmlCode.GetAttribute("cputype");
                }

                // Define the name of the project
                else if (XmlCode.Name.Equals("Project"))
                {
                    ProjectName = XmlCode.GetAttribute("name");
                }

                // Define the portal target (on which workbench version ...)
                else if (XmlCode.Name.Equals("Portal"))
                {
                    WorkbenchVersion = XmlCode.GetAttribute("identifier");
                    PortalTarget = XmlCode.GetAttribute("tooltarget");
                    Extension = XmlCode.GetAttribute("extension");
                }
                else

                    // We can read the folders, start to read the children
                    if (XmlCode.Name.Equals("Folder"))
                    {
                        // First folder, create the device starting on the attribute.
                        // Do not create the device on each found object
                        if (device == null)
                        {
                            // The first Folder creates the device from the header values read so
                            // far. The values assigned after the loop overwrite these, so the
                            // order of the Project and Portal tags does not change the result.
                            device = new AbstractedTreeDevice(WorkbenchVersion, ProjectName, deviceName, deviceCpu);
                        }

                        device.AddChild(
                            AbstractedTreeTrunk.FromCodeHierarchy(ref XmlCode)
                            );
                    }

                    // Or a POU at the root of the device
                    else if (!XmlCode.Name.Equals("Tool"))
                    {
                        // A leaf met before any Folder creates a default device. Tool tags are
                        // skipped because ToCodeHierarchy regenerates them from the running
                        // assembly.
                        device = device ?? new AbstractedTreeDevice();
                        device.AddChild(AbstractedTreeLeaf.FromCodeHierarchy(ref XmlCode));
                    }

                // Before the next call

                AbstractedTreeElement.NextXmltag(ref XmlCode);

                // If we reached /Device tag, no more things to pare
                if (XmlCode.Name == "Device")
                {
                    break;
                }
            }


            // A device without any folder is still read
            device = device ?? new AbstractedTreeDevice();
            // The raw attribute values replace the constructor's "Unknow ..." placeholders, so
            // absent attributes end up null here. With no Portal tag, PortalTarget stays null and
            // Version is "1".
            device.CPUType = deviceCpu;
            device.DeviceName = deviceName;
            device.Name = ProjectName;
            device.PortalTarget = PortalTarget;
            device.WorkbenchVersion = WorkbenchVersion;
            device.Extension = Extension;

            return device;
        }
    }
}
