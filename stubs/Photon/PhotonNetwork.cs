// Stand-in for Photon PUN (classic) and its cloud: a game's server, kept in this process (connection, lobby, room directory).
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}

public enum CloudRegionCode
{
    eu,
    us,
    asia,
    jp,
    au,
    usw,
    sa,
    cae,
    kr,
    @in,
    ru,
    rue,
    none
}

public class ServerSettings
{
    public CloudRegionCode PreferredRegion = CloudRegionCode.eu;
}

public class TypedLobby
{
    public string Name = string.Empty;

    public TypedLobby()
    {
    }

    public TypedLobby(string name)
    {
        Name = name ?? string.Empty;
    }
}

public class RoomOptions
{
    public bool isVisible = true;
    public bool isOpen = true;
    public byte maxPlayers;
    public Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby;
}

// The client and, behind it, the cloud: one directory of rooms. Every answer of the server comes as a message
// (no argument) to every active MonoBehaviour at the start of the next frame, and waits while the queue is paused.
public static class PhotonNetwork
{
    static readonly List<Room> rooms = new List<Room>();
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
    static readonly List<Action> held = new List<Action>();
    static int generation, nextPlayerId, nextViewId;
    static bool offline, queueRunning;
    static ConnectionState state;

    public static ServerSettings PhotonServerSettings;

    static PhotonNetwork()
    {
        ResetStandIn();
    }

    public static bool autoJoinLobby { get; set; }
    public static int sendRate { get; set; }
    public static int sendRateOnSerialize { get; set; }
    public static PhotonPlayer player { get; private set; }
    public static Room room { get; private set; }
    public static bool insideLobby { get; private set; }
    public static bool connected { get { return offline || state == ConnectionState.Connected; } }
    public static ConnectionState connectionState { get { return offline ? ConnectionState.Connected : state; } }
    public static bool isMasterClient { get { return player.isMasterClient; } }

