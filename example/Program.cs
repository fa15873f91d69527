/*
 * Drives the game from standard input and prints what is on screen as text. Main resets the
 * engine, builds the start menu and hands each input line to RunCommand. RunCommand parses the
 * line, acts through UI widgets, Input, EasyButton, EasyTouch or PhotonNetwork, and runs frames
 * through Settle. Settle keeps stepping while the menu's loading panel is active and adds frames
 * after a scene change, so the printed screen is settled. PrintScreen shows the menu view when
 * NGUIMainMenu.Instance exists and the map view otherwise, walking the active scripts for labels,
 * values, buttons and players.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// The start: does the engine's part (scenes, frames, input) and reads the user's input lines:
///   click Parent/Button              clicks that button (NGUI click, or OnClick by message)
///   set Parent/Widget value          sets a slider (0..1), toggle (true/false), input (text, then submit) or popup list
///   key Name                         presses a key for one frame (escape, 1, 2, ...)
///   axis Name value                  sets a Unity axis until set again (Vertical, Horizontal, Mouse X, Mouse Y, ...)
///   button Name down|up|press        holds, lets go, or presses for one frame a Unity button (Fire, Jump, Pickup, ...)
///   touch Name                       puts a finger on that touch-control button for the line's frames, then lifts it
///   swipe dx dy                      swipes a finger across the screen by dx, dy for the line's frames
///   frames N                         runs N frames with what is held
///   room Name Map Mode Players Max   adds another player's room to the Photon stand-in
///   quit                             ends
/// After each line it runs frames and prints the screen: the active panel and its labels; in a map the
/// labels, buttons and players (the local player's held weapon with its rounds, position and facing).
/// </summary>
public static class Program
{
    /// <summary>
    /// This many frames run after each acting command. It is also how long a touch or swipe is
    /// held.
    /// </summary>
    const int FramesPerLine = 60;
    /// <summary>
    /// Caps the extra frames waited while the loading panel shows, so a panel that stays up cannot
    /// hold the program forever.
    /// </summary>
    const int MaxLoadingFrames = 600;

    public static int Main(string[] args)
    {
        // The start menu is settled and printed before any input is read, so a first screen
        // appears even with empty input.
        Engine.Reset();
        Scenes.StartMenu();
        Settle(FramesPerLine);
        PrintScreen();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without an echo.
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            Console.WriteLine("> " + line);
            // quit is checked before RunCommand, so it runs no frames and prints no screen.
            if (line == "quit")
                break;
            // A failed command prints only its reason, not the screen.
            if (!RunCommand(line))
                continue;
            PrintScreen();
            // This is checked after printing, so the last screen is still shown when the game asks
            // to quit.
            if (Application.QuitRequested)
            {
                Console.WriteLine("(the game quit)");
                break;
            }
        }
        return 0;
    }

    // ------------------------------------------------------------------------------------------
    // Commands

    /// <summary>Runs one input line; false when nothing happened (the reason is printed).</summary>
    public static bool RunCommand(string line)
    {
        // Splits at the first space into the command word and a trimmed rest, which may hold more
        // spaces. Requiring space > 0 means a line starting with a space is taken whole as the
        // command.
        string command = line;
        string rest = string.Empty;
        int space = line.IndexOf(' ');
        if (space > 0)
        {
            command = line.Substring(0, space);
            rest = line.Substring(space + 1).Trim();
        }

        switch (command)
        {
        case "click":
            if (!Click(rest))
                return false;
            Settle(FramesPerLine);
            return true;
        case "set":
            if (!Set(rest))
                return false;
            Settle(FramesPerLine);
            return true;
        case "key":
            if (rest.Length == 0)
            {
                Console.WriteLine("usage: key Name");
                return false;
            }
            Input.PressKey(rest);
            Settle(FramesPerLine);
            return true;
        case "axis":
            if (!Axis(rest))
                return false;
            Settle(FramesPerLine);
            return true;
        case "button":
            if (!Button(rest))
                return false;
            Settle(FramesPerLine);
            return true;
        case "touch":
            // touch and swipe run their own frames while the finger is down. room runs no frames
            // at all.
            return Touch(rest);
        case "swipe":
            return Swipe(rest);
        case "frames":
            int frames;
            // frames 0 is accepted and still waits out an active loading panel. Negative counts
            // print the usage.
            if (!int.TryParse(rest, out frames) || frames < 0)
            {
                Console.WriteLine("usage: frames N");
                return false;
            }
            Settle(frames);
            return true;
        case "room":
            return AddRoom(rest);
        default:
            Console.WriteLine("unknown input; use: click Parent/Button | set Parent/Widget value | key Name | axis Name value | button Name down|up|press | touch Name | swipe dx dy | frames N | room Name Map Mode Players Max | quit");
            return false;
        }
    }

    static bool Click(string path)
    {
        // A UIButton is clicked through its own Click, which reports a disabled button. Any other
        // object gets an OnClick message, which counts as success even when nothing receives it.
        GameObject go = FindActive(path);
        if (go == null)
        {
            Console.WriteLine("no active object " + path);
            return false;
        }
        UIButton button = go.GetComponent<UIButton>();
        if (button != null)
        {
            if (!button.Click())
            {
                Console.WriteLine("the button " + path + " is disabled");
                return false;
            }
            return true;
        }
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        return true;
    }

    static bool Set(string rest)
    {
        int space = rest.IndexOf(' ');
        // Only the first space splits, so 'set Panel/Name my name' gives the text 'my name'. A
        // path with no value gives an empty value.
        string path = space > 0 ? rest.Substring(0, space) : rest;
        string value = space > 0 ? rest.Substring(space + 1) : string.Empty;
        GameObject go = FindActive(path);
        if (go == null)
        {
            Console.WriteLine("no active object " + path);
            return false;
        }

        // The widget kinds are tried in the order slider, toggle, input, popup list. The first
        // kind the object carries takes the value.
        UISlider slider = go.GetComponent<UISlider>();
        if (slider != null)
        {
            float number;
            if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                Console.WriteLine("a slider takes a number from 0 to 1");
                return false;
            }
            // The number is passed on as parsed; no clamping to 0..1 happens here.
            slider.value = number;
            return true;
        }
        UIToggle toggle = go.GetComponent<UIToggle>();
        if (toggle != null)
        {
            // Accepts true, on or 1 and false, off or 0, in any letter case.
            string v = value.Trim().ToLowerInvariant();
            if (v != "true" && v != "false" && v != "on" && v != "off" && v != "1" && v != "0")
            {
                Console.WriteLine("a toggle takes true or false");
                return false;
            }
            toggle.value = v == "true" || v == "on" || v == "1";
            return true;
        }
        UIInput input = go.GetComponent<UIInput>();
        if (input != null)
        {
            input.value = value;
            // Submit follows the assignment, so submit handlers see the new text.
            input.Submit();
            return true;
        }
        UIPopupList popup = go.GetComponent<UIPopupList>();
        if (popup != null)
        {
            popup.value = value;
            return true;
        }
        Console.WriteLine(path + " is no slider, toggle, input or popup list");
        return false;
    }

    /// <summary>axis Name value: the name may hold spaces ("Mouse X"), the value is the last word.</summary>
    static bool Axis(string rest)
    {
        // 'axis Mouse X 0.5' splits at the last space into 'Mouse X' and 0.5. A rest with no
        // space, or one starting with a space, has no name and prints the usage.
        int space = rest.LastIndexOf(' ');
        float value;
        if (space <= 0 || !float.TryParse(rest.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
        {
            Console.WriteLine("usage: axis Name value");
            return false;
        }
        Input.SetAxis(rest.Substring(0, space), value);
        return true;
    }

    static bool Button(string rest)
    {
        // 'button Fire' alone has no space, so name and action stay empty and the usage is
        // printed.
        int space = rest.LastIndexOf(' ');
        string name = space > 0 ? rest.Substring(0, space) : string.Empty;
        string action = space > 0 ? rest.Substring(space + 1) : string.Empty;
        if (action == "down" || action == "up")
            Input.SetButton(name, action == "down");
        else if (action == "press")
            Input.PressButton(name);
        else
        {
            Console.WriteLine("usage: button Name down|up|press");
            return false;
        }
        return true;
    }

    /// <summary>A finger on the touch-control button for the line's frames (EasyButton's down and up with its name).</summary>
    static bool Touch(string path)
    {
        GameObject go = FindActive(path);
        // The object must be active and carry an EasyButton. HostPress and HostRelease take the
        // object's name, not the path, around one line's frames.
        if (go == null || go.GetComponent<EasyButton>() == null)
        {
            Console.WriteLine("no active touch button " + path);
            return false;
        }
        EasyButton.HostPress(go.name);
        Settle(FramesPerLine);
        EasyButton.HostRelease(go.name);
        return true;
    }

    /// <summary>A finger put down mid-screen, moved by dx, dy, held for the line's frames and lifted.</summary>
    static bool Swipe(string rest)
    {
        // For example, 'swipe 100 0' on an 800 by 600 screen starts at (400, 300) and ends at
        // (500, 300) with delta (100, 0). The start is fed before the delta is set.
        string[] parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        float dx, dy;
        if (parts.Length != 2 || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out dx)
            || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dy))
        {
            Console.WriteLine("usage: swipe dx dy");
            return false;
        }
        Gesture gesture = new Gesture { position = new Vector2(Screen.width / 2f, Screen.height / 2f) };
        EasyTouch.FeedSwipeStart(gesture);
        gesture.deltaPosition = new Vector2(dx, dy);
        gesture.position += gesture.deltaPosition;
        EasyTouch.FeedSwipe(gesture);
        Settle(FramesPerLine);
        EasyTouch.FeedSwipeEnd(gesture);
        return true;
    }

    static bool AddRoom(string rest)
    {
        // 'room R1 Map1 TDM 3 8' gives name R1, map Map1, mode TDM, 3 players and a maximum of 8.
        // Both counts must parse as integers, but they are not compared with each other.
        string[] parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        int players, max;
        if (parts.Length != 5 || !int.TryParse(parts[3], out players) || !int.TryParse(parts[4], out max))
        {
            Console.WriteLine("usage: room Name Map Mode Players Max");
            return false;
        }
        // The map name is registered with Scenes before the room that names it is added.
        Scenes.RegisterMap(parts[1]);
        PhotonNetwork.AddRoom(parts[0], parts[1], parts[2], players, max);
        Console.WriteLine("room " + parts[0] + " added");
        return true;
    }

    /// <summary>
    /// Finds the active object at path: its name, preceded by its parents' names ("Parent/Button";
    /// a longer path matches more parents).
    /// </summary>
    public static GameObject FindActive(string path)
    {
        // 'RoomMenu/JoinTeam1Button' matches an object named JoinTeam1Button whose parent is
        // RoomMenu. Parents above the given ones are not checked, so a short path matches at any
        // depth, and the first match in ActiveObjects order wins.
        string[] parts = path.Trim('/').Split('/');
        foreach (GameObject go in ActiveObjects())
        {
            if (go.name != parts[parts.Length - 1])
                continue;
            Transform t = go.transform;
            bool match = true;
            for (int i = parts.Length - 2; i >= 0 && match; i--)
            {
                t = t.parent;
                match = t != null && t.gameObject.name == parts[i];
            }
            if (match)
                return go;
        }
        // objects without a script (GameObject.Find takes the same "Parent/Child" path)
        return GameObject.Find(path.Trim('/'));
    }

    /// <summary>Active objects that carry a script, in creation order.</summary>
    static List<GameObject> ActiveObjects()
    {
        List<GameObject> list = new List<GameObject>();
        HashSet<GameObject> seen = new HashSet<GameObject>();
        // An object with several scripts comes up once per script, so the HashSet keeps only its
        // first appearance.
        foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            GameObject go = behaviour.gameObject;
            if (go.activeInHierarchy && seen.Add(go))
                list.Add(go);
        }
        return list;
    }

    // ------------------------------------------------------------------------------------------
    // Frames

    /// <summary>Runs frames, then more while the menu's loading panel shows (bounded), and a few after a scene load.</summary>
    static void Settle(int frames)
    {
        // The scene name is read before running, so a load started during these frames is noticed.
        // For example, a click that starts a load runs 60 frames, up to 600 more while the loading
        // panel shows, then 10 once the scene name has changed.
        string scene = Engine.LoadedScene;
        Engine.Run(frames);
        for (int i = 0; i < MaxLoadingFrames && MenuIsLoading(); i++)
            Engine.Step();
        if (Engine.LoadedScene != scene)
            Engine.Run(10);
    }

    static bool MenuIsLoading()
    {
        NGUIMainMenu menu = NGUIMainMenu.Instance;
        // activeSelf is tested, so the panel's own flag counts even when a parent is inactive.
        return menu != null && menu.loadingPanel != null && menu.loadingPanel.gameObject.activeSelf;
    }

    // ------------------------------------------------------------------------------------------
    // The screen

    public static void PrintScreen()
    {
        // NGUIMainMenu.Instance decides between the menu view and the map view.
        NGUIMainMenu menu = NGUIMainMenu.Instance;
        if (menu != null)
            PrintMenu(menu);
        else
            PrintMap();

        // Labels drawn through GUI are printed after either view, each on a single line.
        List<string> gui = GUI.LabelsDrawn;
        if (gui != null)
        {
            foreach (string text in gui)
                Console.WriteLine("gui: " + OneLine(text));
        }
        // A blank line separates one screen from the next.
        Console.WriteLine();
    }

    static void PrintMenu(NGUIMainMenu menu)
    {
        // Panels print in this fixed order, and null ones are skipped.
        UIWindow[] panels = { menu.mainPanel, menu.missionsPanel, menu.onlinePanel, menu.createPanel, menu.searchMatchPanel,
            menu.optionsPanel, menu.weaponsPanel, menu.weaponsEquipPanel, menu.armorPanel, menu.changeUsernamePanel,
            menu.profilePanel, menu.loadingPanel, menu.creditsPanel, menu.giftPanel };

        List<GameObject> shown = new List<GameObject>();
        // An active popup box is listed before any panel.
        if (menu.popupBoxRoot != null && menu.popupBoxRoot.activeInHierarchy)
            shown.Add(menu.popupBoxRoot);
        foreach (UIWindow panel in panels)
        {
            if (panel != null && panel.gameObject.activeInHierarchy)
                shown.Add(panel.gameObject);
        }

        if (shown.Count == 0)
            Console.WriteLine("== (no panel) ==");
        foreach (GameObject go in shown)
        {
            Console.WriteLine("== " + go.name + " ==");
            PrintWidgets(go);
            // The weapons panel adds its shown model, and the armor panel adds the character's
            // active parts.
            if (menu.weaponsPanel != null && go == menu.weaponsPanel.gameObject)
                PrintWeaponModel(menu);
            if (menu.armorPanel != null && go == menu.armorPanel.gameObject)
                PrintCharacter(menu);
        }

        // The up bar and the chat print after the panels, under their own headings.
        if (menu.upBarPanel != null && menu.upBarPanel.gameObject.activeInHierarchy)
        {
            Console.WriteLine("-- UpBar --");
            PrintWidgets(menu.upBarPanel.gameObject);
        }
        if (menu.chatElements != null && menu.chatElements.activeInHierarchy)
        {
            Console.WriteLine("-- Chat --");
            PrintWidgets(menu.chatElements);
        }
    }

    static void PrintWeaponModel(NGUIMainMenu menu)
    {
        foreach (GameObject model in menu.modelWeaponsList)
        {
            if (model == null || !model.activeInHierarchy)
                continue;
            WeaponSkins skins = model.GetComponent<WeaponSkins>();
            string skin = string.Empty;
            // A skin is named only when CurrentSkinId indexes arrSkins; otherwise the model prints
            // alone.
            if (skins != null && skins.CurrentSkinId >= 0 && skins.CurrentSkinId < skins.arrSkins.Count)
                skin = ", skin " + skins.arrSkins[skins.CurrentSkinId].Name;
            Console.WriteLine("model: " + model.name + skin);
        }
    }

    static void PrintCharacter(NGUIMainMenu menu)
    {
        if (menu.menuMarine == null)
            return;
        StringBuilder parts = new StringBuilder();
        Transform marine = menu.menuMarine.transform;
        // Lists the marine's direct children whose own active flag is set, separated by single
        // spaces.
        for (int i = 0; i < marine.childCount; i++)
        {
            GameObject part = marine.GetChild(i).gameObject;
            if (part.activeSelf)
                parts.Append(parts.Length > 0 ? " " : string.Empty).Append(part.name);
        }
        Console.WriteLine("character: " + parts);
    }

    /// <summary>The active labels, values and buttons under root, named by their path below it.</summary>
    static void PrintWidgets(GameObject root)
    {
        List<string> buttons = new List<string>();
        // Walks every script in the scene and keeps those that are active and at or below root. An
        // object with several widget scripts is handled once per script.
        foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            GameObject go = behaviour.gameObject;
            if (!go.activeInHierarchy || !IsBelow(go.transform, root.transform))
                continue;
            string name = RelativePath(go.transform, root.transform);

            if (behaviour is UILabel)
            {
                string text = ((UILabel)behaviour).text;
                if (!string.IsNullOrEmpty(text))
                    Console.WriteLine(name + ": " + OneLine(text));
            }
            else if (behaviour is UISlider)
            {
                Console.WriteLine(name + ": " + ((UISlider)behaviour).value.ToString("0.00", CultureInfo.InvariantCulture));
            }
            else if (behaviour is UIToggle)
            {
                Console.WriteLine(name + ": " + (((UIToggle)behaviour).value ? "on" : "off"));
            }
            else if (behaviour is UIInput)
            {
                Console.WriteLine(name + ": \"" + ((UIInput)behaviour).value + "\"");
            }
            else if (behaviour is UIPopupList)
            {
                Console.WriteLine(name + ": " + ((UIPopupList)behaviour).value);
            }
            else if (behaviour is UITexture)
            {
                UITexture texture = (UITexture)behaviour;
                // Border textures, and Texture objects whose parent is not named Weapon, count as
                // item pictures and are left out. The others print their texture name in brackets.
                bool itemPicture = go.name == "Border" || (go.name == "Texture" && go.transform.parent.gameObject.name != "Weapon");
                if (texture.enabled && texture.mainTexture != null && !itemPicture)
                    Console.WriteLine(name + ": [" + texture.mainTexture.name + "]");
            }
            else if (behaviour is UISprite)
            {
                // Only sprites named Locked or LockedSprite print, and only as 'locked'.
                if (go.name == "Locked" || go.name == "LockedSprite")
                    Console.WriteLine(name + ": locked");
            }
            else if (behaviour is UIButton)
            {
                UIButton button = (UIButton)behaviour;
                // Buttons are gathered and printed last on one line, with disabled ones marked.
                buttons.Add(button.isEnabled ? name : name + "(disabled)");
            }
        }
        if (buttons.Count > 0)
            Console.WriteLine("buttons: " + string.Join(" ", buttons));
    }

    static void PrintMap()
    {
        GlobalManager global = GlobalManager.Instance;
        bool online = global != null && global.OnlineGame;
        // Offline, the mode comes from GameManager.gameMode. Online, with a room, it is the room's
        // GameMode property.
        string mode = GameManager.gameMode;
        if (online && PhotonNetwork.room != null)
            mode = PhotonNetwork.room.customProperties["GameMode"] as string;
        Console.WriteLine("== " + Engine.LoadedScene + " (" + (online ? "online" : "offline") + ", mode " + mode + ") ==");

        List<string> buttons = new List<string>();
        foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            GameObject go = behaviour.gameObject;
            if (!go.activeInHierarchy)
                continue;
            if (behaviour is UILabel && !string.IsNullOrEmpty(((UILabel)behaviour).text))
                Console.WriteLine(RelativePath(go.transform, null) + ": " + OneLine(((UILabel)behaviour).text));
            else if (behaviour is UIButton)
                buttons.Add(RelativePath(go.transform, null));
        }
        if (buttons.Count > 0)
            Console.WriteLine("buttons: " + string.Join(" ", buttons));

        if (online)
            PrintOnlinePlayers(global);
        else
            PrintOfflinePlayers();
    }

    static void PrintOfflinePlayers()
    {
        GameManager gameManager = GameManager.Instance;
        if (gameManager == null || gameManager.players == null)
            return;
        // The team score prints when the current mission is team deathmatch or the game mode is
        // TDM.
        if (MissionsManager.MissionType.TEAM_DEATHMATCH == GlobalManager.Instance.missions.GetCurrentMissionType() || GameManager.gameMode == "TDM")
            Console.WriteLine("score: Team A " + gameManager.Team1Score + " - Team B " + gameManager.Team2Score);
        foreach (GameManager.Player player in gameManager.players)
        {
            StringBuilder line = new StringBuilder("player: " + player.name);
            if (player == gameManager.myPlayer)
                line.Append(" (you)");
            if (!string.IsNullOrEmpty(player.teamName))
                line.Append(", team " + player.teamName);
            line.Append(", kills " + player.kills + ", deaths " + player.deaths);
            // Only the local player gets rounds and facing in its state.
            line.Append(ShooterState(player.shooter, player == gameManager.myPlayer));
            Console.WriteLine(line);
        }
    }

    static void PrintOnlinePlayers(GlobalManager global)
    {
        // Online, only the room summary and the local player are printed, both taken from custom
        // properties.
        Room room = PhotonNetwork.room;
        if (room != null)
        {
            Console.WriteLine("room: " + room.name + ", map " + room.customProperties["MapName"] + ", mode " + room.customProperties["GameMode"]
                + ", score Team A " + room.customProperties["Team1Score"] + " - Team B " + room.customProperties["Team2Score"]);
        }
        PhotonPlayer me = PhotonNetwork.player;
        if (me != null)
        {
            Console.WriteLine("player: " + me.name + " (you), team " + me.customProperties["TeamName"]
                + ", kills " + me.customProperties["Kills"] + ", deaths " + me.customProperties["Deaths"]
                + ShooterState(global.MyPlayerInstance, true));
        }
    }

    /// <summary>Health, held weapon, position; for the local player also the weapon's rounds and his facing.</summary>
    static string ShooterState(GameObject shooter, bool you)
    {
        if (shooter == null)
            return ", not spawned";
        StringBuilder text = new StringBuilder();
        PlayerDamage damage = shooter.GetComponent<PlayerDamage>();
        if (damage != null)
            text.Append(damage.IsDead() ? ", dead" : ", hp " + Mathf.CeilToInt(damage.currentHp));
        WeaponManager weapons = shooter.GetComponentInChildren<WeaponManager>();
        if (weapons != null)
        {
            List<WeaponScript> available = weapons.GetAvailableWeapons();
            // index is checked against the available list, so an out-of-range index prints no
            // weapon.
            if (available != null && weapons.index >= 0 && weapons.index < available.Count)
            {
                text.Append(", weapon " + available[weapons.index].name);
                if (you)
                    text.Append(", rounds " + Rounds(available[weapons.index]));
            }
        }
        Vector3 p = shooter.transform.position;
        // The position prints in tenths, e.g. (12.345, 0, -0.04) becomes (12.3, 0, 0).
        text.Append(string.Format(CultureInfo.InvariantCulture, ", at ({0:0.#}, {1:0.#}, {2:0.#})", Tenths(p.x), Tenths(p.y), Tenths(p.z)));
        if (you)
            text.Append(", facing " + Mathf.RoundToInt(shooter.transform.eulerAngles.y) % 360);
        return text.ToString();
    }

    /// <summary>v rounded to tenths, a rounded -0 made 0.</summary>
    static double Tenths(float v)
    {
        // Math.Round(-0.04, 1) gives -0, and adding 0.0 turns it into 0.
        return Math.Round(v, 1) + 0.0;
    }

    /// <summary>A magazine weapon's "magazine/spare" rounds; a launcher's single rounds.</summary>
    static string Rounds(WeaponScript weapon)
    {
        // The kind comes from Scenes.GunTypeOf, so RIFLE and MACHINEGUN weapons both read
        // machineGun. A Shotgun or Slugger reads ShotGun.
        switch (weapon.GunType)
        {
        case WeaponScript.gunType.SHOTGUN:
            return weapon.ShotGun.bulletsLeft + "/" + weapon.ShotGun.clips;
        case WeaponScript.gunType.GRENADE_LAUNCHER:
            return weapon.grenadeLauncher.ammoCount.ToString();
        default:
            return weapon.machineGun.bulletsLeft + "/" + weapon.machineGun.clips;
        }
    }

    static bool IsBelow(Transform t, Transform root)
    {
        // The loop starts at t itself, so root counts as below itself.
        for (Transform p = t; p != null; p = p.parent)
        {
            if (p == root)
                return true;
        }
        return false;
    }

    /// <summary>The names from below root down to t ("Parent/Child"); t's own name for root itself.</summary>
    static string RelativePath(Transform t, Transform root)
    {
        // For example, root Panel and t Panel/Grid/Button give 'Grid/Button'. With a null root the
        // loop climbs all the way to the scene root.
        if (t == root)
            return t.gameObject.name;
        string path = t.gameObject.name;
        for (Transform p = t.parent; p != null && p != root; p = p.parent)
            path = p.gameObject.name + "/" + path;
        return path;
    }

    static string OneLine(string text)
    {
        // 'a\r\nb' becomes 'a | b', so a label never breaks the one-line output.
        return text.Replace("\r", string.Empty).Replace("\n", " | ");
    }
}
