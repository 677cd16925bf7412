// Stands in for the engine (UnityEngine): its maths, its random numbers, the widgets the game's
// classes hold, and an immediate-mode GUI that records the texts a frame draws and answers the
// clicks a caller queued by a control's text.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Mathf
    {
        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        // max is excluded.
        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public class Button
    {
        public bool interactable = true;
    }

    public class GameObject
    {
        public bool activeSelf = true;

        public void SetActive(bool value)
        {
            activeSelf = value;
        }
    }

    public static class GUILayout
    {
        public static List<string> drawn = new List<string>();
        public static List<string> clicks = new List<string>();

        private static bool Clicked(string text)
        {
            drawn.Add(text);
            return clicks.Remove(text);
        }

        public static bool Toggle(bool value, string text)
        {
            return Clicked(text) ? !value : value;
        }

        public static void Label(string text)
        {
            drawn.Add(text);
        }

        public static int SelectionGrid(int selected, string[] texts, int xCount)
        {
            for (int i = 0; i < texts.Length; i++)
            {
                if (Clicked(texts[i]))
                {
                    selected = i;
                }
            }
            return selected;
        }

        public static void BeginHorizontal()
        {
        }

        public static void EndHorizontal()
        {
        }
    }
}
