using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace GenericUnits.CodeImporters
{
    /// <summary>
    /// Represents a POU that is in two different types : before resolution and after resolution
    /// 
    /// Before resolution the POU file paths have been seen to exist and the scope (virtual location, POU type and name) are known and can be used to import
    /// a POU as is
    /// 
    /// Scope (virtual location, name, POU type)
    /// File location (directory and file name)
    /// </summary>
    public class ResolverPOU
    {
        /// <summary>
        /// File path to the xml file (real virtual location)
        /// </summary>
        public string POUFilePath { get; private set; }
        /// <summary>
        /// Null when the POU has no SCL source.
        /// </summary>
        public string POUSclFilePath { get; private set; }



        /// <summary>
        /// The directry by which it is contained
        /// </summary>
        public string[] POUVirtualLocation { get; private set; }



        /// <summary>
        /// In order to compare to the POU filename in the XML file and identify dependancies
        /// </summary>
        public string POUName { get; private set; }



        /// <summary>
        /// The type of the pou
        /// </summary>
        public UnitType POUType { get; private set; }



        /// <summary>
        /// Only the dependancies: every POU that have been found dependent to this POU
        /// 
        /// Can be either complete or uncomplete (some POU can refer to POU that are not present
        /// due to import restrictions or knows errors)
        /// </summary>
        public HashSet<ResolverPOU> POUDependancies { get; private set; }



        /// <summary>
        /// In order to avoid circular dependancies
        /// </summary>
        private bool CircularDetectionDone;



        /// <summary>
        /// Basic constructor requires: the file path, the virtual location, its POU name, its type and optionally the scl path
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="virtualLocation"></param>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <param name="sclFilePath"></param>
        public ResolverPOU(string filePath, string[] virtualLocation, string name, UnitType type, string sclFilePath=null)
        {
            // Files path, name or virtual location cannot be empty or unexistent
            if(String.IsNullOrEmpty(filePath) || String.IsNullOrEmpty(name) || virtualLocation == null)
            {
                // An empty virtualLocation array is valid and means a POU at the root.
                throw new InvalidOperationException("Neither filepath, virtualLocation nor name can be empty");
            }

            // A missing file throws here, so callers check existence first.
            if(!File.Exists(filePath))
            {
                throw new InvalidOperationException("File path " + filePath + " does not exist");
            }

            // Null skips the SCL check, but an empty string fails File.Exists and throws.
            if(sclFilePath != null && !File.Exists(sclFilePath))
            {
                throw new InvalidOperationException("File path "+sclFilePath+" does not exist");
            }

            // Actually set variables
            POUFilePath = filePath;
            POUSclFilePath = sclFilePath;
            POUVirtualLocation = virtualLocation;
            POUName = name;
            POUType = type;
            // ResolverPOU does not override Equals, so the set compares by reference.
            POUDependancies = new HashSet<ResolverPOU>();
            // The flag starts false and is reset after every detection pass, so each POU starts
            // its own pass clean.
            CircularDetectionDone = false;
        }



        /// <summary>
        /// Detect circular dependancy and removes it
        /// </summary>
        public void DetectAndRemoveCirularDependancy()
        {
            // Clear the circular dependancy done within the scope ... of me
            // Normally not required but was done for fun ...
            DetectAndRemoveCirularDependancy(this); 

            // Finish the process of clearing the circular dependancy state
            DetectAndRemoveCirularDependancyDone();
        }



        /// <summary>
        /// Detect in my children if someone dependant has the same circular dependancy.
        /// </summary>
        /// <param name="candidate"></param>
        protected void DetectAndRemoveCirularDependancy(ResolverPOU candidate)
        {
            // I do not do anything if I already went in (possible existing cross-dependancies ...)
            if (!CircularDetectionDone)
            {
                // The flag is set before recursing, so cycles that do not contain the candidate
                // still end. A POU reached by two paths is processed once. With this POU as
                // candidate, A -> B -> A loses B's edge to A while A keeps B.
                CircularDetectionDone = true;

                // Save all non-circular dependancies, I am going to remove all the candidates
                HashSet<ResolverPOU> correctDependancies = new HashSet<ResolverPOU>();

                // Detect circular dependancies from my dependancies => recursive clearing
                foreach (ResolverPOU pou in POUDependancies)
                {
                    // Whenever there is no circular dependance
                    if (candidate != pou)
                    {
                        // Add it to the safe dependancies
                        correctDependancies.Add(pou);

                        // Do the circular check in sub dependancies
                        pou.DetectAndRemoveCirularDependancy(candidate);
                    }
                }

                // Check if dependancies is still different than before before saving it
                if (correctDependancies.Count != POUDependancies.Count)
                {
                    // The pruned set replaces the old one only when something was removed.
                    POUDependancies = correctDependancies;
                }
            }
        }



        /// <summary>
        /// Clear the scope of dependancies (do it for all child dependancies)
        /// </summary>
        protected void DetectAndRemoveCirularDependancyDone()
        {
            // Do the clearing for others ONLY if I need to clear myself (propogation only if it has to be done)
            if (CircularDetectionDone)
            {
                // The reset follows only the kept edges and stops at POUs already cleared, so it
                // ends even inside remaining cycles.
                CircularDetectionDone = false;

                foreach (ResolverPOU pou in POUDependancies)
                {
                    pou.DetectAndRemoveCirularDependancyDone();
                }
            }
        }

    }
}
