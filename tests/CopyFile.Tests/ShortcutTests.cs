/*
 * Checks how the program updates each version's per-user KeyboardShortcuts.xml: it appends three
 * entries to an existing file exactly once, copies the shipped default where only the folder
 * exists, and leaves alone files whose root is not Shortcuts as well as version folders that do
 * not exist.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace CopyFile.Tests
{
    public class ShortcutTests
    {
        [Fact]
        public void AnExistingFileInEachVersionGetsTheThreeShortcutsAfterTheUsersOwnOnce()
        {
            using var install = new Install();
            string[] versions = { "2014", "2015", "2016", "2017" };
            foreach (string version in versions)
            {
                string file = install.Shortcuts(version);
                Directory.CreateDirectory(Path.GetDirectoryName(file)!);
                // Each file starts with one user entry for Wall, which must still come first after
                // the program appends its entries.
                File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Shortcuts>\n  <ShortcutItem CommandName=\"Wall\" CommandId=\"Wall\" Shortcuts=\"WA\" />\n</Shortcuts>\n");
            }

            install.Run();

            foreach (string version in versions)
            {
                XElement[] items = XDocument.Load(install.Shortcuts(version)).Root!.Elements().ToArray();
                // The order shows that the user's Wall/WA entry precedes the three added ones,
                // whose keys are QQ, QW and QE.
                Assert.Equal(new[] { "Wall", "云族库", "我的收藏", "云信息" }, items.Select(item => (string)item.Attribute("CommandName")!));
                Assert.Equal(new[] { "WA", "QQ", "QW", "QE" }, items.Select(item => (string)item.Attribute("Shortcuts")!));
                Assert.All(items.Skip(1), item => Assert.Equal("毕马汇族助手>毕马汇BIM构件库", (string)item.Attribute("Paths")!));
            }
            // A second run must leave the bytes unchanged, so the entries are added only once and
            // never duplicated.
            byte[] afterFirstRun = File.ReadAllBytes(install.Shortcuts("2014"));

            install.Run();

            Assert.Equal(afterFirstRun, File.ReadAllBytes(install.Shortcuts("2014")));
        }

        [Fact]
        public void AVersionWithoutAFileKeepsTheShippedDefaultAndAMissingVersionFolderGetsNothing()
        {
            using var install = new Install();
            // Only the 2015 folder exists, and it holds no file; the test does not create the 2014
            // folder.
            Directory.CreateDirectory(Path.GetDirectoryName(install.Shortcuts("2015"))!);

            install.Run();

            Assert.False(Directory.Exists(Path.GetDirectoryName(install.Shortcuts("2014"))));
            // The created file must be a byte-for-byte copy of the KeyboardShortcuts.xml shipped
            // in the program folder, and a second run must not append to it.
            byte[] shipped = File.ReadAllBytes(Path.Combine(install.Program, "KeyboardShortcuts.xml"));
            Assert.Equal(shipped, File.ReadAllBytes(install.Shortcuts("2015")));

            install.Run();

            Assert.Equal(shipped, File.ReadAllBytes(install.Shortcuts("2015")));
        }

        [Fact]
        public void AFileWhoseRootIsNotShortcutsIsLeftAsItWas()
        {
            using var install = new Install();
            string file = install.Shortcuts("2016");
            Directory.CreateDirectory(Path.GetDirectoryName(file)!);
            // The root is Keys, not Shortcuts, so the program must not touch the file even though
            // it holds a ShortcutItem.
            const string content = "<?xml version=\"1.0\"?>\n<Keys>\n  <ShortcutItem CommandName=\"Wall\" />\n</Keys>\n";
            File.WriteAllText(file, content);

            install.Run();

            Assert.Equal(content, File.ReadAllText(file));
        }
    }
}
