/*
 * Shows a window that lists the .lua files in the relative "Towers/" directory. The user can pick
 * one or type a name, then load it into CodeGUI.text or save CodeGUI.text over it. The list is
 * refreshed on Start and whenever OpenWindow is called. Subscribers to OnAccepted are notified
 * only after a successful load.
 */
using UnityEngine;
using System.IO;
using Nothke.ProtoGUI;

public class FileLoaderGUI : WindowGUI
{
    public override string WindowLabel => "Save/Load";

    string[] filePaths;

    const int WINDOW_WIDTH = 400;

    public delegate void OnAccept();
    public event OnAccept OnAccepted;

    Vector2 scrollPos;

    public string[] GetFilePaths()
    {
        // The path is relative to the working directory, and Directory.GetFiles throws if the
        // folder does not exist.
        return Directory.GetFiles("Towers/");
    }

    void Start()
    {
        windowRect.width = WINDOW_WIDTH - 20;
        windowRect.height = 200;

        ReloadFiles();
    }

    int fileSelected = -1;
    public string activeFileName { get; private set; }
    public bool showSave = true;

    public void OpenWindow(bool withSaveButton = true)
    {
        showSave = withSaveButton;

        Enabled = true;
        ReloadFiles();
    }

    public void CloseWindow()
    {
        Enabled = false;
    }

    void ReloadFiles()
    {
        filePaths = GetFilePaths();
    }

    protected override void Window()
    {
        scrollPos = GUILayout.BeginScrollView(scrollPos, GUILayout.Height(250));

        if (filePaths != null && filePaths.Length > 0)
        {
            for (int i = 0; i < filePaths.Length; i++)
            {
                // Non-.lua files are skipped, but i still indexes the full filePaths array.
                if (filePaths[i].EndsWith(".lua"))
                {
                    string label = FromPath(filePaths[i]);

                    if (GUILayout.Button(label, GUILayout.Width(WINDOW_WIDTH)))
                    {
                        fileSelected = i;
                        // Clicking a file copies its bare name into the text field below, which
                        // the Load and Save buttons read.
                        activeFileName = label;
                    }
                }
            }
        }

        GUILayout.EndScrollView();

        activeFileName = GUILayout.TextField(activeFileName, GUILayout.Width(WINDOW_WIDTH));

        GUILayout.BeginHorizontal();

        if (Button("Load"))
        {
            if (!string.IsNullOrEmpty(activeFileName))
            {
                // A missing file only writes a debug line and leaves the window open.
                if (File.Exists(ToPath(activeFileName)))
                {
                    LoadFile(activeFileName);
                    CloseWindow();
                }
                else
                    CodeGUI.AddDebugLine("File doesn't exist", true);
            }
        }

        if (showSave && Button("Save"))
        {
            if (!string.IsNullOrEmpty(activeFileName))
            {
                // WriteAllText creates the file or overwrites it without asking.
                File.WriteAllText(ToPath(activeFileName), CodeGUI.text);
                CloseWindow();
            }
        }

        GUILayout.EndHorizontal();
    }

    public void LoadFile(string fileName)
    {
        CodeGUI.text = File.ReadAllText(ToPath(fileName));
        OnAccepted?.Invoke();
    }

    string ToPath(string name)
    {
        // For example, "castle" becomes "Towers/castle.lua", so names are typed without an
        // extension.
        return "Towers/" + name + ".lua";
    }

    string FromPath(string path)
    {
        return Path.GetFileNameWithoutExtension(path);
    }
}
