using PathologicalGames;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class PlayerDamage : Photon.MonoBehaviour
{
    [Serializable]
    public class HitBoxes
    {
        public Collider box;
        public float damage;
        public string boxName;

        public HitBoxes(Collider box1, float damage1)
        {
            this.box = box1;
            this.damage = damage1;
            this.boxName = string.Empty;
        }
    }

    private GameManager gameManager;
    private float originalWidth = 1280f;
    private float originalHeight = 800f;
    public GUISkin guiSKin;
    public GameObject ragdoll;
    public Texture2D bloodyScreen;
    public Texture2D hitMarkTexture;
    public List<PlayerDamage.HitBoxes> hitBoxes = new List<PlayerDamage.HitBoxes>();
    public bool isMine = true;
    public float hp = 100f;
    [HideInInspector]
    public float currentHp;
    public WeaponManager weaponManager;
    private Quaternion camRot;
    private Quaternion camDefaultRotation;
    private float fadeValue;
    private float fadeValueB;
    [HideInInspector]
    public bool disableDamage;
    private bool weKilled;
    private RoomMultiplayerMenu rmm;
    private RoomSingleplayerMenu rmmSP;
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
            if (!base.photonView.isMine)
            {
                for (int i = 0; i < this.hitBoxes.Count; i++)
                {
                    this.hitBoxes[i].box.gameObject.AddComponent<HitBox>();
                    this.hitBoxes[i].box.gameObject.GetComponent<HitBox>().maxDamage = this.hitBoxes[i].damage;
                    this.hitBoxes[i].box.gameObject.GetComponent<HitBox>().playerDamage = this;
                    this.hitBoxes[i].box.isTrigger = false;
                    if (this.hitBoxes[i].box.gameObject.tag == "Untagged")
                    {
                        this.hitBoxes[i].box.gameObject.tag = "Blood";
                    }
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
                    UnityEngine.Object.Destroy(this.hitBoxes[j].box.GetComponent<Collider>());
                }
                this.hitBoxes.Clear();
            }
            this.rmm = UnityEngine.Object.FindObjectOfType<RoomMultiplayerMenu>();
            return;
        }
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
        this.rmmSP = UnityEngine.Object.FindObjectOfType<RoomSingleplayerMenu>();
        this.gameManager = UnityEngine.Object.FindObjectOfType<GameManager>();
    }

    private void Update()
    {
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
            this.TotalDamage(damage, base.gameObject.name, "Fall", "Fall", Vector3.zero);
        }
    }

    public void TotalDamage(float damage, string shooterName, string weaponName, string hitBoxName, Vector3 hitPoint)
    {
        if (this.disableDamage)
        {
            return;
        }
        if (GlobalManager.Instance.OnlineGame)
        {
            this.fadeValue = 2f;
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
        GameManager.Player player = this.gameManager.GetPlayerByName(shooterName);
        if (player == this.gameManager.myPlayer)
        {
            this.fadeValue = 2f;
        }
        this.DoDamageSinglePlayer(damage, player, weaponName, hitBoxName, hitPoint);
    }

    private void DoDamageSinglePlayer(float damage, GameManager.Player player, string weaponName, string hitBoxName, Vector3 hitPoint)
    {
        if (this.weKilled)
        {
            return;
        }
        if (this.isMine)
        {
            this.fadeValueB = 2f;
        }
        this.currentHp -= damage;
        if (this.currentHp <= 0f)
        {
            this.currentHp = 0f;
            this.weKilled = true;
            GameEventArgs gameEventArgs = new GameEventArgs(eEventType.PLAYER_DEAD);
            gameEventArgs.strParam1 = base.gameObject.name;
            gameEventArgs.strParam2 = ((player != null) ? player.name : string.Empty);
            gameEventArgs.nParam1 = ((!(base.gameObject != null) || !(this.gameManager.myPlayer.shooter == base.gameObject)) ? 0 : 1);
            EventsManager.SendEvent(gameEventArgs);
            GameObject gameObject = PoolManager.Pools["Ragdolls"].Spawn(this.ragdoll.transform, base.transform.position, base.transform.rotation).gameObject;
            RagdollController component = gameObject.GetComponent<RagdollController>();
            component.UpdateRagdollArmor(base.gameObject);
            if (hitBoxName == "Explosion")
            {
                component.GoToDeathState();
                this.ApplyExplosionForceToRagdoll(gameObject, hitPoint);
            }
            if (this.weaponManager != null)
            {
                this.weaponManager.DropWeapon(string.Empty);
            }
            for (int i = 0; i < base.transform.childCount; i++)
            {
                base.transform.GetChild(i).gameObject.SetActive(false);
            }
            if (this.isMine)
            {
                GlobalManager.Instance.OnDeath();
                component.playerName = base.gameObject.name;
                if (GlobalManager.Instance.missions.MissionIsActive())
                {
                    component.RespawnAfter(true);
                }
            }
            else
            {
                component.clearCamera();
                component.playerName = base.gameObject.name;
                component.RespawnAfter(false);
                if (this.gameManager.myPlayer == player)
                {
                    GlobalManager.Instance.OnKill();
                }
            }
            GameManager.Player playerByName = this.gameManager.GetPlayerByName(base.gameObject.name);
            if (playerByName != null && player != null && player != playerByName)
            {
                bool flag = GlobalManager.Instance.missions.GetCurrentMissionType() == MissionsManager.MissionType.TEAM_DEATHMATCH && player.teamName.CompareTo(playerByName.teamName) == 0;
                playerByName.deaths++;  
                this.rmmSP.gameObject.GetComponent<WhoKilledWho>().networkAddMessage2(player.name, playerByName.name, "killed", player.teamName);
                if (!flag)
                {
                    player.kills++;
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
            this.RemovePlayerColliders();
            base.StartCoroutine(this.DestroyPlayer(0.2f));
            if (playerByName == player && player != null)
            {
                player.deaths++;
                this.rmmSP.gameObject.SendMessage("PlayerFellDown", player.name, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            GameEventArgs gameEventArgs2 = new GameEventArgs(eEventType.PLAYER_HIT);
            gameEventArgs2.strParam1 = base.gameObject.name;
            gameEventArgs2.strParam2 = ((player != null) ? player.name : string.Empty);
            gameEventArgs2.obj1 = base.gameObject;
            gameEventArgs2.fParam1 = damage;
            EventsManager.SendEvent(gameEventArgs2);
        }
    }

    [PunRPC]
    private void DoExplosionDamageRPC(float damage, int playerPhotonId, Vector3 hitPoint)
    {
        this.DoDamage(damage, playerPhotonId, string.Empty, "Explosion", hitPoint);
    }

    [PunRPC]
    private void DoDamageRPC(float damage, int playerPhotonId)
    {
        this.DoDamage(damage, playerPhotonId, string.Empty, string.Empty, Vector3.zero);
    }

    private void DoDamage(float damage, int playerPhotonId, string weaponName, string hitBoxName, Vector3 hitPoint)
    {
        if (this.weKilled)
        {
            return;
        }
        this.fadeValueB = 2f;
        this.currentHp -= damage;
        if (this.currentHp <= 0f)
        {
            this.currentHp = 0f;
            this.weKilled = true;
            GameObject gameObject = PoolManager.Pools["Ragdolls"].Spawn(this.ragdoll.transform, base.transform.position, base.transform.rotation).gameObject;
            RagdollController component = gameObject.GetComponent<RagdollController>();
            component.UpdateRagdollArmor(base.gameObject);
            if (hitBoxName == "Explosion")
            {
                component.GoToDeathState();
                this.ApplyExplosionForceToRagdoll(gameObject, hitPoint);
            }
            if (this.weaponManager != null && base.photonView.isMine)
            {
                PlayerNetworkController component2 = base.gameObject.GetComponent<PlayerNetworkController>();
                if (component2 != null)
                {
                    this.weaponManager.DropWeapon(component2.GetCurrentActiveWeaponName());
                }
            }
            for (int i = 0; i < base.transform.childCount; i++)
            {
                base.transform.GetChild(i).gameObject.SetActive(false);
            }
            this.RemovePlayerColliders();
            if (!base.photonView.isMine)
            {
                component.clearCamera();
                if (PhotonNetwork.player.ID == playerPhotonId)
                {
                    GlobalManager.Instance.OnKill();
                    GameObject.FindWithTag("Network").SendMessage("AddKillNotification", base.gameObject.name, SendMessageOptions.DontRequireReceiver);
                    int num = (int)PhotonNetwork.player.customProperties["Kills"];
                    num++;
                    ExitGames.Client.Photon.Hashtable hashtable = new ExitGames.Client.Photon.Hashtable();
                    hashtable.Add("Kills", num);
                    ExitGames.Client.Photon.Hashtable customProperties = hashtable;
                    PhotonNetwork.player.SetCustomProperties(customProperties, null, false);
                    if ((string)PhotonNetwork.player.customProperties["TeamName"] == this.rmm.team_1.teamName)
                    {
                        int num2 = (int)PhotonNetwork.room.customProperties["Team1Score"];
                        num2++;
                        ExitGames.Client.Photon.Hashtable hashtable2 = new ExitGames.Client.Photon.Hashtable();
                        hashtable2.Add("Team1Score", num2);
                        ExitGames.Client.Photon.Hashtable customProperties2 = hashtable2;
                        PhotonNetwork.room.SetCustomProperties(customProperties2, null, false);
                    }
                    if ((string)PhotonNetwork.player.customProperties["TeamName"] == this.rmm.team_2.teamName)
                    {
                        int num3 = (int)PhotonNetwork.room.customProperties["Team2Score"];
                        num3++;
                        ExitGames.Client.Photon.Hashtable hashtable3 = new ExitGames.Client.Photon.Hashtable();
                        hashtable3.Add("Team2Score", num3);
                        ExitGames.Client.Photon.Hashtable customProperties3 = hashtable3;
                        PhotonNetwork.room.SetCustomProperties(customProperties3, null, false);
                    }
                }
            }
            else
            {
                GlobalManager.Instance.OnDeath();
                gameObject.GetComponent<RagdollController>().RespawnAfter(true);
                int num4 = (int)PhotonNetwork.player.customProperties["Deaths"];
                num4++;
                ExitGames.Client.Photon.Hashtable hashtable4 = new ExitGames.Client.Photon.Hashtable();
                hashtable4.Add("Deaths", num4);
                ExitGames.Client.Photon.Hashtable customProperties4 = hashtable4;
                PhotonNetwork.player.SetCustomProperties(customProperties4, null, false);
                base.StartCoroutine(this.DestroyPlayer(0.2f));
            }
            GameEventArgs gameEventArgs = new GameEventArgs(eEventType.PLAYER_DEAD);
            gameEventArgs.strParam1 = base.gameObject.name;
            gameEventArgs.nParam1 = playerPhotonId;
            EventsManager.SendEvent(gameEventArgs);
        }
        else
        {
            GameEventArgs gameEventArgs2 = new GameEventArgs(eEventType.PLAYER_HIT);
            gameEventArgs2.strParam1 = base.gameObject.name;
            gameEventArgs2.nParam1 = playerPhotonId;
            gameEventArgs2.obj1 = base.gameObject;
            gameEventArgs2.fParam1 = damage;
            EventsManager.SendEvent(gameEventArgs2);
        }
    }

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

    private void SwapTeams()
    {
        base.photonView.RPC("DoSwapTeams", PhotonTargets.All, new object[0]);
    }

    [PunRPC]
    private void DoSwapTeams()
    {
        GameObject gameObject = PoolManager.Pools["Ragdolls"].Spawn(this.ragdoll.transform, base.transform.position, base.transform.rotation).gameObject;
        RagdollController component = gameObject.GetComponent<RagdollController>();
        component.UpdateRagdollArmor(base.gameObject);
        if (base.photonView.isMine)
        {
            component.RespawnAfter(true);
            base.StartCoroutine(this.DestroyPlayer(0f));
        }
        else
        {
            component.clearCamera();
        }
    }

    private void OnGUI()
    {
        if (Time.timeScale < 0.01f)
        {
            return;
        }
        this.scale.x = (float)Screen.width / this.originalWidth;
        this.scale.y = (float)Screen.height / this.originalHeight;
        this.scale.z = 1f;
        Matrix4x4 matrix = GUI.matrix;
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, this.scale);
        if (GlobalManager.Instance.OnlineGame)
        {
            if (base.photonView.isMine)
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
        Collider[] componentsInChildren = base.gameObject.GetComponentsInChildren<Collider>();
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            componentsInChildren[i].enabled = false;
        }
    }

    private void ApplyExplosionForceToRagdoll(GameObject ragdollObj, Vector3 explosionPosition)
    {
        base.StartCoroutine(this.ApplyExplosionForceToRagdollDelay(ragdollObj, explosionPosition));
    }

    private IEnumerator ApplyExplosionForceToRagdollDelay(GameObject ragdollObj, Vector3 explosionPosition)
    {
        yield return new WaitForSeconds(0.01f);
        Vector3 b = ragdollObj.transform.position - explosionPosition;
        if (b.y < 0f)
        {
            b.y = 1f;
        }
        b.Normalize();
        Rigidbody[] componentsInChildren = ragdollObj.GetComponentsInChildren<Rigidbody>();
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            componentsInChildren[i].AddForce(b * 10f, ForceMode.Impulse);
        }
        yield break;
    }

    public bool IsDead()
    {
        return this.weKilled;
    }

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

    public void ChangeHP(float newHpValue)
    {
        float a = this.currentHp / this.hp;
        this.hp = newHpValue;
        this.currentHp = Mathf.Max(a * this.hp, 1f);
    }
}
