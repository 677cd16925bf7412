/*
 * Tests that with the mod on, its patches take over the game's trial-related methods. An empty
 * calls list on a game singleton shows that the game's own method did not run. Every test starts
 * from Host.NewGame. The tests also check the state the patches leave in Main.boss, mianEventDate
 * and the StartBattle buttons.
 */
using System.Collections.Generic;
using Xunit;

namespace Challenge.Tests
{
    public class TrialTests
    {
        [Fact]
        public void StoryButtonStaysOpen()
        {
            Host.NewGame();
            WorldMapSystem.instance.openToStoryButton.interactable = false;

            // The button is forced back to interactable without calling the game's own method.
            WorldMapSystem.instance.UpdateToStoryButton();

            Assert.True(WorldMapSystem.instance.openToStoryButton.interactable);
            Assert.Empty(WorldMapSystem.instance.calls);
        }

        [Fact]
        public void OpeningTheStoryShowsOneBossEventAndKeepsTheOthers()
        {
            Host.NewGame();
            // 1999 is added so the test can check that it is dropped along with the boss that is
            // shown.
            Main.boss.Add(1999);

            WorldMapSystem.instance.OpenToStory();

            int shown = MassageWindow.instance.mianEventDate[2];
            Assert.Contains(shown, new[] { 1384, 1386, 1382, 1383 });
            // Only slot 2 gets the chosen boss; the other slots are set to 0, -1 and 0.
            Assert.Equal(new[] { 0, -1, shown, 0 }, MassageWindow.instance.mianEventDate);
            Assert.Equal(3, Main.boss.Count);
            Assert.DoesNotContain(shown, Main.boss);
            Assert.DoesNotContain(1999, Main.boss);
            Assert.Empty(WorldMapSystem.instance.calls);
        }

        [Fact]
        public void ChoosingATrialBossOpensItsBattle()
        {
            Host.NewGame();
            MassageWindow.instance.eventValue = new List<int> { 147, 1992 };

            MassageWindow.instance.EndEvent147_1();

            // The recorded call lists the battle arguments; the chosen boss id is the only enemy.
            Assert.Equal(new[] { "ShowStartBattleWindow(19007, 0, 18, [1992], null, null)" }, StartBattle.instance.calls);
            Assert.Empty(MassageWindow.instance.calls);
        }

        [Fact]
        public void Boss1995FightsItsOwnTeamAndValue2000GoesOnOrRewards()
        {
            Host.NewGame();
            MassageWindow.instance.eventValue = new List<int> { 147, 1995 };
            MassageWindow.instance.EndEvent147_1();
            // Boss 1995 uses battle 19008 and a four-member team of 7000s.
            Assert.Equal(new[] { "ShowStartBattleWindow(19008, 0, 18, [1995], [7000 7000 7000 7000], null)" }, StartBattle.instance.calls);

            // Value 2000 with a boss still queued shows 1386 in slot 2, empties Main.boss and
            // clears eventValue.
            Main.boss.Add(1386);
            MassageWindow.instance.eventValue = new List<int> { 147, 2000 };
            MassageWindow.instance.EndEvent147_1();
            Assert.Equal(1386, MassageWindow.instance.mianEventDate[2]);
            Assert.Empty(Main.boss);
            Assert.Empty(MassageWindow.instance.eventValue);

            // Main.boss is now empty. With enemyBorn at 2, value 2000 puts 15603 in slot 2 and
            // sets item 29 of actor 10001 to 30.
            DateFile.instance.enemyBorn = 2;
            MassageWindow.instance.eventValue = new List<int> { 147, 2000 };
            MassageWindow.instance.EndEvent147_1();
            Assert.Equal(15603, MassageWindow.instance.mianEventDate[2]);
            Assert.Equal(30, DateFile.instance.actorItemsDate[10001][29]);
            Assert.Empty(MassageWindow.instance.calls);
        }

        [Fact]
        public void TrialBattlesLockTheActorMenu()
        {
            Host.NewGame();

            // Calling the battle window directly for 19007 marks the battle as in progress and
            // locks the actor button.
            StartBattle.instance.ShowStartBattleWindow(19007, 0, 18, new List<int> { 1991 }, null, null);

            Assert.True(Main.inbattle);
            Assert.False(StartBattle.instance.showActorButton.interactable);
            Assert.False(StartBattle.instance.showActorButtonText.activeSelf);
        }

        [Fact]
        public void ChangeSkillKeepsTheActorMenuOpen()
        {
            Host.NewGame();
            // With changeSkill on, the actor button and its text stay enabled during the battle.
            Main.settings.changeSkill = true;

            StartBattle.instance.ShowStartBattleWindow(19008, 0, 18, new List<int> { 1995 }, null, null);

            Assert.True(Main.inbattle);
            Assert.True(StartBattle.instance.showActorButton.interactable);
            Assert.True(StartBattle.instance.showActorButtonText.activeSelf);
        }
    }
}
