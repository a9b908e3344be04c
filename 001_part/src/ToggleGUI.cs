using UnityEngine;
using Nothke.ProtoGUI;
using Unity.Physics.Systems;

public class ToggleGUI : MonoBehaviour
{

    bool quitActive;

    float originalTimeStepMult;

    SetGlobalsSystem setGlobalsSys;
    StepPhysicsWorld StepPhysicsWorld;

    void Start()
    {
        setGlobalsSys = Unity.Entities.World.DefaultGameObjectInjectionWorld.GetOrCreateSystem<SetGlobalsSystem>();
        StepPhysicsWorld = Unity.Entities.World.DefaultGameObjectInjectionWorld.GetExistingSystem<StepPhysicsWorld>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.BackQuote))
            GameWindow.HideAll(!GameWindow.areAllHidden);

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The first Escape hides all windows and pauses physics. The second Escape shows all
            // windows again, whatever their state was before.
            if (quitActive ==  false)
            {
                GameWindow.HideAll(true);
                originalTimeStepMult = Globals.timeStepMult;
                Globals.PausePhysics(true);
                quitActive = true;
            }
            else
            {
                GameWindow.HideAll(false);
                Globals.PausePhysics(false);
                quitActive = false;
            }
        }

        // Enter quits only while the quit prompt is showing.
        if (quitActive && (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return)))
        {
            Application.Quit();
        }
    }

    const string QUIT_TEXT = "Quit?\nEnter - Quit\nEscape - Return";

    /// <summary>
    /// The prompt is a centred 200x120 box drawn twice: a black copy offset by one pixel as a
    /// shadow, then the label in its own colour.
    /// </summary>
    void OnGUI()
    {
        if (quitActive)
        {
            // Screen.width / 2 is integer division before the float conversion, e.g. 1920 wide
            // gives x = 860.
            float x = Screen.width / 2 - 100;
            float y = Screen.height / 2 - 60;

            GUI.skin = WindowGUI.skin;

            GUIStyle style = GUI.skin.GetStyle("Label");

            // The skin's Label style is shared, so alignment and colour are saved here and put
            // back after drawing. Otherwise every later label would change too.
            TextAnchor ta = style.alignment;
            Color c = style.normal.textColor;

            style.alignment = TextAnchor.UpperCenter;

            style.normal.textColor = Color.black;
            GUI.Label(new Rect(x + 1, y + 1, 200, 120), QUIT_TEXT, style);

            style.normal.textColor = c;
            GUI.Label(new Rect(x, y, 200, 120), QUIT_TEXT, style);

            style.alignment = ta;
        }
    }
}
