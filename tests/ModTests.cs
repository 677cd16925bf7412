/*
 * Tests the mod's loader and settings hooks through Host.modEntry: patch count, resource
 * registration, toggle, the settings panel, saving, and what happens with the mod switched off.
 * Main.settings, Main.inbattle, the game singletons and the GUILayout drawn and clicks lists are
 * static, so most tests call Host.NewGame first to set up a known state.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Challenge.Tests
{
    public class ModTests
    {
        [Fact]
        public void LoadPatchesTheGameRegistersDataAndSetsTheHooks()
        {
            var modEntry = Host.modEntry;

            // The expected count is the number of methods Harmony has patched, so adding or
            // removing a patch means changing this number.
            Assert.Equal(10, HarmonyLib.Harmony.GetAllPatchedMethods().Count());
            // The mod's Data folder must be registered under the key "Challenge".
            Assert.Equal(Path.Combine(Host.modPath, "Data"), BaseResourceMod.Main.modResDirs["Challenge"]);
            Assert.NotNull(Main.settings);
            Assert.NotNull(modEntry.OnToggle);
            Assert.NotNull(modEntry.OnGUI);
            Assert.NotNull(modEntry.OnSaveGUI);
        }

        [Fact]
        public void ToggleEnablesAndRefusesToDisable()
        {
            var modEntry = Host.modEntry;

            Assert.True(modEntry.OnToggle(modEntry, true));
            // Disabling is refused: OnToggle returns false, and Main.enabled stays true.
            Assert.False(modEntry.OnToggle(modEntry, false));
            Assert.True(Main.enabled);
        }

        [Fact]
        public void PanelShowsTheTogglesAndTheDifficultyOnlyForALoadedSaveOutsideBattle()
        {
            var modEntry = Host.modEntry;
            Host.NewGame();
            modEntry.OnGUI(modEntry);
            // The labels are checked in drawing order. With no entry for actor 10001 in
            // actorsDate, the panel draws its three toggles and then a message in place of the
            // difficulty buttons.
            Assert.Equal(new[] { "开启试炼之地", "允许中途使用道具更换装备功法", "修复功法逆·乱针错穴", "存档未载入!" }, GUILayout.drawn);

            // Adding an entry for 10001 makes the panel treat the save as loaded.
            DateFile.instance.actorsDate[10001] = new Dictionary<int, string>();
            Main.inbattle = true;
            // Clearing drawn makes Last refer to this pass only.
            GUILayout.drawn.Clear();
            modEntry.OnGUI(modEntry);
            Assert.Equal("战斗中无法更改难度!", GUILayout.drawn.Last());

            Main.inbattle = false;
            // A queued click makes GUILayout report that button as pressed on the next pass.
            // Choosing this label sets enemyBorn to 2.
            GUILayout.clicks.Add("极难");
            modEntry.OnGUI(modEntry);
            Assert.Contains("战斗难度：", GUILayout.drawn);
            Assert.Equal(2, DateFile.instance.enemyBorn);
        }

        [Fact]
        public void SavedSettingsAreReadBack()
        {
            var modEntry = Host.modEntry;
            Host.NewGame();
            Main.settings.changeSkill = true;

            modEntry.OnSaveGUI(modEntry);

            // The same read that Load makes.
            Settings saved = Settings.Load<Settings>(modEntry);
            // on is true because NewGame's default is kept.
            Assert.True(saved.on);
            Assert.True(saved.changeSkill);
        }

        [Fact]
        public void WithTheModOffTheGameRunsItsOwnMethods()
        {
            // With the mod off, every patched method should fall through to the game's own code,
            // which records itself in the calls lists.
            Host.NewGame(on: false);
            Host.AddBoss(1991);
            WorldMapSystem.instance.openToStoryButton.interactable = false;
            MassageWindow.instance.eventValue = new List<int> { 147, 1991 };
            BattleSystem.instance.gongFaFEffects[20001] = new List<int> { 5222 };
            BattleSystem.instance.battlerQiDamagePart[10001] = new int[7];

            WorldMapSystem.instance.UpdateToStoryButton();
            WorldMapSystem.instance.OpenToStory();
            MassageWindow.instance.EndEvent147_1();
            int actorId = DateFile.instance.MakeXXEnemy(1991, 2, false);
            BattleSystem.instance.ChangeQiDamagePart(true, 20001, 10001);

            Assert.False(WorldMapSystem.instance.openToStoryButton.interactable);
            Assert.Equal(new[] { "UpdateToStoryButton()", "OpenToStory()" }, WorldMapSystem.instance.calls);
            Assert.Equal(new[] { "EndEvent147_1()" }, MassageWindow.instance.calls);
            Assert.Empty(StartBattle.instance.calls);
            // Field 81 of the new enemy keeps the value "10" that the game set.
            Assert.Equal("10", DateFile.instance.actorsDate[actorId][81]);
            // The qi damage array stays all zeros.
            Assert.Equal(new int[7], BattleSystem.instance.battlerQiDamagePart[10001]);
        }
    }
}
