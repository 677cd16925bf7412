// Stands in for Harmony12, the patch library that the mod manager ships: every call is handed on
// to the real Harmony (Lib.Harmony 2, namespace HarmonyLib), so the patches are really applied.
using System;
using System.Reflection;

namespace Harmony12
{
    public class HarmonyInstance
    {
        private readonly HarmonyLib.Harmony harmony;

        private HarmonyInstance(string id)
        {
            harmony = new HarmonyLib.Harmony(id);
        }

        public static HarmonyInstance Create(string id)
        {
            return new HarmonyInstance(id);
        }

        public void PatchAll(Assembly assembly)
        {
            harmony.PatchAll(assembly);
        }
    }

    // Derives from Harmony's own attribute, so that its PatchAll finds the patch classes.
    public class HarmonyPatch : HarmonyLib.HarmonyPatch
    {
        public HarmonyPatch(Type declaringType, string methodName) : base(declaringType, methodName)
        {
        }
    }
}
