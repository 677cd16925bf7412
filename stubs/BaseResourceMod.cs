// Stands in for BaseResourceMod, another mod that feeds each mod's Data tables to the game: it only
// records the folder under the mod's id.
using System.Collections.Generic;
using UnityModManagerNet;

namespace BaseResourceMod
{
    public static class Main
    {
        public static Dictionary<string, string> modResDirs = new Dictionary<string, string>();

        public static void registModResDir(UnityModManager.ModEntry modEntry, string path)
        {
            modResDirs[modEntry.Info.Id] = path;
        }
    }
}
