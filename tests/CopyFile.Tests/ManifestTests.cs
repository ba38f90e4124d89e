/*
 * Runs the program against prepared add-in folders and reads back each manifest's Assembly values
 * to check which library path every manifest names and which version folders receive a copy.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace CopyFile.Tests
{
    public class ManifestTests
    {
        /// <summary>
        /// Returns the Assembly text of each AddIn under the root, in document order.
        /// </summary>
        private static string[] Assemblies(string manifest) =>
            XDocument.Load(manifest).Root!.Elements("AddIn").Select(addIn => (string)addIn.Element("Assembly")!).ToArray();

        [Fact]
        public void TheManifestIsPointedAtTheProgramFolderAndCopiedIntoEachPresentVersion()
        {
            using var install = new Install();
            foreach (string version in new[] { "2015", "2017" })
            {
                // Only 2015 and 2017 exist, so the check on 2016 below shows that the program
                // creates no missing version folder.
                Directory.CreateDirectory(install.AddIns(version));
            }

            install.Run();

            // Built with a backslash to match what the program writes; two entries are expected
            // because the shipped manifest holds two AddIn elements and both are rewritten.
            string library = install.Program + "\\LoadCanInsertedFamily.dll";
            foreach (string manifest in new[] { Path.Combine(install.Program, "ElbeTor.addin"), Path.Combine(install.AddIns("2015"), "ElbeTor.addin"), Path.Combine(install.AddIns("2017"), "ElbeTor.addin") })
            {
                Assert.Equal(new[] { library, library }, Assemblies(manifest));
            }
            Assert.False(Directory.Exists(install.AddIns("2016")));
        }

        [Fact]
        public void The2014ManifestIsPointedAtThe2014LibraryAndCopiedInto2014()
        {
            using var install = new Install();
            Directory.CreateDirectory(install.AddIns("2014"));

            install.Run();

            // The 2014 copy must name LoadCanInsertedFamily_2014.dll instead of the library used
            // by the later versions.
            string library2014 = install.Program + "\\LoadCanInsertedFamily_2014.dll";
            Assert.Equal(new[] { library2014, library2014 }, Assemblies(Path.Combine(install.AddIns("2014"), "ElbeTor.addin")));
        }

        [Fact]
        public void AMissingManifestCopiesNoManifestAnywhere()
        {
            using var install = new Install();
            // With the program folder's manifest gone, even folders that exist for every version
            // must stay empty.
            File.Delete(Path.Combine(install.Program, "ElbeTor.addin"));
            foreach (string version in new[] { "2014", "2015", "2016", "2017" })
            {
                Directory.CreateDirectory(install.AddIns(version));
            }

            install.Run();

            foreach (string version in new[] { "2014", "2015", "2016", "2017" })
            {
                Assert.Empty(Directory.GetFiles(install.AddIns(version)));
            }
        }
    }
}
