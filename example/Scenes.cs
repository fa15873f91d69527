/*
 * Builds the main menu and the map scenes in code and registers them with Engine under their scene
 * names. RegisterAll registers the menu builder, then one BuildMap closure per distinct map name
 * across the three name lists; StartMenu adds loading the menu. BuildMainMenu creates a camera and
 * a UI root holding NGUIMainMenu and hands it two prefabs. Each panel builder then creates its
 * widgets, stores them in the menu's fields and hooks their callbacks to the menu's handlers.
 * Small helpers each create one named child object with one widget, so names and nesting carry the
 * structure, and the static registeredMaps set keeps each map name registered once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's scenes, built in code from the game's own classes with the fields wired as the Unity
/// scenes would wire them: the main menu and a map scene for every map name the menu can load.
/// Tests reuse these builders.
/// </summary>
public static partial class Scenes
{
    /// <summary>Name of the main menu scene.</summary>
    public const string MainMenuScene = "MainMenu";

    /// <summary>The maps of the menu's allMaps list (missions and quick play pick from it).</summary>
    public static readonly string[] AllMaps = { "Factory", "Arena", "FactoryX", "GasPlant", "Towers" };

    /// <summary>The maps the create-room toggles can choose, in toggle order.</summary>
    public static readonly string[] CreateRoomMaps = { "Garrison", "Outpost", "Arena", "FactoryX", "GasPlant", "Towers" };

    /// <summary>Other map names the game knows (GameUtils.GetDisplayNameOfLevel).</summary>
    public static readonly string[] OtherMaps = { "Ship", "Snow", "Maze", "Map" };

    /// <summary>Every profile weapon the menu shows (PlayerProfile.weapons that have data in GlobalDefines).</summary>
    public static readonly string[] ShopWeapons = { "Pistol", "Smg", "Minigun", "Shotgun", "Revolver", "Slugger", "Smg2", "Sniper", "HMG", "Grenade" };

    /// <summary>
    /// Shared by RegisterMap and RegisterAll: the map names already handed to Engine. It stays
    /// populated between calls, so only RegisterAll clears it.
    /// </summary>
    static readonly HashSet<string> registeredMaps = new HashSet<string>();

    /// <summary>Registers the main menu and a map scene for every map name the menu can load.</summary>
    public static void RegisterAll()
    {
        // Clearing first means a second RegisterAll call registers every scene again instead of
        // skipping them all as duplicates.
        registeredMaps.Clear();
        Engine.RegisterScene(MainMenuScene, BuildMainMenu);
        // Factory is registered on its own because it is absent from CreateRoomMaps and OtherMaps.
        // The later AllMaps loop hits it again and is skipped by the duplicate check.
        RegisterMap("Factory");
        foreach (string map in AllMaps)
            RegisterMap(map);
        // Arena, FactoryX, GasPlant and Towers appear in both AllMaps and CreateRoomMaps;
        // RegisterMap skips the second copy, so only Garrison and Outpost are new here.
        foreach (string map in CreateRoomMaps)
            RegisterMap(map);
        foreach (string map in OtherMaps)
            RegisterMap(map);
    }

    /// <summary>Registers a map scene under this name (once).</summary>
    public static void RegisterMap(string mapName)
    {
        // Null or empty names are ignored, and a name seen before returns without touching Engine,
        // so calling this twice with "Arena" registers one scene.
        if (string.IsNullOrEmpty(mapName) || registeredMaps.Contains(mapName))
            return;
        // The name is recorded before the registration call, so a name is marked as seen even if
        // the Engine call that follows throws.
        registeredMaps.Add(mapName);
        // The lambda captures this call's own mapName parameter, so each registered scene builds
        // its own map and not the last name registered.
        Engine.RegisterScene(mapName, () => BuildMap(mapName));
    }

    /// <summary>Registers the scenes and loads the main menu (Engine.Reset is the caller's).</summary>
    public static void StartMenu()
    {
        // Registration must come first, since LoadScene looks the menu up by the name RegisterAll
        // just registered.
        RegisterAll();
        Engine.LoadScene(MainMenuScene);
    }

    // ------------------------------------------------------------------------------------------
    // Building helpers

    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        // The new object is parented only when a parent is given, so calls without one create
        // top-level objects such as the camera and the UI root.
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.parent = parent.transform;
        // Objects are created active and deactivated only on request; this is how hidden buttons
        // and the non-default armour parts start.
        if (!active)
            go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Returns the widget itself, not its GameObject, so callers can keep the label in a menu field
    /// and still reach the object through .gameObject.
    /// </summary>
    static UILabel Label(GameObject parent, string name, string text = "")
    {
        UILabel label = Obj(name, parent).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Unlike the other helpers, this returns the GameObject, because the menu's button fields hold
    /// objects it shows, hides or looks up by name. A null onClick leaves the button with no
    /// handler.
    /// </summary>
    static GameObject Button(GameObject parent, string name, EventDelegate.Callback onClick, bool active = true)
    {
        GameObject go = Obj(name, parent, active);
        UIButton button = go.AddComponent<UIButton>();
        if (onClick != null)
            EventDelegate.Add(button.onClick, onClick);
        return go;
    }

    /// <summary>
    /// The optional onChange is added to the slider's change list only when given, so display-only
    /// sliders such as the experience bar get no callback.
    /// </summary>
    static UISlider Slider(GameObject parent, string name, EventDelegate.Callback onChange = null)
    {
        UISlider slider = Obj(name, parent).AddComponent<UISlider>();
        if (onChange != null)
            EventDelegate.Add(slider.onChange, onChange);
        return slider;
    }

    /// <summary>
    /// Toggles that share a nonzero group number form one linked set, such as the modes (30), the
    /// maps (31), quality (10) and joystick side (11); stand-alone switches pass 0.
    /// </summary>
    static UIToggle Toggle(GameObject parent, string name, int group, EventDelegate.Callback onChange = null)
    {
        UIToggle toggle = Obj(name, parent).AddComponent<UIToggle>();
        toggle.group = group;
        if (onChange != null)
            EventDelegate.Add(toggle.onChange, onChange);
        return toggle;
    }

    /// <summary>
    /// Either callback may be null: the name popup and the chat wire only submit, and the options
    /// name field wires only change.
    /// </summary>
    static UIInput InputField(GameObject parent, string name, EventDelegate.Callback onChange, EventDelegate.Callback onSubmit)
    {
        UIInput input = Obj(name, parent).AddComponent<UIInput>();
        if (onChange != null)
            EventDelegate.Add(input.onChange, onChange);
        if (onSubmit != null)
            EventDelegate.Add(input.onSubmit, onSubmit);
        return input;
    }

    /// <summary>
    /// The texture defaults to null; widgets the menu fills later, such as the avatar or the map
    /// preview, are created empty.
    /// </summary>
    static UITexture TextureWidget(GameObject parent, string name, Texture texture = null)
    {
        UITexture tex = Obj(name, parent).AddComponent<UITexture>();
        tex.mainTexture = texture;
        return tex;
    }

    /// <summary>
    /// Each panel carries both a UIPanel and the UIWindow that is returned and stored in the menu's
    /// panel fields.
    /// </summary>
    static UIWindow Panel(GameObject parent, string name)
    {
        // A hidden window's object is inactive; the menu shows each one when it enters it.
        GameObject go = Obj(name, parent);
        go.AddComponent<UIPanel>();
        UIWindow window = go.AddComponent<UIWindow>();
        // Deactivation happens after the components are added, so the components are attached
        // while the object is still active.
        go.SetActive(false);
        return window;
    }

    /// <summary>A blank placeholder texture with this name.</summary>
    public static Texture2D BlankTexture(string name)
    {
        // Only the name matters to the callers: resource entries and item textures are matched by
        // name, and the pixel content is a plain 2 by 2 texture.
        Texture2D tex = new Texture2D(2, 2);
        tex.name = name;
        return tex;
    }

    // ------------------------------------------------------------------------------------------
    // Prefabs of the main menu

    /// <summary>Texture names that the game looks up in GameResources.</summary>
    public static List<string> ResourceTextureNames()
    {
        // The list holds 14 weapon names, Armor1 to Armor5, Mask1 to Mask5, six create-room map
        // previews and FactoryMap: 31 names in all, with no duplicates.
        List<string> names = new List<string>();
        // the weapon slots of the equip panel: every profile weapon
        names.AddRange(new[] { "Pistol", "Smg", "Minigun", "Shotgun", "PDR", "Pulser", "Revolver", "Slugger", "Smg2", "Sniper", "HMG", "Grenade", "RPG", "Knife" });
        // the avatar: the mask of the profile (and the armours)
        for (int i = 1; i <= 5; i++)
        {
            // The loop runs i from 1 to 5 inclusive, so the names are 1-based: Armor1 through
            // Armor5, each followed by the mask with the same number.
            names.Add("Armor" + i);
            names.Add("Mask" + i);
        }
        // the create panel's map preview: level name + "Map"
        foreach (string map in CreateRoomMaps)
            names.Add(map + "Map");
        // Factory is not in CreateRoomMaps, so its preview name is added by hand to keep every map
        // in AllMaps covered as well.
        names.Add("FactoryMap");
        return names;
    }

    /// <summary>The GlobalManager prefab: GlobalManager, PlayerProfile, GameResources, MissionsManager, GiftManager.</summary>
    public static GameObject BuildGlobalManagerPrefab()
    {
        // All five manager components live on this one asset, and the GlobalManager fields below
        // point at these sibling components.
        GameObject prefab = Engine.NewAsset("GlobalManager");
        GlobalManager global = prefab.AddComponent<GlobalManager>();
        PlayerProfile profile = prefab.AddComponent<PlayerProfile>();
        GameResources resources = prefab.AddComponent<GameResources>();
        MissionsManager missions = prefab.AddComponent<MissionsManager>();
        GiftManager gifts = prefab.AddComponent<GiftManager>();

        // One GameTexture per resource name, each holding a blank texture with the same name, so a
        // lookup by any listed name finds an entry.
        List<GameResources.GameTexture> textures = new List<GameResources.GameTexture>();
        foreach (string name in ResourceTextureNames())
        {
            GameResources.GameTexture gameTexture = new GameResources.GameTexture();
            gameTexture.name = name;
            gameTexture.texture = BlankTexture(name);
            textures.Add(gameTexture);
        }
        // The resources get a fixed array, converted from the list once all entries are built.
        resources.textures = textures.ToArray();

        // An empty gift list, not null, so code that iterates the gifts sees zero entries.
        gifts.arrGifts = new List<GiftManager.Gift>();

        // The wiring links the GlobalManager to the components created on the same prefab above,
        // not to separate objects.
        global.profile = profile;
        global.resources = resources;
        global.missions = missions;
        global.gifts = gifts;
        global.blackTex = BlankTexture("black");
        return prefab;
    }

    /// <summary>The VO manager prefab: VOManager with an AudioSource and a blank clip per bark.</summary>
    public static GameObject BuildVOManagerPrefab()
    {
        GameObject prefab = Engine.NewAsset("VOManager");
        // The AudioSource is added before the VOManager so it exists when it is passed to
        // WireVOManager.
        AudioSource source = prefab.AddComponent<AudioSource>();
        VOManager vo = prefab.AddComponent<VOManager>();
        WireVOManager(vo, source);
        return prefab;
    }

    // ------------------------------------------------------------------------------------------
    // The main menu scene

    /// <summary>The main menu scene: NGUIMainMenu and everything it is wired to.</summary>
    public static void BuildMainMenu()
    {
        GameObject mainCamera = Obj("Main Camera");
        mainCamera.AddComponent<Camera>();
        // The MainCamera tag lets Camera.main lookups find this camera; the weapons camera below
        // stays untagged.
        mainCamera.tag = "MainCamera";

        GameObject root = Obj("UI Root");
        NGUIMainMenu menu = root.AddComponent<NGUIMainMenu>();

        // Every prefab and list the menu reads is assigned before any panel is built, so those
        // fields are already set while the panels are being wired.
        menu.blackScreenTex = BlankTexture("blackScreen");
        menu.globalManagerPrefab = BuildGlobalManagerPrefab();
        menu.voManagerPrefab = BuildVOManagerPrefab();
        // The menu gets its own copy of AllMaps, so changes it makes to the list leave the static
        // array untouched.
        menu.allMaps = new List<string>(AllMaps);

        GameObject weaponsCamera = Obj("WeaponsCamera", root);
        // A second camera under the UI root, kept in its own menu field apart from the tagged main
        // camera.
        menu.weaponsCamera = weaponsCamera.AddComponent<Camera>();

        // Each builder assigns its own menu fields and parents its objects to root; the two that
        // do not call Panel (the popup box and the chat) and the weapon models and marine stay
        // active.
        BuildUpBar(root, menu);
        BuildMainPanel(root, menu);
        BuildMissionsPanel(root, menu);
        BuildOnlinePanel(root, menu);
        BuildCreatePanel(root, menu);
        BuildSearchMatchPanel(root, menu);
        BuildOptionsPanel(root, menu);
        BuildWeaponsPanel(root, menu);
        BuildWeaponEquipPanel(root, menu);
        BuildArmorPanel(root, menu);
        BuildChangeUsernamePanel(root, menu);
        BuildProfilePanel(root, menu);
        BuildLoadingPanel(root, menu);
        BuildCreditsPanel(root, menu);
        BuildGiftPanel(root, menu);
        BuildPopupBox(root, menu);
        BuildChat(root, menu);
        BuildWeaponModels(root, menu);
        BuildMenuMarine(root, menu);
    }

    static void BuildUpBar(GameObject root, NGUIMainMenu menu)
    {
        // The up bar is a Panel like the others, so it also starts hidden.
        UIWindow upBar = Panel(root, "UpBar");
        GameObject go = upBar.gameObject;
        menu.upBarPanel = upBar;
        // parent "UpBar" is no panel name: OnClick handles these two by their own names
        menu.upBarSettingsButton = Button(go, "SettingsButton", menu.OnClick);
        // The back button shares the generic OnClick handler with the settings button above.
        menu.upBarBackButton = Button(go, "BackButton", menu.OnClick);
        menu.upBarPlayerNameLabel = Label(go, "NameLabel");
        // The name label gets a UIButton of its own, so clicking the player name calls
        // OnNameLabelClicked.
        EventDelegate.Add(menu.upBarPlayerNameLabel.gameObject.AddComponent<UIButton>().onClick, menu.OnNameLabelClicked);
        menu.upBarPlayerLevelLabel = Label(go, "LevelLabel");
        menu.upBarExpSlider = Slider(go, "ExpSlider");
        menu.upBarCashLabel = Label(go, "CashLabel");
        menu.upBarAvatarTexture = TextureWidget(go, "AvatarTexture");

        // the name popup: a name of at least two letters replaces the player's name
        GameObject namePopup = Obj("NamePopup", go);
        // Only submit is wired on this input, so typing does nothing until it is submitted.
        menu.namePopupInput = InputField(namePopup, "NameInput", null, menu.OnChangeUsername);
        // The OK button and a submit in the input call the same OnChangeUsername handler, so
        // either one confirms the name.
        Button(namePopup, "OkButton", menu.OnChangeUsername);
    }

    static void BuildMainPanel(GameObject root, NGUIMainMenu menu)
    {
        UIWindow panel = Panel(root, "MainPanel");
        GameObject go = panel.gameObject;
        menu.mainPanel = panel;
        Button(go, "PlayCampaignButton", menu.OnClick);
        Button(go, "PlayOnlineButton", menu.OnClick);
        Button(go, "WeaponsButton", menu.OnClick);
        Button(go, "ArmorButton", menu.OnClick);
        Button(go, "ProfileButton", menu.OnClick);
        Button(go, "ChatButton", menu.OnClick);
        // The gift box button is also stored as giftElements, so the menu holds the same object
        // for clicks and for visibility.
        menu.giftElements = Button(go, "GiftBox", menu.OnClick);
        menu.registerButtonMainMenu = Button(go, "RegisterButton", menu.OnClick);
        menu.mainMenuInfoLabel = Label(go, "InfoLabel");

        // branding buttons (tag "Branding", scaled on click while branding clicks are allowed)
        GameObject y8 = Button(go, "BrandingY8Button", menu.OnBrandingY8Click);
        // The four branding buttons each get their own handler instead of the shared OnClick.
        GameObject idnet = Button(go, "BrandingIDNetButton", menu.OnBrandingIDNetClick);
        GameObject galraTix = Button(go, "GalraTixButton", menu.OnGalraTixClick);
        GameObject crazyGames = Button(go, "CrazyGamesButton", menu.OnCrazyGamesClick);
        // The tag and the scale component are added after creation, in one loop, so all four
        // branding buttons get the same setup.
        foreach (GameObject branding in new[] { y8, idnet, galraTix, crazyGames })
        {
            branding.tag = "Branding";
            branding.AddComponent<UIButtonScale>();
        }
    }

    static void BuildMissionsPanel(GameObject root, NGUIMainMenu menu)
    {
        UIWindow panel = Panel(root, "MissionsPanel");
        GameObject go = panel.gameObject;
        menu.missionsPanel = panel;
        // The three mission objects have the same child layout; only their name and play callback
        // differ.
        menu.missionOneObj = MissionObject(go, "Mission1", menu.OnPlayMissionOneClick);
        menu.missionTwoObj = MissionObject(go, "Mission2", menu.OnPlayMissionTwoClick);
        menu.missionThreeObj = MissionObject(go, "Mission3", menu.OnPlayMissionThreeClick);
        // a plain team deathmatch on Factory
        Button(go, "PlayButton", menu.OnPlayMissionClick);
    }

    static GameObject MissionObject(GameObject parent, string name, EventDelegate.Callback onPlay)
    {
        // The children are named MissionText, a Reward group with cash and XP labels, and
        // PlayButton, so each mission object carries its own text, rewards and button.
        GameObject mission = Obj(name, parent);
        Label(mission, "MissionText");
        GameObject reward = Obj("Reward", mission);
        Label(reward, "RewardCashLabel");
        Label(reward, "RewardXpLabel");
        // This PlayButton sits inside the mission object, so it has the same name as the
        // panel-level PlayButton but a different parent and callback.
        Button(mission, "PlayButton", onPlay);
        return mission;
    }

    static void BuildOnlinePanel(GameObject root, NGUIMainMenu menu)
    {
        UIWindow panel = Panel(root, "OnlinePanel");
        GameObject go = panel.gameObject;
        menu.onlinePanel = panel;
        Button(go, "CreateButton", menu.OnClick);
        Button(go, "QuickPlayButton", menu.OnClick);

        // the room list: the row is copied for every room (rows are named 0, 1, ...)
        GameObject roomList = Obj("RoomList", go);
        // The row is built once with its four labels and a join button; the menu keeps it in
        // roomListRow as the template for room rows.
        GameObject row = Obj("RoomRow", roomList);
        Label(row, "Room Name");
        Label(row, "Map");
        Label(row, "Mode");
        Label(row, "Players");
        Button(row, "JoinButton", menu.OnJoinRoomClick);
        menu.roomListRow = row;
    }

    static void BuildCreatePanel(GameObject root, NGUIMainMenu menu)
    {
        UIWindow panel = Panel(root, "CreatePanel");
        GameObject go = panel.gameObject;
        menu.createPanel = panel;
        Button(go, "StartButton", menu.OnClick);

        // Each mode toggle is stored in a MenuGameModes instance, which is assigned to the menu
        // once all three are set.
        NGUIMainMenu.MenuGameModes modes = new NGUIMainMenu.MenuGameModes();
        // The three mode toggles share group 30 and the OnGameModeToggle handler.
        modes.DeathMatch = Toggle(go, "DeathMatchToggle", 30, menu.OnGameModeToggle);
        modes.TeamDeathMatch = Toggle(go, "TeamDeathMatchToggle", 30, menu.OnGameModeToggle);
        modes.DoomsdayMatch = Toggle(go, "DoomsdayMatchToggle", 30, menu.OnGameModeToggle);
        menu.Toggles_GameModes = modes;

        NGUIMainMenu.MenuGameLevels levels = new NGUIMainMenu.MenuGameLevels();
        // The level toggles follow CreateRoomMaps order exactly (Garrison, Outpost, Arena,
        // FactoryX, GasPlant, Towers), and all share group 31 and OnGameLevelToggle.
        levels.garrisonMap = Toggle(go, "GarrisonToggle", 31, menu.OnGameLevelToggle);
        levels.outpostMap = Toggle(go, "OutpostToggle", 31, menu.OnGameLevelToggle);
        levels.arenaMap = Toggle(go, "ArenaToggle", 31, menu.OnGameLevelToggle);
        levels.factoryXMap = Toggle(go, "FactoryXToggle", 31, menu.OnGameLevelToggle);
        levels.gasPlantMap = Toggle(go, "GasPlantToggle", 31, menu.OnGameLevelToggle);
        levels.towersMap = Toggle(go, "TowersToggle", 31, menu.OnGameLevelToggle);
        menu.Toggles_GameLevels = levels;

        // The preview starts with no texture; ResourceTextureNames supplies a map name plus "Map"
        // entry for each of these maps.
        menu.createRoomMapPreviewTex = TextureWidget(go, "MapPreview");
        // The three double options use group 0 and no callback, so they are independent switches
        // whose state is only read from the fields.
        menu.doubleSpeed = Toggle(go, "DoubleSpeedToggle", 0);
        menu.doubleJumpForce = Toggle(go, "DoubleJumpForceToggle", 0);
        menu.doubleArmor = Toggle(go, "DoubleArmorToggle", 0);
        menu.gameMaxPlayersLabel = Label(go, "MaxPlayersLabel");
        // The max players label has no callback of its own; only the slider has a change handler,
        // OnMaxPlayersSliderValueChange.
        menu.gameMaxPlayersSlider = Slider(go, "MaxPlayersSlider", menu.OnMaxPlayersSliderValueChange);
    }

    static void BuildSearchMatchPanel(GameObject root, NGUIMainMenu menu)
    {
        UIWindow panel = Panel(root, "SearchMatchPanel");
        menu.searchMatchPanel = panel;
        // This label starts with text, unlike most labels in this file, which start empty.
        menu.connectingOnlineLabel = Label(panel.gameObject, "ConnectingLabel", "Connecting...");
    }

    static void BuildOptionsPanel(GameObject root, NGUIMainMenu menu)
    {
        UIWindow panel = Panel(root, "OptionsPanel");
        GameObject go = panel.gameObject;
        menu.optionsPanel = panel;
        menu.optionsVolumeSlider = Slider(go, "VolumeSlider", menu.OnVolumeSliderValueChange);
        menu.optionsSensitivitySlider = Slider(go, "SensitivitySlider", menu.OnSensitivitySliderValueChange);
        // The three quality toggles share group 10 and OnQualityToggleChange.
        menu.optionsLowQualityButton = Toggle(go, "LowQualityButton", 10, menu.OnQualityToggleChange);
        menu.optionsMediumQualityButton = Toggle(go, "MediumQualityButton", 10, menu.OnQualityToggleChange);
        menu.optionsHighQualityButton = Toggle(go, "HighQualityButton", 10, menu.OnQualityToggleChange);
        // The chat, invert Y and antialiasing switches use group 0, each with its own handler.
        menu.optionsChatToggle = Toggle(go, "ChatToggle", 0, menu.OnChatToggleChange);
        menu.invertYAxisToggle = Toggle(go, "InvertYAxisToggle", 0, menu.OnInvertYAxisToggleChange);
        menu.antialisingToggle = Toggle(go, "AntialiasingToggle", 0, menu.OnAntialisingToggleChange);
        // The left and right joystick toggles share group 11 and the OnJoystickToggleChange
        // handler.
        menu.joystickLeftToggle = Toggle(go, "JoystickLeftToggle", 11, menu.OnJoystickToggleChange);
        menu.joystickRightToggle = Toggle(go, "JoystickRightToggle", 11, menu.OnJoystickToggleChange);
        // This input wires only change, the opposite of the popup and chat inputs, which wire only
        // submit.
        menu.optionsPlayerNameInput = InputField(go, "PlayerNameInput", menu.OnOptionsPlayerNameChange, null);
        // The language and credits buttons have no menu field; they reach the menu only through
        // OnClick.
        Button(go, "EnglishButton", menu.OnClick);
        Button(go, "RussianButton", menu.OnClick);
        Button(go, "CreditsButton", menu.OnClick);
    }

    static void BuildWeaponsPanel(GameObject root, NGUIMainMenu menu)
    {
        UIWindow panel = Panel(root, "WeaponsPanel");
        GameObject go = panel.gameObject;
        menu.weaponsPanel = panel;

        // one item button per shop weapon, named as the weapon
        List<GameObject> items = new List<GameObject>();
        // guiWeaponsList follows ShopWeapons order, with each item named as its weapon and its
        // Texture child holding a blank texture of that name.
        foreach (string weapon in ShopWeapons)
        {
            GameObject item = Button(go, weapon, menu.WeaponsPanel_OnWeaponClick);
            ItemChildren(item, weapon);
            // Each item gets a Locked sprite child on top of the standard item children.
            Obj("Locked", item).AddComponent<UISprite>();
            items.Add(item);
        }
        menu.guiWeaponsList = items.ToArray();

        menu.selectedWeaponLabel = Label(go, "WeaponNameLabel");
        menu.selectedWeaponInfoLabel = Label(go, "WeaponInfoLabel");

        // The upgrade button holds two child labels, Label and CashLabel, and the whole object is
        // kept in weaponUpgradeButton.
        GameObject upgrade = Button(go, "UpgradeButton", menu.OnClick);
        Label(upgrade, "Label");
        Label(upgrade, "CashLabel");
        menu.weaponUpgradeButton = upgrade;
        GameObject locked = Obj("LockedSprite", go);
        locked.AddComponent<UISprite>();
        menu.weaponLockedSprite = locked;
        menu.weaponEquipButton = Button(go, "EquipButton", menu.OnClick);
        menu.weaponUnequipButton = Button(go, "UnequipButton", menu.OnClick);
        menu.weaponSkinButton = Button(go, "SkinButton", menu.OnClick);
        // Both fields hold the same SkinButton object.
        menu.weaponsSkinToggleButton = menu.weaponSkinButton;
        // The stats button starts inactive and is never stored in a field of its own; it is
        // reached only through weaponsSkinItems below.
        GameObject statsButton = Button(go, "StatsButton", menu.OnClick, false);

        // the stat sliders: current stats and the next upgrade's
        GameObject stats = Obj("Stats", go);
        menu.damageSlider = Slider(stats, "DamageSlider");
        menu.upgradeDamageSlider = Slider(stats, "UpgradeDamageSlider");
        menu.fireRateSlider = Slider(stats, "FireRateSlider");
        menu.upgradeFireRateSlider = Slider(stats, "UpgradeFireRateSlider");
        menu.accuracySlider = Slider(stats, "AccuracySlider");
        menu.upgradeAccuracySlider = Slider(stats, "UpgradeAccuracySlider");
        menu.ammoSlider = Slider(stats, "AmmoSlider");
        menu.upgradeAmmoSlider = Slider(stats, "UpgradeAmmoSlider");
        // The stats set is the Stats group plus the skin button, both active at start.
        menu.weaponsStatsItems = new[] { stats, menu.weaponSkinButton };

        // the skin buttons (SkinButton1..9), shown instead of the stats
        List<GameObject> skinButtons = new List<GameObject>();
        // The loop runs 1 to 9, naming the buttons SkinButton1 to SkinButton9; each starts
        // inactive and gets one child Label.
        for (int i = 1; i <= 9; i++)
        {
            GameObject skinButton = Button(go, "SkinButton" + i, menu.OnClick, false);
            Label(skinButton, "Label");
            skinButtons.Add(skinButton);
        }
        menu.weaponsSkinButtons = skinButtons.ToArray();
        // The skin set copies the nine skin buttons and adds the hidden stats button, so it holds
        // ten objects, all inactive at start.
        List<GameObject> skinItems = new List<GameObject>(skinButtons);
        skinItems.Add(statsButton);
        menu.weaponsSkinItems = skinItems.ToArray();
    }

    static void ItemChildren(GameObject item, string textureName)
    {
        // Every item gets a Border, a Background, a Label and a Texture child, with the Border
        // widget disabled at start.
        UITexture border = TextureWidget(item, "Border");
        border.enabled = false;
        Obj("Background", item).AddComponent<UISprite>();
        Label(item, "Label");
        // The Texture child is named Texture for every item; only its blank texture is named after
        // the item.
        TextureWidget(item, "Texture", BlankTexture(textureName));
    }

    static void BuildWeaponEquipPanel(GameObject root, NGUIMainMenu menu)
    {
        UIWindow panel = Panel(root, "WeaponEquipPanel");
        GameObject go = panel.gameObject;
        menu.weaponsEquipPanel = panel;
        // The three slots are built the same way, each with a Weapon child holding an empty
        // Texture.
        menu.equipSlotOneButton = EquipSlot(go, "SlotOneButton", menu);
        menu.equipSlotTwoButton = EquipSlot(go, "SlotTwoButton", menu);
        menu.equipSlotThreeButton = EquipSlot(go, "SlotThreeButton", menu);
    }

    static GameObject EquipSlot(GameObject parent, string name, NGUIMainMenu menu)
    {
        // The slots use the shared OnClick handler, not a slot-specific one.
        GameObject slot = Button(parent, name, menu.OnClick);
        GameObject weapon = Obj("Weapon", slot);
        TextureWidget(weapon, "Texture");
        return slot;
    }

    static void BuildArmorPanel(GameObject root, NGUIMainMenu menu)
    {
        UIWindow panel = Panel(root, "ArmorPanel");
        GameObject go = panel.gameObject;
        menu.armorPanel = panel;

        List<GameObject> items = new List<GameObject>();
        // Armours are added first and masks after, so in guiArmorList the masks start at index
        // g_armorsData.Length.
        foreach (ArmorInfo info in GlobalDefines.g_armorsData)
            items.Add(ArmorItem(go, info.armorName, menu));
        foreach (ArmorInfo info in GlobalDefines.g_masksData)
            items.Add(ArmorItem(go, info.armorName, menu));
        menu.guiArmorList = items.ToArray();

        menu.selectedArmorLabel = Label(go, "ArmorNameLabel");
        menu.selectedArmorInfoLabel = Label(go, "ArmorInfoLabel");
        menu.selectedArmorEquippedLabel = Label(go, "EquippedLabel");
        menu.selectedArmorPriceLabel = Label(go, "PriceLabel");
        // This texture starts empty, unlike the item textures, which get named blanks.
        menu.selectedArmorTexture = TextureWidget(go, "ArmorTexture");
        menu.armorBuyButton = Button(go, "BuyButton", menu.OnClick);
        menu.armorEquipButton = Button(go, "EquipButton", menu.OnClick);
    }

    static GameObject ArmorItem(GameObject parent, string name, NGUIMainMenu menu)
    {
        // Armour and mask items share ArmorPanel_OnArmorClick, and each item's GameObject has its
        // armorName.
        GameObject item = Button(parent, name, menu.ArmorPanel_OnArmorClick);
        ItemChildren(item, name);
        return item;
    }

    static void BuildChangeUsernamePanel(GameObject root, NGUIMainMenu menu)
    {
        UIWindow panel = Panel(root, "ChangeUsernamePanel");
        GameObject go = panel.gameObject;
        menu.changeUsernamePanel = panel;
        GameObject login = Button(go, "LoginButton", menu.OnClick);
        GameObject register = Button(go, "RegisterButton", menu.OnClick);
        GameObject guest = Button(go, "GuestButton", menu.OnClick);
        // The login, register and guest buttons are also gathered into one array field, so the
        // menu can act on all three together.
        menu.objToHideOnIdNetWindow = new[] { login, register, guest };
    }

    static void BuildProfilePanel(GameObject root, NGUIMainMenu menu)
    {
        UIWindow panel = Panel(root, "ProfilePanel");
        // The captions are one label with one caption per line (four lines), kept apart from the
        // profileLabel that the menu fills.
        Label(panel.gameObject, "Captions", "Level\nXP\nKills\nCash");
        menu.profileLabel = Label(panel.gameObject, "ProfileLabel");
        menu.profilePanel = panel;
    }

    static void BuildLoadingPanel(GameObject root, NGUIMainMenu menu)
    {
        UIWindow panel = Panel(root, "LoadingPanel");
        Label(panel.gameObject, "LoadingLabel", "Loading...");
        menu.loadingPanel = panel;
    }

    static void BuildCreditsPanel(GameObject root, NGUIMainMenu menu)
    {
        UIWindow panel = Panel(root, "CreditsPanel");
        Label(panel.gameObject, "CreditsLabel", "Masked Forces - GalraTix");
        menu.creditsPanel = panel;
    }

    static void BuildGiftPanel(GameObject root, NGUIMainMenu menu)
    {
        UIWindow panel = Panel(root, "GiftPanel");
        GameObject go = panel.gameObject;
        menu.giftPanel = panel;
        menu.giftMessageLabel = Label(go, "GiftMessageLabel");
        // The cash and XP objects are stored apart from their labels, so the menu holds both the
        // container and its text.
        menu.giftCashObj = Obj("GiftCash", go);
        menu.giftCashLabel = Label(menu.giftCashObj, "GiftCashLabel");
        menu.giftXpObj = Obj("GiftXp", go);
        menu.giftXpLabel = Label(menu.giftXpObj, "GiftXpLabel");
        // The collect button has no field and works only through OnClick.
        Button(go, "CollectButton", menu.OnClick);
    }

    static void BuildPopupBox(GameObject root, NGUIMainMenu menu)
    {
        // Built with Obj instead of Panel, so the popup starts active and has no UIWindow.
        GameObject popup = Obj("PopupBox", root);
        Label(popup, "Message");
        // The cancel, confirm and confirm-message buttons share OnPopupBoxClick.
        Button(popup, "CancelButton", menu.OnPopupBoxClick);
        Button(popup, "ConfirmButton", menu.OnPopupBoxClick);
        Button(popup, "ConfirmMsgButton", menu.OnPopupBoxClick);
        menu.popupBoxRoot = popup;
    }

    static void BuildChat(GameObject root, NGUIMainMenu menu)
    {
        // The chat root also starts active, with its input sending only on submit.
        GameObject chat = Obj("Chat", root);
        menu.chatElements = chat;
        menu.chatInput = InputField(chat, "ChatInput", null, menu.OnChatSendMessage);
        menu.chatText = Label(chat, "ChatText");
    }

    /// <summary>Skins of every menu weapon model (minimum level to unlock).</summary>
    public static readonly string[] SkinNames = { "Classic", "Desert", "Urban", "Gold" };
    /// <summary>
    /// Matches SkinNames index for index; the model loop reads SkinLevels with the SkinNames
    /// indexes, so the two arrays must stay the same length.
    /// </summary>
    public static readonly int[] SkinLevels = { 1, 3, 5, 10 };

    static void BuildWeaponModels(GameObject root, NGUIMainMenu menu)
    {
        GameObject models = Obj("WeaponModels", root);
        List<GameObject> list = new List<GameObject>();
        // One inactive model per shop weapon, in ShopWeapons order, so modelWeaponsList lines up
        // with guiWeaponsList.
        foreach (string weapon in ShopWeapons)
        {
            GameObject model = Obj(weapon, models);
            GameObject mesh = Obj("Mesh", model);
            // The renderer sits on a Mesh child, while WeaponSkins sits on the model itself and
            // reaches the renderer through arrWeaponRenderers.
            Renderer renderer = mesh.AddComponent<Renderer>();
            WeaponSkins skins = model.AddComponent<WeaponSkins>();
            skins.WeaponName = weapon;
            skins.isMine = true;
            skins.arrWeaponRenderers = new List<Renderer> { renderer };
            skins.arrSkins = new List<WeaponSkins.Skin>();
            // Four skins per weapon: for Pistol the materials are named Pistol_Classic (level 1)
            // through Pistol_Gold (level 10).
            for (int i = 0; i < SkinNames.Length; i++)
            {
                WeaponSkins.Skin skin = new WeaponSkins.Skin();
                skin.Name = SkinNames[i];
                skin.minLevel = SkinLevels[i];
                skin.Mat = new Material(weapon + "_" + SkinNames[i]);
                skins.arrSkins.Add(skin);
            }
            // The model starts with the first skin's material (Classic, minimum level 1).
            renderer.material = skins.arrSkins[0].Mat;
            // Each model is deactivated only after its skins and material are set.
            model.SetActive(false);
            list.Add(model);
        }
        menu.modelWeaponsList = list.ToArray();
    }

    static void BuildMenuMarine(GameObject root, NGUIMainMenu menu)
    {
        GameObject marine = Obj("MenuMarine", root);
        // The marine holds one child per armour part, from ArmorParts.
        ArmorParts(marine);
        menu.menuMarine = marine;
    }

    /// <summary>Every armour part (GlobalDefines.g_Armor*) as a child; the default outfit (Armor1, Mask3) is active.</summary>
    public static void ArmorParts(GameObject parent)
    {
        // Five part classes are handled alike; the masks are handled apart below because their
        // active index differs.
        string[][] classes = { GlobalDefines.g_ArmorAmmo, GlobalDefines.g_ArmorBody, GlobalDefines.g_ArmorHand,
            GlobalDefines.g_ArmorPants, GlobalDefines.g_ArmorShoes };
        foreach (string[] parts in classes)
        {
            // In each class only index 0 starts active, so the marine starts with one part per
            // class.
            for (int i = 0; i < parts.Length; i++)
                Obj(parts[i], parent, i == 0);
        }
        // For masks index 2, the third mask, is the one active, not index 0.
        for (int i = 0; i < GlobalDefines.g_ArmorMasks.Length; i++)
            Obj(GlobalDefines.g_ArmorMasks[i], parent, i == 2);
    }

    static void WireVOManager(VOManager vo, AudioSource source)
    {
        // The source is set not to play on awake; the barks are played through the VOManager clips
        // set below.
        source.playOnAwake = false;
        // Two named clips are created, with lengths of 1 and 1.5 seconds.
        vo.killEnemyClip = new AudioClip();
        vo.killEnemyClip.name = "BarkKillEnemy";
        vo.killEnemyClip.length = 1;
        vo.killEnemyMultiClip = new AudioClip();
        vo.killEnemyMultiClip.name = "BarkKillEnemyMulti";
        vo.killEnemyMultiClip.length = 1.5f;
    }
}
