// Stands in for the game's own classes that the mod reads and patches. Their data lives in public
// fields, set by whoever plays the game's part; the game's effects that are not stood in only add
// "Name(args)" to the instance's calls list.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// DateFile stores each row as field number to string. It builds actors from preset rows, copying
/// the row and tagging it, and builds items the same way. New ids are the first free ones, counting
/// up from 10001 for actors and from 100001 for items. BattlerIsDead ties three singletons
/// together: the battler lists in DateFile, the Hp and Sp dictionaries in ActorMenu, and
/// battleLoseTyp in StartBattle. It uses integer division, so with a maximum of 1000 and
/// battleLoseTyp 50, a value of 500 counts as beaten. BattlerIsDanger always answers false.
/// </summary>
public class DateFile
{
    public static DateFile instance;
    public List<string> calls = new List<string>();
    public Dictionary<int, Dictionary<int, string>> actorsDate = new Dictionary<int, Dictionary<int, string>>();
    public Dictionary<int, Dictionary<int, string>> presetActorDate = new Dictionary<int, Dictionary<int, string>>();
    public Dictionary<int, Dictionary<int, string>> presetitemDate = new Dictionary<int, Dictionary<int, string>>();
    public Dictionary<int, Dictionary<int, string>> itemsDate = new Dictionary<int, Dictionary<int, string>>();
    public Dictionary<int, Dictionary<int, string>> enemyRandDate = new Dictionary<int, Dictionary<int, string>>();
    public Dictionary<int, Dictionary<int, string>> enemyTeamDate = new Dictionary<int, Dictionary<int, string>>();
    public Dictionary<int, Dictionary<int, int>> actorItemsDate = new Dictionary<int, Dictionary<int, int>>();
    public Dictionary<int, Dictionary<int, int>> battleActorsInjurys = new Dictionary<int, Dictionary<int, int>>();
    public Dictionary<int, int[]> battleActorsPoisons = new Dictionary<int, int[]>();
    public List<int> enemyBattlerIdDate = new List<int>();
    public List<int> actorBattlerIdDate = new List<int>();
    public int mianActorId;
    public int enemyBorn;
    public bool battleEndEvent;

    // An actor that was not made is read from its preset row; a field a row lacks reads as "0".
    public string GetActorDate(int actorId, int key, bool addValue)
    {
        Dictionary<int, string> row = actorsDate.ContainsKey(actorId) ? actorsDate[actorId] : presetActorDate[actorId];
        return row.ContainsKey(key) ? row[key] : "0";
    }

    public int MakeNewItem(int baseItemId, int value1, int value2, int value3, int value4)
    {
        int itemId = 100001;
        while (itemsDate.ContainsKey(itemId))
        {
            itemId++;
        }
        itemsDate[itemId] = new Dictionary<int, string>(presetitemDate[baseItemId]);
        return itemId;
    }

    public void ChangItemDate(int itemId, int key, int value, bool add)
    {
        int old = itemsDate[itemId].ContainsKey(key) ? int.Parse(itemsDate[itemId][key]) : 0;
        itemsDate[itemId][key] = (add ? old + value : value).ToString();
    }

    public void GetItem(int actorId, int itemId, int number, bool newItem, int value1, int value2)
    {
        if (!actorItemsDate.ContainsKey(actorId))
        {
            actorItemsDate[actorId] = new Dictionary<int, int>();
        }
        Dictionary<int, int> items = actorItemsDate[actorId];
        items[itemId] = (items.ContainsKey(itemId) ? items[itemId] : 0) + number;
    }

    private int GetNewActorId(int offset)
    {
        int actorId = 10001 + offset;
        while (actorsDate.ContainsKey(actorId) || presetActorDate.ContainsKey(actorId))
        {
            actorId++;
        }
        return actorId;
    }

