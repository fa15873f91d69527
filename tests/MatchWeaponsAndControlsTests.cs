/*
 * Drives whole matches through the game's own menus and checks weapon handling, pickups, touch
 * controls, ladders, room flags and factions from outside the game code. Each test reaches a match
 * through JoinMatch (the offline campaign on Factory) or JoinOnlineMatch (a room created from the
 * online menu); both end in LoadAndJoin, which waits for the scene, stops the bots and joins team
 * 1. Tests then feed keys, axes, buttons, touches and swipes, advance frames with Engine.Step or
 * Engine.Run, and read the weapon manager, HUD labels, transforms and static queries on GameInput,
 * GameUtils and FactionManager. Small helpers name the active weapon, look a weapon up, drop a
 * pickup and scan the debug log for exceptions, which most tests check last.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Match play: weapons in hand, pickups, touch controls, ladders, room flags and factions.
/// Every test gets into a match as the program does; the engine stand-in's physics sends the trigger messages.
/// </summary>
public class MatchWeaponsAndControlsTests : GameTest
{
    /// <summary>
    /// Resets the touch count to zero before each test, so the touch-button checks start with no
    /// finger down.
    /// </summary>
    public MatchWeaponsAndControlsTests()
    {
        EasyTouch.SetTouchCount(0);
    }

    /// <summary>The campaign's team deathmatch on Factory, joined for team 1; returns the local player.</summary>
    static GameObject JoinMatch()
    {
        // Starts the menu only when none exists yet; a test that already opened the menu, as the
        // options test does, keeps the settings it made there.
        if (NGUIMainMenu.Instance == null)
            StartMenu();
        Click("MainPanel/PlayCampaignButton");
        Click("MissionsPanel/PlayButton");
        LoadAndJoin("Factory");
        // The local player is the shooter object of GameManager's own player entry, which carries
        // the weapon manager and controllers the tests query.
        return GameManager.Instance.myPlayer.shooter;
    }

    /// <summary>An online room created from the menu (toggles named are switched on), joined for team 1.</summary>
    static GameObject JoinOnlineMatch(params string[] createToggles)
    {
        StartMenu();
        Click("MainPanel/PlayOnlineButton");
        Click("OnlinePanel/CreateButton");
        // Each name is a toggle under CreatePanel; switching it on before StartButton puts that
        // option into the created room, as the double-flag test reads back through GameUtils.
        foreach (string toggle in createToggles)
            Find("CreatePanel/" + toggle).GetComponent<UIToggle>().value = true;
        Click("CreatePanel/StartButton");
        // The map comes from the room's MapName custom property, so the created room decides which
        // scene to wait for.
        LoadAndJoin((string)PhotonNetwork.room.customProperties["MapName"]);
        // Online, the local player is found through GlobalManager instead of GameManager.
        return GlobalManager.Instance.MyPlayerInstance;
    }

    static void LoadAndJoin(string map)
    {
        // Steps frame by frame until the named scene is loaded, giving up after 600 frames; the
        // assert then reports a load that never finished instead of letting later lookups fail.
        for (int i = 0; i < 600 && Engine.LoadedScene != map; i++)
            Engine.Step();
        Assert.Equal(map, Engine.LoadedScene);
        MatchTests.StopBots(); // the bots hold their fire: these tests are the player's own
        // Ten more frames run before the click, so the loaded scene's objects have been through
        // their first frames when the join button is pressed.
        Settle(10);
        Click("RoomMenu/JoinTeam1Button");
    }

    static WeaponManager Weapons(GameObject shooter)
    {
        // The manager sits on a child of the shooter, so the search covers children.
        return shooter.GetComponentInChildren<WeaponManager>();
    }

    static string Active(WeaponManager manager)
    {
        // Lists every weapon whose game object is active, joined by commas; a single name
        // therefore means exactly one weapon is out, and during a switch the old weapon is still
        // the one listed.
        return string.Join(",", manager.allWeapons.Where(w => w.gameObject.activeSelf).Select(w => w.name));
    }

    static WeaponScript Weapon(WeaponManager manager, string name)
    {
        // First throws when no weapon has that name, which fails the test at the lookup.
        return manager.allWeapons.First(w => w.name == name);
    }

    /// <summary>One of the start's input lines (it runs its frames).</summary>
    static void Run(string line)
    {
        // RunCommand returns false for a line it did not run; the line itself becomes the failure
        // message.
        Assert.True(Program.RunCommand(line), line);
    }

    /// <summary>The player's own manager drops a weapon as a pickup (as a death does); returns it.</summary>
    static GameObject DropPickup(WeaponManager manager, string weaponName)
    {
        // One step after the drop lets the spawned pickup appear and its trigger meet the player
        // standing on it.
        manager.DropWeapon(weaponName);
        Engine.Step();
        // The spawned pickup keeps Unity's clone name, so it is looked up as the weapon name plus
        // Pickup(Clone); a pickup already taken in that step is not found.
        return GameObject.Find(weaponName + "Pickup(Clone)");
    }

    static void NoExceptions()
    {
        // Any logged message starting with Exception: fails the test, so errors the game catches
        // and logs still count.
        Assert.DoesNotContain(Debug.Messages, m => m.StartsWith("Exception:"));
    }

    // ---- weapons in hand

    [Fact]
    public void NumberKeySwitchesWeaponAfterSwitchTimeWithTakeOutAndIn()
    {
        // Timeline of a switch by key 2: at frame 15 the Smg is still the only active weapon,
        // playing TakeOut and lowered to (0, -0.14, -0.14); by frame 26 the Pistol has replaced
        // it, playing TakeIn from below its rest position; by frame 41 it is back at local zero.
        WeaponManager manager = Weapons(JoinMatch());
        WeaponScript smg = Weapon(manager, "Smg");
        WeaponScript pistol = Weapon(manager, "Pistol");
        Assert.Equal("Smg", Active(manager));

        Input.PressKey("2");
        Engine.Run(15);
        Assert.Equal("Smg", Active(manager));
        Assert.True(smg.GetComponent<Animation>().IsPlaying("TakeOut"));
        Assert.Equal(new Vector3(0, -0.14f, -0.14f), smg.transform.localPosition);

        Engine.Run(11);
        Assert.Equal("Pistol", Active(manager));
        Assert.True(pistol.GetComponent<Animation>().IsPlaying("TakeIn"));
        Assert.True(pistol.transform.localPosition.y < 0);
        Engine.Run(15);
        Assert.Equal(Vector3.zero, pistol.transform.localPosition);
        // The choice is stored under lastSelectedWeapon, and the reload touch button's texture
        // changes to the held weapon's icon.
        Assert.Equal("Pistol", PlayerPrefs.GetString("lastSelectedWeapon"));
        Assert.Equal("PistolIcon", Find("TouchControls/ReloadButton").GetComponent<EasyButton>().NormalTexture.name);
        NoExceptions();
    }

    [Fact]
    public void WheelCyclesWeaponsAndWrapsAround()
    {
        // With only Smg and Pistol available, wheel down from the Smg and wheel up from the Pistol
        // each run off an end of the list and wrap to the other; the shotgun loop below shows the
        // direction with three weapons, up forward and down back.
        WeaponManager manager = Weapons(JoinMatch());
        // The axis is held for one step and then cleared, so a single notch is read; the 30 frames
        // after let the switch finish.
        Input.SetAxis("Mouse ScrollWheel", -1);
        Engine.Step();
        Input.SetAxis("Mouse ScrollWheel", 0);
        Engine.Run(30);
        Assert.Equal("Pistol", Active(manager));

        Input.SetAxis("Mouse ScrollWheel", 1);
        Engine.Step();
        Input.SetAxis("Mouse ScrollWheel", 0);
        Engine.Run(30);
        Assert.Equal("Smg", Active(manager));
        Assert.Equal("Smg", PlayerPrefs.GetString("lastSelectedWeapon"));
    }

    [Fact]
    public void SwitchIsRefusedWhileSwitchingAndWhileTheMagazineIsEmptyWithSpareAmmo()
    {
        GameObject player = JoinMatch();
        WeaponManager manager = Weapons(player);

        // a key past the list and a second key while the first switch runs are ignored
        Input.PressKey("5");
        Engine.Run(30);
        Assert.Equal(0, manager.index);
        Input.PressKey("2");
        Engine.Step();
        // Key 1 arrives one frame after key 2, while that switch is still running, so the Pistol
        // is still the weapon that ends up active.
        Input.PressKey("1");
        Engine.Run(30);
        Assert.Equal("Pistol", Active(manager));

        // machine gun: empty with spare ammo stays, empty without goes
        Input.PressKey("1");
        Engine.Run(30);
        // bulletsLeft is the loaded magazine and clips the spare ammo; an empty magazine with
        // spare ammo keeps the weapon in hand, and only with clips at zero does key 2 move to the
        // Pistol.
        WeaponScript smg = Weapon(manager, "Smg");
        smg.machineGun.bulletsLeft = 0;
        Input.PressKey("2");
        Engine.Run(30);
        Assert.Equal("Smg", Active(manager));
        smg.machineGun.clips = 0;
        Input.PressKey("2");
        Engine.Run(30);
        Assert.Equal("Pistol", Active(manager));

        // shotgun (picked up): its own spare ammo decides, not the machine gun's
        DropPickup(manager, "Shotgun");
        // The Pickup button takes the shotgun dropped at the player's feet, and the taken weapon
        // becomes the held one at once.
        Input.PressButton("Pickup");
        Engine.Run(2);
        WeaponScript shotgun = Weapon(manager, "Shotgun");
        Assert.Equal("Shotgun", Active(manager));
        shotgun.ShotGun.bulletsLeft = 0;
        Input.PressKey("1");
        Engine.Run(30);
        Assert.Equal("Shotgun", Active(manager));
        shotgun.ShotGun.clips = 0;
        // Each pass takes the shotgun with key 3, then leaves by key 1 (wheel 0 leaves the axis
        // untouched), wheel up or wheel down; up wraps from the shotgun, last of three, to the
        // Smg, and down steps back to the Pistol.
        foreach (float wheel in new[] { 0f, 1f, -1f })
        {
            // without spare ammo a key, the wheel up and the wheel down all let go of it
            Input.PressKey("3");
            Engine.Run(30);
            if (wheel == 0)
                Input.PressKey("1");
            Input.SetAxis("Mouse ScrollWheel", wheel);
            Engine.Step();
            Input.SetAxis("Mouse ScrollWheel", 0);
            Engine.Run(30);
            Assert.Equal(wheel < 0 ? "Pistol" : "Smg", Active(manager));
        }
        NoExceptions();
    }

    [Fact]
    public void BotsTakeSetWeaponAndDamageFactorMessages()
    {
        JoinMatch();
        // Every player entry after the first is checked as a bot: each holds one weapon from
        // GameManager.weapons with a damage factor between 0.21 and 0.3, while every weapon it is
        // not holding keeps 1.
        foreach (GameManager.Player bot in GameManager.Instance.players.Skip(1))
        {
            WeaponManager manager = Weapons(bot.shooter);
            string held = Active(manager);
            Assert.Contains(held, GameManager.weapons);
            float factor = Weapon(manager, held).DamageFactor;
            Assert.InRange(factor, 0.21f, 0.3f);
            Assert.All(manager.allWeapons.Where(w => w.name != held), w => Assert.Equal(1f, w.DamageFactor));
        }

        // a re-armed bot holds only the new weapon; an unknown name falls back to the first
        GameObject shooter = GameManager.Instance.players[1].shooter;
        WeaponManager botWeapons = Weapons(shooter);
        // BroadcastMessage reaches the weapon manager on the shooter's children; the new weapon is
        // active and carries the factor in the same frame, before any step.
        shooter.BroadcastMessage("SetWeapon", "Sniper");
        shooter.BroadcastMessage("SetWeaponDamageFactor", 0.25f);
        Assert.Equal("Sniper", Active(botWeapons));
        Assert.Equal(0.25f, Weapon(botWeapons, "Sniper").DamageFactor);
        // An unknown name needs one step to settle on the Pistol, which is then also the manager's
        // SelectedWeapon.
        shooter.BroadcastMessage("SetWeapon", "NoSuchGun");
        Engine.Step();
        Assert.Equal("Pistol", Active(botWeapons));
        Assert.Same(Weapon(botWeapons, "Pistol"), botWeapons.SelectedWeapon);
        NoExceptions();
    }

    // ---- pickups

    [Fact]
    public void StandingInAPickupTakesAmmoAndShowsTheMessageUntilItTimesOut()
    {
        // clips counts spare bullets, so one pickup adds exactly one magazine's worth,
        // bulletsPerClip.
        WeaponManager manager = Weapons(JoinMatch());
        WeaponScript pistol = Weapon(manager, "Pistol");
        int clips = pistol.machineGun.clips;

        // dropped at his feet, the physics step finds it and the ammo is taken at once
        Assert.True(DropPickup(manager, "Pistol") == null);
        Assert.Equal(clips + pistol.machineGun.bulletsPerClip, pistol.machineGun.clips);
        Assert.Equal("Picked ammo for | " + pistol.weaponName, Label("HUD/ActionsInfoLabel"));
        // The message is still shown 240 frames on and gone 20 frames later, so its timeout falls
        // between those two points.
        Engine.Run(240);
        Assert.Equal("Picked ammo for | " + pistol.weaponName, Label("HUD/ActionsInfoLabel"));
        Engine.Run(20);
        Assert.Equal("", Label("HUD/ActionsInfoLabel"));
        NoExceptions();
    }

    [Fact]
    public void WalkingOntoADroppedWeaponPromptsAndThePickupButtonTakesIt()
    {
        WeaponManager manager = Weapons(JoinMatch());
        GameObject pickup = DropPickup(manager, "Shotgun");
        // The prompt shows the weapon alias from GlobalDefines rather than the object name.
        string prompt = "Press <F> to pick  |  " + GlobalDefines.GetWeaponAlias("Shotgun");
        Assert.Equal(prompt, Label("HUD/LowerInfoLabel"));

        // stepped off it he has left its trigger: no prompt, and the button takes nothing
        Run("axis Horizontal 1");
        Run("axis Horizontal 0");
        Run("button Pickup press");
        Assert.Equal("", Label("HUD/LowerInfoLabel"));
        Assert.Equal("Smg", Active(manager));

        // Walking back left by the same held axis re-enters the trigger and the prompt returns.
        Run("axis Horizontal -1");
        Run("axis Horizontal 0");
        Assert.Equal(prompt, Label("HUD/LowerInfoLabel"));
        Run("button Pickup press");
        Assert.Equal("Shotgun", Active(manager));
        Assert.Contains(Weapon(manager, "Shotgun"), manager.GetAvailableWeapons());
        Assert.True(pickup == null);
        Assert.Equal("Picked | " + Weapon(manager, "Shotgun").weaponName, Label("HUD/ActionsInfoLabel"));
        Assert.Equal("", Label("HUD/LowerInfoLabel"));
        NoExceptions();
    }

    [Fact]
    public void PickupRulesAmmoLimitCrouchingAndSwitching()
    {
        GameObject player = JoinMatch();
        WeaponManager manager = Weapons(player);

        // full (the pistol's limit is ten magazines) the ammo stays on the floor until there is room
        WeaponScript pistol = Weapon(manager, "Pistol");
        // clips holds bullets, so ten full magazines is bulletsPerClip * 10; at that limit the
        // pistol pickup is left on the floor and is still found.
        pistol.machineGun.clips = pistol.machineGun.bulletsPerClip * 10;
        GameObject pistolPickup = DropPickup(manager, "Pistol");
        Assert.True(pistolPickup != null);
        // Emptying the spare ammo lets the very next step take it, so the trigger keeps checking
        // while the player stands in it.
        pistol.machineGun.clips = 0;
        Engine.Step();
        // The reference was found before the pickup was destroyed; Unity's == null reports a
        // destroyed object as null, which an Assert.Null on the reference would not see.
        Assert.True(pistolPickup == null);
        Assert.Equal(pistol.machineGun.bulletsPerClip, pistol.machineGun.clips);

        // crouching in the frame of the press changes the controller's height, which forgets the pickup
        GameObject shotgunPickup = DropPickup(manager, "Shotgun");
        // Crouch and Pickup are pressed for the same frame; afterwards the controller height is 1
        // and the shotgun is still not held.
        Input.PressButton("Crouch");
        Input.PressButton("Pickup");
        Engine.Step();
        Assert.Equal(1, player.GetComponent<CharacterController>().height);
        Assert.Equal("Smg", Active(manager));

        // no prompt and no pick while a switch runs
        Input.PressKey("2");
        Engine.Step();
        Engine.Step();
        Assert.Equal("", Label("HUD/LowerInfoLabel"));
        Input.PressButton("Pickup");
        Engine.Step();
        Assert.True(shotgunPickup != null);
        Assert.DoesNotContain(Weapon(manager, "Shotgun"), manager.GetAvailableWeapons());
        NoExceptions();
    }

    [Fact]
    public void DroppedPickupRemovesItselfAfterSixtySeconds()
    {
        GameObject pickup = DropPickup(Weapons(JoinMatch()), "Shotgun");
        Assert.NotNull(pickup.GetComponent<WPickupController>());
        // Still present after 2990 frames and destroyed by 3010, which brackets the sixty seconds.
        Engine.Run(2990);
        Assert.True(pickup != null);
        Engine.Run(20);
        Assert.True(pickup == null);
    }

    [Fact]
    public void OnlineDroppedPickupRemovesItselfThroughItsRpc()
    {
        // Online the drop spawns objects carrying WPickupNetworkController; all are collected
        // first so each held reference can be checked against the same 2990 and 3010 frame
        // bracket.
        WeaponManager manager = Weapons(JoinOnlineMatch());
        manager.DropWeapon("Shotgun");
        Engine.Step();
        List<WPickupNetworkController> pickups = Object.FindObjectsOfType<WPickupNetworkController>().ToList();
        Assert.NotEmpty(pickups);
        Engine.Run(2990);
        Assert.All(pickups, p => Assert.True(p != null));
        Engine.Run(20);
        Assert.All(pickups, p => Assert.True(p == null));
        NoExceptions();
    }

    // ---- touch controls

    [Fact]
    public void TouchButtonsGiveHeldAndOneShotStatesFromEasyButtonEvents()
    {
        JoinMatch();
        // SetCrouchStandButtons(true, true) shows the crouch button and hides the stand-up one,
        // and (true, false) the reverse, so each component is fetched while its object is visible.
        GameInput.SetCrouchStandButtons(true, true);
        Assert.Null(GameObject.Find("StandupButton"));
        CrouchButton crouch = Find("TouchControls/CrouchButton").GetComponent<CrouchButton>();
        GameInput.SetCrouchStandButtons(true, false);
        Assert.Null(GameObject.Find("CrouchButton"));
        StandupButton standup = Find("TouchControls/StandupButton").GetComponent<StandupButton>();
        Input.PressButton("Crouch"); // crouched, the player keeps the crouch button shown
        Engine.Step();
        ActivateButton activate = Find("TouchControls/ActivateButton").GetComponent<ActivateButton>();
        ReloadButton reload = Find("TouchControls/ReloadButton").GetComponent<ReloadButton>();
        ChangeButton change = Find("TouchControls/ChangeButton").GetComponent<ChangeButton>();
        ChangeLeftButton changeLeft = Find("TouchControls/ChangeLeftButton").GetComponent<ChangeLeftButton>();
        // Each entry pairs a button's name with its held state (GetPressed) and its one-frame
        // state (GetDown).
        var held = new (string name, System.Func<bool> pressed, System.Func<bool> down)[]
        {
            ("ActivateButton", activate.GetPressed, activate.GetDown), ("ReloadButton", reload.GetPressed, reload.GetDown),
            ("ChangeButton", change.GetPressed, change.GetDown), ("ChangeLeftButton", changeLeft.GetPressed, changeLeft.GetDown),
            ("CrouchButton", crouch.GetPressed, crouch.GetDown),
        };
        // For each held button: a press makes both states true and reading GetDown twice does not
        // clear it; after a step only the held state remains; a release clears it; a press
        // followed by the touch count dropping to zero clears both on the next step.
        foreach (var button in held)
        {
            EasyButton.HostPress(button.name);
            Assert.True(button.pressed() && button.down() && button.down(), button.name);
            Engine.Step();
            Assert.True(button.pressed() && !button.down(), button.name);
            EasyButton.HostRelease(button.name);
            Assert.False(button.pressed(), button.name);
            EasyButton.HostPress(button.name);
            EasyTouch.SetTouchCount(0);
            Engine.Step();
            Assert.False(button.pressed() || button.down(), button.name);
        }
        // the hidden stand-up button hears nothing
        EasyButton.HostPress("StandupButton");
        Assert.False(standup.GetPressed());

        // jump and aim latch a tap until it is read; lifting every finger drops it
        JumpButton jump = Find("TouchControls/JumpButton").GetComponent<JumpButton>();
        AimButton aim = Find("TouchControls/AimButton").GetComponent<AimButton>();
        // A jump tap reads true once and false on the next read, and aim reads false before it is
        // pressed; aim pressed and then every finger lifted reads false after a step, without
        // having been read first.
        EasyButton.HostPress("JumpButton");
        Assert.False(aim.GetPressed());
        Assert.True(jump.GetPressed());
        Assert.False(jump.GetPressed());
        EasyButton.HostPress("AimButton");
        EasyTouch.SetTouchCount(0);
        Engine.Step();
        Assert.False(aim.GetPressed());
        NoExceptions();
    }

    [Fact]
    public void OptionsSetSensitivityInvertYAndTheJoystickSide()
    {
        StartMenu();
        Click("UpBar/SettingsButton");
        // Slider at its lowest, Y inverted and the joystick on the right, all set before
        // JoinMatch, which keeps this already started menu.
        Find("OptionsPanel/SensitivitySlider").GetComponent<UISlider>().value = 0;
        Find("OptionsPanel/InvertYAxisToggle").GetComponent<UIToggle>().value = true;
        Find("OptionsPanel/JoystickRightToggle").GetComponent<UIToggle>().value = true;
        Click("UpBar/BackButton");
        JoinMatch();

        // The lowest slider value gives a rotate sensitivity of 0.01; a mouse axis of 1 comes out
        // as 0.025 on X and, inverted, -0.025 on Y.
        Assert.Equal(0.01f, GameInput.Instance.rotateSensitivity);
        Input.SetAxis("Mouse X", 1);
        Input.SetAxis("Mouse Y", 1);
        Assert.Equal(0.025f, GameInput.GetRotateAxisX(), 4);
        Assert.Equal(-0.025f, GameInput.GetRotateAxisY(), 4);

        EasyJoystick joystick = Find("TouchControls/MoveJoystick").GetComponent<EasyJoystick>();
        // On the right the joystick anchors lower right with its horizontal offset mirrored (-25
        // against the 25 seen in the swipe test), the aim button moves to the lower left and the
        // crouch button to offset (-240, -10).
        Assert.Equal(EasyJoystick.JoystickAnchor.LowerRight, joystick.JoyAnchor);
        Assert.Equal(new Vector2(-25, -20), joystick.JoystickPositionOffset);
        EasyButton aim = Find("TouchControls/AimButton").GetComponent<EasyButton>();
        Assert.Equal(EasyButton.ButtonAnchor.LowerLeft, aim.Anchor);
        Assert.Equal(new Vector2(40, -210), aim.Offset);
        GameInput.SetCrouchStandButtons(true, true);
        Assert.Equal(new Vector2(-240, -10), Find("TouchControls/CrouchButton").GetComponent<EasyButton>().Offset);
    }

    [Fact]
    public void SwipesOutsideTheJoystickMarkGameInputSwiping()
    {
        JoinMatch();
        EasyJoystick joystick = Find("TouchControls/MoveJoystick").GetComponent<EasyJoystick>();
        Assert.Equal(EasyJoystick.JoystickAnchor.LowerLeft, joystick.JoyAnchor);
        Assert.Equal(new Vector2(25, -20), joystick.JoystickPositionOffset);

        // The swipe starts at (900, 400), away from the move joystick anchored lower left; a swipe
        // end from finger 1 leaves finger 0's swipe running, and only finger 0's end stops it.
        Gesture swipe = new Gesture { fingerIndex = 0, position = new Vector2(900, 400), deltaPosition = new Vector2(5, 0) };
        EasyTouch.FeedSwipeStart(swipe);
        EasyTouch.FeedSwipe(swipe);
        Assert.True(GameInput.GetIsSwiping());
        EasyTouch.FeedSwipeEnd(new Gesture { fingerIndex = 1 });
        Assert.True(GameInput.GetIsSwiping());
        EasyTouch.FeedSwipeEnd(swipe);
        Assert.False(GameInput.GetIsSwiping());

        // on the move joystick, while swiping is off, or with the controls disabled: no swipe
        EasyTouch.FeedSwipeStart(new Gesture { fingerIndex = 0, position = new Vector2(125, 120) });
        Assert.False(GameInput.GetIsSwiping());
        GameInput.SetCanSwipe(false);
        EasyTouch.FeedSwipeStart(swipe);
        Assert.False(GameInput.GetIsSwiping());
        GameInput.SetCanSwipe(true);
        // Disabling the GameInput component stops swipes as well; with it and swiping both on
        // again, the same gesture counts.
        GameInput.Instance.enabled = false;
        EasyTouch.FeedSwipeStart(swipe);
        Assert.False(GameInput.GetIsSwiping());
        GameInput.Instance.enabled = true;
        EasyTouch.FeedSwipeStart(swipe);
        Assert.True(GameInput.GetIsSwiping());
        NoExceptions();
    }

    [Fact]
    public void RunFlagAndShowHideSetters()
    {
        JoinMatch();
        // A forward axis of 1 counts as running, while 0.5 does not.
        Input.SetAxis("Vertical", 1);
        Engine.Step();
        Assert.True(GameInput.GetRunInput());
        Input.SetAxis("Vertical", 0.5f);
        Engine.Step();
        Assert.False(GameInput.GetRunInput());

        // The three setters together hide the five objects listed, including the weapon background
        // texture and the crouch button; turning jump and change-left back on and showing the
        // stand buttons brings back four of them, the joystick staying off.
        GameInput.SetJumpButtonEnable(false);
        GameInput.SetChangeLeftButtonEnable(false);
        GameInput.SetMoveJoystickEnable(false);
        foreach (string hidden in new[] { "JumpButton", "ChangeLeftButton", "WeapBackgroundTexture", "MoveJoystick", "CrouchButton" })
            Assert.Null(GameObject.Find(hidden));
        GameInput.SetJumpButtonEnable(true);
        GameInput.SetChangeLeftButtonEnable(true);
        GameInput.SetCrouchStandButtons(true, false);
        foreach (string shown in new[] { "JumpButton", "ChangeLeftButton", "WeapBackgroundTexture", "StandupButton" })
            Find("TouchControls/" + shown);
        GameInput.SetCrouchStandButtons(false, false);
        Assert.Null(GameObject.Find("StandupButton"));
        Assert.Null(GameObject.Find("CrouchButton"));
    }

    // ---- ladders

    /// <summary>Faces the player toward the point (seen from above) and holds forward until the ladder latches him.</summary>
    static void WalkIntoLadder(GameObject player, Vector3 point)
    {
        // The yaw Atan2(x, z) in degrees turns the player's forward axis toward the point in the
        // horizontal plane, ignoring height; forward stays held for up to 1000 frames, and
        // Vertical is left at 1 on return, which the ladder test relies on to keep climbing.
        Vector3 to = point - player.transform.position;
        player.transform.rotation = Quaternion.Euler(0, (float)(System.Math.Atan2(to.x, to.z) * 180 / System.Math.PI), 0);
        Input.SetAxis("Vertical", 1);
        for (int i = 0; i < 1000 && !player.GetComponent<FPScontroller>().onLadder; i++)
            Engine.Step();
        Assert.True(player.GetComponent<FPScontroller>().onLadder);
    }

    [Fact]
    public void WalkingIntoTheLadderLatchesAndHeClimbsUpOrDownTillJumpOrTheTopLetsGo()
    {
        GameObject player = JoinOnlineMatch(); // no bots to shoot him on the way
        Transform ladder = Find("Ladder").transform;
        FPScontroller controller = player.GetComponent<FPScontroller>();
        WalkIntoLadder(player, ladder.position);
        // With forward held and the camera level he rises 6 units in 50 frames; pitched 60 degrees
        // down he descends 3 units in 25, the same rate the other way.
        float y = player.transform.position.y;
        Engine.Run(50);
        Assert.Equal(y + 6, player.transform.position.y, 3);

        // looking down he climbs down; a jump lets go and he drops to the floor
        Transform camera = player.transform.Find("PlayerCamera");
        camera.localRotation = Quaternion.Euler(60, 0, 0);
        Engine.Run(25);
        Assert.Equal(y + 3, player.transform.position.y, 3);
        // Jump is held for one step; he is off the ladder at once and falls back to floor height 0
        // within 60 frames.
        Input.SetButton("Jump", true);
        Engine.Step();
        Input.SetButton("Jump", false);
        Assert.False(controller.onLadder);
        Engine.Run(60);
        Assert.Equal(0, player.transform.position.y, 3);

        // back in from the other side, he climbs past the top, leaves the trigger and lets go
        camera.localRotation = Quaternion.identity;
        // Forward is still held, so after 100 frames he has climbed out of the top of the trigger,
        // is no longer latched and stands higher than 10.
        WalkIntoLadder(player, ladder.position);
        Engine.Run(100);
        Assert.False(controller.onLadder);
        Assert.True(player.transform.position.y > 10);
        NoExceptions();
    }

    // ---- room flags and factions

    [Fact]
    public void DoubleFlagsReachGameUtilsFromTheOnlineRoom()
    {
        // Only the double speed and double armor toggles were switched on in the create panel, so
        // double jump force reads false.
        GameObject player = JoinOnlineMatch("DoubleSpeedToggle", "DoubleArmorToggle");
        Assert.True(GameUtils.GetDoubleSpeed());
        Assert.True(GameUtils.GetDoubleArmor());
        Assert.False(GameUtils.GetDoubleJumpForce());

        Engine.Step();
        // One step after joining, the player and his held weapon both carry Team A.
        Assert.Equal("Team A", FactionManager.GetObjectFaction(player));
        Assert.Equal("Team A", Weapons(player).SelectedWeapon.shooterFaction);
        // Drawn twenty times, each team_1 point GetFreeSpawnPoint returns must lie more than 20
        // units from the player.
        for (int i = 0; i < 20; i++)
            Assert.True(Vector3.Distance(GameUtils.GetFreeSpawnPoint(RoomMultiplayerMenu.Instance.team_1.spawnPoints).position, player.transform.position) > 20);
    }

    [Fact]
    public void OfflineRoomFlagsAreOffAndNoRoomMeansOn()
    {
        StartMenu();
        // At the menu there is no room and all three flags read true; in the offline campaign
        // match all three read false.
        Assert.True(GameUtils.GetDoubleSpeed() && GameUtils.GetDoubleArmor() && GameUtils.GetDoubleJumpForce());
        JoinMatch();
        Assert.False(GameUtils.GetDoubleSpeed() || GameUtils.GetDoubleArmor() || GameUtils.GetDoubleJumpForce());
    }

    [Fact]
    public void SpawnPointAndHitRulesGoThroughFactions()
    {
        GameObject player = JoinMatch();
        Engine.Step();
        List<GameManager.Player> players = GameManager.Instance.players;
        // A teammate is any other Team A player and the enemy the first Team B player; weapons
        // carry their shooter's faction.
        GameObject mate = players.First(p => p.shooter != player && p.teamName == "Team A").shooter;
        GameObject enemy = players.First(p => p.teamName == "Team B").shooter;
        string faction = Weapons(player).SelectedWeapon.shooterFaction;
        Assert.Equal("Team A", faction);
        Assert.Equal("Team B", Weapons(enemy).SelectedWeapon.shooterFaction);
        // Team A cannot hit a teammate but can hit Team B; an object without a faction reports an
        // empty string, and two Player factions or two empty ones may still hit each other, so
        // equal factions alone do not block a hit.
        Assert.False(GameUtils.CheckCanHit(faction, FactionManager.GetObjectFaction(mate)));
        Assert.True(GameUtils.CheckCanHit(faction, FactionManager.GetObjectFaction(enemy)));
        Assert.Equal("", FactionManager.GetObjectFaction(Find("Ladder")));
        Assert.True(GameUtils.CheckCanHit("Player", "Player") && GameUtils.CheckCanHit("", ""));

        // free points keep 20 units from every shooter; with every point taken any point serves
        List<Transform> points = RoomSingleplayerMenu.Instance.allSpawnPoints;
        List<Vector3> shooters = players.Select(p => p.shooter.transform.position).ToList();
        for (int i = 0; i < 20; i++)
        {
            Vector3 free = GameUtils.GetFreeSpawnPoint(points).position;
            Assert.All(shooters, s => Assert.True(Vector3.Distance(free, s) > 20));
        }
        // Points within one unit of a shooter count as taken; given only such points,
        // GetFreeSpawnPoint still returns one of them.
        List<Transform> taken = points.Where(t => shooters.Any(s => Vector3.Distance(t.position, s) < 1)).ToList();
        Assert.Contains(GameUtils.GetFreeSpawnPoint(taken), taken);
    }

    // ---- the start's input lines

    /// <summary>Notes whether GameInput reported a swipe in any frame.</summary>
    class SwipeProbe : MonoBehaviour
    {
        /// <summary>
        /// Set once and never cleared, so a swipe seen in any frame stays recorded.
        /// </summary>
        public bool swiped;
        void Update() { swiped |= GameInput.GetIsSwiping(); }
    }

    [Fact]
    public void InputLinesHoldAndTouchEachControlTheGameReads()
    {
        GameObject player = JoinOnlineMatch(); // no bots to shoot him meanwhile
        WeaponManager manager = Weapons(player);
        CharacterController controller = player.GetComponent<CharacterController>();
        Transform camera = player.transform.Find("PlayerCamera");
        Vector3 start = player.transform.position;

        // held axes: forward running (9 units a second), right walking (6), turn and look up
        Run("axis Vertical 1");
        Run("axis Vertical 0");
        Assert.Equal(start.z + 10.8f, player.transform.position.z, 0);
        Run("axis Horizontal 1");
        Run("axis Horizontal 0");
        Assert.Equal(start.x + 7.2f, player.transform.position.x, 1);
        // Both mouse axes at 1 leave a yaw of 150 degrees and the camera pitched to 280 degrees on
        // its local x, which is 80 degrees up.
        Run("axis Mouse X 1");
        Run("axis Mouse Y 1");
        Run("axis Mouse X 0");
        Run("axis Mouse Y 0");
        Assert.Equal(150, player.transform.eulerAngles.y, 1);
        Assert.Equal(360 - 80, camera.localRotation.eulerAngles.x, 1);

        // buttons held and let go, and pressed for a frame
        Run("button Jump down");
        Assert.True(player.transform.position.y > start.y + 0.5f);
        Run("button Jump up");
        Assert.Equal(start.y, player.transform.position.y, 3);
        // Crouch press toggles: the first press sets the controller height to 1, the second
        // restores 2.
        Run("button Crouch press");
        Assert.Equal(1, controller.height);
        Run("button Crouch press");
        Assert.Equal(2, controller.height);
        WeaponScript.Magazine smg = Weapon(manager, "Smg").machineGun;
        // Fire held for one line and let go must shoot at least two bullets without emptying the
        // magazine.
        Run("button Fire down");
        Run("button Fire up");
        Assert.InRange(smg.bulletsLeft, 1, smg.bulletsPerClip - 2);
        Run("button Reload press");
        Run("frames 50"); // a reload takes 2 s
        Assert.Equal(smg.bulletsPerClip, smg.bulletsLeft);

        // touch-control buttons and a swipe
        Run("touch ChangeButton");
        Assert.Equal("Pistol", Active(manager));
        Run("touch ChangeLeftButton");
        Assert.Equal("Smg", Active(manager));
        Assert.Equal(0, EasyTouch.GetTouchCount());
        // The probe watches every frame, because by the time the swipe line returns the swipe has
        // ended and GetIsSwiping reads false.
        SwipeProbe probe = player.AddComponent<SwipeProbe>();
        Run("swipe 40 0");
        Assert.True(probe.swiped);
        Assert.False(GameInput.GetIsSwiping());
        NoExceptions();
    }
}
