/*
 * Draws the "Toolbox" window that runs the sandbox. It lets the user pick and tune the thrown
 * object, set throw speed and mode, load, edit and build a tower script, clean up, and adjust wind
 * and physics. Start caches three ECS systems from the default world and the scene's CodeGUI,
 * subscribes to the file loader, waits one frame, then loads and executes "classic_tower". Each
 * Window pass writes slider values straight into static fields (Globals, BodySpawner,
 * DynamiteSpawner) and into the cached systems' fields, so other code picks them up without a
 * reference to this window. codeRunningSuccessful keeps the last Execute result and drives the red
 * error label.
 */
using System.Collections;
using Nothke.ProtoGUI;
using Unity.Entities;
using UnityEngine;

public class StackSpawnerGUI : WindowGUI
{
    StackSpawner _stackSpawner;

    /// <summary>
    /// Looks up the StackSpawner on the same GameObject on first use, and again whenever the cached
    /// reference tests false under Unity's null check.
    /// </summary>
    StackSpawner stackSpawner
    {
        get
        {
            if (!_stackSpawner)
                _stackSpawner = GetComponent<StackSpawner>();

            return _stackSpawner;
        }
    }

    public override string WindowLabel { get { return "Toolbox"; } }

    /// <summary>
    /// Copies of the spawner's block dimensions, taken once in Start.
    /// </summary>
    float blockX;
    float blockY;
    float blockZ;

    bool showTower = true;
    bool showHelp = true;
    bool showWindOptions;
    bool showPhysicsSettings;

    public string[] throwables = new string[] { "Cube", "Dynamite" };

    LaminarWindSystem laminarSys;
    TurbulentWindSystem turbulentSys;
    SetGlobalsSystem setGlobalsSys;

    CodeGUI codeGUI;
    public MagicaVoxelLoaderGUI magicaVoxelLoaderGUI;
    public ResolutionWindow resolutionGUI;

    const int SLIDER_LABEL_W = 60;
    const int SLIDER_NUM_W = 50;

    /// <summary>
    /// Unity runs Start as a coroutine because it returns IEnumerator, which allows the one-frame
    /// wait before the first load.
    /// </summary>
    IEnumerator Start()
    {
        laminarSys = World.DefaultGameObjectInjectionWorld.GetOrCreateSystem<LaminarWindSystem>();
        turbulentSys = World.DefaultGameObjectInjectionWorld.GetOrCreateSystem<TurbulentWindSystem>();
        setGlobalsSys = World.DefaultGameObjectInjectionWorld.GetOrCreateSystem<SetGlobalsSystem>();

        codeGUI = FindObjectOfType<CodeGUI>();

        // These are the baseline widths; Window widens labelWidth and sliderNumberWidth for single
        // sliders and then restores them to these constants.
        windowRect.width = 360;

        labelWidth = SLIDER_LABEL_W;
        sliderNumberWidth = SLIDER_NUM_W;

        blockX = stackSpawner.blockDimensions.x;
        blockY = stackSpawner.blockDimensions.y;
        blockZ = stackSpawner.blockDimensions.z;

        // automatically load "classic" file

        codeGUI.fileLoader.OnAccepted += OnScriptLoaded;

        yield return null; // wait for internal scripts to load and compile

        codeGUI.fileLoader.LoadFile("classic_tower");
        codeRunningSuccessful = codeGUI.Execute();
    }

    void OnDestroy()
    {
        // Detaches the handler attached in Start so the loader no longer calls into this destroyed
        // component.
        codeGUI.fileLoader.OnAccepted -= OnScriptLoaded;
    }

    void OnScriptLoaded()
    {
        // The script is compiled on load, but it only runs on Execute. RefreshHeight follows
        // because the parameter rows drawn by RenderParams depend on the loaded script.
        codeGUI.Compile();
        RefreshHeight();
    }

    bool codeRunningSuccessful = true;

