/*
 * Window that lists the .ply files in the MagicaVoxel folder and builds a tower from the chosen
 * one. Clicking a file parses it right away, so the label can show its brick and colour counts.
 * Load parses the named file again, clears the spawned blocks, builds the tower and closes the
 * window.
 */
using System.IO;
using Nothke.ProtoGUI;
using UnityEngine;

public class MagicaVoxelLoaderGUI : WindowGUI
{
    private const string FOLDER_PATH = "MagicaVoxel/";
    private string[] filePaths;
    private int fileSelected = -1;
    private const int WINDOW_WIDTH = 400;

    private string activeFileName;

    private Vector2 scrollPos;

    public override string WindowLabel => "Load Magica Voxel File";

    public string[] GetFilePaths()
    {
        return Directory.GetFiles(FOLDER_PATH);
    }

    private void Start()
    {
        windowRect.width = 380;
        windowRect.height = 200;
        ReloadFiles();
    }

    public void OpenWindow()
    {
        Enabled = true;
        // The file list is refreshed on each open, so files added while the program runs appear.
        ReloadFiles();
    }

    public void CloseWindow()
    {
        Enabled = false;
    }

    private void ReloadFiles()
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
                string path = filePaths[i];
                // Only .ply files get a button; other files in the folder are skipped.
                if (path.EndsWith(".ply") == false)
                    continue;
                string fileName = FromPath(path);
                if (GUILayout.Button(fileName, GUILayout.Width(WINDOW_WIDTH)))
                {
                    fileSelected = i;
                    activeFileName = fileName;
                    // This parse only updates the counts shown below; nothing is built until Load
                    // is pressed.
                    CodeHandler.e.ParseMagicaVoxelFile(ToPath(activeFileName));
                }
            }
        }
        GUILayout.EndScrollView();
        // The name can also be typed by hand; ToPath adds the folder and the .ply extension.
        activeFileName = GUILayout.TextField(activeFileName, GUILayout.Width(WINDOW_WIDTH));
        GUILayout.Label($"Bricks in file: {CodeHandler.e.TotalBricks}, unique colors {CodeHandler.e.TotalRenderers}");
        GUILayout.BeginHorizontal();
        if (Button("Load"))
        {
            if (!string.IsNullOrEmpty(activeFileName))
            {
                string filePath = ToPath(activeFileName);
                if (File.Exists(filePath))
                {
                    // load file
                    CodeHandler.e.ParseMagicaVoxelFile(filePath);
                    // Blocks are cleared before Build so that the new tower replaces them.
                    StackSpawner.e.ClearBlocks();
                    CodeHandler.e.Build();
                    CloseWindow();
                }
                else
                {
                    CodeGUI.AddDebugLine("File doesn't exist", true);
                }
            }
        }
        GUILayout.EndHorizontal();
    }
    private string ToPath(string name)
    {
        // For example, "castle" becomes MagicaVoxel/castle.ply.
        return FOLDER_PATH + name + ".ply";
    }
    private string FromPath(string path)
    {
        return Path.GetFileNameWithoutExtension(path);
    }
}
