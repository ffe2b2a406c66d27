/*
 * Builds nested folders and checks that MyData.GetDirectory collects, into the static pathlist,
 * the folders whose path holds the tag: here the tagged folder and the one below it, but not c.
 */
using System.IO;
using Xunit;

namespace WpfApp1.Tests
{
    public class MyDataTests
    {
        [Fact]
        public void GetDirectory_ListsFoldersWhosePathHoldsTheTag()
        {
            using (var files = new TestFiles())
            {
                var version = files.Dir("a", "xx00001");
                var below = files.Dir("a", "xx00001", "b");
                files.Dir("c");
                // pathlist is static, so it is cleared first.
                MyData.pathlist.Clear();

                MyData.GetDirectory(files.Root, "xx00");

                Assert.Equal(new[] { version, below }, MyData.pathlist);
            }
        }
    }
}
