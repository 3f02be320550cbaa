// Stand-in for the Unity engine: records what a frame draws, and answers with the input that the start
// queued for that frame: a click on a button or toggle by its text, or a value for the slider.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        public static readonly List<string> Drawn = new List<string>();
        internal static readonly List<string> clicks = new List<string>();
        internal static float? slider;

        public static void Click(string text)
        {
            clicks.Add(text);
        }

        public static void Slide(float value)
        {
            slider = value;
        }

        public static void Label(Rect position, string text)
        {
            Drawn.Add("label: " + text);
        }

        public static bool Button(Rect position, string text)
        {
            Drawn.Add("button: " + text);
            return clicks.Remove(text);
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            value ^= clicks.Remove(text);
            Drawn.Add("toggle: " + text + " " + value);
            return value;
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            value = slider ?? value;
            slider = null;
            Drawn.Add("slider: " + value);
            return value;
        }

        public static void BeginGroup(Rect position)
        {
        }

        public static void EndGroup()
        {
        }
    }
}