    // Makes the actor from its preset row, with 997 naming the preset, and gives it no items.
    private void DoActorMake(int baseActorId, int actorId, bool flag, int value1, int value2, int value3, int[] list1, int[] list2, int[] list3, int[] list4, int value4, string text1, string text2, int value5, int value6, int value7)
    {
        actorsDate[actorId] = new Dictionary<int, string>(presetActorDate[baseActorId]);
        actorsDate[actorId][997] = baseActorId.ToString();
    }

    public int MakeXXEnemy(int baseActorId, int index, bool outHome)
    {
        int actorId = GetNewActorId(0);
        DoActorMake(baseActorId, actorId, false, 0, 0, -1, null, null, null, null, -1, null, null, 20, 0, 0);
        return actorId;
    }

    public void MakeNewActorGongFa(int actorId, bool flag)
    {
        calls.Add("MakeNewActorGongFa(" + actorId + ", " + flag + ")");
    }

    public void SetActorEquipGongFa(int actorId, bool flag1, bool flag2)
    {
        calls.Add("SetActorEquipGongFa(" + actorId + ", " + flag1 + ", " + flag2 + ")");
    }

    public void SetEvent(int[] eventDate, bool flag1, bool flag2)
    {
        calls.Add("SetEvent(" + string.Join(", ", eventDate) + ", " + flag1 + ", " + flag2 + ")");
    }
}

public class BattleSystem
{
    public static BattleSystem instance;
    public List<string> calls = new List<string>();
    private SortedDictionary<int, int> actorActionCost = new SortedDictionary<int, int>();
    private SortedDictionary<int, int> enemyActionCost = new SortedDictionary<int, int>();
    // Read only through Harmony's ___ injection.
#pragma warning disable CS0169
    private int battleEndTyp;
    private int mianEnemyId;
#pragma warning restore CS0169
    public int otherActorIndex;
    public int otherEnemyIndex;
    public int actorWeaponId;
    public int enemyWeaponId;
    // The effects that each battler's skills give, by actor id.
    public Dictionary<int, List<int>> gongFaFEffects = new Dictionary<int, List<int>>();
    public Dictionary<int, int[]> actorGongFaSp = new Dictionary<int, int[]>();
    public Dictionary<int, int[]> enemyGongFaSp = new Dictionary<int, int[]>();
    public Dictionary<int, int[]> battlerDamagePart = new Dictionary<int, int[]>();
    public Dictionary<int, int[]> battlerQiDamagePart = new Dictionary<int, int[]>();

    public bool GetGongFaFEffect(int effectId, bool isActor, int actorId, int value)
    {
        return gongFaFEffects.ContainsKey(actorId) && gongFaFEffects[actorId].Contains(effectId);
    }

    public int GetWeaponId(bool isActor, int index, bool flag)
    {
        return isActor ? actorWeaponId : enemyWeaponId;
    }

    // A battler is beaten once its Hp or Sp loss reaches battleLoseTyp percent of the maximum.
    public bool BattlerIsDead(bool isActor, int index)
    {
        int actorId = (isActor ? DateFile.instance.actorBattlerIdDate : DateFile.instance.enemyBattlerIdDate)[index];
        return ActorMenu.instance.Hp(actorId, true) >= ActorMenu.instance.MaxHp(actorId) * StartBattle.instance.battleLoseTyp / 100
            || ActorMenu.instance.Sp(actorId, true) >= ActorMenu.instance.MaxSp(actorId) * StartBattle.instance.battleLoseTyp / 100;
    }

    public bool BattlerIsDanger(int actorId)
    {
        return false;
    }

    public void SetDamage(bool isActor, int deferKey, int attackerKey, int injuryPower)
    {
        calls.Add("SetDamage(" + isActor + ", " + deferKey + ", " + attackerKey + ", " + injuryPower + ")");
    }

    public void SetupBattleEndEvent()
    {
        calls.Add("SetupBattleEndEvent()");
    }

