// Stands in for the mod manager (UnityModManagerNet): the mod's entry, its logger and its settings,
// which are really written to and read from Settings.xml in the mod's folder.
using System;
using System.IO;
using System.Xml.Serialization;

namespace UnityModManagerNet
{
    /// <summary>
    /// ModEntry carries the manifest, the folder and a logger tagged with the manifest's Id.
    /// OnToggle, OnGUI and OnSaveGUI stay null until the mod assigns them. ModSettings.Save
    /// serializes by the instance's runtime type, and Load by T.
    /// </summary>
    public class UnityModManager
    {
        // The manifest, Info.json in the mod's folder.
        public class ModInfo
        {
            public string Id { get; set; }
            public string AssemblyName { get; set; }
            public string EntryMethod { get; set; }
        }

        public class ModEntry
        {
            public ModInfo Info;
            public string Path;
            public ModLogger Logger;
            public Func<ModEntry, bool, bool> OnToggle;
            public Action<ModEntry> OnGUI;
            public Action<ModEntry> OnSaveGUI;

            public ModEntry(ModInfo info, string path)
            {
                Info = info;
                Path = path;
                Logger = new ModLogger(info.Id);
            }

            public class ModLogger
            {
                private readonly string id;

                public ModLogger(string id)
                {
                    this.id = id;
                }

                public void Log(string str)
                {
                    Console.WriteLine("[" + id + "] " + str);
                }
            }
        }

        public class ModSettings
        {
            public virtual void Save(ModEntry modEntry)
            {
                Save(this, modEntry);
            }

            public static void Save<T>(T data, ModEntry modEntry) where T : ModSettings
            {
                using (var writer = new StreamWriter(FilePath(modEntry)))
                {
                    new XmlSerializer(data.GetType()).Serialize(writer, data);
                }
            }

            // A mod with no saved settings starts from its defaults.
            public static T Load<T>(ModEntry modEntry) where T : ModSettings, new()
            {
                if (!File.Exists(FilePath(modEntry)))
                {
                    return new T();
                }
                using (var reader = new StreamReader(FilePath(modEntry)))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }

            private static string FilePath(ModEntry modEntry)
            {
                return System.IO.Path.Combine(modEntry.Path, "Settings.xml");
            }
        }
    }
}
