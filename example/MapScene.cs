/*
 * Builds a map scene from code and wires its parts to each other. BuildMap first makes sure a
 * GlobalManager exists and reads whether the game is online. It then lays out the camera, spawn
 * points, floor, ladder, HUD and touch controls, and builds the ragdoll prefab before the pool,
 * player and bot, because all three reference it. Each shooter prefab gets a WeaponManager whose
 * weapon and pick-up prefabs are built per weapon name, with GunTypeOf choosing each gun's kind.
 * The online flag picks the room menu: either RoomMultiplayerMenu with a registered network player
 * prefab, or RoomSingleplayerMenu paired with a GameManager that holds the player and bot prefabs.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map scenes: the room menu (offline GameManager with RoomSingleplayerMenu, online
/// RoomMultiplayerMenu), the HUD, the touch controls, the ragdoll pool, a ladder, and the player
/// and bot prefabs.
/// </summary>
public static partial class Scenes
{
    /// <summary>Weapons every shooter carries: the profile's weapons (a bot also carries the RPG).</summary>
    public static readonly string[] PlayerWeapons = { "Pistol", "Smg", "Minigun", "Shotgun", "PDR", "Pulser", "Revolver", "Slugger", "Smg2", "Sniper", "HMG", "Grenade" };

    /// <summary>The weapons a bot can be given (GameManager.weapons).</summary>
    public static readonly string[] BotWeapons = { "Pistol", "Shotgun", "Minigun", "Smg", "Sniper", "RPG" };

    /// <summary>Animation clips that WeaponAnimation plays (its default clip names).</summary>
    public static readonly string[] WeaponClips = { "Idle", "Reload", "Fire", "TakeIn", "TakeOut" };

    /// <summary>Spawn points of team A (facing +z) and team B (facing -z): every point is more than 30 units from the others.</summary>
    public static readonly Vector3[] TeamASpawns = { new Vector3(0, 0, 0), new Vector3(40, 0, 0), new Vector3(80, 0, 0), new Vector3(120, 0, 0), new Vector3(160, 0, 0) };
    /// <summary>
    /// Each B point lies 120 units along z from the A point with the same index. BuildMap turns the
    /// B points 180 degrees about y, so the two rows face each other.
    /// </summary>
    public static readonly Vector3[] TeamBSpawns = { new Vector3(0, 0, 120), new Vector3(40, 0, 120), new Vector3(80, 0, 120), new Vector3(120, 0, 120), new Vector3(160, 0, 120) };

    /// <summary>The map scene named mapName, online when GlobalManager.OnlineGame.</summary>
    public static void BuildMap(string mapName)
    {
        // This runs first because the next line reads GlobalManager.Instance. When the map was
        // loaded without the menu, that instance is made here and the game is set offline.
        EnsureGlobalManager();
        bool online = GlobalManager.Instance.OnlineGame;

        Obj("Level_" + mapName);

        // The room camera is the scene's MainCamera until another one takes over.
        GameObject roomCamera = Obj("RoomCamera");
        roomCamera.AddComponent<Camera>();
        roomCamera.tag = "MainCamera";
        // The camera sits at the middle x of the spawn rows (0 to 160), 30 units up and 60 behind
        // team A's row at z 0.
        roomCamera.transform.position = new Vector3(80, 30, -60);

        // spawn points
        GameObject spawns = Obj("SpawnPoints");
        // These transforms become the teams' spawn lists in whichever room menu is built below.
        // The offline menu also joins them into allSpawnPoints.
        List<Transform> teamA = new List<Transform>();
        List<Transform> teamB = new List<Transform>();
        for (int i = 0; i < TeamASpawns.Length; i++)
        {
            // Names count from 1, so the first point is SpawnA1 and the last SpawnA5.
            GameObject point = Obj("SpawnA" + (i + 1), spawns);
            point.transform.position = TeamASpawns[i];
            teamA.Add(point.transform);
        }
        for (int i = 0; i < TeamBSpawns.Length; i++)
        {
            GameObject point = Obj("SpawnB" + (i + 1), spawns);
            point.transform.position = TeamBSpawns[i];
            // Team B is turned to face -z, towards team A's row at z 0.
            point.transform.rotation = Quaternion.Euler(0, 180, 0);
            teamB.Add(point.transform);
        }

        BuildFloor();
        BuildLadder();
        BuildHud();
        BuildTouchControls();

        // The ragdoll is built before the pool, player and bot, which all share this one prefab.
        GameObject ragdollPrefab = BuildRagdollPrefab();
        GameObject pools = Obj("Pools");
        GamePoolsCreator poolsCreator = pools.AddComponent<GamePoolsCreator>();
        poolsCreator.m_PoolName = "Ragdolls";
        // The pool is named Ragdolls, holds the ragdoll prefab as its only object, and is set to
        // preload 4.
        poolsCreator.m_PreloadAmount = 4;
        poolsCreator.m_GamePoolObjects = new List<GameObject> { ragdollPrefab };

        // online decides whether the player carries a PhotonView and whether its weapons' pick-ups
        // become network prefabs.
        GameObject playerPrefab = BuildPlayerPrefab(ragdollPrefab, online);

        // the room menu: join buttons and the help shown once the player has joined
        GameObject roomMenu = Obj("RoomMenu");
        // Helper is a child of RoomMenu. Offline it is handed to the room menu as enableHelper.
        GameObject helper = Obj("Helper", roomMenu, false);
        Label(helper, "HelpLabel", "axis Vertical/Horizontal move, Mouse X/Y look; button Fire, Aim, Reload, Jump, Crouch, Pickup; key 1-9, Mouse ScrollWheel or touch ChangeButton: weapons");
        Label(roomMenu, "MapLabel", GameUtils.GetDisplayNameOfLevel(mapName));
        roomMenu.AddComponent<WhoKilledWho>();

        if (online)
        {
            // The menu object is tagged Network only in the online case.
            roomMenu.tag = "Network";
            RoomMultiplayerMenu room = roomMenu.AddComponent<RoomMultiplayerMenu>();
            room.team_1 = new Team();
            room.team_1.spawnPoints = teamA;
            room.team_2 = new Team();
            room.team_2.spawnPoints = teamB;
            room.roomCamera = roomCamera;
            // The online room gets only this name, so the player prefab is registered with
            // PhotonNetwork under the same string.
            room.playerPrefabName = "Player";
            PhotonNetwork.RegisterPrefab(room.playerPrefabName, playerPrefab);
            // Both join buttons call the same OnClick handler of the room menu.
            Button(roomMenu, "JoinTeam1Button", room.OnClick);
            Button(roomMenu, "JoinTeam2Button", room.OnClick);
        }
        else
        {
            RoomSingleplayerMenu room = roomMenu.AddComponent<RoomSingleplayerMenu>();
            room.team_1 = new Team();
            room.team_1.spawnPoints = teamA;
            room.team_2 = new Team();
            room.team_2.spawnPoints = teamB;
            // A's five points come first, then B's, for ten in all.
            room.allSpawnPoints = new List<Transform>(teamA);
            room.allSpawnPoints.AddRange(teamB);
            room.roomCamera = roomCamera;
            room.enableHelper = helper;

            // The GameManager sits on the same object as the room menu. It gets the room, the
            // local player prefab and a bot prefab built with the same ragdoll.
            GameManager gameManager = roomMenu.AddComponent<GameManager>();
            gameManager.room = room;
            gameManager.myPlayerPrefab = playerPrefab;
            gameManager.aiPlayerPrefab = BuildBotPrefab(ragdollPrefab);
            Button(roomMenu, "JoinTeam1Button", room.OnClick);
            Button(roomMenu, "JoinTeam2Button", room.OnClick);
        }
    }

    /// <summary>
    /// A map started on its own (no menu before it) gets the GlobalManager and VO manager that the
    /// menu would have made.
    /// </summary>
    static void EnsureGlobalManager()
    {
        // Each manager is made only when its Instance is null, so a map reached from the menu
        // keeps the managers already there.
        if (GlobalManager.Instance == null)
        {
            GameObject global = Object.Instantiate(BuildGlobalManagerPrefab(), Vector3.zero, Quaternion.identity);
            // DontDestroyOnLoad keeps the manager alive across later scene loads.
            Object.DontDestroyOnLoad(global);
            GlobalManager manager = global.GetComponent<GlobalManager>();
            // Instance is set by hand here. OnlineGame is then set false, which makes BuildMap
            // choose the offline room menu.
            GlobalManager.Instance = manager;
            manager.OnlineGame = false;
            manager.profile.LoadData(true);
        }
        if (VOManager.Instance == null)
        {
            GameObject vo = Object.Instantiate(BuildVOManagerPrefab(), Vector3.zero, Quaternion.identity);
            Object.DontDestroyOnLoad(vo);
        }
    }

    /// <summary>The ground: one box whose top (y -1) carries the players' feet at the spawn points, with its edges 20 units beyond them.</summary>
    static void BuildFloor()
    {
        BoxCollider floor = Obj("Floor").AddComponent<BoxCollider>();
        // With this centre and size the box spans x -20 to 180, z -20 to 140 and y -2 to -1.
        floor.center = new Vector3(80, -1.5f, 60);
        floor.size = new Vector3(200, 1, 160);
    }

    /// <summary>A ladder 10 units high: its trigger runs from the floor to the top.</summary>
    static void BuildLadder()
    {
        // The trigger is centred at y 5 with height 10, so it spans 0 to 10 above the ladder's
        // base. That matches LadderBottom and LadderTop below.
        GameObject ladder = Obj("Ladder");
        ladder.tag = "Ladder";
        ladder.transform.position = new Vector3(20, 0, 60);
        BoxCollider trigger = ladder.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.center = new Vector3(0, 5, 0);
        trigger.size = new Vector3(1, 10, 1);
        Ladder component = ladder.AddComponent<Ladder>();
        GameObject bottom = Obj("LadderBottom", ladder);
        // These are world positions: the ladder's own position, and ten units above it.
        bottom.transform.position = new Vector3(20, 0, 60);
        GameObject top = Obj("LadderTop", ladder);
        top.transform.position = new Vector3(20, 10, 60);
        component.ladderBottom = bottom;
        component.ladderTop = top;
    }

    /// <summary>
    /// Creates the HUD's three labels and hands them to NGUIGameMenu, which also gets MainMenuScene
    /// as menuSceneName.
    /// </summary>
    static void BuildHud()
    {
        GameObject hud = Obj("HUD");
        NGUIGameMenu gameMenu = hud.AddComponent<NGUIGameMenu>();
        gameMenu.hpLabel = Label(hud, "HpLabel");
        gameMenu.lowerInfoLabel = Label(hud, "LowerInfoLabel");
        gameMenu.actionsInfoLabel = Label(hud, "ActionsInfoLabel");
        gameMenu.menuSceneName = MainMenuScene;
    }

    /// <summary>
    /// Makes one icon per weapon the player carries plus RPG, 13 in all, each with a blank texture
    /// named after the weapon. The touch buttons are added after the icons.
    /// </summary>
    static void BuildTouchControls()
    {
        GameObject controls = Obj("TouchControls");
        GameInput input = controls.AddComponent<GameInput>();
        List<GameInput.UIWeaponIcon> icons = new List<GameInput.UIWeaponIcon>();
        List<string> names = new List<string>(PlayerWeapons);
        names.Add("RPG");
        foreach (string weapon in names)
        {
            GameInput.UIWeaponIcon icon = new GameInput.UIWeaponIcon();
            icon.weaponName = weapon;
            icon.texture = BlankTexture(weapon + "Icon");
            icons.Add(icon);
        }
        input.weaponIcons = icons.ToArray();

        // Each touch button is a child of TouchControls with its own script and an EasyButton.
        TouchButton<JumpButton>(controls, "JumpButton");
        TouchButton<AimButton>(controls, "AimButton");
        TouchButton<ActivateButton>(controls, "ActivateButton");
        TouchButton<ChangeButton>(controls, "ChangeButton");
        TouchButton<ChangeLeftButton>(controls, "ChangeLeftButton");
        // The weapon background carries an EasyButton with no script of its own.
        Obj("WeapBackgroundTexture", controls).AddComponent<EasyButton>();
        TouchButton<ReloadButton>(controls, "ReloadButton");
        GameObject joystick = Obj("MoveJoystick", controls);
        joystick.AddComponent<MoveJoystick>();
        // The joystick carries both MoveJoystick and EasyJoystick on one object.
        joystick.AddComponent<EasyJoystick>();
        TouchButton<CrouchButton>(controls, "CrouchButton");
        TouchButton<StandupButton>(controls, "StandupButton");
    }

    /// <summary>
    /// Puts T and then an EasyButton on a new child. Program's touch command finds such objects by
    /// name and requires the EasyButton.
    /// </summary>
    static void TouchButton<T>(GameObject parent, string name) where T : MonoBehaviour
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<T>();
        go.AddComponent<EasyButton>();
    }

    /// <summary>The pooled ragdoll: RagdollController, the armour parts, two rigid bodies and a death camera.</summary>
    public static GameObject BuildRagdollPrefab()
    {
        // The ragdoll collects the Armor children, in child order, after ArmorParts has filled
        // them.
        GameObject prefab = Engine.NewAsset("Ragdoll");
        RagdollController ragdoll = prefab.AddComponent<RagdollController>();
        GameObject parts = Obj("Armor", prefab);
        ArmorParts(parts);
        ragdoll.armorParts = new List<GameObject>();
        // Only the children present at this point go into armorParts.
        for (int i = 0; i < parts.transform.childCount; i++)
            ragdoll.armorParts.Add(parts.transform.GetChild(i).gameObject);
        // Hips, Spine and Head each get a kinematic rigid body on a child of that name.
        foreach (string bone in new[] { "Hips", "Spine", "Head" })
        {
            Rigidbody body = Obj(bone, prefab).AddComponent<Rigidbody>();
            body.isKinematic = true;
        }
        // The death camera is handed to the RagdollController, and respawnDelay is set to 3.
        GameObject deathCamera = Obj("DeathCamera", prefab, false);
        deathCamera.AddComponent<Camera>();
        ragdoll.deathCamera = deathCamera;
        ragdoll.respawnDelay = 3;
        return prefab;
    }

    /// <summary>The local player: FPS controller, ladder, damage with hit boxes, pick-ups, camera and weapons.</summary>
    public static GameObject BuildPlayerPrefab(GameObject ragdollPrefab, bool online)
    {
        GameObject prefab = Engine.NewAsset("Player");
        prefab.tag = "Player";
        CharacterController controller = prefab.AddComponent<CharacterController>();
        // Height is 2 and radius 0.5. On this scale the camera sits at 1.6, and DamageSetup places
        // the body box at 1 and the head at 1.8.
        controller.height = 2;
        controller.radius = 0.5f;
        prefab.AddComponent<FPScontroller>();
        prefab.AddComponent<LadderPlayer>();
        // PhotonView is added only online, while PlayerNetworkController is added in both cases.
        if (online)
            prefab.AddComponent<PhotonView>();
        prefab.AddComponent<PlayerNetworkController>();

        GameObject camera = Obj("PlayerCamera", prefab);
        camera.AddComponent<Camera>();
        // Both this camera and the room camera carry the MainCamera tag.
        camera.tag = "MainCamera";
        camera.transform.localPosition = new Vector3(0, 1.6f, 0);
        // The weapon manager hangs under the camera with the full PlayerWeapons list, and mine is
        // true.
        WeaponManager weaponManager = BuildWeaponManager(camera, PlayerWeapons, true, online);

        PlayerDamage damage = prefab.AddComponent<PlayerDamage>();
        DamageSetup(damage, prefab, ragdollPrefab, weaponManager, true);

        WeaponPickUp pickUp = prefab.AddComponent<WeaponPickUp>();
        pickUp.weapManager = weaponManager;
        // The pick-up's action and timer lists start out empty.
        pickUp.actionsList = new List<string>();
        pickUp.timer = new List<float>();
        return prefab;
    }

    /// <summary>A bot: AI settings, name tag, damage with hit boxes and the bots' weapons.</summary>
    public static GameObject BuildBotPrefab(GameObject ragdollPrefab)
    {
        GameObject prefab = Engine.NewAsset("Bot");
        CharacterController controller = prefab.AddComponent<CharacterController>();
        controller.height = 2;
        controller.radius = 0.5f;
        prefab.AddComponent<AIController>();
        prefab.AddComponent<DrawPlayerName>();
        prefab.AddComponent<PlayerNetworkController>();

        GameObject hands = Obj("Hands", prefab);
        hands.transform.localPosition = new Vector3(0, 1.6f, 0);
        // The bot carries PlayerWeapons plus RPG, 13 weapons. They are built with mine and online
        // both false, so its pick-ups are never network prefabs.
        List<string> weapons = new List<string>(PlayerWeapons);
        weapons.Add("RPG");
        WeaponManager weaponManager = BuildWeaponManager(hands, weapons.ToArray(), false, false);

        PlayerDamage damage = prefab.AddComponent<PlayerDamage>();
        DamageSetup(damage, prefab, ragdollPrefab, weaponManager, false);
        return prefab;
    }

    /// <summary>
    /// mine becomes isMine: true for the local player, false for a bot. Every shooter starts at 100
    /// hp with two hit boxes. Body is given 34 and Head 100 as the HitBoxes' second argument.
    /// </summary>
    static void DamageSetup(PlayerDamage damage, GameObject prefab, GameObject ragdollPrefab, WeaponManager weaponManager, bool mine)
    {
        damage.isMine = mine;
        damage.hp = 100;
        damage.ragdoll = ragdollPrefab;
        damage.weaponManager = weaponManager;
        damage.bloodyScreen = BlankTexture("BloodyScreen");
        damage.hitMarkTexture = BlankTexture("HitMark");
        damage.hitBoxes = new List<PlayerDamage.HitBoxes>();

        GameObject body = Obj("Body", prefab);
        body.transform.localPosition = new Vector3(0, 1, 0);
        BoxCollider bodyCollider = body.AddComponent<BoxCollider>();
        bodyCollider.size = new Vector3(1.2f, 1, 1.2f); // wider than the controller, so shots meet it first
        PlayerDamage.HitBoxes bodyBox = new PlayerDamage.HitBoxes(bodyCollider, 34);
        bodyBox.boxName = "Body";
        damage.hitBoxes.Add(bodyBox);

        GameObject head = Obj("Head", prefab);
        head.transform.localPosition = new Vector3(0, 1.8f, 0);
        // The head box keeps the default BoxCollider size and sits 0.8 above the body box's
        // centre.
        PlayerDamage.HitBoxes headBox = new PlayerDamage.HitBoxes(head.AddComponent<BoxCollider>(), 100);
        headBox.boxName = "Head";
        damage.hitBoxes.Add(headBox);

        // This Armor child is filled by ArmorParts, as the ragdoll's is.
        GameObject armor = Obj("Armor", prefab);
        ArmorParts(armor);
    }

    /// <summary>
    /// For each name in order, builds a WeaponScript child and a pick-up prefab. A weapon therefore
    /// has the same index in allWeapons and pickupWeapons.
    /// </summary>
    static WeaponManager BuildWeaponManager(GameObject parent, string[] weaponNames, bool mine, bool online)
    {
        GameObject go = Obj("WeaponManager", parent);
        WeaponManager manager = go.AddComponent<WeaponManager>();
        manager.isMine = mine;
        manager.allWeapons = new List<WeaponScript>();
        manager.pickupWeapons = new List<WeaponManager.WeaponPickupData>();
        foreach (string weaponName in weaponNames)
        {
            manager.allWeapons.Add(BuildWeapon(go, weaponName));
            WeaponManager.WeaponPickupData pickup = new WeaponManager.WeaponPickupData();
            pickup.weaponName = weaponName;
            pickup.weaponPrefab = BuildPickupPrefab(weaponName, online);
            manager.pickupWeapons.Add(pickup);
        }
        return manager;
    }

    /// <summary>The kind of gun and its ammunition, by weapon name.</summary>
    public static WeaponScript.gunType GunTypeOf(string weaponName)
    {
        // For example, Slugger gives SHOTGUN and Revolver gives RIFLE. Any unlisted name, such as
        // Smg, PDR or HMG, falls to MACHINEGUN. Program's Rounds picks the ammo fields by this
        // type.
        switch (weaponName)
        {
        case "Shotgun":
        case "Slugger":
            return WeaponScript.gunType.SHOTGUN;
        case "RPG":
        case "Grenade":
            return WeaponScript.gunType.GRENADE_LAUNCHER;
        case "Sniper":
        case "Revolver":
        case "Pistol":
            return WeaponScript.gunType.RIFLE;
        default:
            return WeaponScript.gunType.MACHINEGUN;
        }
    }

    /// <summary>
    /// The Animation gets all five WeaponClips under their own names before WeaponAnimation is
    /// added.
    /// </summary>
    static WeaponScript BuildWeapon(GameObject parent, string weaponName)
    {
        GameObject go = Obj(weaponName, parent);
        Animation animation = go.AddComponent<Animation>();
        foreach (string clip in WeaponClips)
            animation.AddClip(NewClip(clip), clip);
        go.AddComponent<WeaponAnimation>();
        WeaponScript weapon = go.AddComponent<WeaponScript>();
        // weaponName holds the alias from GlobalDefines, while the object keeps the plain name.
        weapon.weaponName = GlobalDefines.GetWeaponAlias(weaponName);
        weapon.GunType = GunTypeOf(weaponName);
        // Auto-aim is on for the RPG only.
        weapon.AutoAimEnable = weaponName == "RPG";
        return weapon;
    }

    /// <summary>The pick-up a dead shooter drops: tagged "PickUp" with a trigger; removes itself after 60 s.</summary>
    static GameObject BuildPickupPrefab(string weaponName, bool online)
    {
        // Online, the pick-up gets a PhotonView and a network controller and is registered with
        // PhotonNetwork under its prefab name. Offline, it gets WPickupController instead.
        GameObject prefab = Engine.NewAsset(weaponName + "Pickup");
        prefab.tag = "PickUp";
        BoxCollider trigger = prefab.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        if (online)
        {
            prefab.AddComponent<PhotonView>();
            prefab.AddComponent<WPickupNetworkController>();
            PhotonNetwork.RegisterPrefab(prefab.name, prefab);
        }
        else
        {
            prefab.AddComponent<WPickupController>();
        }
        return prefab;
    }

    static AnimationClip NewClip(string name)
    {
        AnimationClip clip = new AnimationClip();
        clip.name = name;
        // Reload lasts 2 s and every other clip 0.5 s.
        clip.length = name == "Reload" ? 2f : 0.5f;
        return clip;
    }
}
