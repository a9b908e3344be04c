/*
 * A window with a script text editor, a debug log and buttons to save or load, compile and
 * execute. Compile stores the CompiledCode returned by CodeHandler. RenderParams draws one control
 * for each of its parameters and writes the edited value back into that parameter. Execute injects
 * those values, runs the script and, only when the run returns null, builds and clears the stacked
 * blocks. The script text and debug log are static, so other code can log through AddDebugLine.
 */
using Nothke.ProtoGUI;
using UnityEngine;
using Unity.Mathematics;

public class CodeGUI : WindowGUI
{
    public FileLoaderGUI fileLoader;

    public override string WindowLabel => "Code";

    float width = 500f;
    float height = 600f;
    Vector2 scrollPosition;

    /// <summary>
    /// Static, so it is shared across instances; DomainReload resets it.
    /// </summary>
    public static string text = "";
    static Vector2 debugScrollPosition;
    static string debug;

    [System.NonSerialized] public CompiledCode code;

    void Start()
    {
        windowRect.width = width;
        windowRect.height = height;
        windowRect.x = 800;
    }

    /// <summary>
    /// SubsystemRegistration runs before the first scene loads, so the static text and log start
    /// empty each play session even when domain reload is turned off.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void DomainReload()
    {
        text = "";
        debug = "";
    }

    public static void AddDebugLine(string line, bool isError = false)
    {
        if (isError)
        {
            // Rich-text colour tag; the label renders it as red text.
            line = "<color=red>" + line + "</color>";
        }

        // The first line gets no leading newline; every later line is appended after one.
        if (string.IsNullOrEmpty(debug))
        {
            debug = line;
        }
        else
        {
            debug += "\n" + line;
        }

        // moves scroll to bottom
        debugScrollPosition.y = float.PositiveInfinity;
    }

    protected override void Window()
    {
        scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.MaxHeight(400));
        text = GUILayout.TextArea(text, GUILayout.ExpandHeight(true));
        GUILayout.EndScrollView();

        // Shows the current character count of the script text.
        GUILayout.Label($"Ch {text.Length}");
        debugScrollPosition = GUILayout.BeginScrollView(debugScrollPosition, GUILayout.MaxHeight(100));
        GUILayout.Label(debug);
        GUILayout.EndScrollView();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Save/Load", GUILayout.Width(100)))
        {
            if (fileLoader.Enabled)
                fileLoader.CloseWindow();
            else fileLoader.OpenWindow(withSaveButton: true);
        }

        if (Button("Compile"))
            Compile();

        if (Button("Execute"))
            Execute();

        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Each case assigns the control's returned value back to its parameter, so edits persist into
    /// the next Execute. Parameter types not listed in the switch are not drawn.
    /// </summary>
    public void RenderParams()
    {
        if (code == null)
            return;

        foreach (CodeParam p in code.codeParams)
        {
            switch (p)
            {
                case FloatSliderParam pp: pp.value = Slider(p.label, pp.value, pp.min, pp.max, pp.step); break;
                case IntSliderParam pp: pp.value = Slider(p.label, pp.value, pp.min, pp.max); break;
                case FloatFieldParam pp: pp.value = FloatField(p.label, pp.value); break;
                case IntFieldParam pp: pp.value = IntField(p.label, pp.value); break;
                case ToggleParam pp: pp.value = ToggleButton(p.label, pp.value); break;
            }
        }
    }


    public void Compile()
    {
        // Replaces any previously compiled code with the result for the current text.
        code = CodeHandler.e.CompileScript(text);
    }

    /// <summary>
    /// Returns false when nothing has been compiled or when the run result is non-null; returns
    /// true only after the build step.
    /// </summary>
    public bool Execute()
    {
        if (code == null)
            return false;

        CodeHandler.InjectParameters(code);
        var res = CodeHandler.e.RunScript(code);

        // Any non-null result is treated as a failed run, so Build and ClearBlocks are skipped.
        if (res != null)
        {
            return false;
        }

        // The script's output is built first, then the blocks from StackSpawner are cleared.
        CodeHandler.e.Build();
        StackSpawner.e.ClearBlocks();

        return true;
    }
}