    public void ChangeQiDamagePart(bool isActor, int attackerId, int deferId)
    {
        calls.Add("ChangeQiDamagePart(" + isActor + ", " + attackerId + ", " + deferId + ")");
    }

    private void ChangeActorSp(bool isActor, int index, int value)
    {
        calls.Add("ChangeActorSp(" + isActor + ", " + index + ", " + value + ")");
    }

    private void GongFaFHeal(bool isActor, int actorId, int value1, int value2, int value3)
    {
        calls.Add("GongFaFHeal(" + isActor + ", " + actorId + ", " + value1 + ", " + value2 + ", " + value3 + ")");
    }

    private void ShowBattleState(int stateId, bool isActor)
    {
        calls.Add("ShowBattleState(" + stateId + ", " + isActor + ")");
    }

    private void UpdateActorHpSpBar(int index, bool isActor, bool flag1, bool flag2)
    {
        calls.Add("UpdateActorHpSpBar(" + index + ", " + isActor + ", " + flag1 + ", " + flag2 + ")");
    }

    private void UpdateQiDamagePartIcon(int actorId)
    {
        calls.Add("UpdateQiDamagePartIcon(" + actorId + ")");
    }

    private void UpdateDamagePartIcon(int actorId)
    {
        calls.Add("UpdateDamagePartIcon(" + actorId + ")");
    }
}

public class BattleVaule
{
    public static BattleVaule instance;
    // The action costs that each weapon uses, by weapon id.
    public Dictionary<int, int[]> weaponCosts = new Dictionary<int, int[]>();

    public int[] GetWeaponCost(int weaponId)
    {
        return weaponCosts[weaponId];
    }
}

public class ActorMenu
{
    public static ActorMenu instance;
    public Dictionary<int, int> hp = new Dictionary<int, int>();
    public Dictionary<int, int> maxHp = new Dictionary<int, int>();
    public Dictionary<int, int> sp = new Dictionary<int, int>();
    public Dictionary<int, int> maxSp = new Dictionary<int, int>();

    public int Hp(int actorId, bool inBattle)
    {
        return hp[actorId];
    }

    public int MaxHp(int actorId)
    {
        return maxHp[actorId];
    }

    public int Sp(int actorId, bool inBattle)
    {
        return sp[actorId];
    }

    public int MaxSp(int actorId)
    {
        return maxSp[actorId];
    }
}

public class StartBattle
{
    public static StartBattle instance;
    public List<string> calls = new List<string>();
    public int battleLoseTyp;
    public int enemyTeamId;
    public Button showActorButton = new Button();
    public GameObject showActorButtonText = new GameObject();

    public void ShowStartBattleWindow(int teamId, int value1, int value2, List<int> enemyIds, List<int> moreEnemyIds, List<int> otherIds)
    {
        enemyTeamId = teamId;
        calls.Add("ShowStartBattleWindow(" + teamId + ", " + value1 + ", " + value2 + ", " + Ids(enemyIds) + ", " + Ids(moreEnemyIds) + ", " + Ids(otherIds) + ")");
    }

    private static string Ids(List<int> ids)
    {
        return ids == null ? "null" : "[" + string.Join(" ", ids) + "]";
    }
}

public class WorldMapSystem
{
    public static WorldMapSystem instance;
    public List<string> calls = new List<string>();
    public Button openToStoryButton = new Button();

    public void UpdateToStoryButton()
    {
        calls.Add("UpdateToStoryButton()");
    }

    public void OpenToStory()
    {
        calls.Add("OpenToStory()");
    }
}

public class MassageWindow
{
    public static MassageWindow instance;
    public List<string> calls = new List<string>();
    public List<int> eventValue = new List<int>();
    public int[] mianEventDate = new int[4];

    public void SetEventWindow(int[] eventDate, bool flag)
    {
        mianEventDate = eventDate;
    }

    public void EndEvent147_1()
    {
        calls.Add("EndEvent147_1()");
    }
}
