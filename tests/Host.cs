using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityModManagerNet;
using Xunit;

// The game is static singletons, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Challenge.Tests
{
    // Plays the host's part: loads the mod once per test process, as the mod manager does (PatchAll
    // twice would patch twice), and lays a new game for each test.
    public static class Host
    {
        public static readonly string modPath = Path.Combine(Path.GetTempPath(), "challenge-" + Path.GetRandomFileName());
        public static readonly UnityModManager.ModEntry modEntry = LoadMod();

        private static UnityModManager.ModEntry LoadMod()
        {
            Directory.CreateDirectory(modPath);
            var entry = new UnityModManager.ModEntry(new UnityModManager.ModInfo { Id = "Challenge" }, modPath);
            Main.Load(entry);
            entry.OnToggle(entry, true);
            return entry;
        }

        public static void NewGame(bool on = true)
        {
            Main.settings.on = on;
            Main.settings.changeSkill = false;
            Main.settings.fix = true;
            Main.inbattle = false;
            Main.niepancishu = 0;
            Main.boss.Clear();
            GUILayout.drawn.Clear();
            GUILayout.clicks.Clear();
            DateFile.instance = new DateFile { mianActorId = 10001 };
            BattleSystem.instance = new BattleSystem();
            BattleVaule.instance = new BattleVaule();
            ActorMenu.instance = new ActorMenu();
            StartBattle.instance = new StartBattle { battleLoseTyp = 50 };
            WorldMapSystem.instance = new WorldMapSystem();
            MassageWindow.instance = new MassageWindow();
        }
    }
}
