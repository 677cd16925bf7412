using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
        public static readonly UnityModManager.ModEntry modEntry;

        static Host()
        {
            Directory.CreateDirectory(modPath);
            modEntry = new UnityModManager.ModEntry(new UnityModManager.ModInfo { Id = "Challenge" }, modPath);
            Main.Load(modEntry);
            modEntry.OnToggle(modEntry, true);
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

        // A boss preset as the game's data holds it: fields 1101 to 1111 and 92 to 98 at 150 but
        // 1102 at 90, gear in slots 301, 304 and 305, and items 501 (made new) and 502 (kept).
        public static void AddBoss(int id)
        {
            var row = new Dictionary<int, string> { { 8, "1" }, { 906, "skills" }, { 201, "501&2|502&1" }, { 81, "10" }, { 82, "20" }, { 32, "5" }, { 33, "6" } };
            for (int key = 1101; key <= 1111; key++)
            {
                row[key] = "150";
            }
            for (int key = 92; key <= 98; key++)
            {
                row[key] = "150";
            }
            for (int key = 301; key <= 312; key++)
            {
                row[key] = "0";
            }
            row[1102] = "90";
            row[301] = "700";
            row[304] = "600";
            row[305] = "600";
            DateFile.instance.presetActorDate[id] = row;
            DateFile.instance.presetitemDate[501] = new Dictionary<int, string> { { 6, "0" } };
            DateFile.instance.presetitemDate[502] = new Dictionary<int, string> { { 6, "1" } };
            DateFile.instance.presetitemDate[605] = new Dictionary<int, string> { { 71, "7" } };
            DateFile.instance.presetitemDate[700] = new Dictionary<int, string>();
            for (int index = 0; index < 3; index++)
            {
                DateFile.instance.enemyRandDate[9001 + index] = new Dictionary<int, string> { { 3, "4" }, { 6, "7" } };
            }
        }

        public static void SetBattleField(string name, object value)
        {
            typeof(BattleSystem).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(BattleSystem.instance, value);
        }
    }
}
