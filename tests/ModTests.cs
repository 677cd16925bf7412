using System.IO;
using System.Linq;
using Xunit;

namespace Challenge.Tests
{
    public class ModTests
    {
        [Fact]
        public void LoadPatchesTheGameRegistersDataAndSetsTheHooks()
        {
            var modEntry = Host.modEntry;

            Assert.Equal(10, HarmonyLib.Harmony.GetAllPatchedMethods().Count());
            Assert.Equal(Path.Combine(Host.modPath, "Data"), BaseResourceMod.Main.modResDirs["Challenge"]);
            Assert.NotNull(Main.settings);
            Assert.NotNull(modEntry.OnToggle);
            Assert.NotNull(modEntry.OnGUI);
            Assert.NotNull(modEntry.OnSaveGUI);
        }
    }
}
