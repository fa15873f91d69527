/*
 * Plays the main menu by clicks and widget changes, then checks what the up bar, the shop panels,
 * the 3D models and the saved profile show. Most tests edit the shared PlayerProfile through
 * Grant, which saves and refreshes the up bar, and use Restart to show which changes were written
 * to PlayerPrefs. Some tests turn on a Steam sign-in or the Skins DLC before starting, which
 * unlocks features the menu otherwise refuses with a popup. Any static game data a test changes is
 * put back in a finally block, and every test ends by checking that no exception was logged.
 */
using I2.Loc;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// The main menu: start, options, weapons shop, skins, armour shop and profile, run through the example's
/// menu scene with real clicks.
/// </summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// The DLC id that SteamApps.SetDlcInstalled toggles, which makes the skin features available
    /// or refused.
    /// </summary>
    static readonly AppId_t SkinsDlc = new AppId_t(1031300u);

    static PlayerProfile Profile
    {
        get { return GlobalManager.Instance.profile; }
    }

    /// <summary>Grants cash or XP as the game does (a match, a gift), saved to the prefs.</summary>
    static void Grant(int cash, int xp = 0)
    {
        // Both amounts go through the profile's own methods, so level changes happen as they do in
        // play.
        Profile.AddCash(cash);
        Profile.AddXp(xp);
        // Saving before the refresh lets a later Restart read the grant back from the prefs.
        Profile.SaveData();
        // The up bar is not redrawn by itself, so it is refreshed here for the labels to show the
        // new totals at once.
        NGUIMainMenu.Instance.RefreshUpBarData();
    }

    static T Widget<T>(string path) where T : Component
    {
        return Find(path).GetComponent<T>();
    }

    static bool Active(string path)
    {
        return Program.FindActive(path) != null;
    }

    /// <summary>The popup's message; its OK button closes it.</summary>
    static string PopupMessage()
    {
        // The text is read before the click, because clicking OK closes and deactivates the popup.
        string message = Label("PopupBox/Message");
        Click("PopupBox/ConfirmMsgButton");
        Assert.False(Active("PopupBox"));
        return message;
    }

    static void AssertRanClean()
    {
        Assert.DoesNotContain(Debug.Messages, m => m.StartsWith("Exception:"));
    }

    // Start and guest sign-in.
    [Fact]
    public void GuestSignInShowsTheMainPanelAndTheUpBar()
    {
        Scenes.StartMenu();
        // Three frames leave the sign-in unfinished: only the loading panel is up, and neither the
        // main panel nor the up bar is shown yet.
        Engine.Run(3);
        NGUIMainMenu menu = NGUIMainMenu.Instance;
        Assert.True(menu.loadingPanel.gameObject.activeInHierarchy);
        Assert.False(menu.mainPanel.gameObject.activeSelf);
        Assert.False(menu.upBarPanel.gameObject.activeSelf);
        Settle();
        Assert.True(menu.mainPanel.gameObject.activeInHierarchy);
        Assert.False(menu.loadingPanel.gameObject.activeSelf);
        // A guest starts as a generated Shooter name at level 1 with no cash. The avatar comes
        // from the Mask3 mask, which is equipped by default.
        Assert.StartsWith("Shooter", Label("UpBar/NameLabel"));
        Assert.Equal("Lvl. 1", Label("UpBar/LevelLabel"));
        Assert.Equal("0", Label("UpBar/CashLabel"));
        Assert.Equal(0f, menu.upBarExpSlider.value);
        Assert.Equal("Mask3", menu.upBarAvatarTexture.mainTexture.name);
        AssertRanClean();
    }

    // The saved name, level, XP and cash come back; a level-up since the last visit tweens the level label.
    [Fact]
    public void ReturnToTheMenuAfterALevelUpTweensTheLevelLabel()
    {
        StartMenu();
        string name = Label("UpBar/NameLabel");
        // A first start shows no level-up, so the label has no TweenScale attached.
        Assert.Null(Find("UpBar/LevelLabel").GetComponent<TweenScale>());
        Profile.AddCash(700);
        Profile.AddXp(2000);
        Profile.SaveData();

        // Loading the menu scene directly, not through Restart, keeps the in-memory profile. The
        // menu then sees a level higher than the one last shown.
        Engine.LoadScene(Scenes.MainMenuScene);
        Engine.Run(20);
        Assert.Equal("Lvl. 2", Label("UpBar/LevelLabel"));
        Assert.Equal("700", Label("UpBar/CashLabel"));
        // From the other tests, level 2 starts at 1000 XP and level 3 at 3000, so 2000 XP is (2000
        // - 1000) / (3000 - 1000) = 0.5 of the bar.
        Assert.Equal(0.5f, NGUIMainMenu.Instance.upBarExpSlider.value, 3);
        // Twenty frames catch the tween part-way, with the label grown. Once settled, it is back
        // at scale 1.
        Assert.True(Find("UpBar/LevelLabel").transform.localScale.x > 1.01f);
        Settle();
        Assert.Equal(1f, Find("UpBar/LevelLabel").transform.localScale.x, 3);

        Restart();
        Assert.Equal(name, Label("UpBar/NameLabel"));
        Assert.Equal("Lvl. 2", Label("UpBar/LevelLabel"));
        Assert.Equal("700", Label("UpBar/CashLabel"));
        // After Restart the level has already been shown, so the label is not tweened again.
        Assert.Equal(1f, Find("UpBar/LevelLabel").transform.localScale.x, 3);
        AssertRanClean();
    }

    // Options are saved and read back at the next start; the language buttons change the texts.
    [Fact]
    public void OptionsAreSavedAndReadBackAtTheNextStart()
    {
        NGUIMainMenu menu = StartMenu();
        Click("UpBar/SettingsButton");
        Assert.Equal(0.5f, menu.optionsSensitivitySlider.value);
        Assert.True(menu.optionsMediumQualityButton.value);
        Assert.True(menu.optionsChatToggle.value);
        Assert.False(menu.invertYAxisToggle.value);
        Assert.False(menu.antialisingToggle.value);
        // These are the defaults of a fresh profile, checked before any change so the values after
        // Restart can only come from saving.
        Assert.True(menu.joystickLeftToggle.value);
        Widget<UISlider>("OptionsPanel/VolumeSlider").value = 0.25f;
        Widget<UISlider>("OptionsPanel/SensitivitySlider").value = 0.75f;
        Widget<UIToggle>("OptionsPanel/HighQualityButton").value = true;
        Widget<UIToggle>("OptionsPanel/ChatToggle").value = false;
        Widget<UIToggle>("OptionsPanel/InvertYAxisToggle").value = true;
        Widget<UIToggle>("OptionsPanel/AntialiasingToggle").value = true;
        Widget<UIToggle>("OptionsPanel/JoystickRightToggle").value = true;
        Widget<UIInput>("OptionsPanel/PlayerNameInput").value = "Neo";
        // The one-letter name is refused, so the up bar keeps Neo. Only Neo is saved and read back
        // after Restart.
        Widget<UIInput>("OptionsPanel/PlayerNameInput").value = "X";
        Assert.Equal("Neo", Label("UpBar/NameLabel"));
        Click("OptionsPanel/RussianButton");
        Assert.Equal("Купить", ScriptLocalization.Get("Buy"));
        // The high-quality toggle sets Unity's quality level at once to 5.
        Assert.Equal(5, QualitySettings.GetQualityLevel());

        menu = Restart();
        Assert.Equal("Neo", Label("UpBar/NameLabel"));
        Assert.Equal("Russian", LocalizationManager.CurrentLanguage);
        Assert.Equal(0.25f, AudioListener.volume);
        Click("UpBar/SettingsButton");
        Assert.Equal(0.25f, menu.optionsVolumeSlider.value);
        Assert.Equal(0.75f, menu.optionsSensitivitySlider.value);
        Assert.True(menu.optionsHighQualityButton.value);
        Assert.False(menu.optionsMediumQualityButton.value);
        Assert.False(menu.optionsChatToggle.value);
        Assert.True(menu.invertYAxisToggle.value);
        Assert.True(menu.antialisingToggle.value);
        Assert.False(menu.joystickLeftToggle.value);
        Assert.True(menu.joystickRightToggle.value);
        Assert.Equal(5, QualitySettings.GetQualityLevel());
        // Going back to English both changes the texts and saves Language, so the next test begins
        // in English.
        Click("OptionsPanel/EnglishButton");
        Assert.Equal("Buy", ScriptLocalization.Get("Buy"));
        Assert.Equal("English", PlayerPrefs.GetString("Language"));
        AssertRanClean();
    }

    // Pick, buy, too little cash, equip to a slot taken from its holder, unequip; saved.
    [Fact]
    public void WeaponsShopBuysEquipsAndUnequips()
    {
        NGUIMainMenu menu = StartMenu();
        Grant(1500);
        Click("MainPanel/WeaponsButton");
        // The panel opens on the Deagle.
        Assert.Equal("Deagle", Label("WeaponsPanel/WeaponNameLabel"));

        Click("WeaponsPanel/Minigun");
        Assert.Equal("Minigun", Label("WeaponsPanel/WeaponNameLabel"));
        // The sliders show the selected weapon's stats scaled to 0..1, checked to three places.
        Assert.Equal(0.35f, menu.damageSlider.value, 3);
        Assert.Equal(0.88f, menu.fireRateSlider.value, 3);
        Assert.Equal(0.45f, menu.upgradeAccuracySlider.value, 3);
        Assert.Equal("Buy", Label("UpgradeButton/Label"));
        Assert.Equal("1000", Label("UpgradeButton/CashLabel"));
        Assert.False(Active("WeaponsPanel/EquipButton"));
        Click("WeaponsPanel/UpgradeButton");
        Assert.Equal("500", Label("UpBar/CashLabel"));
        // After buying, cash falls 1500 - 1000 = 500 and the buy button is hidden, so Equip takes
        // its place.
        Assert.False(Active("WeaponsPanel/UpgradeButton"));

        Click("WeaponsPanel/EquipButton");
        Assert.True(menu.weaponsEquipPanel.gameObject.activeSelf);
        Click("WeaponEquipPanel/SlotOneButton");
        Assert.True(menu.weaponsPanel.gameObject.activeSelf);
        // Slot one held the Smg. Equipping the Minigun there clears the Smg's slot, and the weapon
        // labels show slot numbers or nothing.
        Assert.Equal(1, Profile.GetProfileWeaponByName("Minigun").equipped);
        Assert.Equal(0, Profile.GetProfileWeaponByName("Smg").equipped);
        Assert.Equal("1", Label("Minigun/Label"));
        Assert.Equal(string.Empty, Label("Smg/Label"));
        Assert.True(Active("WeaponsPanel/UnequipButton"));

        Click("WeaponsPanel/Shotgun");
        Click("WeaponsPanel/UpgradeButton");
        // A refused purchase leaves the weapon at upgrade 0 and the cash unchanged.
        Assert.Equal("You need more money for that.", PopupMessage());
        Assert.Equal(0, Profile.GetProfileWeaponByName("Shotgun").upgrade);
        Assert.Equal("500", Label("UpBar/CashLabel"));

        Restart();
        Assert.Equal("500", Label("UpBar/CashLabel"));
        Click("MainPanel/WeaponsButton");
        Click("WeaponsPanel/Minigun");
        Click("WeaponsPanel/UnequipButton");
        // The unequip made after Restart is saved too: a second Restart keeps the Minigun bought
        // but out of every slot.
        Assert.Equal(0, Profile.GetProfileWeaponByName("Minigun").equipped);
        Assert.True(Active("WeaponsPanel/EquipButton"));
        Restart();
        Assert.Equal(1, Profile.GetProfileWeaponByName("Minigun").upgrade);
        Assert.Equal(0, Profile.GetProfileWeaponByName("Minigun").equipped);
        AssertRanClean();
    }

    // The equip panel shows each slot's weapon; slot three, then slot two taken from the Pistol.
    [Fact]
    public void EquipSlotsShowTheirWeaponsAndASlotHasOneWeapon()
    {
        NGUIMainMenu menu = StartMenu();
        Grant(2000);
        Click("MainPanel/WeaponsButton");
        Click("WeaponsPanel/Minigun");
        Click("WeaponsPanel/UpgradeButton");
        Click("WeaponsPanel/EquipButton");
        // Fresh profile: the Smg is in slot one, the Pistol in slot two, and slot three is empty,
        // with no weapon image.
        Assert.Equal("Smg", Find("SlotOneButton/Weapon/Texture").GetComponent<UITexture>().mainTexture.name);
        Assert.Equal("Pistol", Find("SlotTwoButton/Weapon/Texture").GetComponent<UITexture>().mainTexture.name);
        Assert.False(Active("SlotThreeButton/Weapon"));
        Click("WeaponEquipPanel/SlotThreeButton");
        Click("WeaponsPanel/Grenade");
        Click("WeaponsPanel/UpgradeButton");
        Click("WeaponsPanel/EquipButton");
        Assert.Equal("Minigun", Find("SlotThreeButton/Weapon/Texture").GetComponent<UITexture>().mainTexture.name);
        // The Grenade moves into slot two and pushes the Pistol out to 0. Slots one and three keep
        // their weapons.
        Click("WeaponEquipPanel/SlotTwoButton");
        Assert.Equal(2, Profile.GetProfileWeaponByName("Grenade").equipped);
        Assert.Equal(0, Profile.GetProfileWeaponByName("Pistol").equipped);
        Assert.Equal(3, Profile.GetProfileWeaponByName("Minigun").equipped);
        Assert.Equal(1, Profile.GetProfileWeaponByName("Smg").equipped);
        Assert.Equal("2", Label("Grenade/Label"));
        Assert.Equal(string.Empty, Label("Pistol/Label"));
        AssertRanClean();
    }

    // A weapon over the player's level stays locked (no buy button) until the level is reached.
    [Fact]
    public void AWeaponOverThePlayersLevelStaysLocked()
    {
        WeaponInfo sniper = GlobalDefines.GetWeaponInfo("Sniper");
        // The weapon table is static and shared by every test, so the required level is raised
        // only here and put back to 1 in finally even if an assertion fails.
        sniper.requiredLevel = 3;
        try
        {
            StartMenu();
            Grant(5000);
            Click("MainPanel/WeaponsButton");
            Click("WeaponsPanel/Sniper");
            Assert.Equal("Locked! Required level 3", Label("WeaponsPanel/WeaponInfoLabel"));
            Assert.True(Active("Sniper/Locked"));
            Assert.True(Active("WeaponsPanel/LockedSprite"));
            Assert.False(Active("WeaponsPanel/UpgradeButton"));
            Assert.False(Active("Minigun/Locked"));

            // 3000 XP reaches level 3. The panel is left and opened again so the lock is drawn
            // anew for the new level.
            Grant(0, 3000);
            Click("UpBar/BackButton");
            Click("MainPanel/WeaponsButton");
            Click("WeaponsPanel/Sniper");
            Assert.Equal(string.Empty, Label("WeaponsPanel/WeaponInfoLabel"));
            Assert.False(Active("Sniper/Locked"));
            Click("WeaponsPanel/UpgradeButton");
            Assert.Equal(1, Profile.GetProfileWeaponByName("Sniper").upgrade);
            // Buying the Sniper at the new level costs 5000 - 2000 = 3000.
            Assert.Equal("2000", Label("UpBar/CashLabel"));
        }
        finally
        {
            sniper.requiredLevel = 1;
        }
        AssertRanClean();
    }

    // Skins need Steam, then the Skins DLC.
    [Fact]
    public void SkinsNeedSteamAndTheSkinsDlc()
    {
        StartMenu();
        Click("MainPanel/WeaponsButton");
        Click("WeaponsPanel/SkinButton");
        // Without a Steam sign-in the skin button only raises a popup and no skin buttons appear.
        // A weapon without skins, such as the Grenade, has no skin button at all.
        Assert.Equal("You are not logged into Steam.", PopupMessage());
        Assert.False(Active("WeaponsPanel/SkinButton1"));
        Assert.True(Active("WeaponsPanel/SkinButton"));
        Click("WeaponsPanel/Grenade");
        Assert.False(Active("WeaponsPanel/SkinButton"));

        UseSteam("Tester");
        Restart();
        Click("MainPanel/WeaponsButton");
        Click("WeaponsPanel/SkinButton");
        // Signed into Steam without the DLC, the popup asks for the DLC instead.
        Assert.Equal("You need to install Skins DLC to use this feature.", PopupMessage());
        Assert.False(Active("WeaponsPanel/SkinButton1"));
        AssertRanClean();
    }

    // With the DLC the skin buttons show the skins or "Unlock Lvl N"; picking one changes the material, saved.
    [Fact]
    public void SkinButtonsChangeTheModelsMaterialAndItIsSaved()
    {
        UseSteam("Tester");
        SteamApps.SetDlcInstalled(SkinsDlc, true);
        NGUIMainMenu menu = StartMenu();
        // 3000 XP is level 3: skins needing level 5 and 10 are shown as locked, with their level
        // in the label.
        Grant(0, 3000);
        Click("MainPanel/WeaponsButton");
        Click("WeaponsPanel/Smg");
        Click("WeaponsPanel/SkinButton");
        Assert.Equal("Classic", Label("SkinButton1/Label"));
        Assert.Equal("Desert", Label("SkinButton2/Label"));
        Assert.Equal("Unlock Lvl 5", Label("SkinButton3/Label"));
        Assert.Equal("Unlock Lvl 10", Label("SkinButton4/Label"));
        Assert.False(Active("WeaponsPanel/SkinButton5"));
        // Click on a locked skin returns false, and the stats stay hidden while the skin buttons
        // are shown.
        Assert.False(Find("WeaponsPanel/SkinButton3").GetComponent<UIButton>().Click());
        Assert.False(Active("WeaponsPanel/Stats"));

        Click("WeaponsPanel/SkinButton2");
        Renderer smg = Find("WeaponModels/Smg/Mesh").GetComponent<Renderer>();
        Assert.Equal("Smg_Desert", smg.material.name);
        Click("WeaponsPanel/StatsButton");
        Assert.True(Active("WeaponsPanel/Stats"));

        SteamApps.SetDlcInstalled(SkinsDlc, false);
        // The chosen skin was saved with the profile, so after Restart the model keeps it even
        // with the DLC removed. Other weapons, such as the Pistol, keep Classic.
        menu = Restart();
        Click("MainPanel/WeaponsButton");
        Click("WeaponsPanel/Smg");
        Assert.Equal("Smg_Desert", Find("WeaponModels/Smg/Mesh").GetComponent<Renderer>().material.name);
        Assert.Equal("Pistol_Classic", menu.modelWeaponsList[0].transform.Find("Mesh").GetComponent<Renderer>().material.name);
        AssertRanClean();
    }

    // Armour shop: pick, too little cash, buy, equip one per class; the character and avatar follow.
    [Fact]
    public void ArmourShopBuysAndEquipsOnePerClass()
    {
        NGUIMainMenu menu = StartMenu();
        Click("MainPanel/ArmorButton");
        Assert.Equal("Watchdog Armor", Label("ArmorPanel/ArmorNameLabel"));
        // A fresh profile owns and wears the Watchdog armour, so the buy button is hidden for it.
        Assert.Equal("Equipped", Label("ArmorPanel/EquippedLabel"));
        Assert.False(Active("ArmorPanel/BuyButton"));

        Click("ArmorPanel/Armor2");
        Assert.Equal("Hellhound Armor", Label("ArmorPanel/ArmorNameLabel"));
        Assert.Equal("Armor +20", Label("ArmorPanel/ArmorInfoLabel"));
        Assert.Equal("1000", Label("ArmorPanel/PriceLabel"));
        // Selecting a piece shows its name, armour bonus, price and texture. Equip is hidden until
        // it is bought.
        Assert.Equal("Armor2", menu.selectedArmorTexture.mainTexture.name);
        Assert.False(Active("ArmorPanel/EquipButton"));
        Click("ArmorPanel/BuyButton");
        Assert.Equal("You need more money for that.", PopupMessage());
        Assert.Equal(0, Profile.GetProfileArmorByName("Armor2").upgrade);

        Grant(2000);
        Click("ArmorPanel/BuyButton");
        // 2000 - 1000 for the Hellhound armour leaves 1000, which the Mask1 purchase then spends,
        // so the saved cash after Restart is 0.
        Assert.Equal("1000", Label("UpBar/CashLabel"));
        Click("ArmorPanel/EquipButton");
        Assert.Equal("Equipped", Label("ArmorPanel/EquippedLabel"));
        Click("ArmorPanel/Mask1");
        // Masks give no armour bonus, so their info label is hidden.
        Assert.False(Active("ArmorPanel/ArmorInfoLabel"));
        Click("ArmorPanel/BuyButton");
        Click("ArmorPanel/EquipButton");

        // Armour and masks are separate classes. Equipping one of each unequips only the piece of
        // the same class.
        Assert.Equal(0, Profile.GetProfileArmorByName("Armor1").equipped);
        Assert.Equal(1, Profile.GetProfileArmorByName("Armor2").equipped);
        Assert.Equal(0, Profile.GetProfileArmorByName("Mask3").equipped);
        Assert.Equal(1, Profile.GetProfileArmorByName("Mask1").equipped);
        Assert.Equal("Mask1", menu.upBarAvatarTexture.mainTexture.name);
        // The menu character swaps its body and head meshes, and the avatar shows the equipped
        // mask.
        Assert.True(Active("MenuMarine/body_02"));
        Assert.False(Active("MenuMarine/body_01"));
        Assert.True(Active("MenuMarine/head_02"));
        Assert.False(Active("MenuMarine/head_05"));

        menu = Restart();
        Assert.Equal("Mask1", menu.upBarAvatarTexture.mainTexture.name);
        Assert.True(Active("MenuMarine/body_02"));
        Assert.Equal("0", Label("UpBar/CashLabel"));
        AssertRanClean();
    }

    // The profile panel shows level, XP, kills and cash.
    [Fact]
    public void ProfilePanelShowsLevelXpKillsAndCash()
    {
        StartMenu();
        Profile.OnKill();
        Profile.OnKill();
        Profile.OnKill();
        Grant(250, 1500);
        Click("MainPanel/ProfileButton");
        // The label shows level, XP, kills and cash on separate lines. 1500 XP is level 2, and the
        // three kills were counted before the panel was opened.
        Assert.Equal("2\n1500\n3\n250", Label("ProfilePanel/ProfileLabel"));
        AssertRanClean();
    }
}
