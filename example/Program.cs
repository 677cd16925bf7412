// Plays the host's part for one short run of the mod: the mod manager loads and enables it, then
// the game loads a save, shows the settings panel, opens the trial and picks boss 1994's fight.
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityModManagerNet;

// The mod manager: reads the manifest from the mod's folder and calls its entry method.
string modPath = AppContext.BaseDirectory;
var info = JsonSerializer.Deserialize<UnityModManager.ModInfo>(File.ReadAllText(Path.Combine(modPath, "Info.json")));
var modEntry = new UnityModManager.ModEntry(info, modPath);
int dot = info.EntryMethod.LastIndexOf('.');
Type entryType = Assembly.LoadFrom(Path.Combine(modPath, info.AssemblyName)).GetType(info.EntryMethod.Substring(0, dot));
entryType.GetMethod(info.EntryMethod.Substring(dot + 1)).Invoke(null, new object[] { modEntry });
modEntry.OnToggle(modEntry, true);

// The game: its singletons, and a save whose main actor is 10001.
DateFile.instance = new DateFile { mianActorId = 10001 };
DateFile.instance.actorsDate[10001] = new Dictionary<int, string>();
WorldMapSystem.instance = new WorldMapSystem();
MassageWindow.instance = new MassageWindow();
StartBattle.instance = new StartBattle();

// The player ticks the trial on, unless a saved setting already has it on.
if (!Challenge.Main.settings.on)
{
    GUILayout.clicks.Add("开启试炼之地");
}
modEntry.OnGUI(modEntry);
Console.WriteLine("Settings panel: " + string.Join(" | ", GUILayout.drawn));
modEntry.OnSaveGUI(modEntry);
Console.WriteLine("Settings saved: " + File.Exists(Path.Combine(modPath, "Settings.xml")));

WorldMapSystem.instance.OpenToStory();
Console.WriteLine("Story event shown: " + string.Join(", ", MassageWindow.instance.mianEventDate));

MassageWindow.instance.eventValue = new List<int> { 147, 1994 };
MassageWindow.instance.EndEvent147_1();
Console.WriteLine("Battle: " + string.Join("; ", StartBattle.instance.calls));
Console.WriteLine("Enemy team: " + StartBattle.instance.enemyTeamId + ", actor menu button interactable: " + StartBattle.instance.showActorButton.interactable);
