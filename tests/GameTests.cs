/*
 * Drives the game in-process through one shared World. Game.Start copies the data folders to a
 * temp directory, builds the scene once, runs two frames and keeps the startup log and code-pane
 * text. Tests then send text commands through ConsolePlayer.Command and read back ECS components,
 * GUI dumps and the log. Parallel runs are disabled because every test shares the world, the
 * statics and the current directory. For the same reason, several tests put back the settings they
 * change before they end. GameRuleTests call the parsing and rule helpers directly and never start
 * the game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nothke.ProtoGUI;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Physics;
using Unity.Physics.Systems;
using Unity.Rendering;
using Unity.Transforms;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game keeps one World a process, as in Unity: the scene is built once, in a copy of the data folders.</summary>
static class Game
{
    /// <summary>
    /// Filled once, right after the first build. StartLoadsAndExecutesTheClassicTower can therefore
    /// check startup output even when other tests have already run.
    /// </summary>
    public static string StartLog, StartPane;
    /// <summary>
    /// Set before the build starts, so every later Start call returns at once.
    /// </summary>
    static bool built;

    public static void Start()
    {
        if (built) return;
        built = true;
        // Walks up from the test binary folder until it finds one holding 001_part/Lib. If no
        // ancestor has it, GetDirectoryName ends at null and Path.Combine throws.
        var source = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(source, "001_part", "Lib"))) source = Path.GetDirectoryName(source);
        // Only the files at the top of Lib, Towers and MagicaVoxel are copied, not their
        // subfolders, so files the tests save land in the temp copy.
        var dir = Directory.CreateTempSubdirectory("game").FullName;
        foreach (var folder in new[] { "Lib", "Towers", "MagicaVoxel" })
        {
            Directory.CreateDirectory(Path.Combine(dir, folder));
            foreach (var f in Directory.GetFiles(Path.Combine(source, "001_part", folder)))
                File.Copy(f, Path.Combine(dir, folder, Path.GetFileName(f)));
        }
        // Set before Scene.Build, so relative paths such as Towers/saved.lua resolve inside the
        // copy, both during the build and in later tests.
        Environment.CurrentDirectory = dir;
        Scene.Build();
        // The two startup frames run the startup tower before the log and the pane are captured.
        Play("frames 2");
        StartLog = string.Join("\n", UnityEngine.Debug.Lines);
        StartPane = Pane();
    }

    /// <summary>
    /// Runs the commands in order against one StringWriter and returns everything written. Commands
    /// such as gui and log produce the text the tests check, while frames n advances the game.
    /// </summary>
    public static string Play(params string[] commands)
    {
        var output = new StringWriter();
        foreach (var c in commands) ConsolePlayer.Command(c, output);
        return output.ToString();
    }

    public static EntityManager Manager => World.DefaultGameObjectInjectionWorld.EntityManager;
    /// <summary>
    /// Returns the entities that have a T component in the default world.
    /// </summary>
    public static List<Entity> With<T>() => Manager.Query(new[] { typeof(T) });
    public static T Get<T>(Entity e) where T : struct, IComponentData => Manager.GetComponentData<T>(e);
    /// <summary>
    /// GetOrCreateSystem adds the system to the world if it is missing. This lets
    /// SystemsACallerCreatesRun update systems directly.
    /// </summary>
    public static T GetSystem<T>() where T : ComponentSystemBase => World.DefaultGameObjectInjectionWorld.GetOrCreateSystem<T>();
    /// <summary>
    /// Reads CodeGUI's private static debug field by reflection. If the field is renamed, GetField
    /// returns null and this line throws NullReferenceException.
    /// </summary>
    public static string Pane() => (string)typeof(CodeGUI).GetField("debug", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);

    /// <summary>Bricks that TowerBuilder made: their materials are copies, not the scene's own.</summary>
    public static List<Entity> TowerBricks()
    {
        // Keeps entities with NonUniformScale and a RenderMesh whose material is neither of the
        // spawner's two materials and is named Brick.
        var stack = UnityEngine.Object.FindObjectOfType<StackSpawner>();
        return With<NonUniformScale>().Where(e => Manager.HasComponent<RenderMesh>(e)
            && Manager.GetSharedComponentData<RenderMesh>(e).material is var m && m != stack.material && m != stack.material2 && m.name == "Brick").ToList();
    }

    public static List<Entity> StackBlocks()
    {
        var stack = UnityEngine.Object.FindObjectOfType<StackSpawner>();
        // Stack blocks are the entities whose material is one of StackSpawner's two materials.
        return With<NonUniformScale>().Where(e => Manager.GetSharedComponentData<RenderMesh>(e).material is var m && (m == stack.material || m == stack.material2)).ToList();
    }

    /// <summary>
    /// Opens the load dialog and waits two frames for it, then selects the named file, loads it and
    /// runs one frame.
    /// </summary>
    public static void LoadTower(string name) => Play("click Load Tower", "frames 2", $"click Save/Load: {name}", "click Save/Load: Load", "frames 1");
}

public class GameTests
{
    /// <summary>
    /// xUnit makes a new instance for every test, so Start runs each time but builds only once. The
    /// extra frame and the log command run before every test, and their output is discarded.
    /// </summary>
    public GameTests()
    {
        Game.Start();
        Game.Play("frames 1", "log");
    }

    [Fact]
    public void StartLoadsAndExecutesTheClassicTower()
    {
        Assert.Contains("Found 1 types, 2 renderers and 240 bricks", Game.StartLog);
        Assert.Equal("Success! Spawned 240 bricks", Game.StartPane);
    }

    [Fact]
    public void ParametersAreInjectedAndTheTowerBuilt()
    {
        Game.LoadTower("classic_tower");
        // Clicking Two colours flips the toggle, and the test then expects two_colours =false in
        // the script.
        Game.Play("set Width 2", "set Height 3", "set Length 1.5", "frames 1", "click Two colours", "click Build!", "frames 1");
        // Each injected line keeps its prefix up to the equals sign and puts the value straight
        // after it, so the text reads width =2, not width = 2.
        Assert.Contains("width =2\nheight =3\nlength =1.5\ntwo_colours =false", UnityEngine.Object.FindObjectOfType<CodeGUI>().code.script);

        var bricks = Game.TowerBricks();
        // Four walls, each 2 bricks wide and 3 rows high, give 2 × 3 × 4 = 24 bricks.
        Assert.Equal(2 * 3 * 4, bricks.Count);
        // The Length parameter, 1.5, becomes the x scale of every brick.
        Assert.All(bricks, b => Assert.Equal(new float3(1.5f, 1, 1), Game.Get<NonUniformScale>(b).Value));
        ColorUtility.TryParseHtmlString("#B03A2E", out var red);
        Assert.All(bricks, b => Assert.Equal(red, Game.Manager.GetSharedComponentData<RenderMesh>(b).material.color));
        // The lowest brick's centre sits at 0.5, so a one-unit brick rests on y = 0.
        Assert.Equal(0.5f, bricks.Min(b => Game.Get<Translation>(b).Value.y));
        // The +x wall (extent 1.5 * 2 / 2) is turned 90 degrees about y.
        var east = bricks.Where(b => Math.Abs(Game.Get<Translation>(b).Value.x - 1.5f) < 1e-4).ToList();
        // The east wall holds 2 bricks in each of 3 rows, 6 in all.
        Assert.Equal(6, east.Count);
        var q = Game.Get<Rotation>(east[0]).Value.value;
        // A 90-degree turn about y is the quaternion (0, sin 45°, 0, cos 45°), so both y and w are
        // √0.5 ≈ 0.7071.
        Assert.Equal(Math.Sqrt(0.5), q.y, 4);
        Assert.Equal(Math.Sqrt(0.5), q.w, 4);
    }

    [Fact]
    public void LuaErrorsAndBadParameterLinesShowRedInTheCodePane()
    {
        var code = UnityEngine.Object.FindObjectOfType<CodeGUI>();
        // The code pane is switched on here and switched off again at the end of the test.
        code.Enabled = true;
        // The value abc on the left of :: fails to parse for int_slider. Compile then leaves code
        // null and writes the error in red as the last pane text.
        Game.Play("frames 1", "type Code: n = abc :: int_slider(\"N\", 0, 5)", "frames 1", "click Code: Compile", "frames 1");
        Assert.Null(code.code);
        Assert.EndsWith("<color=red>Error: The input string 'abc' was not in a correct format.</color>", Game.Pane());
        // With no compiled code, Build! reports a script error in the GUI.
        Assert.Contains("Script Error! See Edit", Game.Play("click Build!", "frames 2", "gui"));

        // The typed \n becomes a line break in the editor; the saved-file check in
        // SaveWritesTheEditorAndLoadFillsItAndCompiles shows this.
        Game.Play("type Code: print(\"hello \" .. 6 * 7)\\nerror(\"boom\")", "frames 1", "click Code: Compile", "click Code: Execute", "frames 1");
        var pane = Game.Pane().Split('\n');
        // The print output comes second to last: "hello " .. 6 * 7 concatenates to hello 42. The
        // error raised by error("boom") follows as the last line, in red.
        Assert.Equal("hello 42", pane[^2]);
        Assert.Matches("^<color=red>Error: .*boom</color>$", pane[^1]);

        // F1 and F2 each append one reload line to the pane, headers first.
        Game.Play("key F1", "key F2", "frames 1");
        Assert.EndsWith("Reloaded headers\nReloaded script object", Game.Pane());
        code.Enabled = false;
    }

    [Fact]
    public void SaveWritesTheEditorAndLoadFillsItAndCompiles()
    {
        var code = UnityEngine.Object.FindObjectOfType<CodeGUI>();
        code.Enabled = true;
        Game.Play("frames 1", "type Code: k = 3 :: int_field(\"Count\")\\nadd_type(1, 1, 1)", "click Code: Save/Load", "frames 1",
            "type Save/Load: saved", "click Save/Load: Save", "frames 1");
        Assert.Equal("k = 3 :: int_field(\"Count\")\nadd_type(1, 1, 1)", File.ReadAllText("Towers/saved.lua"));

        Game.Play("click Code: Save/Load", "frames 1", "type Save/Load: nope", "click Save/Load: Load", "frames 1");
        // A file name that does not exist gives a red File doesn't exist line instead of loading.
        Assert.EndsWith("<color=red>File doesn't exist</color>", Game.Pane());

        // The editor is emptied first, so the StartsWith check shows that Load refilled it.
        CodeGUI.text = "";
        Game.Play("type Save/Load: saved", "click Save/Load: Load", "frames 1");
        Assert.StartsWith("k = 3", CodeGUI.text);
        // Loading also compiles, which yields one IntFieldParam from the k line.
        Assert.IsType<IntFieldParam>(Assert.Single(code.code.codeParams));
        code.Enabled = false;
    }

    [Fact]
    public void MagicaVoxelFileIsParsedSharedColoursAndBuiltOnTheGround()
    {
        Game.LoadTower("classic_tower");
        // The first load types the file name steps and loads it without looking at its stats.
        Game.Play("click Build!", "frames 1", "click Load MagicaVoxel file", "frames 1", "type Load Magica Voxel File: steps", "click Load Magica Voxel File: Load", "frames 1");
        Assert.Equal(6, Game.TowerBricks().Count);

        // Key R adds stack blocks. Clicking steps in the file list shows the file's stats before
        // it is loaded.
        Game.Play("key R", "frames 1", "click Load MagicaVoxel file", "frames 1", "click steps", "frames 1");
        Assert.Contains("Bricks in file: 6, unique colors 2", Game.Play("frames 1", "gui"));
        Game.Play("click Load Magica Voxel File: Load", "frames 1");

        var bricks = Game.TowerBricks();
        Assert.Equal(6, bricks.Count);
        // Building from the file removes the stack blocks that key R added.
        Assert.Empty(Game.StackBlocks());
        // The file's two unique colours give two shared materials among the six bricks.
        Assert.Equal(2, bricks.Select(b => Game.Manager.GetSharedComponentData<RenderMesh>(b).material).Distinct().Count());
        // The brick centres sit at 0.5, 1.5 and 2.5: three unit-high layers resting on the ground.
        Assert.Equal(new[] { 0.5f, 1.5f, 2.5f }, bricks.Select(b => Game.Get<Translation>(b).Value.y).Distinct().OrderBy(y => y));

        Game.Play("click Load MagicaVoxel file", "frames 1", "type Load Magica Voxel File: nope", "click Load Magica Voxel File: Load", "frames 1");
        Assert.EndsWith("<color=red>File doesn't exist</color>", Game.Pane());
        Game.Play("click Load MagicaVoxel file", "frames 1");
    }

    [Fact]
    public void KeyRSpawnsFourStaggeredWallsThatATowerBuildClears()
    {
        Game.Play("key R", "frames 1");
        var blocks = Game.StackBlocks();
        // Key R spawns 4 × 6 × 50 = 1200 blocks.
        Assert.Equal(4 * 6 * 50, blocks.Count);
        // The front wall is the one whose blocks sit at z = 6.
        var front = blocks.Select(b => Game.Get<Translation>(b).Value).Where(p => p.z == 6).ToList();
        // The bottom row starts at x = −4.5 and the row above at −5.5, so neighbouring rows are
        // offset by one unit.
        Assert.Equal(-4.5f, front.Where(p => p.y == 0.5f).Min(p => p.x));
        Assert.Equal(-5.5f, front.Where(p => p.y == 1.5f).Min(p => p.x));

        Game.LoadTower("classic_tower");
        Game.Play("click Build!", "frames 1");
        Assert.Empty(Game.StackBlocks());
    }

    [Fact]
    public void ACubeLeavesTheCameraAlongTheMouseRayUnlessTheMouseIsOverAWindow()
    {
        // Clean up first removes earlier thrown items, so the new cube is the only entry in
        // BodySpawner.entities.
        Game.Play("click Clean up", "click Cube", "set Mass 2", "set Size 0.6", "frames 1", "mouse 1400 200", "lmb 1", "frames 1");
        var cube = Assert.Single(BodySpawner.entities);
        var camera = Camera.main.transform.position;
        var p = Game.Get<Translation>(cube).Value;
        var v = Game.Get<PhysicsVelocity>(cube).Linear;
        Assert.Equal(100, math.length(v), 3);
        // The cross product of the camera-to-cube direction with the velocity is near zero, which
        // means the cube flies along the ray from the camera.
        Assert.Equal(0, math.length(math.cross(math.normalize(p - (float3)camera), v)), 2);
        Assert.True(p.x > camera.x && p.y < camera.y);
        // Mass 2 gives an inverse mass of 1 / 2 = 0.5.
        Assert.Equal(0.5f, Game.Get<PhysicsMass>(cube).InverseMass);
        Assert.Equal(0.6f, Game.Get<Scale>(cube).Value, 5);

        // This mouse position lies over a GUI window, so the click spawns nothing and the list
        // still holds only the first cube.
        Game.Play("mouse 100 1000", "lmb 1", "frames 1");
        Assert.Single(BodySpawner.entities);
        // Puts mass and size back for later tests.
        Game.Play("set Mass 1", "set Size 1", "frames 1");
    }

    [Fact]
    public void DynamiteFusesExplodesPushesAndIsRemoved()
    {
        // With Fuse T at 0.2, the placed stick explodes on its own within the 20 frames that
        // follow.
        Game.Play("key R", "frames 1", "click Clean up", "click Dynamite", "frames 1", "set Fuse T 0.2", "frames 1", "mouse 1400 540", "lmb 1", "frames 1");
        var stick = Assert.Single(BodySpawner.entities);
        Assert.True(Game.Manager.HasComponent<Fuse>(stick));
        Game.Play("frames 20");
        // The stick entity is gone and one Explosion entity has taken its place.
        Assert.False(Game.Manager.Exists(stick));
        var explosion = Game.Get<Explosion>(Assert.Single(Game.With<Explosion>()));
        Assert.Equal(10000, explosion.power);
        Assert.Contains("[particles] Sparks emitted 30 at " + (Vector3)explosion.explosionPoint, string.Join("\n", UnityEngine.Debug.Lines));
        var pushed = Game.StackBlocks().Where(b => math.lengthsq(Game.Get<PhysicsVelocity>(b).Linear) > 0).ToList();
        Assert.NotEmpty(pushed);
        // A positive dot product between each pushed block's velocity and its offset from the
        // explosion point means the block moves away from the blast.
        Assert.All(pushed, b => Assert.True(math.dot(Game.Get<PhysicsVelocity>(b).Linear, Game.Get<Translation>(b).Value - explosion.explosionPoint) > 0));
        // After 600 more frames the Explosion entity has been removed.
        Game.Play("frames 600");
        Assert.Empty(Game.With<Explosion>());

        // Clicking the button labelled Fuse mode: Time switches mode. The next stick then waits
        // for BOOM, after which one Explosion exists and no Dynamite remains.
        Game.Play("click Fuse mode: Time", "frames 1", "lmb 1", "frames 2", "click BOOM", "frames 2");
        Assert.Single(Game.With<Explosion>());
        Assert.Empty(Game.With<Dynamite>());
        // Switches back through the Manual label and reselects Cube. The 601 frames let the second
        // explosion expire.
        Game.Play("click Fuse mode: Manual", "click Cube", "frames 601");
    }

    [Fact]
    public void CleanUpRemovesThrownItemsAndCleanUpEverythingAllBlocks()
    {
        // Two left clicks throw two cubes.
        Game.Play("key R", "click Clean up", "frames 1", "click Cube", "mouse 1400 540", "lmb 2", "frames 2");
        Assert.Equal(2, BodySpawner.entities.Count);
        // Clean up removes thrown items only; the stack blocks stay.
        Game.Play("click Clean up", "frames 1");
        Assert.Empty(BodySpawner.entities);
        Assert.NotEmpty(Game.StackBlocks());
        // Clean up everything also removes stack blocks and tower bricks, along with the cube
        // thrown just before.
        Game.Play("lmb 1", "frames 1", "click Clean up everything", "frames 1");
        Assert.Empty(BodySpawner.entities);
        Assert.Empty(Game.StackBlocks());
        Assert.Empty(Game.TowerBricks());
    }

    [Fact]
    public void LaminarAndTurbulentWindChangeVelocities()
    {
        Game.LoadTower("classic_tower");
        // The Toolbox gain of 0.5 at azimuth 90 gives a velocity of 0.5 along +z and none along x,
        // so azimuth 90 points along z.
        Game.Play("click Build!", "click Wind", "frames 1", "set Toolbox: Gain 0.5", "set Azimuth 90", "frames 2");
        var brick = Game.TowerBricks()[0];
        var v = Game.Get<PhysicsVelocity>(brick).Linear;
        Assert.Equal(0.5f, v.z, 4);
        Assert.Equal(0, v.x, 4);

        var p = Game.Get<Translation>(brick).Value;
        // The laminar gain is zeroed first, so the next velocity change comes from the turbulent
        // wind alone.
        Game.Play("set Toolbox: Gain 0", "frames 2");
        v = Game.Get<PhysicsVelocity>(brick).Linear;
        Game.Play("set Wind: Gain 2", "set Wind: Frequency 0.3", "frames 2");
        var d = Game.Get<PhysicsVelocity>(brick).Linear - v;
        // The change equals the noise at position × frequency (p × 0.3), scaled by the gain of 2.
        // The same value is added on all three axes.
        Assert.Equal(noise.cnoise(p * 0.3f) * 2, d.x, 4);
        Assert.NotEqual(0, d.x);
        Assert.Equal(d.x, d.y);
        Assert.Equal(d.x, d.z);
        // Turns the turbulent gain off and closes the Wind window.
        Game.Play("set Wind: Gain 0", "click Wind", "frames 1");
    }

    [Fact]
    public void PhysicsSettingsReachTheStepAndTheirSystems()
    {
        // Substeps ends up as the step's SolverIterationCount. Clicking the button labelled Step:
        // Variable Time sets isRealTimeStep.
        Game.Play("click Physics settings", "frames 1", "set Gravity -3", "set Substeps 8", "set Speed of sound 500", "set Timescale 2", "click Step: Variable Time", "frames 2");
        var step = Game.Get<PhysicsStep>(Assert.Single(Game.With<PhysicsStep>()));
        Assert.Equal(new float3(0, -3, 0), step.Gravity);
        Assert.Equal(8, step.SolverIterationCount);
        Assert.Equal(500, Globals.speedOfSound);
        var pre = Game.GetSystem<PrePhysicsSetDeltaTimeSystem>();
        Assert.Equal(2, pre.timeScale);
        Assert.True(pre.isRealTimeStep);
        // Puts back the defaults and closes the settings window, so later tests see normal
        // physics.
        Game.Play("set Gravity -9.8", "set Substeps 4", "set Speed of sound 343", "set Timescale 1", "click Step: Real Time", "frames 1", "click Physics settings", "frames 1");
    }

    [Fact]
    public void DeltaTimeSystemsSetThePhysicsStepAndPutItBack()
    {
        var pre = Game.GetSystem<PrePhysicsSetDeltaTimeSystem>();
        var post = Game.GetSystem<PostPhysicsResetDeltaTimeSystem>();
        (pre.timeScale, pre.isRealTimeStep, UnityEngine.Time.fixedDeltaTime) = (2, false, 0.02f);
        pre.Update();
        // Fixed mode multiplies the fixed step by the time scale: 0.02 × 2 = 0.04.
        Assert.Equal(0.04f, UnityEngine.Time.fixedDeltaTime, 6);
        post.Update();
        // The post system puts back the value the pre system replaced, so the two have to run as a
        // pair, pre first.
        Assert.Equal(0.02f, UnityEngine.Time.fixedDeltaTime);

        pre.isRealTimeStep = true;
        pre.Update();
        // In real-time mode the frame's deltaTime, not the fixed step, is scaled by 2.
        Assert.Equal(UnityEngine.Time.deltaTime * 2, UnityEngine.Time.fixedDeltaTime, 6);
        // Restores the step; the line after it resets the pre system's fields for later tests.
        post.Update();
        (pre.timeScale, pre.isRealTimeStep) = (1, false);
    }

    [Fact]
    public void PlayerMovesJumpsLooksAndHasNoInertia()
    {
        var player = Assert.Single(Game.With<Player>());
        // Velocity and look angle are zeroed so the checks start from known values.
        Game.Manager.SetComponentData(player, new PhysicsVelocity());
        Game.Manager.SetComponentData(player, new LookAngle());
        Game.Play("axis Vertical 1 3", "frames 3");
        // Three frames of forward input give a speed of exactly 1 along +z, with no build-up
        // across frames.
        Assert.Equal(new float3(0, 0, 1), Game.Get<PhysicsVelocity>(player).Linear);
        Game.Play("key Space", "axis Mouse X 1 2", "frames 2");
        // Space sets the vertical speed to 6.
        Assert.Equal(6, Game.Get<PhysicsVelocity>(player).Linear.y);
        // Two frames of Mouse X at 1 turn the look angle by 2 × 5 / 60 ≈ 0.1667.
        Assert.Equal(2 * 5 / 60f, Game.Get<LookAngle>(player).value.x, 5);
        // A zero inverse inertia means collisions cannot spin the player body.
        Assert.Equal(new float3(0), Game.Get<PhysicsMass>(player).InverseInertia);
        var camera = Camera.main.transform;
        // The camera follows the player, 0.8 above its position.
        Assert.Equal(Game.Get<Translation>(player).Value + new float3(0, 0.8f, 0), (float3)camera.position);
        // The camera's up has no x part and its forward points toward +x, so the earlier Mouse X
        // input yawed it without tilting it sideways.
        Assert.True(((float3)(camera.rotation * Vector3.up)).x == 0 && math.forward(camera.rotation).x > 0);
    }

    [Fact]
    public void HidePauseResumeAndQuit()
    {
        // The first BackQuote hides the toolbox and the second shows it again.
        Assert.DoesNotContain("[Toolbox]", Game.Play("key BackQuote", "frames 1", "gui"));
        Assert.Contains("[Toolbox]", Game.Play("key BackQuote", "frames 1", "gui"));

        // Escape shows the quit prompt in place of the toolbox and disables the physics step,
        // laminar wind and fuse systems.
        var gui = Game.Play("key Escape", "frames 1", "gui");
        Assert.StartsWith("Quit?\nEnter - Quit", gui);
        Assert.DoesNotContain("[Toolbox]", gui);
        Assert.False(Game.GetSystem<StepPhysicsWorld>().Enabled || Game.GetSystem<LaminarWindSystem>().Enabled || Game.GetSystem<RunFuseSystem>().Enabled);
        // Enter at the prompt requests quit. The flag is cleared so later tests are not affected.
        Game.Play("key Return", "frames 1");
        Assert.True(Application.quitRequested);
        Application.quitRequested = false;

        // A second Escape resumes, bringing back the toolbox and the systems.
        Assert.Contains("[Toolbox]", Game.Play("key Escape", "frames 1", "gui"));
        Assert.True(Game.GetSystem<StepPhysicsWorld>().Enabled && Game.GetSystem<TurbulentWindSystem>().Enabled);
    }

    [Fact]
    public void ResolutionAppliesAndRevertsUnlessAccepted()
    {
        // Apply switches to 1280 wide at once and starts a 10-second revert countdown. Without
        // Accept, 640 frames later the width is back to 1920.
        Game.Play("click Settings", "frames 1", "click 1280 x 720 @ 60Hz", "frames 1", "click Apply", "frames 1");
        Assert.Equal(1280, Screen.width);
        Assert.Contains("Revert in 10s", Game.Play("frames 1", "gui"));
        Game.Play("frames 640");
        Assert.Equal(1920, Screen.width);

        // Accept Changes keeps 1280 after the countdown has run out.
        Game.Play("click Apply", "frames 1", "click Accept Changes", "frames 640");
        Assert.Equal(1280, Screen.width);
        Game.Play("click 1920 x 1080 @ 60Hz", "frames 1", "click Fullscreen", "frames 1", "click Apply", "frames 641");
        Assert.True(Screen.fullScreen);
        // Turns fullscreen off, accepts and closes Settings, leaving 1920 wide again.
        Game.Play("click Fullscreen", "frames 1", "click Apply", "frames 1", "click Accept Changes", "click Settings", "frames 1");
        Assert.Equal(1920, Screen.width);
    }

    [Fact]
    public void ScrollChangesTheTimeScaleAndTheLabel()
    {
        // Two frames of scrolling down take the time scale from 1 to 0.8, and the fixed step
        // follows as 0.8 × 0.02 = 0.016.
        Game.Play("axis Mouse ScrollWheel -1 2", "frames 2");
        Assert.Equal(0.8f, UnityEngine.Time.timeScale, 5);
        Assert.Equal(0.016f, UnityEngine.Time.fixedDeltaTime, 5);
        Assert.Contains("(text) Time Scale : 0.8", Game.Play("gui"));
        // Five frames of scrolling up bring the time scale back to exactly 1.
        Game.Play("axis Mouse ScrollWheel 1 5", "frames 5");
        Assert.Equal(1f, UnityEngine.Time.timeScale, 5);
    }

    [Fact]
    public void JointTestJoinsTwoBoxesAndKeyABuildsAMeshCollider()
    {
        // The scene holds one joint whose two bodies both exist, with body A's anchor 0.5 below
        // its centre.
        var joint = Game.Get<PhysicsJoint>(Assert.Single(Game.With<PhysicsJoint>()));
        Assert.True(Game.Manager.Exists(joint.EntityA) && Game.Manager.Exists(joint.EntityB));
        Assert.Equal(new float3(0, -0.5f, 0), joint.JointData.Value.PositionAinA);
        // Key A logs only the word Mesh.
        Assert.Equal("Mesh", Game.Play("key A", "frames 1", "log").Trim());
    }

    [Fact]
    public void SystemsACallerCreatesRun()
    {
        var player = Assert.Single(Game.With<Player>());
        // Updating a system fetched through GetSystem moves the camera to the player at once,
        // without running a frame.
        Game.GetSystem<AttachCamera>().Update();
        Assert.Equal(Game.Get<Translation>(player).Value + new float3(0, 0.8f, 0), (float3)Camera.main.transform.position);

        // The axis is set directly in Input.axes and cleared right after the update, so later
        // frames do not read it.
        UnityEngine.Input.axes["Mouse Y"] = 1;
        var before = Game.Get<LookAngle>(player).value.y;
        Game.GetSystem<PlayerLookSystem2>().Update();
        UnityEngine.Input.axes.Clear();
        Assert.True(Game.Get<LookAngle>(player).value.y > before);

        var e = Game.Manager.CreateEntity(typeof(Explosion));
        Game.Manager.SetComponentData(e, new Explosion { power = 7 });
        Game.GetSystem<DebugShockwaveSystem>().Update();
        // The shockwave system copies the Explosion it finds into its static field.
        Assert.Equal(7, DebugShockwaveSystem.explosion.power);
        Game.Manager.DestroyEntity(e);
        // CollisionSounds.e is null for one update of the sounds system and then restored.
        var sounds = CollisionSounds.e;
        CollisionSounds.e = null;
        Game.GetSystem<CollisionSoundsSystem>().Update();
        CollisionSounds.e = sounds;
        foreach (var s in new ComponentSystemBase[] { Game.GetSystem<CollisionSoundsSystem>(), Game.GetSystem<CollisionEventListSystem>(), Game.GetSystem<CollisionEventTestSystem>(), Game.GetSystem<CollisionEventWithCallbackTestSystem>() })
            s.Update();
        // After these updates and a frame, nothing containing Collisions is logged.
        Assert.DoesNotContain("Collisions", Game.Play("frames 1", "log"));
    }
}

/// <summary>
/// Checks parsing and rule helpers without starting the game.
/// </summary>
public class GameRuleTests
{
    [Fact]
    public void ParameterLinesParseEachTypeAndRejectUnknownOnes()
    {
        // The value comes from the text left of ::, the label and range from the call. When no
        // step is given, it defaults to 0.1.
        var f = Assert.IsType<FloatSliderParam>(CodeParam.GetParamFromLine("0.5", "float_slider(\"Size\", 0, 2)"));
        Assert.Equal(("Size", 0.5f, 0f, 2f, 0.1f), (f.label, f.value, f.min, f.max, f.step));
        Assert.Equal(0.25f, ((FloatSliderParam)CodeParam.GetParamFromLine("1", "float_slider(\"S\", 0, 2, 0.25)")).step);
        // A toggle's value is normalised to lower case, so False becomes false.
        Assert.Equal("false", CodeParam.GetParamFromLine("False", "toggle(\"On\")").Value);
        Assert.Equal("7", CodeParam.GetParamFromLine("7", "int_field(\"N\")").Value);
        // An unknown parameter function makes GetParamFromLine throw NullReferenceException.
        Assert.Throws<NullReferenceException>(() => CodeParam.GetParamFromLine("1", "slider(\"X\")"));
    }

    [Fact]
    public void InjectionKeepsThePrefixAndReplacesTheRestOfTheLine()
    {
        var p = new IntSliderParam { value = 7, valueLine = 1, valueIndex = 3 };
        var code = new CompiledCode { script = "a\nn = 5 -- old\nb", codeParams = new List<CodeParam> { p } };
        CodeHandler.InjectParameters(code);
        Assert.Equal("a\nn =7\nb", code.script);
    }

    [Fact]
    public void FuseExpiresOnlyAfterItsDuration()
    {
        // Placed at time 1 with a duration of 2, the fuse expires only once the time passes 3. At
        // exactly 3 it has not yet expired.
        var fuse = new Fuse { timePlaced = 1, fuseDuration = 2 };
        Assert.False(fuse.FuseHasExpired(3));
        Assert.True(fuse.FuseHasExpired(3.01f));
    }

    [Fact]
    public void VoxelParserSkipsTheHeaderAndLinesOfAnotherShapeAndSwapsYAndZ()
    {
        var path = Path.GetTempFileName();
        // Everything up to end_header is skipped, and so are the three-field line and the empty
        // one. Only 1 2 3 10 20 30 becomes a cube: position (1, 3, 2) with y and z swapped, colour
        // 10, 20, 30 and alpha 0.
        File.WriteAllLines(path, new[] { "ply", "1 2 3 4 5 6", "end_header", "1 2 3 10 20 30", "1 2 3", "" });
        var cube = Assert.Single(MagicaVoxelParser.ParsePointsFile(path));
        Assert.Equal(new float3(1, 3, 2), cube.position);
        Assert.Equal((10, 20, 30, 0), (cube.color.r, cube.color.g, cube.color.b, cube.color.a));
    }
}