    protected override void Window()
    {
        // The index matches the throwables array: 0 is Cube and 1 is Dynamite. With two columns,
        // both choices sit on one row.
        Globals.selectedThrowable = GUILayout.SelectionGrid(Globals.selectedThrowable, throwables, 2);

        if (Globals.selectedThrowable == 0)
        {
            GUILayout.Label("Wrecking cube");

            Slider("Mass", ref BodySpawner.mass, 0.2f, 100, 0.2f);
            Slider("Size", ref BodySpawner.size, 0.2f, 10, 0.2f);
        }
        else if (Globals.selectedThrowable == 1)
        {
            GUILayout.Label("Dynamite settings");

            // Widened to 80 so power values up to 100000 fit, then reset for the sliders that
            // follow.
            sliderNumberWidth = 80;
            Slider("Power", ref DynamiteSpawner.power, 100, 100000, 0.2f);
            sliderNumberWidth = SLIDER_NUM_W;

            // The button shows the current fuse mode, and clicking it switches to the other one.
            // The fuse-time slider appears only in mode 0.
            if (DynamiteSpawner.fuseMode == 0)
            {
                if (GUILayout.Button("Fuse mode: Time"))
                    DynamiteSpawner.fuseMode = 1;
                Slider("Fuse T", ref DynamiteSpawner.fuseDuration, 0.2f, 10, 0.2f,
                    "The time in seconds it takes for the bomb to explode after being thrown");
            }
            else if (DynamiteSpawner.fuseMode == 1)
            {
                if (Button("Fuse mode: Manual"))
                    DynamiteSpawner.fuseMode = 0;
            }

            if (GUILayout.Button("BOOM"))
                DynamiteSpawner.ExplodeAll();
        }

        if (GUILayout.Button(Globals.onHold ? "Throw on hold" : "Throw on click"))
            Globals.onHold = !Globals.onHold;

        Slider("Throw V", ref Globals.throwableVelocity, 0, 200, 1, "Velocity at which the object is thrown");

        if (Button("Load MagicaVoxel file"))
        {
            if (magicaVoxelLoaderGUI.Enabled)
                magicaVoxelLoaderGUI.CloseWindow();
            else magicaVoxelLoaderGUI.OpenWindow();
        }

        GUILayout.BeginHorizontal();

        if (Button("Load Tower"))
        {
            if (codeGUI.fileLoader.Enabled)
                codeGUI.fileLoader.CloseWindow();
            else codeGUI.fileLoader.OpenWindow();

            codeRunningSuccessful = true; // because loading doesn't run code
        }

        if (GUILayout.Button("Edit", GUILayout.Width(70)))
            codeGUI.Enabled = !codeGUI.Enabled;

        GUILayout.EndHorizontal();

        // A null code means no script is compiled, so there are no parameters to render.
        if (codeGUI.code != null)
        {
            Label("Tower loaded: " + codeGUI.fileLoader.activeFileName);
            codeGUI.RenderParams();
        }
        else
            Label("No tower loaded");

        if (!codeRunningSuccessful)
            Label("<color=red>Script Error! See Edit</color>");

        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();

        if (Button("Clean up", "Clean up thrown items only"))
            BodySpawner.ClearAll();

        if (Button("Clean up everything", "Clean up everything"))
        {
            // Clears the built tower, the spawner's blocks and every thrown body.
            TowerBuilder.e.Clear();
            stackSpawner.ClearBlocks();
            BodySpawner.ClearAll();
        }

        GUILayout.EndVertical();

        if (GUILayout.Button("Build!", GUILayout.Height(50)))
        {
            // The builder is cleared before Execute so the script builds into an empty tower.
            // Thrown bodies are removed afterwards, and the Execute result decides whether the
            // error label shows.
            TowerBuilder.e.Clear();
            codeRunningSuccessful = codeGUI.Execute();
            BodySpawner.ClearAll();
        }

        GUILayout.EndHorizontal();

        Foldout("Wind", ref showWindOptions);

        if (showWindOptions)
        {
            GUILayout.Label("Laminar");
            Slider("Gain", ref laminarSys.gain, 0, 2, 0.1f);
            Slider("Azimuth", ref laminarSys.azimuth, 0, 360, 1);

            GUILayout.Label("Turbulent");
            Slider("Gain", ref turbulentSys.gain, 0, 10, 0.05f);
            Slider("Freq.", ref turbulentSys.frequency, 0.01f, 2, 0.01f);
        }

        Foldout("Physics settings", ref showPhysicsSettings);

        if (showPhysicsSettings)
        {
            Slider("Gravity", ref Globals.gravity, -20, 20, 0.1f);
            // Set to 120 for the long "Speed of sound" label, then 80 for the rest of this
            // section, and reset to SLIDER_LABEL_W below.
            labelWidth = 120;
            Slider("Speed of sound", ref Globals.speedOfSound, 10, 1000, 1.0f, "Only affects explosion shockwave speed at the moment");
            labelWidth = 80;

            Slider("Substeps", ref Globals.substepCount, 4, 100, tooltip: "Increasing the substep count makes big stacks more stable, but reduces performance");

            if (Button(Globals.realTimeStep ? "Step: Real Time" : "Step: Variable Time",
                "Real Time setting guarantees that simulation will run at real time, but precision is greatly reduced " +
                "if the fps is low. Variable timestep on the other hand slows down time to wait for the calculations to finish."))
                Globals.realTimeStep = !Globals.realTimeStep;

            Slider("Timescale", ref Globals.timeStepMult, 0.1f, 5, 0.1f);

            labelWidth = SLIDER_LABEL_W;

            // Runs SetGlobalsSystem once by hand during the GUI pass, and only while this section
            // is open.
            setGlobalsSys.Update();
        }

        Foldout("Keys", ref showHelp);

        if (showHelp)
        {
            GUILayout.Label("LMB to throw stuff");
            GUILayout.Label("WASD to fly, hold RMB to look,");
            GUILayout.Label("Scroll to set fly speed, ~ to hide UI");
            GUILayout.Label("+/- to zoom in/out");
        }

        if (Button("Settings"))
        {
            // Toggles the resolution window on or off.
            resolutionGUI.Enabled = !resolutionGUI.Enabled;
        }
    }
}
