/*
 * Turns Lua tower scripts, or MagicaVoxel point files, into arrays of brick types, colour
 * renderers and placed bricks for TowerBuilder. A script first goes through CompileScript, which
 * strips the "::" parameter annotations into CodeParam objects. RunScript then wraps the text
 * between the header and footer read from the header file and runs it in a sandboxed MoonSharp
 * interpreter. If the script returns a table, ReadValues turns it into the three arrays.
 * ParseMagicaVoxelFile fills the same arrays from a voxel file instead, and Build hands whichever
 * was loaded last to TowerBuilder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MoonSharp.Interpreter;
using Unity.Mathematics;
using UnityEngine;

/// <summary>
/// Size of one brick type, read from a Lua "dim" table, or fixed at 1,1,1 for voxel imports.
/// </summary>
public class BrickType
{
    public float3 dim;
}

/// <summary>
/// Script text with its parameter annotations removed, together with the parameters found;
/// InjectParameters rewrites script from the parameters' current values so the same object can be
/// run again.
/// </summary>
public class CompiledCode
{
    public string script;
    public List<CodeParam> codeParams;
}

public class CodeHandler : MonoBehaviour
{
    /// <summary>
    /// Singleton assigned in Awake; the voxel loader GUI reaches the handler through it.
    /// </summary>
    public static CodeHandler e;

    public const string FOLDER_PATH = "Towers/";
    public const string SAMPLE_FILE_NAME = "tower.lua";
    public const string HEADER_PATH = "Lib/header.lua";
    /// <summary>
    /// header and footer are the parts of the header file before and after its first '@', and
    /// RunScript wraps every script between them.
    /// </summary>
    private string header;
    private string footer;

    Script scr;
    /// <summary>
    /// The sandbox preset is kept so that ReloadScript creates the new interpreter with the same
    /// module limits.
    /// </summary>
    CoreModules hardbox;

    /// <summary>
    /// Latest load result, written by ReadValues or ParseMagicaVoxelFile and passed on by Build;
    /// each brick points at a type and a renderer through t_id and r_id.
    /// </summary>
    BrickType[] brickTypes;
    Brick[] bricks;
    BrickRenderer[] brickRenderers;

    private void Awake()
    {
        e = this;
    }

    // Callback handles
    static void DoSomething()
    {
        Debug.Log("Something!");
    }

    /// <summary>
    /// Bound as Lua's print, so script output reaches both the Unity console and the CodeGUI panel
    /// as a non-error line.
    /// </summary>
    static void Print(DynValue value)
    {
        string message = value.ToPrintString();
        Debug.Log(message);
        CodeGUI.AddDebugLine(message, false);
    }

    void Start()
    {
        hardbox = CoreModules.Preset_HardSandbox;
        scr = new Script(hardbox);

        // Host callbacks must be bound before any script runs, because scripts reach them only as
        // globals.
        scr.Globals["something"] = (Action)DoSomething;
        scr.Globals["print"] = (Action<DynValue>)Print;
        ReloadHeaders();
    }

    public void ReloadHeaders()
    {
        // Text after a second '@' is dropped, and a file with no '@' makes the index 1 access
        // throw.
        var splitScript = File.ReadAllText(HEADER_PATH).Split('@');
        header = splitScript[0];
        footer = splitScript[1];
    }

    public void ReloadScript()
    {
        // A fresh Script discards every global that earlier scripts defined, so the callbacks are
        // bound again.
        scr = new Script(hardbox);

        scr.Globals["something"] = (Action)DoSomething;
        scr.Globals["print"] = (Action<DynValue>)Print;
    }

    public void RunScriptFromFile(string path)
    {
        string text = File.ReadAllText(path);
        RunScript(text);
    }

    /// <summary>
    /// Does not compile Lua; it only strips parameter annotations. Any exception raised while
    /// parsing them is shown in the GUI, and the method then returns null.
    /// </summary>
    public CompiledCode CompileScript(string text)
    {
        List<CodeParam> props;
        try
        {
            text = ExtractParameters(text, out props);
        }
        catch (System.Exception e)
        {
            CodeGUI.AddDebugLine($"Error: {e.Message}", true);
            return null;
        }

        if(props.Count > 0)
        {
            Debug.Log($"Found params: {props.Count}");
            foreach (var item in props)
            {
                Debug.Log($"{item.label}, {item.GetType()}");
            }
        }

        CompiledCode cc = new CompiledCode();
        cc.script = text;
        cc.codeParams = props;

        return cc;
    }

    /// <summary>
    /// Returns null both on success and when annotation parsing fails; only a Lua error comes back
    /// as an exception.
    /// </summary>
    public InterpreterException RunScript(string text)
    {
        var cc = CompileScript(text);
        if (cc == null)
            return null;
        return RunScript(cc);

    }

    public InterpreterException RunScript(CompiledCode cc)
    {
        var stime = Time.realtimeSinceStartup; // time start

        DynValue res = null;
        // The newlines keep the header's last line and the footer's first line separate from the
        // script, and any line numbers the interpreter reports count the header lines too.
        string text = header + "\n" + cc.script + "\n" + footer;
        try
        {
            res = scr.DoString(text);
        }
        catch (InterpreterException ex)
        {
            CodeGUI.AddDebugLine($"Error: {ex.DecoratedMessage}", true);
            return ex;
        }
        Debug.Log($"Script running completed in: {Time.realtimeSinceStartup - stime}");
        // Only a table result is read; any other return value leaves the previous arrays in place
        // and shows no success line.
        if (res.Table != null)
        {
            ReadValues(res.Table);
            CodeGUI.AddDebugLine($"Success! Spawned {bricks.Length} bricks", false);
        }
        return null;
    }

    /// <summary>
    /// Extracts parameters from the input text,
    /// Removes param definitions from text
    /// </summary>
    string ExtractParameters(string text, out List<CodeParam> props)
    {
        props = new List<CodeParam>();

        var lines = text.Split('\n');

        for (int i = 0; i < lines.Length; i++)
        {
            // For a line such as x = 5 :: int_slider("Count", 1, 10), val is "5" and rest is
            // int_slider("Count", 1, 10).
            if (lines[i].Contains("::"))
            {
                // With no '=' on the line, IndexOf gives -1, so valueStart is 0 and everything
                // before "::" is taken as the value.
                int valueStart = lines[i].IndexOf('=') + 1;

                int propStart = lines[i].IndexOf("::");
                string val = lines[i].Substring(valueStart, propStart - valueStart).Trim();

                string rest = lines[i].Substring(propStart + 2).Trim();

                var prop = CodeParam.GetParamFromLine(val, rest);
                // valueIndex is the position just after '=', and it stays valid in the stripped
                // line because only the tail from "::" on is removed; InjectParameters cuts the
                // line there.
                prop.valueIndex = valueStart;
                prop.valueLine = i;

                props.Add(prop);

                // Removing "::" and everything after it means Lua only sees the default value, for
                // example "x = 5 ".
                lines[i] = lines[i].Substring(0,propStart);
            }
        }

        return string.Join("\n", lines);
    }

    /// <summary>
    /// Replaces everything after valueIndex on each parameter line with the parameter's current
    /// Value, so "x = 5 " becomes "x =7" when the slider is at 7. The script is changed in place.
    /// </summary>
    public static void InjectParameters(CompiledCode code)
    {
        var lines = code.script.Split('\n');

        foreach (var prop in code.codeParams)
        {
            string f = lines[prop.valueLine].Substring(0, prop.valueIndex);
            f += prop.Value;
            lines[prop.valueLine] = f;
        }

        code.script = string.Join("\n", lines);
    }

    void RunDefaultScript()
    {
        RunScriptFromFile(FOLDER_PATH + SAMPLE_FILE_NAME);
    }

    public int TotalBricks
    {
        get
        {
            // Returns 0 before anything has been loaded.
            if (bricks == null || bricks.Length == 0)
                return 0;
            return bricks.Length;
        }
    }

    public int TotalRenderers
    {
        get
        {
            if (brickRenderers == null || brickRenderers.Length == 0)
                return 0;
            return brickRenderers.Length;
        }
    }

    void ReadValues(Table table)
    {
        var stime = Time.realtimeSinceStartup; // time start
        // Lua tables are 1-based. The script must return a table holding the types, renderers and
        // bricks tables at keys 1, 2 and 3, and each entry is read with i + 1.
        var brickTypesTable = table.Get(1).Table;
        var brickRendererTable = table.Get(2).Table;
        var bricksTable = table.Get(3).Table;

        // Only logs; a null types table still throws on the next line.
        if (brickTypesTable == null)
            Debug.Log("brickTypes are null");

        Debug.Log($"Found {brickTypesTable.Length} types, {brickRendererTable.Length} renderers and {bricksTable.Length} bricks");

        brickTypes = new BrickType[brickTypesTable.Length];
        for (int i = 0; i < brickTypesTable.Length; i++)
        {
            // Each type entry needs a dim table with x, y and z.
            var table_brickDim = brickTypesTable.Get(i + 1).Table.Get("dim").Table;

            brickTypes[i] = new BrickType
            {
                dim = ToF3(table_brickDim)
            };
        }

        brickRenderers = new BrickRenderer[brickRendererTable.Length];
        for (int i = 0; i < brickRenderers.Length; i++)
        {
            // The colour is an HTML-style string such as "#ff0000", and HexToColor turns one it
            // cannot parse into white.
            string color = brickRendererTable.Get(i + 1).Table.Get("color").String;
            brickRenderers[i] = new BrickRenderer
            {
                color = HexToColor(color)
            };
        }

        bricks = new Brick[bricksTable.Length];
        for (int i = 0; i < bricksTable.Length; i++)
        {
            var brickTable = bricksTable.Get(i + 1).Table;
            var table_pos = brickTable.Get("pos").Table;
            var table_rot = brickTable.Get("rot").Table;
            // The ids are Lua numbers cast to int, so 2.7 becomes 2.
            int t_id = (int)brickTable.Get("t_id").Number;
            int r_id = (int)brickTable.Get("r_id").Number;

            bricks[i] = new Brick
            {
                t_id = t_id,
                r_id = r_id,
                pos = ToF3(table_pos),
                rot = ToF3(table_rot)
            };
        }
        Debug.Log($"Reading values completed in: {Time.realtimeSinceStartup - stime}");
    }

    float3 ToF3(Table table)
    {
        return new float3((float)table.Get("x").Number, (float)table.Get("y").Number, (float)table.Get("z").Number);
    }

    void Update()
    {
        // F1 rereads the header file so header edits apply without a restart; F2 swaps in a fresh
        // interpreter.
        if (Input.GetKeyDown(KeyCode.F1))
        {
            ReloadHeaders();
            CodeGUI.AddDebugLine("Reloaded headers", false);
        }
        if (Input.GetKeyDown(KeyCode.F2))
        {
            ReloadScript();
            CodeGUI.AddDebugLine("Reloaded script object", false);
        }
    }

    public void Build()
    {
        // Does nothing when no TowerBuilder exists; otherwise it clears the old tower before
        // building the current arrays.
        if (TowerBuilder.e)
        {
            TowerBuilder.e.Clear();
            TowerBuilder.e.Build(brickTypes, brickRenderers, bricks);
        }
    }

    private static Color HexToColor(string hex)
    {
        if (!ColorUtility.TryParseHtmlString(hex, out var color))
        {
            Debug.LogError("Failed parsing color. Returning white.");
            return Color.white;
        }
        return color;
    }

    public void ParseMagicaVoxelFile(string path)
    {
        var cubes = MagicaVoxelParser.ParsePointsFile(path);
        // Finds the lowest cube's y so the model can be moved onto the ground.
        float height = float.PositiveInfinity;
        for (int i = 0; i < cubes.Count; i++)
        {
            float h = cubes[i].position.y;
            if (h < height)
                height = h;
        }

        bricks = new Brick[cubes.Count];
        brickTypes = new BrickType[1];
        var renderers = new List<BrickRenderer>();

        // Voxel imports use one unit-sized brick type, so every brick gets t_id 0.
        brickTypes[0] = new BrickType { dim = new float3(1, 1, 1) };
        List<Color32> uniqueColors = new List<Color32>();
        for (int i = 0; i < cubes.Count; i++)
        {
            Color32 coloru32 = cubes[i].color;
            // idColor defaults to renderers.Count, which equals uniqueColors.Count, so a new
            // colour gets the next index. For example, cubes coloured red, blue, red get r_id 0,
            // 1, 0.
            int idColor = renderers.Count;
            bool found = false;
            for (int j = 0; j < uniqueColors.Count; j++)
            {
                Color32 colorCube = uniqueColors[j];
                // Alpha is ignored, so colours that differ only in alpha share one renderer.
                if (colorCube.r == coloru32.r && colorCube.g == coloru32.g && colorCube.b == coloru32.b)
                {
                    idColor = j;
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                var brickRenderer = new BrickRenderer { color = coloru32 };
                brickRenderer.r_id = idColor;
                renderers.Add(brickRenderer);
                uniqueColors.Add(coloru32);
            }

            bricks[i].pos = cubes[i].position;
            // Shifts every cube by the same amount so the lowest layer lands at y = 0.5, half the
            // unit brick height; a lowest y of 3 maps to 0.5 and 4 maps to 1.5.
            bricks[i].pos.y += -height + 0.5f;
            bricks[i].r_id = idColor;
            bricks[i].t_id = 0;
        }

        brickRenderers = renderers.ToArray();
        DebugLengths();
    }

    void DebugLengths()
    {
        Debug.Log($"Found {brickTypes.Length} types, {brickRenderers.Length} renderers and {bricks.Length} bricks");
    }
}
