using UnityEngine;
using Xunit;

/// <summary>
/// The player's movement and the weapons' shots, played through the example's map scenes.
/// </summary>
public class PlayTests : GameTest
{
    /// <summary>From the menu, an online room created with these toggles on, joined for team 1; returns the player.</summary>
    static GameObject CreateRoomAndJoin(params string[] toggles)
    {
        Click("MainPanel/PlayOnlineButton");
        Click("OnlinePanel/CreateButton");
        foreach (string toggle in toggles)
            Find("CreatePanel/" + toggle).GetComponent<UIToggle>().value = true;
        Click("CreatePanel/StartButton");
        string map = (string)PhotonNetwork.room.customProperties["MapName"];
        for (int i = 0; i < 600 && Engine.LoadedScene != map; i++)
            Engine.Step();
        Settle(10);
        Click("RoomMenu/JoinTeam1Button");
        return GlobalManager.Instance.MyPlayerInstance;
    }

    /// <summary>How far he runs ahead in a second, and how many frames a jump keeps him off the ground.</summary>
    static float[] RunAndJump(GameObject me)
    {
        float z = me.transform.position.z;
        Input.SetAxis("Vertical", 1);
        Engine.Run(50);
        Input.SetAxis("Vertical", 0);
        Input.PressButton("Jump");
        int frames = 0;
        for (Engine.Step(); frames < 200 && !me.GetComponent<CharacterController>().isGrounded; frames++)
            Engine.Step();
        return new[] { me.transform.position.z - z, frames };
    }

    [Fact]
    public void AWeaponWithMoreDamageInItsStatsTakesMoreHealthPerHitAndReloadsFromItsSpareRounds()
    {
        GameManager gm = MatchTests.Join();
        GameObject me = gm.myPlayer.shooter;
        // he looks 11.25 degrees down, at the bodies of bots 3 and 2.5 units ahead past his own, and aims
        Input.SetAxis("Mouse Y", -9);
        Engine.Step();
        Input.SetAxis("Mouse Y", 0);
        Input.SetButton("Aim", true);
        // one round of the Smg (damage 35 of 100) into a bot, then one of the Pistol (55) into another
        float[] taken = new float[2];
        for (int i = 0; i < 2; i++)
        {
            PlayerDamage bot = gm.players[i + 1].shooter.GetComponent<PlayerDamage>();
            MatchTests.StandInFront(bot.gameObject, me, 3 - i * 0.5f);
            float hp = bot.currentHp;
            Input.PressButton("Fire");
            Engine.Step();
            taken[i] = hp - bot.currentHp;
            Input.PressKey("2");
            Engine.Run(30);
        }
        Assert.Equal(34 * 0.35f, taken[0], 3);
        Assert.Equal(34 * 0.55f, taken[1], 3);

        WeaponScript pistol = me.GetComponentInChildren<WeaponManager>().SelectedWeapon;
        int spare = pistol.machineGun.clips;
        Input.PressButton("Reload");
        Engine.Run(95);
        Assert.Equal(29, pistol.machineGun.bulletsLeft);
        Engine.Run(10);
        Assert.Equal(30, pistol.machineGun.bulletsLeft);
        Assert.Equal(spare - 1, pistol.machineGun.clips);
    }

    [Fact]
    public void ARoomCreatedWithDoubleSpeedAndJumpForceDoublesHisRunningAndJumping()
    {
        UseSteam("Tester");
        StartMenu();
        float[] plain = RunAndJump(CreateRoomAndJoin());
        Restart();
        float[] doubled = RunAndJump(CreateRoomAndJoin("DoubleSpeedToggle", "DoubleJumpForceToggle"));
        Assert.Equal(9, plain[0], 2);
        Assert.Equal(2 * plain[0], doubled[0], 2);
        Assert.InRange(doubled[1] / plain[1], 1.9f, 2.1f);
    }

    [Fact]
    public void WalkingBackOffTheFloorsEdgeHeDiesOfTheFallOnlineAndOffline()
    {
        // online he comes back by himself
        UseSteam("Tester");
        StartMenu();
        GameObject me = CreateRoomAndJoin();
        Input.SetAxis("Vertical", -1);
        Engine.Run(500);
        Input.SetAxis("Vertical", 0);
        Assert.Equal(1, PhotonNetwork.player.customProperties["Deaths"]);
        Assert.True(me == null && GlobalManager.Instance.MyPlayerInstance != null);

        // offline outside a mission he stays dead
        GameManager gm = MatchTests.Play("MissionsPanel/PlayButton", true);
        Click("RoomMenu/JoinTeam1Button");
        MatchTests.StopBots();
        Input.SetAxis("Vertical", -1);
        Engine.Run(600);
        Assert.True(gm.myPlayer.shooter == null);
        Assert.Equal(1, gm.myPlayer.deaths);
    }
}
