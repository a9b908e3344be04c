using UnityEngine;
using Nothke.ProtoGUI;

public class ResolutionWindow : WindowGUI
{
    public override string WindowLabel { get { return "Settings"; } }

    Resolution[] resolutions;
    string[] resolutionStrs;
    int selected;

    void Start()
    {
        resolutions = Screen.resolutions;
        resolutionStrs = new string[resolutions.Length];

        var c = Screen.currentResolution;

        for (int i = 0; i < resolutionStrs.Length; i++)
        {
            var item = resolutions[i];

            resolutionStrs[i] = resolutions[i].ToString();

            // A listed mode counts as current only if width, height and refresh rate all match.
            // With no match, selected stays 0.
            if (item.height == c.height &&
                item.width == c.width &&
                item.refreshRate == c.refreshRate)
            {
                selected = i;
            }
        }
    }

    Vector2 scrollPos;
    bool waitMode;
    float timeAtAccept;
    bool fullscreen = true;

    Resolution lastResolution;
    bool lastFullscreen;

    protected override void Window()
    {
        Label("Resolution");

        scrollPos = GUILayout.BeginScrollView(scrollPos, GUILayout.Height(300));
        selected = GUILayout.SelectionGrid(selected, resolutionStrs, 1);
        GUILayout.EndScrollView();

        if (waitMode)
        {
            // Seconds left of a 10 s window. Accepted at 100 s and now 104.3 s gives round(5.7) =
            // 6. The revert fires once the rounded value drops below 0, about 10.5 s after Apply.
            float revertIn = Mathf.Round((10 - Time.realtimeSinceStartup + timeAtAccept));
            Label(string.Format("Revert in {0}s", revertIn));
            if (revertIn < 0)
            {
                Screen.SetResolution(lastResolution.width, lastResolution.height, lastFullscreen);
                waitMode = false;
            }
        }
        else fullscreen = ToggleButton("Fullscreen", fullscreen);

        // Apply is hidden while waiting, so a second Apply cannot overwrite the resolution saved
        // for the revert.
        if (!waitMode && Button("Apply"))
        {
            // Read before SetResolution so the revert returns to the mode in use before Apply.
            lastResolution = Screen.currentResolution;
            lastFullscreen = Screen.fullScreen;
            timeAtAccept = Time.realtimeSinceStartup;
            waitMode = true;

            var res = resolutions[selected];
            Screen.SetResolution(res.width, res.height, fullscreen);

        }
        else if (waitMode)
        {
            if (Button("Accept Changes")) waitMode = false;
        }
    }
}
