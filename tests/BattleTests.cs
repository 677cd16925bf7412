using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Challenge.Tests
{
    public class BattleTests
    {
        [Fact]
        public void TrialBossesAreBuiltScaledByIndex()
        {
            Host.NewGame();
            Host.AddBoss(1991);

            // Only 1991 is preset and actorsDate starts empty, so this boss gets id 10001.
            int actorId = DateFile.instance.MakeXXEnemy(1991, 2, false);

            Dictionary<int, string> actor = DateFile.instance.actorsDate[actorId];
            Assert.Equal("1991", actor[997]);
            Assert.Equal("skills", actor[906]);
            // Field 8 becomes 9003, the last of the three enemyRandDate rows (9001 to 9003) that
            // Host.AddBoss lays, picked here with index 2.
            Assert.Equal("9003", actor[8]);
            Assert.Equal("40", actor[706]);
            Assert.Equal("7", actor[901]);
            // With index 2, fields 81 and 82 triple from the preset's 10 and 20. Fields 32 and 33
            // go from 5 and 6 to 60 and 72.
            Assert.Equal("30", actor[81]);
            Assert.Equal("60", actor[82]);
            Assert.Equal("60", actor[32]);
            Assert.Equal("72", actor[33]);
            // Fields 1101, 1111 and 98 rise from the preset's 150 to 250, while 1102, preset at
            // 90, is kept.
            Assert.Equal("250", actor[1101]);
            Assert.Equal("90", actor[1102]);
            Assert.Equal("250", actor[1111]);
            Assert.Equal("250", actor[98]);
            // The stub's MakeXXEnemy records no calls, so both of these, in this order, come from
            // the patch.
            Assert.Equal(new[] { "MakeNewActorGongFa(" + actorId + ", False)", "SetActorEquipGongFa(" + actorId + ", True, True)" }, DateFile.instance.calls);
        }

        [Fact]
        public void BossItemsAreMadeFromTheListAndSlotsAndBoss1993GetsItsGearBoost()
        {
            Host.NewGame();
            Host.AddBoss(1993);

            int actorId = DateFile.instance.MakeXXEnemy(1993, 0, false);

            // The preset item list is 501&2|502&1. Item 502 keeps its id with one copy, while 501
            // is made anew under an id found as the only key other than 502, and that id holds the
            // two copies.
            Dictionary<int, int> items = DateFile.instance.actorItemsDate[actorId];
            int newItem = items.Keys.Single(key => key != 502);
            Assert.Equal(2, items[newItem]);
            Assert.Equal(1, items[502]);
            Dictionary<int, string> actor = DateFile.instance.actorsDate[actorId];
            // Slot 301 is preset to 700, and its made item has no fields, like preset item 700's
            // empty row.
            Assert.Empty(DateFile.instance.itemsDate[int.Parse(actor[301])]);
            // Slot 304's item carries field 71 at 1007 and 76 at 1000, which is boss 1993's boost.
            // Slot 305's item has 71 at 7, as in preset item 605's row.
            Assert.Equal("1007", DateFile.instance.itemsDate[int.Parse(actor[304])][71]);
            Assert.Equal("1000", DateFile.instance.itemsDate[int.Parse(actor[304])][76]);
            Assert.Equal("7", DateFile.instance.itemsDate[int.Parse(actor[305])][71]);
            // Slot 302 was 0 in the preset and stays 0, so an empty slot gets no item.
            Assert.Equal("0", actor[302]);
        }

        [Fact]
        public void Boss1994GetsRevivalsAndOtherIdsAreLeftToTheGame()
        {
            Host.NewGame();
            DateFile.instance.enemyBorn = 2;
            Host.AddBoss(1994);
            Host.AddBoss(2001);

            // The first boss gets id 10001, so boss 2001 gets 10002.
            DateFile.instance.MakeXXEnemy(1994, 0, false);
            int actorId = DateFile.instance.MakeXXEnemy(2001, 2, false);

            // With enemyBorn at 2, making boss 1994 sets Main.niepancishu to 3.
            Assert.Equal(3, Main.niepancishu);
            // Boss 2001 is left to the plain stub copy: fields 81 and 8 keep the preset's 10 and
            // 1, and no items are given.
            Assert.Equal("10", DateFile.instance.actorsDate[actorId][81]);
            Assert.Equal("1", DateFile.instance.actorsDate[actorId][8]);
            Assert.False(DateFile.instance.actorItemsDate.ContainsKey(actorId));
        }

        [Fact]
        public void BattleEndClearsTheLockAndRoutesOutcome1560ToTheBossEvent()
        {
            Host.NewGame();
            Main.inbattle = true;
            StartBattle.instance.enemyTeamId = 19007;
            DateFile.instance.enemyTeamDate[19007] = new Dictionary<int, string> { { 101, "1560&1" }, { 102, "1570&1" } };
            DateFile.instance.actorsDate[30001] = new Dictionary<int, string> { { 8, "9001" }, { 997, "1994" } };
            Host.SetBattleField("mianEnemyId", 30001);

            // battleEndTyp is left at 0. Field 101 of team 19007 names outcome 1560, which boss
            // 1994 turns into event 1563.
            BattleSystem.instance.SetupBattleEndEvent();

            Assert.False(Main.inbattle);
            Assert.True(DateFile.instance.battleEndEvent);
            Assert.Equal(new[] { "SetEvent(0, 1994, 1563, 0, True, True)" }, DateFile.instance.calls);
            // The game's own SetupBattleEndEvent would have recorded itself, so an empty list
            // shows it was skipped.
            Assert.Empty(BattleSystem.instance.calls);
        }

        [Fact]
        public void BattleEndTakesAPresetBossAsItselfAndLeavesOtherOutcomesToTheGame()
        {
            Host.NewGame();
            StartBattle.instance.enemyTeamId = 19007;
            DateFile.instance.enemyTeamDate[19007] = new Dictionary<int, string> { { 101, "1560&1" }, { 102, "1570&1" } };
            DateFile.instance.presetActorDate[1992] = new Dictionary<int, string> { { 8, "1" } };
            Host.SetBattleField("mianEnemyId", 1992);

            // actorsDate lacks 1992, so the boss is read from presetActorDate and event 1561 is
            // set. After battleEndTyp is set to 1, the second call reaches the game's own method,
            // which records one call.
            BattleSystem.instance.SetupBattleEndEvent();
            Host.SetBattleField("battleEndTyp", 1);
            BattleSystem.instance.SetupBattleEndEvent();

            Assert.Equal(new[] { "SetEvent(0, 1992, 1561, 0, True, True)" }, DateFile.instance.calls);
            Assert.Equal(new[] { "SetupBattleEndEvent()" }, BattleSystem.instance.calls);
        }

        // Actor 10001 is hit by enemy 20001; with battleLoseTyp 50 and MaxHp 1000, Hp 500 reaches
        // the loss point.
        private static void HealSetup(int hp)
        {
            Host.NewGame();
            // The heal spends this 1 in slot 3, which shows as ChangeActorSp with index 3 and -1.
            BattleSystem.instance.actorGongFaSp[10001] = new[] { 0, 0, 0, 1 };
            BattleSystem.instance.gongFaFEffects[10001] = new List<int> { 5279 };
            // -1 is the case that heals; a later case sets 1 to block it.
            BattleSystem.instance.otherActorIndex = -1;
            ActorMenu.instance.hp[10001] = hp;
            ActorMenu.instance.maxHp[10001] = 1000;
            ActorMenu.instance.sp[10001] = 0;
            ActorMenu.instance.maxSp[10001] = 1000;
        }

        private static bool Healed()
        {
            // SetDamage goes through the patch. A heal shows as the GongFaFHeal call with all
            // three values -1.
            BattleSystem.instance.SetDamage(true, 10001, 20001, 10);
            return BattleSystem.instance.calls.Contains("GongFaFHeal(True, 10001, -1, -1, -1)");
        }

        [Fact]
        public void SlotThreeHealsTheDefender()
        {
            HealSetup(500);

            BattleSystem.instance.SetDamage(true, 10001, 20001, 10);

            // The Sp is spent and the heal recorded before the game's own SetDamage records
            // itself.
            Assert.Equal(new[] { "ChangeActorSp(True, 3, -1)", "GongFaFHeal(True, 10001, -1, -1, -1)", "SetDamage(True, 10001, 20001, 10)" }, BattleSystem.instance.calls);
        }

        [Fact]
        public void SlotThreeHealNeedsTheThresholdTheMainSlotAndNoWeaponCostLead()
        {
            // 499 is under 1000 * 50 / 100 = 500, so there is no heal.
            HealSetup(499);
            Assert.False(Healed());

            // Hp 0 but Sp 500 also reaches the loss point and heals.
            HealSetup(0);
            ActorMenu.instance.sp[10001] = 500;
            Assert.True(Healed());

            HealSetup(500);
            BattleSystem.instance.otherActorIndex = 1;
            Assert.False(Healed());

            // Under effect 30005 the enemy's two uses of its weapon's cost beat the actor's one.
            HealSetup(500);
            BattleSystem.instance.gongFaFEffects[20001] = new List<int> { 30005 };
            BattleSystem.instance.actorWeaponId = 1;
            BattleSystem.instance.enemyWeaponId = 2;
            BattleVaule.instance.weaponCosts[1] = new[] { 5 };
            BattleVaule.instance.weaponCosts[2] = new[] { 6 };
            Host.SetBattleField("actorActionCost", new SortedDictionary<int, int> { { 0, 5 } });
            Host.SetBattleField("enemyActionCost", new SortedDictionary<int, int> { { 0, 6 }, { 1, 6 } });
            Assert.False(Healed());

            // The failed attempt's calls stay in the list but hold no heal, so Contains sees only
            // this call. With one use on each side the heal comes back.
            Host.SetBattleField("enemyActionCost", new SortedDictionary<int, int> { { 0, 6 } });
            Assert.True(Healed());
        }

        [Fact]
        public void Boss1995IsAlwaysInDanger()
        {
            Host.NewGame();
            DateFile.instance.actorsDate[30001] = new Dictionary<int, string> { { 997, "1995" } };
            DateFile.instance.actorsDate[30002] = new Dictionary<int, string> { { 997, "1991" } };

            // Only the boss id in field 997 decides here; the stub's own BattlerIsDanger would
            // answer false for both.
            Assert.True(BattleSystem.instance.BattlerIsDanger(30001));
            Assert.False(BattleSystem.instance.BattlerIsDanger(30002));
        }

        [Fact]
        public void Boss1994RevivesUntilItsRevivalsAreSpent()
        {
            Host.NewGame();
            Main.niepancishu = 1;
            DateFile.instance.enemyBattlerIdDate.Add(30001);
            DateFile.instance.actorsDate[30001] = new Dictionary<int, string> { { 997, "1994" } };
            DateFile.instance.battleActorsInjurys[30001] = new Dictionary<int, int> { { 1, 5 } };
            DateFile.instance.battleActorsPoisons[30001] = new[] { 9, 9, 9, 9, 9, 9 };
            BattleSystem.instance.battlerDamagePart[30001] = new[] { 3, 3, 3, 3, 3, 3, 3 };
            BattleSystem.instance.battlerQiDamagePart[30001] = new[] { 3, 3, 3, 3, 3, 3, 3 };
            ActorMenu.instance.hp[30001] = 600;
            ActorMenu.instance.maxHp[30001] = 1000;
            ActorMenu.instance.sp[30001] = 0;
            ActorMenu.instance.maxSp[30001] = 1000;

            // With Hp 600 against the point of 500 the boss would be beaten. Instead its one
            // revival is spent and its injuries, poisons and damage parts are wiped.
            Assert.False(BattleSystem.instance.BattlerIsDead(false, 0));
            Assert.Equal(0, Main.niepancishu);
            Assert.Empty(DateFile.instance.battleActorsInjurys[30001]);
            Assert.Equal(new int[6], DateFile.instance.battleActorsPoisons[30001]);
            Assert.Equal(new int[7], BattleSystem.instance.battlerDamagePart[30001]);
            Assert.Equal(new int[7], BattleSystem.instance.battlerQiDamagePart[30001]);
            // The revival also calls ChangeActorSp with index 3 and 10 for the enemy side.
            Assert.Contains("ChangeActorSp(False, 3, 10)", BattleSystem.instance.calls);

            // ActorMenu's Hp is not restored, so with no revivals left the stub's check sees 600
            // against 500 again and reports the boss beaten.
            Assert.True(BattleSystem.instance.BattlerIsDead(false, 0));
        }

        [Fact]
        public void QiDamageFixRaisesOnlyAnEligiblePart()
        {
            // Parts 0 to 2 are full; of 3 to 6 only part 3 is open (field 34 is 1).
            Host.NewGame();
            BattleSystem.instance.gongFaFEffects[20001] = new List<int> { 5222 };
            BattleSystem.instance.battlerQiDamagePart[10001] = new[] { 10, 10, 10, 0, 0, 0, 0 };
            DateFile.instance.actorsDate[10001] = new Dictionary<int, string> { { 34, "1" } };

            // With fix on, only part 3 goes from 0 to 1, and state 5222 is shown with isActor
            // false.
            BattleSystem.instance.ChangeQiDamagePart(true, 20001, 10001);
            Assert.Equal(new[] { 10, 10, 10, 1, 0, 0, 0 }, BattleSystem.instance.battlerQiDamagePart[10001]);
            Assert.Contains("ShowBattleState(5222, False)", BattleSystem.instance.calls);

            Main.settings.fix = false;
            // With fix off, the same call leaves the parts as they were.
            BattleSystem.instance.ChangeQiDamagePart(true, 20001, 10001);
            Assert.Equal(new[] { 10, 10, 10, 1, 0, 0, 0 }, BattleSystem.instance.battlerQiDamagePart[10001]);
        }
    }
}
