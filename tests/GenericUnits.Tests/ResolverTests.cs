/*
 * Collects blocks described by a compact string into a resolver whose dependencies are read from
 * the block files. It then walks the resolved list, marking chosen blocks as failed and the rest
 * as handled, and compares the order in which the list hands out blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GenericUnits.CodeImporters;
using Xunit;

namespace GenericUnits.Tests
{
    public class ResolverTests
    {
        /// <summary>
        /// Resolver whose block files hold the names of the blocks they depend on
        /// </summary>
        private class ContentResolver : GenericResolver
        {
            /// <summary>
            /// A block file holds the space-separated names of the blocks it depends on, and empty
            /// content gives no dependencies.
            /// </summary>
            public override List<string> ResolveImplementation(string filePath, string sclFilePath, UnitType type)
            {
                return File.ReadAllText(filePath).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }
        }

        [Theory]
        [InlineData("A:FB:B;B:FB:", "", "B A")]
        [InlineData("C:FB:D;D:FB:C", "", "D C")]
        [InlineData("U:UDT:F;F:FB:", "", "U F")]
        [InlineData("X:FB:;Y:FB:", "X", "X Y X")]
        [InlineData("X:FB:", "X", "X")]
        [InlineData("W:FB:;X:FB:;Y:FB:;Z:FB:", "W W X X Y", "W X Y Z W X Y W X")]
        [InlineData("A:FB:B;b:FB:", "", "b A")]
        public void BlocksAreImportedInResolvedOrder(string Blocks, string Failing, string Expected)
        {
            GenericResolver resolver = new ContentResolver();
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

            foreach (string[] block in Blocks.Split(';').Select(block => block.Split(':')))
            {
                string path = Path.Combine(folder, block[0] + ".xml");
                File.WriteAllText(path, block[2]);
                resolver.Collect(path, new string[0], block[0], (UnitType)Enum.Parse(typeof(UnitType), block[1]));
            }

            resolver.Resolve();

            ResolverPOUList list = resolver.GetResolvedPOUsList();
            List<string> order = new List<string>();
            // An empty Failing splits into one empty string, which matches no block, so nothing
            // fails.
            List<string> failures = Failing.Split(' ').ToList();

            foreach (ResolverPOU pou in list)
            {
                // A null entry ends the walk.
                if (pou == null)
                {
                    break;
                }

                order.Add(pou.POUName);

                // Remove takes away only one occurrence, so a name listed twice fails the first
                // two times it is handed out.
                if (failures.Remove(pou.POUName))
                {
                    list.FailedToHandle(pou);
                }
                else
                {
                    list.SucessfullyHandled(pou);
                }
            }

            Directory.Delete(folder, true);
            Assert.Equal(Expected, string.Join(" ", order));
        }
    }
}