    public static string playerName
    {
        get { return player.name; }
        set { player.name = value; }
    }

    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline)
                return;
            if (value && state != ConnectionState.Disconnected)
            {
                Debug.LogError("Can't start OFFLINE mode while connected!");
                return;
            }
            if (room != null)
                Exit();
            offline = value;
            insideLobby = false;
            if (value)
                Post(() => Send("OnConnectedToMaster"));
        }
    }

    public static bool isMessageQueueRunning
    {
        get { return queueRunning; }
        set
        {
            queueRunning = value;
            if (value && held.Count > 0)
            {
                Action[] waiting = held.ToArray();
                held.Clear();
                foreach (Action a in waiting)
                    Post(a);
            }
        }
    }

    /// <summary>
    /// gameVersion and PhotonServerSettings are ignored in this stub; in PUN the version keeps
    /// clients of different versions apart, and the settings choose the server and region.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (state != ConnectionState.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
            return false;
        }
        if (offline)
        {
            offlineMode = false;
            Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
        }
        state = ConnectionState.Connecting;
        Post(() =>
        {
            if (state != ConnectionState.Connecting)
                return;
            state = ConnectionState.Connected;
            Send("OnConnectedToPhoton");
            if (autoJoinLobby)
            {
                insideLobby = true;
                Send("OnJoinedLobby");
            }
            else
                Send("OnConnectedToMaster");
        });
        return true;
    }

    public static bool JoinLobby()
    {
        if (offline || state != ConnectionState.Connected || room != null)
        {
            Debug.LogError("JoinLobby() failed. Client is not on the master server.");
            return false;
        }
        Post(() =>
        {
            if (state != ConnectionState.Connected || room != null)
                return;
            insideLobby = true;
            Send("OnJoinedLobby");
        });
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!CanOperate("CreateRoom"))
            return false;
        RoomOptions options = roomOptions ?? new RoomOptions();
        string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
        Post(() =>
        {
            if (!Ready || (!offline && Find(name) != null))
            {
                Send("OnPhotonCreateRoomFailed");
                return;
            }
            Room r = new Room(name, options);
            r.masterId = player.ID;
            if (!offline)
                rooms.Add(r);
            Enter(r);
            Send("OnCreatedRoom");
            Send("OnJoinedRoom");
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!CanOperate("JoinRoom"))
            return false;
        if (string.IsNullOrEmpty(roomName))
        {
            Debug.LogError("JoinRoom failed. A roomname is required.");
            return false;
        }
        Post(() =>
        {
            Room r = offline ? null : Find(roomName);
            if (!Ready || r == null || !r.open || r.IsFull)
            {
                Send("OnPhotonJoinRoomFailed");
                return;
            }
            Enter(r);
            Send("OnJoinedRoom");
        });
        return true;
    }

    public static bool JoinRandomRoom()
    {
        if (!CanOperate("JoinRandomRoom"))
            return false;
        Post(() =>
        {
            Room r = offline ? null : rooms.FirstOrDefault(x => x.open && x.visible && !x.IsFull);
            if (!Ready || r == null)
            {
                Send("OnPhotonRandomJoinFailed");
                return;
            }
            Enter(r);
            Send("OnJoinedRoom");
        });
        return true;
    }

    /// <summary>
    /// becomeInactive is ignored in this stub; in PUN it lets the player stay in the room as
    /// inactive when the room keeps players for a time.
    /// </summary>
    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (room == null)
        {
            Debug.LogWarning("PhotonNetwork.LeaveRoom() called while not in a room.");
            return false;
        }
        Post(() =>
        {
            if (room == null)
                return;
            Exit();
            Send("OnLeftRoom");
            if (!offline && state == ConnectionState.Connected && autoJoinLobby)
            {
                insideLobby = true;
                Send("OnJoinedLobby");
            }
        });
        return true;
    }

    // The lobby's list: visible rooms with the properties listed for the lobby; empty outside the lobby.
    public static RoomInfo[] GetRoomList()
    {
        if (offline || !insideLobby)
            return new RoomInfo[0];
        return rooms.Where(r => r.visible).Select(r => r.LobbyInfo()).ToArray();
    }

    /// <summary>
    /// Unlike PUN, this stub takes prefabs only from RegisterPrefab instead of Resources, ignores
    /// group, does not require a room and creates the object for this client only.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        GameObject prefab;
        if (prefabName == null || !prefabs.TryGetValue(prefabName, out prefab) || prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
            return null;
        }
        GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>(true))
        {
            view.owner = player;
            view.viewID = AllocateViewID();
        }
        return go;
    }

    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null)
            return;
        PhotonView view = targetGo.GetComponent<PhotonView>();
        if (view != null && !view.isMine && !isMasterClient)
        {
            Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + view);
            return;
        }
        // Unlike PUN, this stub also destroys an object without a PhotonView, which PUN refuses
        // with an error, and it removes the object for this client only.
        UnityEngine.Object.Destroy(targetGo);
    }

    public static Room AddRoom(string name, string map, string mode, int players, int maxPlayers) // stand-in only
    {
        Room r = Find(name);
        if (r == null)
        {
            r = new Room(name, new RoomOptions());
            rooms.Add(r);
        }
        Hashtable props = new Hashtable()
        {
            { "MapName", map }, { "RoundDuration", 300 }, { "GameMode", mode },
            { "DoubleSpeed", 0 }, { "DoubleJumpForce", 0 }, { "DoubleArmor", 0 }
        };
        r.SetCustomProperties(props, null, false);
        r.lobbyProps = props.Keys.Cast<string>().ToArray();
        r.others = Math.Max(0, players);
        r.maxPlayers = (byte)Math.Clamp(maxPlayers, 0, 255);
        return r;
    }

    public static void RegisterPrefab(string name, GameObject prefab) // stand-in only
    {
        prefabs[name] = prefab;
    }

    // Another client's player; while the local player is in an online room, the new player joins it too.
    public static PhotonPlayer AddOtherPlayer(string name) // stand-in only
    {
        PhotonPlayer other = new PhotonPlayer(false, nextPlayerId++, name);
        if (room != null && !offline)
        {
            room.players.Add(other);
            Post(() => Send("OnPhotonPlayerConnected"));
        }
        return other;
    }

    public static void ResetStandIn() // stand-in only
    {
        generation++;
        rooms.Clear();
        prefabs.Clear();
        held.Clear();
        state = ConnectionState.Disconnected;
        offline = false;
        queueRunning = true;
        insideLobby = false;
        room = null;
        autoJoinLobby = true;
        sendRate = 20;
        sendRateOnSerialize = 10;
        PhotonServerSettings = new ServerSettings();
        nextPlayerId = 2;
        nextViewId = 1;
        player = new PhotonPlayer(true, 1, string.Empty);
    }

    internal static int AllocateViewID()
    {
        return player.ID * 1000 + nextViewId++;
    }

    internal static bool IsMaster(PhotonPlayer p)
    {
        return p.isLocal && p == player && offline || room != null && room.masterId == p.ID;
    }

    internal static bool Merge(Hashtable target, Hashtable props, Hashtable expected)
    {
        if (props == null)
            return false;
        if (expected != null && expected.Any(kv => !Equals(target[kv.Key], kv.Value)))
            return false;
        foreach (KeyValuePair<object, object> kv in props)
        {
            if (kv.Value == null)
                target.Remove(kv.Key);
            else
                target[kv.Key] = kv.Value;
        }
        return true;
    }

    static bool Ready
    {
        get { return room == null && connected; }
    }

    static bool CanOperate(string op)
    {
        if (Ready)
            return true;
        Debug.LogError(op + " failed. " + (room != null ? "Client is already in a room." : "Client is not connected to the master server."));
        return false;
    }

    static Room Find(string name)
    {
        return rooms.FirstOrDefault(r => r.name == name);
    }

    static void Enter(Room r)
    {
        r.players.Add(player);
        room = r;
        insideLobby = false;
    }

    static void Exit()
    {
        Room r = room;
        room = null;
        r.players.Remove(player);
        if (r.masterId == player.ID)
            r.masterId = r.players.Count > 0 ? r.players.Min(p => p.ID) : 0;
        if (r.playerCount == 0)
            rooms.Remove(r);
    }

    // A server answer: runs at the start of the next frame, or later if the message queue is paused then.
    static void Post(Action answer)
    {
        int gen = generation;
        Engine.NextFrame(() =>
        {
            if (gen != generation)
                return;
            if (queueRunning)
                answer();
            else
                held.Add(answer);
        });
    }

    static void Send(string message)
    {
        List<GameObject> targets = new List<GameObject>();
        HashSet<GameObject> seen = new HashSet<GameObject>();
        foreach (UnityEngine.MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
            if (mb != null && seen.Add(mb.gameObject))
                targets.Add(mb.gameObject);
        foreach (GameObject go in targets)
            if (go != null)
                go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
    }
}
