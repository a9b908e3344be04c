// Stand-in for the Nothke.ProtoGUI window library, written from the game's calls: labelled IMGUI controls in windows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Nothke.ProtoGUI
{
    public static class GameWindow
    {
        internal static readonly List<WindowGUI> windows = new List<WindowGUI>();
        public static bool areAllHidden { get; private set; }

        public static void HideAll(bool hide) => areAllHidden = hide;

        /// <summary>True when the cursor lies in the rect of a window that is drawn.</summary>
        public static bool IsMouseOverUI()
        {
            var p = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            return !areAllHidden && windows.Any(w => w.Enabled && w.windowRect.Contains(p));
        }
    }

    public abstract class WindowGUI : MonoBehaviour
    {
        public static GUISkin skin = new GUISkin();
        static int windowCount;
        readonly int id = windowCount++;

        public Rect windowRect = new Rect(10, 10, 300, 0);
        public bool Enabled = true;
        public float labelWidth = 100;
        public float sliderNumberWidth = 40;

        public abstract string WindowLabel { get; }

        protected WindowGUI() { GameWindow.windows.Add(this); }

        protected abstract void Window();

        void OnGUI()
        {
            if (!Enabled || GameWindow.areAllHidden) return;
            GUI.skin = skin;
            windowRect = GUILayout.Window(id, windowRect, _ => Window(), WindowLabel);
        }

        /// <summary>Lets the window shrink to its content on the next pass.</summary>
        public void RefreshHeight() => windowRect.height = 0;

        public float Slider(string label, float value, float min, float max, float step = 0, string tooltip = null)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(new GUIContent(label, tooltip), GUILayout.Width(labelWidth));
            float v = GUILayout.HorizontalSlider(value, min, max);
            if (v != value && step > 0) v = Mathf.Round(v / step) * step;
            GUILayout.Label(v.ToString("0.###", CultureInfo.InvariantCulture), GUILayout.Width(sliderNumberWidth));
            GUILayout.EndHorizontal();
            return v;
        }

        public void Slider(string label, ref float value, float min, float max, float step = 0, string tooltip = null) =>
            value = Slider(label, value, min, max, step, tooltip);

        public int Slider(string label, int value, int min, int max, string tooltip = null) =>
            (int)Mathf.Round(Slider(label, (float)value, min, max, 1, tooltip));

        public void Slider(string label, ref int value, int min, int max, string tooltip = null) =>
            value = Slider(label, value, min, max, tooltip);

        public bool Button(string label, string tooltip = null) => GUILayout.Button(new GUIContent(label, tooltip));

        public void Label(string text) => GUILayout.Label(text);

        public void Foldout(string label, ref bool open) => open = GUILayout.Toggle(open, label);

        public bool ToggleButton(string label, bool value) => GUILayout.Toggle(value, label);

        public float FloatField(string label, float value) =>
            float.TryParse(Field(label, value.ToString(CultureInfo.InvariantCulture)), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : value;

        public int IntField(string label, int value) =>
            int.TryParse(Field(label, value.ToString(CultureInfo.InvariantCulture)), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : value;

        string Field(string label, string text)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(label, GUILayout.Width(labelWidth));
            text = GUILayout.TextField(text, GUILayout.Width(sliderNumberWidth));
            GUILayout.EndHorizontal();
            return text;
        }
    }
}
