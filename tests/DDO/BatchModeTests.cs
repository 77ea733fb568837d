using System.Collections.Generic;
using DDO;
using Xunit;

namespace Tests.DDO
{
    /// <summary>The command-line batch (SUITE.exe -inputpaths … -outputpaths … -exportpaths …):
    /// how its arguments are read.</summary>
    public class BatchModeTests
    {
        static object[] Read(params string[] args)
        {
            var call = new object[] { args, new List<string>(), new List<string>(), new List<string>(), null, null };
            typeof(MainWindow).GetMethod("ReadBatchArguments", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, call);
            return call;
        }

        [Fact]
        public void PathListsRunUntilTheNextFlag()
        {
            var read = Read("SUITE.exe", "-inputpaths", "a", "b", "-outputpaths", "o", "-exportpaths", "e1", "e2", "-deletesource", "1", "-hidephotoshop", "1");

            Assert.Equal(new[] { "a", "b" }, read[1]);
            Assert.Equal(new[] { "o" }, read[2]);
            Assert.Equal(new[] { "e1", "e2" }, read[3]);
            Assert.True((bool)read[4]);
            Assert.True((bool)read[5]);
        }

        [Fact]
        public void SourceIsDeletedOnlyWhenExportedAndAskedWithOne()
        {
            Assert.False((bool)Read("SUITE.exe", "-inputpaths", "a", "-deletesource", "1")[4]);
            Assert.False((bool)Read("SUITE.exe", "-inputpaths", "a", "-exportpaths", "e", "-deletesource", "yes")[4]);
        }
    }
}
