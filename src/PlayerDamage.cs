/*
 * Tracks a player's health and applies hits in both online (PUN) and single-player games. Awake
 * gives remote or offline players HitBox components on their colliders that point back here, while
 * the local online player's own colliders are destroyed. Hits enter through TotalDamage, which
 * online sends an RPC to the other clients and applies the damage locally through DoDamage, and
 * offline looks up the shooter in GameManager and calls DoDamageSinglePlayer. A lethal hit spawns
 * a pooled ragdoll, hides the children, disables colliders, updates kills, deaths and scores,
 * raises PLAYER_DEAD, and destroys the object after a short delay; any other hit raises
 * PLAYER_HIT. Update decays the two fade values that OnGUI uses to draw the owner's blood overlay
 * and the hit marker on other players.
 */
using PathologicalGames;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class PlayerDamage : Photon.MonoBehaviour
{
    /// <summary>
    /// Serialized pairing of a collider with its damage value. In Awake, boxName is matched by
    /// substring to pick the body and head colliders, and the constructor leaves it empty, so
    /// entries built in code are never picked.
    /// </summary>
    [Serializable]
    public class HitBoxes
    {
        public Collider box;
        public float damage;
        public string boxName;

        public HitBoxes(Collider box, float damage)
        {
            this.box = box;
            this.damage = damage;
            this.boxName = string.Empty;
        }
    }

    private GameManager gameManager;
    /// <summary>
    /// Reference resolution for OnGUI, which draws every rect in 1280x800 coordinates and scales
    /// them to the screen through GUI.matrix.
    /// </summary>
    private float originalWidth = 1280f;
    private float originalHeight = 800f;
    public GUISkin guiSKin;
    public GameObject ragdoll;
    public Texture2D bloodyScreen;
    public Texture2D hitMarkTexture;
    public List<PlayerDamage.HitBoxes> hitBoxes = new List<PlayerDamage.HitBoxes>();
    /// <summary>
    /// Offline, this gates fall damage, the blood overlay and respawn versus kill handling; online,
    /// most checks use photonView.isMine, but ApplyFallDamage still reads this flag.
    /// </summary>
    public bool isMine = true;
    /// <summary>
    /// Maximum health; currentHp starts equal to it in Awake, and ChangeHP rescales both.
    /// </summary>
    public float hp = 100f;
    [HideInInspector]
    public float currentHp;
    public WeaponManager weaponManager;
    private Quaternion camRot;
    private Quaternion camDefaultRotation;
    /// <summary>
    /// Hit-marker alpha, set to 2 when this player is hit by the local shooter; fadeValueB is the
    /// blood-overlay alpha on the victim. Update lerps both toward 0: at 60 fps each frame keeps
    /// about 97%, so a value roughly halves every 20 frames.
    /// </summary>
    private float fadeValue;
    private float fadeValueB;
    [HideInInspector]
    public bool disableDamage;
    /// <summary>
    /// Latches on the first lethal hit so later hits and RPCs return early; it is never reset in
    /// this class.
    /// </summary>
    private bool isDead;
    private RoomMultiplayerMenu rmm;
    private RoomSingleplayerMenu rmmSP;
    /// <summary>
    /// Set in Awake only for players that keep hit boxes; otherwise the position getters fall back
    /// to the root transform.
    /// </summary>
    private Collider bodyBoxCollider;
    private Collider headBoxCollider;
    private Vector3 scale;
    private static Color colorOne = new Color(1f, 1f, 1f, 0.9f);
    private static Color hpColor = new Color(0.2f, 0.45f, 0f, 0.85f);

    private void Awake()
    {
        this.currentHp = this.hp;
        if (GlobalManager.Instance.OnlineGame)
        {
            // Remote copies keep solid hit boxes that local shots can hit; the owner destroys its
            // own boxes, so damage to the owner arrives only through RPCs from other clients.
            if (!base.photonView.isMine)
            {
                for (int i = 0; i < this.hitBoxes.Count; i++)
                {
                    this.hitBoxes[i].box.gameObject.AddComponent<HitBox>();
                    this.hitBoxes[i].box.gameObject.GetComponent<HitBox>().maxDamage = this.hitBoxes[i].damage;
                    this.hitBoxes[i].box.gameObject.GetComponent<HitBox>().playerDamage = this;
                    this.hitBoxes[i].box.isTrigger = false;
                    // Only untagged boxes are retagged "Blood"; existing tags are kept.
                    if (this.hitBoxes[i].box.gameObject.tag == "Untagged")
                    {
                        this.hitBoxes[i].box.gameObject.tag = "Blood";
                    }
                    // "Body" is tested first, so a name containing both words counts as body;
                    // later matching entries overwrite earlier ones.
                    if (this.hitBoxes[i].boxName.Contains("Body"))
                    {
                        this.bodyBoxCollider = this.hitBoxes[i].box;
                    }
                    else if (this.hitBoxes[i].boxName.Contains("Head"))
                    {
                        this.headBoxCollider = this.hitBoxes[i].box;
                    }
                }
            }
            else
            {
                this.camDefaultRotation = Camera.main.transform.localRotation;
                for (int j = 0; j < this.hitBoxes.Count; j++)
                {
                    // The colliders are destroyed and the list is cleared, so the owner has no hit
                    // boxes left.
                    UnityEngine.Object.Destroy(this.hitBoxes[j].box.GetComponent<Collider>());
                }
                this.hitBoxes.Clear();
            }
            // Needed by DoDamage for the team names when scoring a kill.
            this.rmm = UnityEngine.Object.FindObjectOfType<RoomMultiplayerMenu>();
            return;
        }
        // Offline, every player, including the human one, gets hit boxes, and these are set as
        // triggers instead of solid colliders.
        for (int k = 0; k < this.hitBoxes.Count; k++)
        {
            this.hitBoxes[k].box.gameObject.AddComponent<HitBox>();
            this.hitBoxes[k].box.gameObject.GetComponent<HitBox>().maxDamage = this.hitBoxes[k].damage;
            this.hitBoxes[k].box.gameObject.GetComponent<HitBox>().playerDamage = this;
            this.hitBoxes[k].box.isTrigger = true;
            if (this.hitBoxes[k].box.gameObject.tag == "Untagged")
            {
                this.hitBoxes[k].box.gameObject.tag = "Blood";
            }
            if (this.hitBoxes[k].boxName.Contains("Body"))
            {
                this.bodyBoxCollider = this.hitBoxes[k].box;
            }
            else if (this.hitBoxes[k].boxName.Contains("Head"))
            {
                this.headBoxCollider = this.hitBoxes[k].box;
            }
        }
        // DoDamageSinglePlayer and TotalDamage's offline branch depend on these lookups.
        this.rmmSP = UnityEngine.Object.FindObjectOfType<RoomSingleplayerMenu>();
        this.gameManager = UnityEngine.Object.FindObjectOfType<GameManager>();
    }

    private void Update()
    {
        // Falling below y = -100 counts as a fatal fall, since 999 exceeds the default hp of 100;
        // once isDead is set, the damage methods return early.
        if (base.gameObject.transform.position.y < -100f)
        {
            this.ApplyFallDamage(999f);
        }
        this.fadeValue = Mathf.Lerp(this.fadeValue, 0f, Time.deltaTime * 2f);
        this.fadeValueB = Mathf.Lerp(this.fadeValueB, 0f, Time.deltaTime * 2f);
    }

    public void ApplyFallDamage(float damage)
    {
        if (this.isMine)
        {
            // The shooter is the victim's own name, so the offline path treats a fall as a
            // self-kill and takes the PlayerFellDown branch.
            this.TotalDamage(damage, base.gameObject.name, "Fall", "Fall", Vector3.zero);
        }
    }

    public void TotalDamage(float damage, string shooterName, string weaponName, string hitBoxName, Vector3 hitPoint)
    {
        if (this.disableDamage)
        {
            return;
        }
        // Online, the attacking client broadcasts the damage and then applies it locally, so every
        // client runs DoDamage with the same amount and attacker ID.
        if (GlobalManager.Instance.OnlineGame)
        {
            this.fadeValue = 2f;
            // Explosion hits use the RPC that carries the hit point, so every client pushes the
            // ragdoll from the same spot.
            if (hitBoxName == "Explosion")
            {
                base.photonView.RPC("DoExplosionDamageRPC", PhotonTargets.Others, new object[]
				{
					damage,
					PhotonNetwork.player.ID,
					hitPoint
				});
            }
            else
            {
                base.photonView.RPC("DoDamageRPC", PhotonTargets.Others, new object[]
				{
					damage,
					PhotonNetwork.player.ID
				});
            }
            this.DoDamage(damage, PhotonNetwork.player.ID, weaponName, hitBoxName, hitPoint);
            return;
        }
        // The shooter may be unknown and come back null; the code below guards on player being
        // null.
        GameManager.Player player = this.gameManager.GetPlayerByName(shooterName);
        // Offline, the hit marker shows only when the human player is the shooter.
        if (player == this.gameManager.myPlayer)
        {
            this.fadeValue = 2f;
        }
        this.DoDamageSinglePlayer(damage, player, weaponName, hitBoxName, hitPoint);
    }

    private void DoDamageSinglePlayer(float damage, GameManager.Player player, string weaponName, string hitBoxName, Vector3 hitPoint)
    {
        if (this.isDead)
        {
            return;
        }
        if (this.isMine)
        {
            this.fadeValueB = 2f;
        }
        // Example: with hp 100, hits of 40, 40 and 30 leave 60, then 20, then -10, which is
        // clamped to 0 and kills.
        this.currentHp -= damage;
        if (this.currentHp <= 0f)
        {
            this.currentHp = 0f;
            this.isDead = true;
            GameEventArgs gameEventArgs = new GameEventArgs(eEventType.PLAYER_DEAD);
            gameEventArgs.strParam1 = base.gameObject.name;
            gameEventArgs.strParam2 = ((player != null) ? player.name : string.Empty);
            // nParam1 is 1 only when this object is the human player's shooter, otherwise 0.
            gameEventArgs.nParam1 = ((!(base.gameObject != null) || !(this.gameManager.myPlayer.shooter == base.gameObject)) ? 0 : 1);
            EventsManager.SendEvent(gameEventArgs);
            // The ragdoll comes from the "Ragdolls" pool at the player's current pose and is
            // passed the player object for its armor.
            GameObject ragdollObject = PoolManager.Pools["Ragdolls"].Spawn(this.ragdoll.transform, base.transform.position, base.transform.rotation).gameObject;
            RagdollController ragdollController = ragdollObject.GetComponent<RagdollController>();
            ragdollController.UpdateRagdollArmor(base.gameObject);
            // Only explosion kills put the ragdoll in its death state and push it away from the
            // blast.
            if (hitBoxName == "Explosion")
            {
                ragdollController.GoToDeathState();
                this.ApplyExplosionForceToRagdoll(ragdollObject, hitPoint);
            }
            if (this.weaponManager != null)
            {
                this.weaponManager.DropWeapon(string.Empty);
            }
            // Children are hidden rather than destroyed because the whole object is destroyed 0.2
            // s later.
            for (int i = 0; i < base.transform.childCount; i++)
            {
                base.transform.GetChild(i).gameObject.SetActive(false);
            }
            // The human player gets OnDeath and respawns only during an active mission; any other
            // victim clears the ragdoll camera, is scheduled with RespawnAfter(false), and credits
            // OnKill when the human player is the killer.
            if (this.isMine)
            {
                GlobalManager.Instance.OnDeath();
                ragdollController.playerName = base.gameObject.name;
                if (GlobalManager.Instance.missions.MissionIsActive())
                {
                    ragdollController.RespawnAfter(true);
                }
            }
            else
            {
                ragdollController.clearCamera();
                ragdollController.playerName = base.gameObject.name;
                ragdollController.RespawnAfter(false);
                if (this.gameManager.myPlayer == player)
                {
                    GlobalManager.Instance.OnKill();
                }
            }
            GameManager.Player playerByName = this.gameManager.GetPlayerByName(base.gameObject.name);
            // Kill credit needs both players known and distinct. In TEAM_DEATHMATCH a teammate
            // kill still adds a death and a feed message, but no kill and no team score.
            if (playerByName != null && player != null && player != playerByName)
            {
                bool sameTeam = GlobalManager.Instance.missions.GetCurrentMissionType() == MissionsManager.MissionType.TEAM_DEATHMATCH && player.teamName.CompareTo(playerByName.teamName) == 0;
                playerByName.deaths++;  
                this.rmmSP.gameObject.GetComponent<WhoKilledWho>().networkAddMessage2(player.name, playerByName.name, "killed", player.teamName);
                if (!sameTeam)
                {
                    player.kills++;
                    // Team scores are matched by name against rmmSP's two teams; a name matching
                    // neither adds no score.
                    if (player.teamName == this.rmmSP.team_1.teamName)
                    {
                        this.gameManager.Team1Score++;
                    }
                    if (player.teamName == this.rmmSP.team_2.teamName)
                    {
                        this.gameManager.Team2Score++;
                    }
                }
            }
            // Colliders are disabled at once so the body can't be hit again during the 0.2 s
            // before DestroyPlayer runs.
            this.RemovePlayerColliders();
            base.StartCoroutine(this.DestroyPlayer(0.2f));
            // A self-kill, such as a fall, skips the block above, so its single death is counted
            // here and PlayerFellDown is sent.
            if (playerByName == player && player != null)
            {
                player.deaths++;
                this.rmmSP.gameObject.SendMessage("PlayerFellDown", player.name, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            GameEventArgs gameEventArgs = new GameEventArgs(eEventType.PLAYER_HIT);
            gameEventArgs.strParam1 = base.gameObject.name;
            gameEventArgs.strParam2 = ((player != null) ? player.name : string.Empty);
            gameEventArgs.obj1 = base.gameObject;
            gameEventArgs.fParam1 = damage;
            EventsManager.SendEvent(gameEventArgs);
        }
    }

    /// <summary>
    /// Runs on the other clients; the attacker's ID is forwarded so each client knows who dealt the
    /// damage.
    /// </summary>
    [PunRPC]
    private void DoExplosionDamageRPC(float damage, int playerPhotonId, Vector3 hitPoint)
    {
        this.DoDamage(damage, playerPhotonId, string.Empty, "Explosion", hitPoint);
    }

    [PunRPC]
    private void DoDamageRPC(float damage, int playerPhotonId)
    {
        // Plain hits carry no point, so an empty hitBoxName is passed and no ragdoll push happens.
        this.DoDamage(damage, playerPhotonId, string.Empty, string.Empty, Vector3.zero);
    }

    private void DoDamage(float damage, int playerPhotonId, string weaponName, string hitBoxName, Vector3 hitPoint)
    {
        if (this.isDead)
        {
            return;
        }
        // Set on every copy, but OnGUI draws the overlay only for the owner.
        this.fadeValueB = 2f;
        this.currentHp -= damage;
        if (this.currentHp <= 0f)
        {
            this.currentHp = 0f;
            this.isDead = true;
            GameObject ragdollObject = PoolManager.Pools["Ragdolls"].Spawn(this.ragdoll.transform, base.transform.position, base.transform.rotation).gameObject;
            RagdollController ragdollController = ragdollObject.GetComponent<RagdollController>();
            ragdollController.UpdateRagdollArmor(base.gameObject);
            if (hitBoxName == "Explosion")
            {
                ragdollController.GoToDeathState();
                this.ApplyExplosionForceToRagdoll(ragdollObject, hitPoint);
            }
            // Only the owner drops the weapon, named by PlayerNetworkController; if that component
            // is missing, nothing is dropped.
            if (this.weaponManager != null && base.photonView.isMine)
            {
                PlayerNetworkController networkController = base.gameObject.GetComponent<PlayerNetworkController>();
                if (networkController != null)
                {
                    this.weaponManager.DropWeapon(networkController.GetCurrentActiveWeaponName());
                }
            }
            for (int i = 0; i < base.transform.childCount; i++)
            {
                base.transform.GetChild(i).gameObject.SetActive(false);
            }
            this.RemovePlayerColliders();
            // On the killer's client (local player ID equals the attacker's), the kill is credited
            // by incrementing the "Kills" player property and the matching team's room score.
            // These reads cast to int and string, so the keys must already exist with those types.
            if (!base.photonView.isMine)
            {
                ragdollController.clearCamera();
                if (PhotonNetwork.player.ID == playerPhotonId)
                {
                    GlobalManager.Instance.OnKill();
                    GameObject.FindWithTag("Network").SendMessage("AddKillNotification", base.gameObject.name, SendMessageOptions.DontRequireReceiver);
                    int kills = (int)PhotonNetwork.player.customProperties["Kills"];
                    kills++;
                    ExitGames.Client.Photon.Hashtable playerProperties = new ExitGames.Client.Photon.Hashtable();
                    playerProperties.Add("Kills", kills);
                    PhotonNetwork.player.SetCustomProperties(playerProperties, null, false);
                    if ((string)PhotonNetwork.player.customProperties["TeamName"] == this.rmm.team_1.teamName)
                    {
                        int team1Score = (int)PhotonNetwork.room.customProperties["Team1Score"];
                        team1Score++;
                        ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable();
                        roomProperties.Add("Team1Score", team1Score);
                        PhotonNetwork.room.SetCustomProperties(roomProperties, null, false);
                    }
                    if ((string)PhotonNetwork.player.customProperties["TeamName"] == this.rmm.team_2.teamName)
                    {
                        int team2Score = (int)PhotonNetwork.room.customProperties["Team2Score"];
                        team2Score++;
                        ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable();
                        roomProperties.Add("Team2Score", team2Score);
                        PhotonNetwork.room.SetCustomProperties(roomProperties, null, false);
                    }
                }
            }
            else
            {
                // The owner records OnDeath, respawns, increments "Deaths" and removes the
                // networked object after 0.2 s; remote copies disappear through that network
                // destroy.
                GlobalManager.Instance.OnDeath();
                ragdollObject.GetComponent<RagdollController>().RespawnAfter(true);
                int deaths = (int)PhotonNetwork.player.customProperties["Deaths"];
                deaths++;
                ExitGames.Client.Photon.Hashtable playerProperties = new ExitGames.Client.Photon.Hashtable();
                playerProperties.Add("Deaths", deaths);
                PhotonNetwork.player.SetCustomProperties(playerProperties, null, false);
                base.StartCoroutine(this.DestroyPlayer(0.2f));
            }
            // Raised on every client, with the attacker's ID in nParam1.
            GameEventArgs gameEventArgs = new GameEventArgs(eEventType.PLAYER_DEAD);
            gameEventArgs.strParam1 = base.gameObject.name;
            gameEventArgs.nParam1 = playerPhotonId;
            EventsManager.SendEvent(gameEventArgs);
        }
        else
        {
            GameEventArgs gameEventArgs = new GameEventArgs(eEventType.PLAYER_HIT);
            gameEventArgs.strParam1 = base.gameObject.name;
            gameEventArgs.nParam1 = playerPhotonId;
            gameEventArgs.obj1 = base.gameObject;
            gameEventArgs.fParam1 = damage;
            EventsManager.SendEvent(gameEventArgs);
        }
    }

    /// <summary>
    /// Waits, then destroys through the network when online or locally when offline.
    /// </summary>
    private IEnumerator DestroyPlayer(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (GlobalManager.Instance.OnlineGame)
        {
            PhotonNetwork.Destroy(base.gameObject);
        }
        else
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
        yield break;
    }

    /// <summary>
    /// Sends DoSwapTeams to all clients, including this one.
    /// </summary>
    private void SwapTeams()
    {
        base.photonView.RPC("DoSwapTeams", PhotonTargets.All, new object[0]);
    }

    [PunRPC]
    private void DoSwapTeams()
    {
        // Leaves a ragdoll where the player stood. The owner respawns and destroys itself at once
        // (delay 0), while other clients only clear the ragdoll camera; health is not touched.
        GameObject ragdollObject = PoolManager.Pools["Ragdolls"].Spawn(this.ragdoll.transform, base.transform.position, base.transform.rotation).gameObject;
        RagdollController ragdollController = ragdollObject.GetComponent<RagdollController>();
        ragdollController.UpdateRagdollArmor(base.gameObject);
        if (base.photonView.isMine)
        {
            ragdollController.RespawnAfter(true);
            base.StartCoroutine(this.DestroyPlayer(0f));
        }
        else
        {
            ragdollController.clearCamera();
        }
    }

    private void OnGUI()
    {
        // Nothing is drawn while the game is paused or nearly paused.
        if (Time.timeScale < 0.01f)
        {
            return;
        }
        // Example: a 1920x1080 screen gives a scale of (1.5, 1.35). The previous matrix is saved
        // and restored at the end so other GUI code is unaffected.
        this.scale.x = Screen.width / this.originalWidth;
        this.scale.y = Screen.height / this.originalHeight;
        this.scale.z = 1f;
        Matrix4x4 matrix = GUI.matrix;
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, this.scale);
        if (GlobalManager.Instance.OnlineGame)
        {
            if (base.photonView.isMine)
            {
                GUI.skin = this.guiSKin;
                // The owner's overlay covers the whole reference rect with alpha taken from
                // fadeValueB.
                if (this.fadeValueB > 0f)
                {
                    GUI.color = PlayerDamage.colorOne;
                    GUI.depth = 10;
                    GUI.color = new Color(1f, 1f, 1f, this.fadeValueB);
                    GUI.DrawTexture(new Rect(0f, 0f, this.originalWidth, this.originalHeight), this.bloodyScreen, ScaleMode.StretchToFill);
                }
                GUI.color = PlayerDamage.colorOne;
                // Health shown to the HUD is rounded up, so 0.2 hp displays as 1.
                NGUIGameMenu.SetPlayerHp(Mathf.CeilToInt(this.currentHp));
            }
            else if (this.fadeValue > 0f)
            {
                GUI.color = new Color(1f, 1f, 1f, this.fadeValue);
                // A 26x26 marker centred on the reference midpoint (640, 400), so its rect starts
                // at (627, 387).
                GUI.DrawTexture(new Rect(this.originalWidth / 2f - 13f, this.originalHeight / 2f - 13f, 26f, 26f), this.hitMarkTexture, ScaleMode.StretchToFill);
            }
        }
        else if (this.isMine)
        {
            GUI.skin = this.guiSKin;
            if (this.fadeValueB > 0f)
            {
                GUI.color = PlayerDamage.colorOne;
                GUI.depth = 10;
                GUI.color = new Color(1f, 1f, 1f, this.fadeValueB);
                GUI.DrawTexture(new Rect(0f, 0f, this.originalWidth, this.originalHeight), this.bloodyScreen, ScaleMode.StretchToFill);
            }
            GUI.color = PlayerDamage.colorOne;
            NGUIGameMenu.SetPlayerHp(Mathf.CeilToInt(this.currentHp));
        }
        else if (this.fadeValue > 0f)
        {
            GUI.color = new Color(1f, 1f, 1f, this.fadeValue);
            GUI.DrawTexture(new Rect(this.originalWidth / 2f - 13f, this.originalHeight / 2f - 13f, 26f, 26f), this.hitMarkTexture, ScaleMode.StretchToFill);
        }
        GUI.matrix = matrix;
    }

    private void RemovePlayerColliders()
    {
        // Colliders are disabled rather than destroyed, on this object and its children.
        Collider[] colliders = base.gameObject.GetComponentsInChildren<Collider>();
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = false;
        }
    }

    private void ApplyExplosionForceToRagdoll(GameObject ragdollObj, Vector3 explosionPosition)
    {
        base.StartCoroutine(this.ApplyExplosionForceToRagdollDelay(ragdollObj, explosionPosition));
    }

    private IEnumerator ApplyExplosionForceToRagdollDelay(GameObject ragdollObj, Vector3 explosionPosition)
    {
        yield return new WaitForSeconds(0.01f);
        Vector3 direction = ragdollObj.transform.position - explosionPosition;
        // The direction runs from the blast to the ragdoll, and a downward component is replaced
        // by 1 so the body is thrown upward. Example: ragdoll at (0,0,0), blast at (3,2,0) gives
        // (-3,-2,0), which becomes (-3,1,0) and normalizes to about (-0.95,0.32,0); each rigidbody
        // then gets an impulse of 10 along it.
        if (direction.y < 0f)
        {
            direction.y = 1f;
        }
        direction.Normalize();
        Rigidbody[] rigidbodies = ragdollObj.GetComponentsInChildren<Rigidbody>();
        for (int i = 0; i < rigidbodies.Length; i++)
        {
            rigidbodies[i].AddForce(direction * 10f, ForceMode.Impulse);
        }
        yield break;
    }

    public bool IsDead()
    {
        return this.isDead;
    }

    /// <summary>
    /// Logs and returns the root position when Awake found no body box, as for the local online
    /// player.
    /// </summary>
    public Vector3 GetBodyBoxPosition()
    {
        if (this.bodyBoxCollider == null)
        {
            Debug.Log("Invalid body box obj " + base.gameObject.name);
            return base.transform.position;
        }
        return this.bodyBoxCollider.transform.position;
    }

    public Vector3 GetHeadBoxPosition()
    {
        if (this.headBoxCollider == null)
        {
            Debug.Log("Invalid head box obj " + base.gameObject.name);
            return base.transform.position;
        }
        return this.headBoxCollider.transform.position;
    }

    /// <summary>
    /// Keeps the health fraction: 50 of 100 with a new max of 200 gives 100. The floor of 1 means a
    /// change never kills, and a currentHp of 0 becomes 1.
    /// </summary>
    public void ChangeHP(float newHpValue)
    {
        float hpFraction = this.currentHp / this.hp;
        this.hp = newHpValue;
        this.currentHp = Mathf.Max(hpFraction * this.hp, 1f);
    }
}
