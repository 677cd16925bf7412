/*
 * Adds a boss-challenge mode through Harmony patches, each gated by the mod-manager enable flag
 * and the settings switch. Opening the story from the world map fills a pool of four boss events
 * and shows one of them. When an event ends with a value from 1991 to 1999, a battle starts
 * against that preset actor, and MakeXXEnemy builds the actor with stats scaled by the fight
 * index. A value of 2000 draws the next boss from the pool, and once the pool is empty it grants a
 * reward. Main holds the shared state: settings, the enabled flag, the inbattle flag read by the
 * GUI, the revive counter for actor 1994, and the boss pool.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BaseResourceMod;
using Harmony12;
using UnityEngine;
using UnityModManagerNet;

namespace Challenge
{
    /// <summary>
    /// Options persisted by UnityModManager; the three booleans are drawn as toggles in OnGUI and
    /// saved from OnSaveGUI.
    /// </summary>
    public class Settings : UnityModManager.ModSettings
    {
        /// <summary>
        /// Master switch for the mode; every patch returns early while it is false, except the
        /// battle-end patch and the inbattle assignment in the battle-window postfix.
        /// </summary>
        public bool on = false;
        /// <summary>
        /// When true, ShowStartBattleWindow_Patch leaves the actor button usable in the two
        /// challenge enemy teams.
        /// </summary>
        public bool changeSkill;
        /// <summary>
        /// Enables the extra qi-damage roll in ChangeQiDamagePart_Patch; it has effect only while
        /// on is also true.
        /// </summary>
        public bool fix;

        /// <summary>
        /// Delegates to the ModSettings serializer with this instance, so every public field above
        /// is written.
        /// </summary>
        public override void Save(UnityModManager.ModEntry modEntry)
        {
            Save(this, modEntry);
        }
    }

    public static class Main
    {
        /// <summary>
        /// Assigned only in OnToggle, and only to true. The gated patches test it before reading
        /// settings, so the short-circuit keeps them from touching settings while it is false.
        /// </summary>
        public static bool enabled;
        public static Settings settings;
        public static UnityModManager.ModEntry.ModLogger Logger;

        /// <summary>
        /// Runs once when the mod manager loads the mod. It applies all patches, loads settings,
        /// registers the Data folder with BaseResourceMod, and hooks the three callbacks.
        /// </summary>
        public static bool Load(UnityModManager.ModEntry modEntry)
        {
            var harmony = HarmonyInstance.Create(modEntry.Info.Id);
            // Patches go live here, before settings is assigned; the gated ones stay inert because
            // enabled is still false until OnToggle.
            harmony.PatchAll(Assembly.GetExecutingAssembly());

            settings = Settings.Load<Settings>(modEntry);
            Logger = modEntry.Logger;
            string path = Path.Combine(modEntry.Path, "Data");
            Logger.Log(" resdir :" + path);
            // Hands the mod's Data directory to BaseResourceMod, which the resource mod then uses
            // as an extra resource root for this entry.
            BaseResourceMod.Main.registModResDir(modEntry, path);

            modEntry.OnToggle = OnToggle;
            modEntry.OnGUI = OnGUI;
            modEntry.OnSaveGUI = OnSaveGUI;
            return true;
        }

        /// <summary>
        /// Returning false for a disable request leaves enabled as it was; only an enable request
        /// changes it and reports success.
        /// </summary>
        public static bool OnToggle(UnityModManager.ModEntry modEntry, bool value)
        {
            if (!value)
            {
                return false;
            }
            enabled = value;
            return true;
        }

        static void OnGUI(UnityModManager.ModEntry modEntry)
        {
            // True when there is no DateFile, no actor table, or no entry for the main actor; it
            // guards the DateFile access in the difficulty selector below.
            bool saveNotLoaded = DateFile.instance == null || DateFile.instance.actorsDate == null || !DateFile.instance.actorsDate.ContainsKey(DateFile.instance.mianActorId);
 
            settings.on = GUILayout.Toggle(settings.on, "开启试炼之地");
            settings.changeSkill = GUILayout.Toggle(settings.changeSkill, "允许中途使用道具更换装备功法");
            settings.fix = GUILayout.Toggle(settings.fix, "修复功法逆·乱针错穴");
            // inbattle is set by the battle-window postfix and cleared by the battle-end prefix,
            // so the selector is hidden for the whole fight.
            if (!saveNotLoaded && !inbattle)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label("战斗难度：");
                // The grid returns an index from 0 to 3, which is written straight into enemyBorn.
                // MakeXXEnemy later reads it for revives, and EndEvent147_1 reads it for the
                // reward size.
                DateFile.instance.enemyBorn = GUILayout.SelectionGrid(DateFile.instance.enemyBorn, new string[] {"普通", "困难", "极难", "必死"}, 4);
                GUILayout.EndHorizontal();
            }
            else
            {
                if (saveNotLoaded)
                {
                    GUILayout.Label("存档未载入!");
                }
                else
                {
                    GUILayout.Label("战斗中无法更改难度!");
                }
            }            
        }


        static void OnSaveGUI(UnityModManager.ModEntry modEntry)
        {
            settings.Save(modEntry);
        }


        /// <summary>
        /// Gives a freshly made actor its own item dictionary and equipment instances, built from
        /// the actor's preset data. MakeXXEnemy calls it after overwriting equipment slots, so
        /// those overwritten ids are the ones instantiated here.
        /// </summary>
        public static void MakeNewActorItem(int actorId)
        {
            Dictionary<int, int> items = new Dictionary<int, int>();
            // Field 201 holds "|"-separated "key&count" pairs. For example, "5001&2|0&3" yields
            // one entry with count 2, and the 0 key is skipped by the check below.
            string[] array = DateFile.instance.GetActorDate(actorId, 201, false).Split(new char[] {
                '|'
            });
            for (int index = 0; index < array.Length; index++) {
                int key = int.Parse(array[index].Split('&')[0]);
                int count = int.Parse(array[index].Split('&')[1]);
                if (key > 0 && count > 0) {
                    // When column 6 of the preset item is 0, a new item instance is made and the
                    // dictionary is keyed by the returned id; otherwise the preset id itself is
                    // stored.
                    if (int.Parse(DateFile.instance.presetitemDate[key][6]) == 0) {
                        items.Add(DateFile.instance.MakeNewItem(key, 0, 0, 50, 20), count);
                    }
                    else {
                        // Dictionary.Add throws on a repeated key, so two pairs with the same
                        // preset id that take this branch raise an exception.
                        items.Add(key, count);
                    }
                }
            }
            // Add throws if the actor already has an item entry, so this must run once per newly
            // created actor.
            DateFile.instance.actorItemsDate.Add(actorId, items);
            // Twelve slots, fields 301 to 312. Each positive preset id is replaced by the id of a
            // new instance, so the actor keeps no reference to the preset item.
            for (int i = 0; i < 12; i++) {
                int slotItemId = int.Parse(DateFile.instance.GetActorDate(actorId, 301 + i, false));
                if (slotItemId > 0) {
                    int itemId = DateFile.instance.MakeNewItem(slotItemId, 0, 0, 50, 20);
                    DateFile.instance.actorsDate[actorId][301 + i] = itemId.ToString();
                    // For actors whose field 997 is 1993, items in slots 3, 5 and 6 get fields 71
                    // to 76 changed by 1000 through ChangItemDate.
                    if (int.Parse(DateFile.instance.actorsDate[actorId][997]) == 1993) {
                        switch (i) {
                            case 3:
                            case 5:
                            case 6:
                                {
                                    for (int j = 0; j < 6; j++) {
                                        DateFile.instance.ChangItemDate(itemId, 71 + j, 1000, true);
                                    }

                                    break;
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Revive counter for enemy 1994. MakeXXEnemy sets it to 1 plus the difficulty, and
        /// BattlerIsDead_Patch spends one each time it prevents that enemy's death.
        /// </summary>
        public static int niepancishu = 0;
        public static bool inbattle = false;
        /// <summary>
        /// Pool of remaining boss event ids. OpenToStory refills it with four and removes the one
        /// it shows; EndEvent147_1 draws and removes the rest one by one.
        /// </summary>
        public static List<int> boss = new List<int>();
    }

    [HarmonyPatch(typeof(BattleSystem), "SetDamage")]
    public class SetDamage_Patch
    {
        /// <summary>
        /// Runs before the game's damage step without replacing it. It repeats the game's
        /// body-injury test, and if that test passes, may spend one unit of gongfa resource slot 3
        /// to trigger a heal for the defender.
        /// </summary>
        public static void Prefix(bool isActor, int deferKey, int attackerKey, ref SortedDictionary<int, int> ___actorActionCost, ref SortedDictionary<int, int> ___enemyActionCost, int injuryPower)
        {
            if (!Main.enabled || !Main.settings.on){return;}

            if (injuryPower > 0)
            {
                bool bodyInjury = true;
                //以下肉伤判定由原版代码照搬修改而来
                if (BattleSystem.instance.GetGongFaFEffect(30005, !isActor, attackerKey, 0))
                {
                    // For effect 30005 on the attacker, each side counts the action-cost entries
                    // whose value appears in that side's own weapon cost list. The defender's side
                    // loses body injury only if the opposing count is higher.
                    List<int> list = new List<int>(BattleVaule.instance.GetWeaponCost(BattleSystem.instance.GetWeaponId(true, -1, false)));
                    List<int> list2 = new List<int>(BattleVaule.instance.GetWeaponCost(BattleSystem.instance.GetWeaponId(false, -1, false)));
                    List<int> list3 = new List<int>(___actorActionCost.Keys);
                    List<int> list4 = new List<int>(___enemyActionCost.Keys);
                    int num = 0;
                    int num2 = 0;
                    for (int j = 0; j < list3.Count; j++)
                    {
                        if (list.Contains(___actorActionCost[list3[j]]))
                        {
                            num++;
                        }
                    }
                    for (int k = 0; k < list4.Count; k++)
                    {
                        if (list2.Contains(___enemyActionCost[list4[k]]))
                        {
                            num2++;
                        }
                    }
                    // Ties never clear bodyInjury; only a strictly higher count on the opposing side
                    // does.
                    if (isActor && num2 > num)
                    {
                        bodyInjury = false;
                    }
                    else if (!isActor && num > num2)
                    {
                        bodyInjury = false;
                    }
                }
                // The same comparison repeated for effect 40005. Either block can clear
                // bodyInjury, and neither can set it back to true.
                if (BattleSystem.instance.GetGongFaFEffect(40005, !isActor, attackerKey, 0))
                {
                    List<int> list5 = new List<int>(BattleVaule.instance.GetWeaponCost(BattleSystem.instance.GetWeaponId(true, -1, false)));
                    List<int> list6 = new List<int>(BattleVaule.instance.GetWeaponCost(BattleSystem.instance.GetWeaponId(false, -1, false)));
                    List<int> list7 = new List<int>(___actorActionCost.Keys);
                    List<int> list8 = new List<int>(___enemyActionCost.Keys);
                    int num3 = 0;
                    int num4 = 0;
                    for (int l = 0; l < list7.Count; l++)
                    {
                        if (list5.Contains(___actorActionCost[list7[l]]))
                        {
                            num3++;
                        }
                    }
                    for (int m = 0; m < list8.Count; m++)
                    {
                        if (list6.Contains(___enemyActionCost[list8[m]]))
                        {
                            num4++;
                        }
                    }
                    if (isActor && num4 > num3)
                    {
                        bodyInjury = false;
                    }
                    else if (!isActor && num3 > num4)
                    {
                        bodyInjury = false;
                    }
                }
                // Picks the defender side's "other" index, mapping -1 to 0. The heal path below
                // runs only when that index is 0.
                int otherIndex = ((!isActor) ? ((BattleSystem.instance.otherEnemyIndex == -1) ? 0 : BattleSystem.instance.otherEnemyIndex) : ((BattleSystem.instance.otherActorIndex == -1) ? 0 : BattleSystem.instance.otherActorIndex));
                if (otherIndex == 0 && bodyInjury)
                {
                    // Both ratios are percent of the maximum; battleLoseTyp is the loss point, so
                    // with battleLoseTyp 50 and MaxHp 1000, Hp 300 gives 30 and Hp 500 reaches it.
                    var hpPercent = ActorMenu.instance.Hp(deferKey, true) * 100 / ActorMenu.instance.MaxHp(deferKey);
                    // Integer division truncates, so with MaxSp 300 and Sp 199 this gives 66.
                    var spPercent = ActorMenu.instance.Sp(deferKey, true) * 100 / ActorMenu.instance.MaxSp(deferKey);
                    // When both HP and SP ratios are under the loss point nothing is restored.
                    if (hpPercent < StartBattle.instance.battleLoseTyp && spPercent < StartBattle.instance.battleLoseTyp)
                    {
                        return;
                    }

                    // Requires at least one unit in slot 3 of the defender side's gongfa resource,
                    // and effect 5279 on the defender. The slot is then reduced by one before the
                    // heal.
                    if ((!isActor ? BattleSystem.instance.enemyGongFaSp[deferKey][3] : BattleSystem.instance.actorGongFaSp[deferKey][3]) >= 1 && BattleSystem.instance.GetGongFaFEffect(5279, isActor, deferKey, 0))
                    {
                        System.Type type = typeof(BattleSystem);
                        // Both methods are non-public on BattleSystem, so they are found by
                        // reflection each time this path runs.
                        MethodInfo changeActorSp = type.GetMethod("ChangeActorSp", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
                        changeActorSp.Invoke(BattleSystem.instance, new object[] { isActor, 3, -1 });
                        MethodInfo gongFaFHeal = type.GetMethod("GongFaFHeal", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
                        gongFaFHeal.Invoke(BattleSystem.instance, new object[] { isActor, deferKey, -1, -1, -1 });
                    }

                }
            }
        }
    }

    [HarmonyPatch(typeof(WorldMapSystem), "UpdateToStoryButton")]
    public class UpdateToStoryButton_Patch
    {
        /// <summary>
        /// Forces the story button on the world map to be clickable and skips the game's own update
        /// while the mode is on.
        /// </summary>
        public static bool Prefix()
        {
            if (!Main.enabled || !Main.settings.on){return true;}

            WorldMapSystem.instance.openToStoryButton.interactable = true;
            return false;
        }
    }

    [HarmonyPatch(typeof(WorldMapSystem), "OpenToStory")]
    public class OpenToStory_Patch
    {
        /// <summary>
        /// Refills the boss pool, shows one randomly chosen event, and skips the game's story
        /// opening.
        /// </summary>
        public static bool Prefix()
        {
            if(!Main.enabled || !Main.settings.on){return true;}

            if (Main.settings.on)
            {
                Main.boss.Clear();
                Main.boss.Add(1384);
                Main.boss.Add(1386);
                Main.boss.Add(1382);
                Main.boss.Add(1383);
                // Random.Range with int arguments excludes the upper bound, so the index is 0 to
                // 3. Removing the chosen id leaves three for EndEvent147_1 to draw.
                int eventId = Main.boss[Random.Range(0, Main.boss.Count)];
                Main.boss.Remove(eventId);
                MassageWindow.instance.SetEventWindow(new int[] { 0, -1, eventId, 0 }, false);
                return false;
            }
            return true;
        }
    }
    
    [HarmonyPatch(typeof(DateFile), "MakeXXEnemy")]
    public class MakeXXEnemy_Patch
    {
        /// <summary>
        /// For base actors 1991 to 1999, builds the enemy here instead of in the game's method and
        /// returns its new id through __result. Any other base id falls through to the original.
        /// </summary>
        public static bool Prefix(int baseActorId, int index, bool outHome, ref int __result)
        {

            if (!Main.enabled || !Main.settings.on){return true;}

            if (baseActorId <= 1999 && baseActorId >= 1991)
            {
                System.Type type = typeof(DateFile);
                MethodInfo getNewActorId = type.GetMethod("GetNewActorId", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
                MethodInfo doActorMake = type.GetMethod("DoActorMake", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
                // GetNewActorId is non-public, so it is called by reflection. Its result is turned
                // back into an int through ToString.
                int num3 = int.Parse(getNewActorId.Invoke(DateFile.instance, new object[] {0 }).ToString());
                Main.Logger.Log("idok");
                if (baseActorId == 1994)
                {
                    // Difficulty 0 to 3 gives 1 to 4 revives for this boss.
                    Main.niepancishu = 1 + DateFile.instance.enemyBorn;
                }

                // enemyRandDate row for this fight. For example, index 2 reads row 9003.
                int num4 = 9001 + index;
                // Scaling factor, index plus one, capped at 10. For example, index 2 gives 3 and
                // index 12 gives 10.
                int num46 = Mathf.Min(index + 1, 10);
                // Creates the actor from the preset with the new id; the remaining fields below
                // are then overwritten from preset data.
                doActorMake.Invoke(DateFile.instance, new object[]
                {
                    baseActorId,
                    num3,
                    false,
                    0,
                    0,
                    -1,
                    null,
                    null,
                    null,
                    null,
                    -1,
                    null,
                    null,
                    20,
                    0,
                    0
                });
                Main.Logger.Log("人物创建成功");
                // Copies field 906 from the preset before the gongfa setup calls below read it.
                DateFile.instance.actorsDate[num3][906] = DateFile.instance.presetActorDate[baseActorId][906];
                Main.Logger.Log("功法转移成功");
                // Preset equipment fields 304 to 310 are rewritten as the preset id plus 5. This
                // must happen before MakeNewActorItem, which turns these slot ids into item
                // instances.
                for (int k = 0; k < 7; k++)
                {
                    int num5 = int.Parse(DateFile.instance.presetActorDate[baseActorId][304 + k]);
                    if (num5 > 0)
                    {
                        DateFile.instance.actorsDate[num3][304 + k] = (num5 + 5).ToString();
                    }
                }

                Main.Logger.Log("装备创建成功");
                Main.MakeNewActorItem(num3);
                DateFile.instance.MakeNewActorGongFa(num3, false);
                // Field 8 stores the enemyRandDate row id. SetupBattleEndEvent_Patch treats a
                // field 8 value of 1 as meaning the actor is itself the boss.
                DateFile.instance.actorsDate[num3][8] = num4.ToString();
                // Column 3 of the row times 10. For example, a value of 4 stores 40.
                DateFile.instance.actorsDate[num3][706] = (int.Parse(DateFile.instance.enemyRandDate[num4][3]) * 10).ToString();
                DateFile.instance.actorsDate[num3][901] = DateFile.instance.enemyRandDate[num4][6];
                // Fields 81 and 82 scale linearly. For example, with base 50 and factor 3 the
                // result is 150.
                DateFile.instance.actorsDate[num3][81] = (int.Parse(DateFile.instance.presetActorDate[baseActorId][81]) * num46).ToString();
                DateFile.instance.actorsDate[num3][82] = (int.Parse(DateFile.instance.presetActorDate[baseActorId][82]) * num46).ToString();
                // Fields 32 and 33 scale by 3 plus three times the factor. For example, with
                // factor 3 and base 20 the result is 20 × 12 = 240.
                DateFile.instance.actorsDate[num3][32] = (int.Parse(DateFile.instance.presetActorDate[baseActorId][32]) * (3 + num46 * 3)).ToString();
                DateFile.instance.actorsDate[num3][33] = (int.Parse(DateFile.instance.presetActorDate[baseActorId][33]) * (3 + num46 * 3)).ToString();
                int num33 = int.Parse(DateFile.instance.presetActorDate[baseActorId][1101]);
                int num34 = int.Parse(DateFile.instance.presetActorDate[baseActorId][1102]);
                int num35 = int.Parse(DateFile.instance.presetActorDate[baseActorId][1106]);
                int num36 = int.Parse(DateFile.instance.presetActorDate[baseActorId][1107]);
                int num37 = int.Parse(DateFile.instance.presetActorDate[baseActorId][1108]);
                int num38 = int.Parse(DateFile.instance.presetActorDate[baseActorId][1109]);
                int num39 = int.Parse(DateFile.instance.presetActorDate[baseActorId][1111]);
                // Only values above 100 are scaled, and only their excess is multiplied. For
                // example, 130 with factor 3 becomes 100 + 30 × 3 = 190, while values of 100 or
                // less keep what DoActorMake gave.
                if (num33 > 100) {
                    DateFile.instance.actorsDate[num3][1101] = (100 + (num33 - 100) * num46).ToString();
                }

                if (num34 > 100) {
                    DateFile.instance.actorsDate[num3][1102] = (100 + (num34 - 100) * num46).ToString();
                }

                if (num35 > 100) {
                    DateFile.instance.actorsDate[num3][1106] = (100 + (num35 - 100) * num46).ToString();
                }

                if (num36 > 100) {
                    DateFile.instance.actorsDate[num3][1107] = (100 + (num36 - 100) * num46).ToString();
                }

                if (num37 > 100) {
                    DateFile.instance.actorsDate[num3][1108] = (100 + (num37 - 100) * num46).ToString();
                }

                if (num38 > 100) {
                    DateFile.instance.actorsDate[num3][1109] = (100 + (num38 - 100) * num46).ToString();
                }

                if (num39 > 100) {
                    DateFile.instance.actorsDate[num3][1111] = (100 + (num39 - 100) * num46).ToString();
                }
                int num26 = int.Parse(DateFile.instance.presetActorDate[baseActorId][92]);
                int num27 = int.Parse(DateFile.instance.presetActorDate[baseActorId][93]);
                int num28 = int.Parse(DateFile.instance.presetActorDate[baseActorId][94]);
                int num29 = int.Parse(DateFile.instance.presetActorDate[baseActorId][95]);
                int num30 = int.Parse(DateFile.instance.presetActorDate[baseActorId][96]);
                int num31 = int.Parse(DateFile.instance.presetActorDate[baseActorId][97]);
                int num32 = int.Parse(DateFile.instance.presetActorDate[baseActorId][98]);
                // The same excess-over-100 scaling applied to fields 92 to 98.
                if (num26 > 100) {
                    DateFile.instance.actorsDate[num3][92] = (100 + (num26 - 100) * num46).ToString();
                }

                if (num27 > 100) {
                    DateFile.instance.actorsDate[num3][93] = (100 + (num27 - 100) * num46).ToString();
                }

                if (num28 > 100) {
                    DateFile.instance.actorsDate[num3][94] = (100 + (num28 - 100) * num46).ToString();
                }

                if (num29 > 100) {
                    DateFile.instance.actorsDate[num3][95] = (100 + (num29 - 100) * num46).ToString();
                }

                if (num30 > 100) {
                    DateFile.instance.actorsDate[num3][96] = (100 + (num30 - 100) * num46).ToString();
                }

                if (num31 > 100) {
                    DateFile.instance.actorsDate[num3][97] = (100 + (num31 - 100) * num46).ToString();
                }

                if (num32 > 100) {
                    DateFile.instance.actorsDate[num3][98] = (100 + (num32 - 100) * num46).ToString();
                }
                // Equips gongfa only after MakeNewActorGongFa and the stat rewrites, so the
                // equipped set reflects the final data.
                DateFile.instance.SetActorEquipGongFa(num3, true, true);
                __result = num3;
                return false;
            }
            return true;
        }
    }
    
    [HarmonyPatch(typeof(BattleSystem), "SetupBattleEndEvent")]
    public class SetupBattleEndEvent_Patch
    {
        /// <summary>
        /// Clears inbattle for every battle end, whether or not the mode is on, so the GUI
        /// difficulty selector returns.
        /// </summary>
        public static bool Prefix(ref int ___battleEndTyp, ref int ___mianEnemyId)
        {
            Main.inbattle = false;
            // The outcome entry for the current end type is an "&"-separated string, and its first
            // part is an event code.
            string[] outcome = DateFile.instance.enemyTeamDate[StartBattle.instance.enemyTeamId][101 + ___battleEndTyp].Split('&');
            if (int.Parse(outcome[0]) == 1560)
            {
                // If the main enemy's field 8 is 1, that enemy is the boss. Otherwise field 997
                // holds the boss's base actor id.
                int bossId = int.Parse(DateFile.instance.GetActorDate(___mianEnemyId, 8, false)) == 1 ? ___mianEnemyId : int.Parse(DateFile.instance.GetActorDate(___mianEnemyId, 997, false));
                // Maps the boss to its own event. For example, boss 1994 gives 1560 + 1994 − 1991
                // = 1563.
                int eventId = int.Parse(outcome[0]) + bossId - 1991;
                DateFile.instance.battleEndEvent = true;
                DateFile.instance.SetEvent(new int[] { 0, bossId, eventId, 0 }, true, true);
                return false;
            }
            return true;
        }
    }

    [HarmonyPatch(typeof(MassageWindow), "EndEvent147_1")]
    public class EndEvent147_1_Patch
    {
        /// <summary>
        /// Replaces the game's handler for two cases: starting a boss battle, and advancing to the
        /// next boss. All other event values run the original.
        /// </summary>
        public static bool Prefix()
        {
            if (!Main.enabled || !Main.settings.on){return true;}

            if (MassageWindow.instance.eventValue[1] >= 1991 && MassageWindow.instance.eventValue[1] <= 1999) {  
               if(MassageWindow.instance.eventValue[1] == 1995)
               {
                    // Boss 1995 uses team 19008 with four extra 7000 entries; every other boss
                    // uses team 19007.
                    StartBattle.instance.ShowStartBattleWindow(19008, 0, 18, new List<int>
                    {
                       MassageWindow.instance.eventValue[1]
                    }, new List<int>
                    {
                        7000,
                        7000,
                        7000,
                        7000
                    }, null);
               }
               else
               {
                   StartBattle.instance.ShowStartBattleWindow(19007, 0, 18, new List<int>()
                   {
                       MassageWindow.instance.eventValue[1]
                   }, null, null);
               }
                return false;
            }
            if (MassageWindow.instance.eventValue[1] == 2000)
            {
                // Draws the next boss from the pool and redirects the current event to it,
                // clearing eventValue for the new event.
                if (Main.boss.Count > 0)
                {
                    int eventId = Main.boss[Random.Range(0, Main.boss.Count)];
                    Main.boss.Remove(eventId);
                    MassageWindow.instance.mianEventDate[2] = eventId;
                    MassageWindow.instance.eventValue = new List<int>();
                }
                else
                {
                    // With the pool empty, gives the main actor item 29 in a quantity of ten times
                    // (difficulty + 1), for example 30 at difficulty 2. It then moves to event
                    // 15603.
                    DateFile.instance.GetItem(DateFile.instance.mianActorId, 29, (DateFile.instance.enemyBorn + 1) * 10, false, -1, 0);
                    MassageWindow.instance.mianEventDate[2] = 15603;
                    MassageWindow.instance.eventValue = new List<int>();
                }
                return false;
            }
            return true;
        }
    }



    [HarmonyPatch(typeof(StartBattle), "ShowStartBattleWindow")]
    public class ShowStartBattleWindow_Patch
    {
        /// <summary>
        /// Sets inbattle for every battle window before any gating, so the GUI hides the selector
        /// even while the mode is off.
        /// </summary>
        public static void Postfix()
        {
            Main.inbattle = true;
            if (!Main.enabled || !Main.settings.on || Main.settings.changeSkill) {
                return;
            }
            // Unless changeSkill is on, disables the actor button and hides its text for the two
            // challenge teams.
            if (StartBattle.instance.enemyTeamId == 19007 || StartBattle.instance.enemyTeamId == 19008)
            {
                StartBattle.instance.showActorButton.interactable = false;
                StartBattle.instance.showActorButtonText.SetActive(false);
            }
        }
    }

    [HarmonyPatch(typeof(BattleSystem), "BattlerIsDanger")]
    public class BattlerIsDanger_Patch
    {
        /// <summary>
        /// Reports any actor whose field 997 is 1995 as in danger, whatever the game computed.
        /// </summary>
        public static void Postfix(int actorId, ref bool __result)
        {
            if (!Main.enabled || !Main.settings.on){return;}

            if (int.Parse(DateFile.instance.GetActorDate(actorId, 997, false)) == 1995)
            {
                Main.Logger.Log("yes");
                __result = true;
            }
        }
    }
    
    [HarmonyPatch(typeof(BattleSystem), "BattlerIsDead")]
    public class BattlerIsDead_Patch
    {
        /// <summary>
        /// Only the first enemy battler is checked, and only base actor 1994 is eligible for a
        /// revive.
        /// </summary>
        public static void Postfix(bool isActor, int index, ref bool __result)
        {
            if (!Main.enabled || !Main.settings.on){return;}

            if (!isActor && index == 0)
            {
                int actorId = DateFile.instance.enemyBattlerIdDate[index];
                if (int.Parse(DateFile.instance.GetActorDate(actorId, 997, false)) == 1994)
                {
                    // Threshold is a percent of the maximum with integer math. For example, MaxHp
                    // 1000 and battleLoseTyp 50 give 500, and either HP or SP reaching its
                    // threshold qualifies.
                    bool hpReached = ActorMenu.instance.Hp(actorId, true) >= ActorMenu.instance.MaxHp(actorId) * StartBattle.instance.battleLoseTyp / 100;
                    bool spReached = ActorMenu.instance.Sp(actorId, true) >= ActorMenu.instance.MaxSp(actorId) * StartBattle.instance.battleLoseTyp / 100;
                    // Each revive uses one count. It clears injuries, raises four SP slots by 10,
                    // zeroes poisons and damage parts, refreshes the UI, and overrides the result
                    // to not dead.
                    if ((hpReached || spReached) && Main.niepancishu > 0)
                    {
                        Main.niepancishu--;
                        DateFile.instance.battleActorsInjurys[actorId].Clear();
                        typeof(BattleSystem).GetMethod("ShowBattleState", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.IgnoreCase).Invoke(BattleSystem.instance, new object[] { 30000, false });
                        typeof(BattleSystem).GetMethod("ChangeActorSp", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.IgnoreCase).Invoke(BattleSystem.instance, new object[]
                        {
                        false,
                        0,
                        10
                        });
                        typeof(BattleSystem).GetMethod("ChangeActorSp", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.IgnoreCase).Invoke(BattleSystem.instance, new object[]
                        {
                        false,
                        1,
                        10
                        });
                        typeof(BattleSystem).GetMethod("ChangeActorSp", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.IgnoreCase).Invoke(BattleSystem.instance, new object[]
                        {
                        false,
                        2,
                        10
                        });
                        typeof(BattleSystem).GetMethod("ChangeActorSp", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.IgnoreCase).Invoke(BattleSystem.instance, new object[]
                        {
                        false,
                        3,
                        10
                        });
                        for (int j = 0; j < 6; j++) {
                            // For non-negative values, subtracting int.MaxValue gives zero or
                            // less, so Max brings each of the six poison values to 0.
                            DateFile.instance.battleActorsPoisons[actorId][j] = Mathf.Max(DateFile.instance.battleActorsPoisons[actorId][j] - int.MaxValue, 0);
                        }
                        typeof(BattleSystem).GetMethod("UpdateActorHpSpBar", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.IgnoreCase).Invoke(BattleSystem.instance, new object[]
                        {
                        0,
                        false,
                        true,
                        false
                        });
                        for (int k = 0; k < 7; k++)
                        {
                            BattleSystem.instance.battlerDamagePart[actorId][k] = 0;
                            BattleSystem.instance.battlerQiDamagePart[actorId][k] = 0;
                        }
                        typeof(BattleSystem).GetMethod("UpdateQiDamagePartIcon", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.IgnoreCase).Invoke(BattleSystem.instance, new object[]
                        {
                        actorId
                        });
                        typeof(BattleSystem).GetMethod("UpdateDamagePartIcon", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.IgnoreCase).Invoke(BattleSystem.instance, new object[]
                        {
                        actorId
                        });
                        // Set last, after all resets, so the game proceeds as if the enemy were
                        // still alive.
                        __result = false;
                    }
                }
            }
        }
    }
    
    [HarmonyPatch(typeof(BattleSystem), "ChangeQiDamagePart")]
    public class ChangeQiDamagePart_Patch
    {
        /// <summary>
        /// Runs after the game's qi damage and may add one more point to a random eligible part for
        /// attackers with effect 5222.
        /// </summary>
        public static void Postfix(bool isActor, int attackerId, int deferId)
        {
            if (!Main.enabled || !Main.settings.on || !Main.settings.fix){return;}
            if (BattleSystem.instance.GetGongFaFEffect(5222, isActor, attackerId, 0))
            {
                List<int> list = new List<int>();
                for (int i = 0; i < 7; i++)
                {
                    // Parts 0 to 2 are always eligible; parts 3 to 6 are eligible only when the
                    // defender's field 31+i is 1. Parts already at 10 are excluded.
                    if (i < 3 || i > 6 || int.Parse(DateFile.instance.GetActorDate(deferId, 31 + i, false)) == 1)
                    {
                        if (BattleSystem.instance.battlerQiDamagePart[deferId][i] < 10)
                        {
                            list.Add(i);
                        }
                    }
                }
                if (list.Count > 0)
                {
                    int index = list[Random.Range(0, list.Count)];
                    // Min keeps the part at or below 10; the eligibility filter already guarantees
                    // the value was under 10.
                    BattleSystem.instance.battlerQiDamagePart[deferId][index] = Mathf.Min(BattleSystem.instance.battlerQiDamagePart[deferId][index] + 1, 10);
                    typeof(BattleSystem).GetMethod("ShowBattleState", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.IgnoreCase).Invoke(BattleSystem.instance, new object[]
                    {
                        5222,
                        !isActor
                    });
                    Main.Logger.Log("成功触发逆乱针错穴");
                }
            }
        }
    }
}
