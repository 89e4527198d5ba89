// The host's part: builds and wires the objects that the game's Unity scene would hold, and
// carries out a person's commands (button presses, trigger contacts, waits) on them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Com.NorvoNix;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stands in for the game's Unity scene. Build creates and wires every object the scripts expect,
/// and Do carries out a typed command on them. Objects stay reachable by name, so each name must be
/// unique.
/// </summary>
public class Scene
{
    /// <summary>
    /// Fixes the size of the level-selection arrays and the position of each level: level l of
    /// world w sits at x = (w * 25 + l) * 100, so level 1-3 is at (25 + 3) * 100 = 2800.
    /// </summary>
    public const int WorldCount = 10, LevelsPerWorld = 25;

    /// <summary>Every object by its name.</summary>
    public readonly Dictionary<string, GameObject> Objects = new Dictionary<string, GameObject>();

    /// <summary>Each button's On Click target, where it is not the button's own object.</summary>
    public readonly Dictionary<GameObject, GameObject> OnClick = new Dictionary<GameObject, GameObject>();

    /// <summary>
    /// An unknown name throws instead of giving null, so a mistyped command fails with this message
    /// rather than a null reference deeper in.
    /// </summary>
    public GameObject this[string name] => Objects.TryGetValue(name, out GameObject go) ? go : throw new ArgumentException("No object named " + name);

    /// <summary>
    /// Every object the scene builds goes through here. A name already in Objects makes Add throw,
    /// which aborts the build.
    /// </summary>
    GameObject Make(string name, GameObject parent = null, bool active = true, float x = 0, float y = 0)
    {
        GameObject go = new GameObject(name);
        // The parent is set before SetActive, so that activeInHierarchy already reflects the
        // parent when the active state is applied.
        go.transform.parent = parent?.transform;
        go.transform.position = new Vector3(x, y, 0);
        // Before the engine's first frame this only stores the flag; the first Frame wakes every
        // active script in the order it was added.
        go.SetActive(active);
        Objects.Add(name, go);
        return go;
    }

    Text MakeText(string name, GameObject parent, bool active = true) => Make(name, parent, active).AddComponent<Text>();

