using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GenericUnits.CodeImporters
{
    /// <summary>
    /// This class handles dependency control and
    /// </summary>
    public class ResolverPOUList : IEnumerator<ResolverPOU>, IEnumerable<ResolverPOU>
    {
        /// <summary>
        /// Maintains a base of 0 (success) & (>0) => the more it is high, the more it has failed probable or dependancies are not fulfilled.
        /// This list is used to compute the importability of POUs
        /// </summary>
        private Dictionary<ResolverPOU, uint> POUsImportabilityIndices;

        /// <summary>
        /// Maintains a much more complete base with the amount of tries already performed (avoid to perform 100 times something else will not progress)
        /// This list is used to computed if there are dependancies that were not fulfilled
        /// </summary>
        private Dictionary<ResolverPOU, uint> POUsTries;

        /// <summary>
        /// Contains the step that is currently being performed (meaning try amount per POU)
        /// </summary>
        private uint CurrentSelectionStep;

        /// <summary>
        /// Will be set to true whenever a POU has successfully imported
        /// </summary>
        private bool OneSuccessInCurrentStep;

        /// <summary>
        /// Minimum attempts amount required before the importer stop to support TT / UDT
        /// </summary>
        private uint MinAttemptsAmount;



        /// <summary>
        /// Simple constructor
        /// </summary>
        public ResolverPOUList(uint minAttemptsAmount)
        {
            // Both tables are keyed by the same POU objects. A POU leaves the index table once it
            // is imported, but its try count stays. The index table alone therefore says what is
            // still pending.
            POUsImportabilityIndices = new Dictionary<ResolverPOU, uint>();
            POUsTries = new Dictionary<ResolverPOU, uint>();

            // Starts at 1 because Add gives every POU a try count of 1, so every POU is selectable
            // in the first step. With minAttemptsAmount 0, MoveNext is false from the start and
            // nothing is enumerated.
            CurrentSelectionStep = 1;
            OneSuccessInCurrentStep = false;
            MinAttemptsAmount = minAttemptsAmount;
        }



        /// <summary>
        /// Specific case to handle TT and UDTs
        /// 
        /// TT and UDTs must be tried many times because they have a high amount of risk of not being 
        /// imported. In fact, compilation attempt does not make sense in the compiling process
        /// since errors or types are considered en error by the compiler ...
        /// </summary>
        /// <param name="pou"></param>
        private void HelpTTAndUDTs(ResolverPOU pou)
        {
            if(pou.POUType == UnitType.TT || pou.POUType == UnitType.UDT) {
                // Lowers the starting index by MinAttemptsAmount, clamped at 0 because the value
                // is unsigned. With 3 dependencies and 2 attempts the index becomes 1; with 1
                // dependency it becomes 0.
                if (MinAttemptsAmount > POUsImportabilityIndices[pou])
                {
                    POUsImportabilityIndices[pou] = 0;
                }
                else
                {
                    POUsImportabilityIndices[pou] -= MinAttemptsAmount;
                }
            }   
        }



        /// <summary>
        /// Adds a pou to the queue, order does not matter, it will be arranged later
        /// </summary>
        /// <param name="pou"></param>
        public void Add(ResolverPOU pou)
        {
            // Adding a POU that is already pending is ignored, so its index and tries keep their
            // current values.
            if (!POUsImportabilityIndices.ContainsKey(pou))
            {
                // Get number of dependancies, the more dependancies the more the POU
                // Will come at the end of the queue. When the POU dependancies are met, those
                // POU are removed
                POUsImportabilityIndices.Add(pou, (uint)pou.POUDependancies.Count);

                // Adds to the tries table
                POUsTries.Add(pou, 1);

                // It this POU is UDT or TT, give it several attempts many times
                HelpTTAndUDTs(pou);
            }
        }



        /// <summary>
        /// For a specific POU (POU must be non-null), remove it from the list
        /// </summary>
        /// <param name="pou"></param>
        public void Remove(ResolverPOU pou)
        {
            // Remove the item from the POU dependancies computation
            // table
            if (POUsImportabilityIndices.ContainsKey(pou))
            {
                POUsImportabilityIndices.Remove(pou);
            }
        }



        /// <summary>
        /// Returns the current item in the process
        /// </summary>
        public ResolverPOU Current
        {
            // Each read counts as one try for the returned POU, so read it only once per MoveNext;
            // foreach does exactly that. Null can come back while MoveNext is still true, so
            // callers must stop on null.
            get
            {
                // States the current item
                ResolverPOU current = null;

                // For each item in the list
                foreach (ResolverPOU candidate in POUsImportabilityIndices.Keys)
                {
                    // Get only the POU that have their amount of tries
                    // under the current step
                    if (POUsTries[candidate] <= CurrentSelectionStep)
                    {
                        // Find the dependancies of the POU
                        // Instantly stop if no dependancies (best one you can get)
                        if (POUsImportabilityIndices[candidate] == 0)
                        {
                            current = candidate;
                            break;
                        }

                        // Ok, so there is still dependancies
                        else
                        {
                            // Find the candidate with the less risk for importation.

                            // State wether or not the dependencies of the selected
                            // POU are fulfilled
                            bool condition;

                            // The strict comparison keeps the earlier candidate when indices are
                            // equal. The lowest index wins, unless a candidate whose dependencies
                            // are all gone from the table is met first; that one is taken at once,
                            // even with a nonzero index.
                            if (current == null || POUsImportabilityIndices[current] > POUsImportabilityIndices[candidate])
                            {
                                current = candidate;
                                condition = true;

                                foreach (ResolverPOU dependancy in candidate.POUDependancies)
                                {
                                    if (POUsImportabilityIndices.ContainsKey(dependancy))
                                    {
                                        condition = false;
                                        break;
                                    }
                                }

                                if (condition)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                // End of loop
                // If no state has been created, no POU has been found
                // for the actual step. We either have to return null
                // or pass to next step

                if (current == null)
                {
                    // If we reached the step where we are done
                    // end the importing process here
                    if (MinAttemptsAmount <= CurrentSelectionStep)
                    {
                        // The step limit has been reached, so enumeration ends.
                        return null;
                    }

                    // If we did not reached the maximum amount of tries allowed
                    // Try to do another step and try. Continue until
                    // we reached the amount of tries required
                    else
                    {
                        // Last step had at least one sucess, continue to focus
                        // on the known-applicable POU. Otherwise we are not going to a deadlock
                        if (OneSuccessInCurrentStep)
                        {
                            // The recursive call can advance the step at most once, because the
                            // flag is cleared before it.
                            ++CurrentSelectionStep;
                            OneSuccessInCurrentStep = false;

                            return Current;
                        }

                        // Nothing else to do
                        else
                        {
                            // A whole step passed without any success, so retrying the same POUs
                            // would make no progress; end early.
                            return null;
                        }
                    }
                }

                // A POU was found, return it
                else
                {
                    // For example, a POU first returned at step 1 goes from 1 to 2 tries and is
                    // next eligible at step 2.
                    POUsTries[current] += 1;
                    return current;
                }
            }
        }

        // No cleaning to achieve here
        public void Dispose()
        {
        }



        // Implementing Ienumerator
        object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        /// <summary>
        /// Moves to the next element and returns its existence
        /// </summary>
        /// <returns></returns>
        public bool MoveNext()
        {
            // Not empty and still going ...
            return (POUsImportabilityIndices.Count != 0) && (CurrentSelectionStep <= MinAttemptsAmount);
        }



        /// <summary>
        /// Reset the enumeration
        /// </summary>
        public void Reset()
        {
            // Not supported
            throw new InvalidOperationException("Cannot reset the ResolverPOUList");
        }



        /// <summary>
        /// Tells the queue that the item has been imported
        /// </summary>
        /// <param name="item"></param>
        public void SucessfullyHandled(ResolverPOU item)
        {
            // Only the index table entry is dropped. The success flag lets Current open another
            // step once no candidate remains.
            Remove(item);
            OneSuccessInCurrentStep = true;
        }



        /// <summary>
        /// Tells the queue that the item failed to be imported
        /// </summary>
        /// <param name="item"></param>
        public void FailedToHandle(ResolverPOU item)
        {
            // POUs already imported or never added are ignored.
            if(POUsImportabilityIndices.ContainsKey(item)) {
                // The failed POU moves back by one, and each still-pending dependency moves
                // forward by one, never below 0. A POU listing itself as a dependency is not
                // lowered.
                ++POUsImportabilityIndices[item];

                foreach (ResolverPOU dependancy in item.POUDependancies)
                {
                    if (POUsImportabilityIndices.ContainsKey(dependancy) 
                        && dependancy != item
                        && POUsImportabilityIndices[dependancy] > 0)
                    {
                        --POUsImportabilityIndices[dependancy];
                    }
                }
            }
        }



        /// <summary>
        /// Needed to be implemented to work correctly with the foreach { ... } statement automatically
        /// </summary>
        /// <returns></returns>
        public IEnumerator<ResolverPOU> GetEnumerator()
        {
            // The list is its own enumerator, so every foreach shares one state. Because Reset
            // throws, a finished list cannot be enumerated again.
            return this;
        }



        /// <summary>
        /// Needed to be implemented to work correctly with the foreach { ... } statement automatically
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this;
        }
    }
}
