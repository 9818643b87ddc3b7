using System;
using System.Collections.Generic;
using System.Linq;

namespace GenericUnits.CodeImporters
{
    /// <summary>
    /// Main implementation of the resolver, does not resolve anything : the algorithm explained below
    /// Resolves wether or not an object depends an others: can be used to decode XML files to attempt POU dependancy detection.
    /// 
    /// The only aim of this class is to give abilities to concrete implementations.
    /// 
    /// This is the generic version of the resolver, does not include object type, it has to be done by the implementer to be fully
    /// usable
    /// 
    /// 
    /// USAGE:
    /// 	1. Collect all of the POUs to import declaring the collect function with all the needed information : path, type and virtual location
    /// 	(directories names, with restricted character set)
    /// 
    /// 	2. When all POU are importable, for instance all of the folder hierarchy of the importer has been completed, call resolve. Now POU dependency has been resolved
    /// 
    /// 	You are free to do whatever you want with the collected data after that resolution, its useless. If you want an object ready to be imported
    /// 	(so an object that has been resolved), use the resolved POU list (or any other way)
    /// </summary>
    public abstract class GenericResolver
    {
        /// <summary>
        /// List of that will contain our POU, can be accessed by concrete implementations
        /// </summary>
        public List<ResolverPOU> Collected { get; private set; }



        /// <summary>
        /// Simple constructor, initialize the base class
        /// </summary>
        public GenericResolver()
        {
            // Collected starts empty and only grows through Collect.
            Collected = new List<ResolverPOU>();
        }



        /// <summary>
        /// Method to ovverride by the concrete implementation in order to return the resolution of the POU (by name only)
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="classePath"></param>
        public abstract List<string> ResolveImplementation(string filePath, string sclFilePath, UnitType type);



        /// <summary>
        /// Gets a POU from its name (useful when resolving)
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ResolverPOU GetPOUByName(string name)
        {
            // Loop on all instances of POUs
            foreach (ResolverPOU pou in Collected)
            {
                // And compare names
                if (pou.POUName.Equals(name))
                {
                    // Exact matches are tried first. With "Motor" and "MOTOR" both collected,
                    // looking up "MOTOR" returns "MOTOR" even if "Motor" was collected earlier.
                    return pou;
                }
            }

            // Lookup for a lower case
            foreach (ResolverPOU pou in Collected)
            {
                // And compare names
                if (pou.POUName.ToLower().Equals(name.ToLower()))
                {
                    // Among several case-insensitive matches the first collected wins. A null name
                    // reaches ToLower and throws.
                    return pou;
                }
            }

            // Nothing found
            return null;
        }



        /// <summary>
        /// This function collects all the POUs and generates ResolverPous with initial settings.
        /// Must be called to collect all POUs to be imported (before resolving)
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="classePath"></param>
        public void Collect(string filePath, string[] virtualLocation, string name, UnitType type, string sclFilePath=null)
        {
            // Generate the POU instance from the all data given by the user
            Collected.Add(new ResolverPOU(filePath, virtualLocation, name, type, sclFilePath));
        }



        /// <summary>
        /// Calls the resolver and updates the results
        /// </summary>
        /// <param name="tree"></param>
        public void Resolve()
        {
            List<string> resolved;
            ResolverPOU found;

            // For each found source
            foreach (ResolverPOU pou in Collected)
            {
                // Call the concrete implementation for the resolution (find candidates)
                resolved = ResolveImplementation(pou.POUFilePath, pou.POUSclFilePath, pou.POUType);

                // In case candidates are found, iterate on results
                if (resolved != null && resolved.Count > 0)
                {
                    // Names that match no collected POU are ignored. The set keeps a POU once even
                    // when its name is returned several times.
                    foreach (string name in resolved)
                    {
                        // Actually get the POU from its name
                        found = GetPOUByName(name);

                        // Add it to the list of dependancy if possible
                        if (found != null && found != pou) // Exclude dependancy on self
                        {
                            // A self-reference is skipped here, so a POU never lists itself.
                            pou.POUDependancies.Add(found);
                        }
                    }
                }
            }

            // Second phase ... remove circular dependancies in case there are ... due to the algorithm with the queue to
            // process
            // Applies on the collected, in case a problem ...
            // If the process works one time, the other time no problem.
            foreach(ResolverPOU pou in Collected)
            {
                // Cycle removal runs only after every dependency is recorded, because it walks the
                // complete graph.
                pou.DetectAndRemoveCirularDependancy();
            }
        }



        /// <summary>
        /// Return the list of POU in the order in which they can be imported to have dependencies resolved
        /// No remaining content in this object after the call (does not clear the previous list) !
        /// </summary>
        /// <returns></returns>
        public ResolverPOUList GetResolvedPOUsList()
        {
            // Hard-coded 3 tries by default
            ResolverPOUList queue = new ResolverPOUList(3); 

            // The queue follows Collected order. Collected is left intact, so its Count stays
            // valid for the progress figures computed later.
            foreach (ResolverPOU pou in Collected)
            {
                queue.Add(pou);
            }

            return queue;
        }
    }

    /// <summary>
    /// Generic implementation of the resolver that returns nothing : probably do not used that class
    /// Only here if something was forgotten.
    /// </summary>
    class DefaultResolver : GenericResolver
    {
        /// <summary>
        /// DefaultResolver has no state of its own beyond the base Collected list.
        /// </summary>
        public DefaultResolver() : base()
        {
        }

        public override List<string> ResolveImplementation(string filePath, string sclFilePath, UnitType type)
        {
            // Resolve treats null as "no candidates".
            return null; // Meaning no dependancies at all
        }

    }
}