    /// <summary>
    /// The Image is added before the Button, because Button.image looks the Image up on the same
    /// object. The target is recorded so that Press can also reach the target's scripts.
    /// </summary>
    Button MakeButton(string name, GameObject parent, GameObject target)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<Image>();
        OnClick[go] = target;
        return go.AddComponent<Button>();
    }

    /// <summary>Builds the scene; the engine starts it on its first frame.</summary>
    public static Scene Build()
    {
        Scene s = new Scene();
        GameObject managers = s.Make("Managers");
        MGameManager game = managers.AddComponent<MGameManager>();
        GameGUI gui = managers.AddComponent<GameGUI>();
        SoundMgr sound = managers.AddComponent<SoundMgr>();
        AdsManager ads = managers.AddComponent<AdsManager>();
        GoogleAdsManager gads = managers.AddComponent<GoogleAdsManager>();
        sound.s0 = s.Make("MenuMusic", managers).AddComponent<AudioSource>();
        sound.s1 = s.Make("LevelMusic", managers).AddComponent<AudioSource>();
        sound.s2 = s.Make("PillarSound", managers).AddComponent<AudioSource>();
        sound.s3 = s.Make("DeathSound", managers).AddComponent<AudioSource>();
        sound.s0.Play(); // Play On Awake, as set in the scene

        GameObject camera = s.Make("MainCamera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        CameraMove cameraMove = camera.AddComponent<CameraMove>();
        // The player starts inactive, so its PlayerS is not woken on the first frame. It gets
        // Awake and OnEnable only when something activates the object later.
        GameObject player = s.Make("Player", active: false);
        PlayerS ps = player.AddComponent<PlayerS>();
        cameraMove.playerg = player;
        ps.MCam = camera;

        GameObject mainMenu = s.Make("MainMenu");
        game.lives = s.MakeText("Lives", mainMenu).gameObject;
        game.RateURL = "market://details?id=example";
        gui.soundControl = s.MakeButton("SoundButton", mainMenu, managers);
        gui.mute = new Sprite { name = "mute" };
        gui.unmute = new Sprite { name = "unmute" };
        gui.soundControl.image.sprite = gui.unmute;
        gads.p1 = s.MakeButton("VideoMenu", mainMenu, managers);
        gui.MainMenu = mainMenu;
        gui.settings = s.Make("Settings", active: false);
        gui.shop = s.Make("Shop", active: false);
        gui.adsPanel = s.Make("AdsPanel", active: false);
        ads.adBtn = s.MakeButton("AdButton", gui.adsPanel, managers);
        ads.s1 = s.MakeText("AdsLeft", gui.adsPanel);
        ads.msg = s.MakeText("AdMsg", null, false);
        // One Loading object is shared by the game manager and the ads manager, so either can show
        // or hide it.
        game.loading = ads.loading = s.Make("Loading", active: false);
        ads.adID = "rewardedVideo";
        ads.adCount = "adsCount";
        gui.LosePanel = s.Make("LosePanel", active: false);
        gui.font = new Font { name = "GameFont" };

        GameObject gameUI = gui.GameUI = s.Make("GameUI", active: false);
        ps.live = s.MakeText("LivesInGame", gameUI);
        ps.pillars = s.MakeText("Pillars", gameUI);
        ps.Timer = s.MakeText("Timer", gameUI);
        ads.s2 = s.MakeText("AdsLeftInGame", gameUI);
        ps.tut1 = s.MakeText("Tutorial", gameUI, false);
        ps.ar1 = s.Make("Arrow1", gameUI, false);
        ps.ar2 = s.Make("Arrow2", gameUI, false);
        ps.ar3 = s.Make("Arrow3", gameUI, false);
        ps.msg = s.MakeText("Msg", gameUI, false).gameObject;
        ps.LevelCompleted = s.Make("LevelCompleted", gameUI, false);
        ps.timeFinish = s.Make("TimeFinish", gameUI, false);
        s.MakeText("TimeFinishText", ps.timeFinish);
        // The continue button is also GoogleAdsManager.p2, so closing a rewarded video makes it
        // pressable again.
        Button continueButton = s.MakeButton("ConAfterEnd", ps.timeFinish, managers);
        ps.conafterend = continueButton.gameObject;
        gads.p2 = continueButton;
        ps.pausePanel = s.Make("PausePanel", gameUI, false);
        gui.sc2 = s.MakeButton("SoundButton2", ps.pausePanel, managers);
        gui.sc2.image.sprite = gui.unmute;

        GameObject selection = gui.levelSelection = s.Make("LevelSelection", active: false);
        LevelControl control = gui.levelControl = selection.AddComponent<LevelControl>();
        control.msg = s.MakeText("WorldMsg", selection, false);
        control.Worlds = new GameObject[WorldCount];
        control.levels = new GameObject[WorldCount];
        control.inGameLevels = new GameObject[WorldCount];
        control.ts = new GameObject[WorldCount];
        // previous carries over from one world to the next, so the last level of a world gets the
        // first level of the following world as its NextNow.
        InsLvl previous = null;
        for (int w = 0; w < WorldCount; w++)
        {
            GameObject tile = control.Worlds[w] = s.MakeButton("World" + w, selection, selection).gameObject;
            tile.AddComponent<LevelInfo>().world = "w" + w;
            s.Make("World" + w + "Lock", tile);
            s.MakeText("World" + w + "Text", tile);
            // Only world 0's level list and in-game container start active. Every other world
            // starts hidden.
            control.levels[w] = s.Make("Levels" + w, selection, w == 0);
            control.inGameLevels[w] = s.Make("InGame" + w, active: w == 0);
            control.ts[w] = s.Make("Ts" + w, control.inGameLevels[w], w == 0);
            List<GameObject> buttons = new List<GameObject>();
            for (int l = 1; l <= LevelsPerWorld; l++)
            {
                string id = w + "-" + l;
                float x = (w * LevelsPerWorld + l) * 100;
                // Each level and its parts are placed at absolute x positions. The spawn and first
                // stop share the level's x, and the second stop is 40 further.
                GameObject level = s.Make("Level" + id, control.ts[w], x: x);
                InsLvl ins = level.AddComponent<InsLvl>();
                ins.Stop = s.Make("StopA" + id, level, x: x);
                ins.Stop1 = s.Make("StopB" + id, level, x: x + 40);
                ins.playerT = s.Make("Spawn" + id, level, x: x).transform;
                ins.CamT = level.transform;
                ins.MCam = camera;
                ins.CanUi = selection;
                ins.LvlBlock = 3;
                if (previous != null) previous.NextNow = level;
                previous = ins;
                s.Trigger("Block" + id, "Block", level, x + 10, 0);
                s.Trigger("Dis" + id, "Dis", level, x + 20, 0);
                // Among the triggers, only the MoveB one gets an Animator. The Dead and Kill
                // triggers lie 10 below the others, at y -10.
                s.Trigger("MoveB" + id, "MoveB", level, x + 30, 0).AddComponent<Animator>();
                s.Trigger("End" + id, "End", level, x + 50, 0);
                s.Trigger("Dead" + id, "Dead", level, x + 25, -10);
                s.Trigger("Kill" + id, "Kill", level, x + 45, -10);
                // Pressing a level button can reach the InsLvl on its level, because that level is
                // the button's On Click target.
                Button levelButton = s.MakeButton("Button" + id, control.levels[w], level);
                s.MakeText("Label" + id, levelButton.gameObject);
                buttons.Add(levelButton.gameObject);
            }
            // GameGUI must have public fields named w0 to w9 that can hold a List<GameObject>. If
            // a field is missing, GetField returns null and the build fails with a null reference.
            typeof(GameGUI).GetField("w" + w).SetValue(gui, buttons);
        }
        return s;
    }

    GameObject Trigger(string name, string tag, GameObject level, float x, float y)
    {
        // The trigger's tag is what tells contacts apart. The Collider2D is what Do passes to the
        // player's trigger handlers.
        GameObject go = Make(name, level, x: x, y: y);
        go.tag = tag;
        go.AddComponent<Collider2D>();
        return go;
    }

    /// <summary>
    /// One typed line: "OBJECT METHOD [ARG]" (several, split by ';'), "enter|stay|exit OBJECT",
    /// "wait SECONDS" or "pause".
    /// </summary>
    public void Do(string line)
    {
        // Empty entries are dropped, so extra spaces don't matter, and a blank line does nothing.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        switch (words[0])
        {
            case "wait":
                // For example, "wait 0.5" runs 15 frames of 1/30 s. A missing or malformed number
                // throws, and the exception message is printed.
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                return;
            case "pause":
                // SendMessage skips inactive objects, so only scripts on active objects get the
                // pause.
                foreach (GameObject go in Objects.Values) go.SendMessage("OnApplicationPause", true);
                return;
            case "enter":
            case "stay":
            case "exit":
                GameObject other = this[words[1]];
                // The jump that makes the contact puts the player on what it touches.
                if (words[0] == "enter") this["Player"].transform.position = other.transform.position;
                string message = words[0] == "enter" ? "OnTriggerEnter2D" : words[0] == "stay" ? "OnTriggerStay2D" : "OnTriggerExit2D";
                // If the player is inactive, nothing receives the contact. If the touched object
                // has no Collider2D, null is passed.
                this["Player"].SendMessage(message, other.GetComponent<Collider2D>());
                return;
        }
        // A line starting with wait, pause, enter, stay or exit never reaches this split.
        // Otherwise each ';'-separated press runs in order, and an exception stops the presses
        // that follow it.
        foreach (string press in line.Split(';')) Press(press.Split(' ', StringSplitOptions.RemoveEmptyEntries));
    }

    // A button press: the public method on the object, one of its components or its On Click target.
    void Press(string[] words)
    {
        GameObject go = this[words[0]];
        Button button = go.GetComponent<Button>();
        // A press on a button that can't be pressed is dropped silently, with no message.
        if (button != null && !button.interactable) return;
        // Search order: the object itself, then its components in the order they were added, then
        // the components of the On Click target. The first match wins.
        IEnumerable<object> receivers = new object[] { go }.Concat(go.GetComponents<Component>());
        if (OnClick.TryGetValue(go, out GameObject target)) receivers = receivers.Concat(target.GetComponents<Component>());
        foreach (object receiver in receivers)
        {
            // Methods are matched only by name and argument count. For example, "Managers Play 1"
            // finds SoundMgr.Play(int), not Play(float, int).
            MethodInfo method = receiver.GetType().GetMethods().FirstOrDefault(m => m.Name == words[1] && m.GetParameters().Length == words.Length - 2);
            if (method == null) continue;
            // A one-argument method gets the third word converted to its parameter type with
            // invariant culture. A word that can't be converted throws.
            object[] args = method.GetParameters().Select(p => Convert.ChangeType(words[2], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            // DoNotWrapExceptions lets the called method's own exception reach the caller with its
            // own message.
            method.Invoke(receiver, BindingFlags.DoNotWrapExceptions, null, args, null);
            return;
        }
        throw new ArgumentException("No method " + words[1] + " on " + words[0]);
    }
}
