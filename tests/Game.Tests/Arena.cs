using System.Xml;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// Test helper: starts the arena on the demo map as the menu does (WorldMapAdapter, then the
/// scene), and plays the world through the map input: taps on hexes, the windows' buttons.
static class Arena
{
    public static GameController Game { get { return GameController.GetInstance(); } }
    public static WorldUIController UI { get { return Game._worldUI; } }
    public static WorldMapController Map { get { return (WorldMapController)UI._playground; } }
    public static PlayerController Human { get { return Game._players.Player(0); } }
    /// The errors and exceptions logged since the last Start.
    public static readonly System.Collections.Generic.List<string> Errors = new System.Collections.Generic.List<string>();

    static Arena()
    {
        Application.logMessageReceived += (text, stack, type) => {
            if (type == LogType.Error || type == LogType.Exception)
                Errors.Add(text + "\n" + stack);
        };
    }

    /// Loads the demo scenario (or the given root, e.g. a save) and closes the new-turn window.
    public static GameController Start(XmlNode root = null, GameType type = GameType.Singleplayer)
    {
        Scene.Boot();
        Errors.Clear();
        root = root ?? Demo();
        UnityEngine.Random.InitState(1);
        GameConfiguration._gameType = type;
        GameConfiguration._mapNode = root;
        SceneManager.LoadScene("arena");
        Engine.Step(1);
        Continue();
        // The camera glides to the player's army meanwhile.
        Engine.Step(20);
        return Game;
    }

    /// The demo map with texts replaced (pairs: from, to) and edit applied, adapted as the menu's
    /// setup does before the scene loads.
    public static XmlNode Demo(System.Action<XmlDocument> edit = null, params string[] fromTo)
    {
        Scene.Boot();
        UnityEngine.Random.InitState(1);
        string text = Resources.Load<TextAsset>("maps/world/_demo").text;
        for (int i = 0; i < fromTo.Length; i += 2)
            text = text.Replace(fromTo[i], fromTo[i + 1]);
        var doc = new XmlDocument();
        doc.LoadXml(text);
        edit?.Invoke(doc);
        WorldMapAdapter.Adapt(doc.DocumentElement);
        return doc.DocumentElement;
    }

    public static WorldHexagonController Hex(int x, int y)
    {
        return (WorldHexagonController)Map.GetHex(x, y);
    }

    public static ArmyController Army(int x, int y)
    {
        return Hex(x, y).OccupiedBy as ArmyController;
    }

    /// A press on the hex through the map's input receiver; a long one is held 0.5 s.
    public static void Tap(int x, int y, bool hold = false) => Press(Game._inputController, Hex(x, y).transform.position, hold);

    /// A press on a point of the ground through a map input receiver (world, battle or editor map).
    public static void Press(MainInputController input, Vector3 world, bool hold = false)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(world);
        Input.mousePosition = screen;
        var data = new PointerEventData { pointerId = -1, position = new Vector2(screen.x, screen.y) };
        input.OnPointerDown(data);
        Engine.Step(hold ? 10 : 0);
        input.OnPointerUp(data);
        Engine.Step(1);
    }

    /// Selects the army on from and walks it to (x, y): plan, then go, until it stops.
    public static ArmyController Walk(int fromX, int fromY, int x, int y)
    {
        ArmyController army = Army(fromX, fromY);
        if (UI.SelectedUnit() != army)
        {
            // Another army selected would offer a merge: the army panel's cancel drops it first.
            Object.FindObjectOfType<ArmyPanelController>().Deselect();
            Tap(fromX, fromY);
        }
        Tap(x, y);
        Tap(x, y);
        for (int i = 0; i < 200 && UI.IsActionInProgress(); i++)
            Engine.Step(1);
        return army;
    }

    /// Ends the turn and steps through the other players' turns (a battle they start is fought
    /// automatically) into the player's next turn; returns the titles of the windows read there.
    public static System.Collections.Generic.List<string> EndTurn()
    {
        UI.OnEndTurn();
        Top<YesNoWindow>()?.OnYes();
        for (int i = 0; i < 2000 && !Top<NewTurnWindow>(); i++)
        {
            Top<BattleWindow>()?.OnAutomatic();
            Engine.Step(1);
        }
        return Read();
    }

    /// Reads and closes the windows open on top, one after another; returns their titles.
    public static System.Collections.Generic.List<string> Read()
    {
        var titles = new System.Collections.Generic.List<string>();
        for (CallbackWindow window; (window = Top<CallbackWindow>()) != null; Engine.Step(1))
        {
            titles.Add(window._mainText.text);
            window.Close();
        }
        return titles;
    }

    /// The top open window, if it is a T.
    public static T Top<T>() where T : ModalWindow
    {
        Transform modals = Object.FindObjectOfType<Modals>().transform;
        for (int i = modals.childCount - 1; i >= 0; i--)
        {
            ModalWindow window = modals.GetChild(i).GetComponent<ModalWindow>();
            if (window)
                return window as T;
        }
        return null;
    }

    /// Presses the continue button of the top window, if it has one.
    public static void Continue()
    {
        TextWindow window = Top<TextWindow>();
        if (window)
            window.OnContinue();
        Engine.Step(1);
    }
}
