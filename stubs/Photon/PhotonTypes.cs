// Stand-in for Photon PUN (classic): players, rooms, PhotonView with local RPCs, Photon.MonoBehaviour and PunRPC.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using ExitGames.Client.Photon;
using UnityEngine;

public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered,
    OthersBuffered,
    AllViaServer,
    AllBufferedViaServer
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public class PhotonPlayer
{
    public readonly bool isLocal;
    public readonly Hashtable customProperties = new Hashtable();

    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        this.isLocal = isLocal;
        ID = actorID;
        this.name = name;
    }

    public int ID { get; private set; }
    public string name { get; set; }
    public Hashtable CustomProperties { get { return customProperties; } }
    public bool isMasterClient { get { return PhotonNetwork.IsMaster(this); } }

    // Merges the properties (a null value removes the key); refused when an expected value differs.
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        // webForward is ignored and nothing is sent: only this process's table changes, whereas
        // PUN passes the change through the server to the other players in the room.
        PhotonNetwork.Merge(customProperties, propertiesToSet, expectedValues);
    }

    public override string ToString()
    {
        return "#" + ID.ToString("00") + " '" + name + "'";
    }
}

public class RoomInfo
{
    int count;

    internal RoomInfo(string roomName, int playerCount, byte maxPlayers, bool open, bool visible, Hashtable properties)
    {
        name = roomName;
        count = playerCount;
        this.maxPlayers = maxPlayers;
        this.open = open;
        this.visible = visible;
        customProperties = properties ?? new Hashtable();
    }

    public string name { get; private set; }
    public virtual int playerCount { get { return count; } }
    public byte maxPlayers { get; set; }
    public bool open { get; set; }
    public bool visible { get; set; }
    public Hashtable customProperties { get; private set; }

    public override string ToString()
    {
        return "Room: '" + name + "' " + (visible ? "visible" : "hidden") + "," + (open ? "open" : "closed") + " " + playerCount + "/" + maxPlayers + " customProps: " + customProperties;
    }
}

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int others;
    internal int masterId;
    internal string[] lobbyProps;

    internal Room(string roomName, RoomOptions options)
        : base(roomName, 0, options.maxPlayers, options.isOpen, options.isVisible, new Hashtable())
    {
        SetCustomProperties(options.customRoomProperties, null, false);
        lobbyProps = options.customRoomPropertiesForLobby ?? new string[0];
    }

    // The players in the room: the ones this process knows plus the other clients the host gave the room.
    public override int playerCount { get { return others + players.Count; } }
    internal bool IsFull { get { return maxPlayers > 0 && playerCount >= maxPlayers; } }

    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        PhotonNetwork.Merge(customProperties, propertiesToSet, expectedValues);
    }

    internal RoomInfo LobbyInfo()
    {
        Hashtable listed = new Hashtable();
        foreach (string key in lobbyProps)
            if (customProperties.ContainsKey(key))
                listed[key] = customProperties[key];
        return new RoomInfo(name, playerCount, maxPlayers, open, visible, listed);
    }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID;
    PhotonPlayer ownerPlayer;

    // The local player unless the host or PhotonNetwork.Instantiate made another player the owner.
    public PhotonPlayer owner
    {
        get { return ownerPlayer ?? PhotonNetwork.player; }
        set { ownerPlayer = value; }
    }

    public bool isMine { get { return owner == PhotonNetwork.player || PhotonNetwork.offlineMode || PhotonNetwork.room == null; } }

    // Targets that include this client run the [PunRPC] method now on every component of this object that has it;
    // there are no other clients, so Others runs it nowhere.
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        // Buffered targets keep nothing for players who join later, as PUN's server does, and
        // ViaServer targets run at once here instead of after a round trip through the server.
        bool here = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.AllViaServer
            || target == PhotonTargets.AllBufferedViaServer || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient);
        if (!here)
            return;
        object[] args = parameters ?? new object[0];
        int found = 0;
        foreach (UnityEngine.MonoBehaviour mb in GetComponents<UnityEngine.MonoBehaviour>())
        {
            MethodInfo method = FindRpc(mb.GetType(), methodName, args);
            if (method == null)
                continue;
            found++;
            try
            {
                method.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
        if (found == 0)
            Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] property! Args: "
                + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)));
    }

    static MethodInfo FindRpc(Type type, string name, object[] args)
    {
        for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == name && m.IsDefined(typeof(PunRPC), true) && Fits(m.GetParameters(), args))
                    return m;
        return null;
    }

    static bool Fits(ParameterInfo[] ps, object[] args)
    {
        if (ps.Length != args.Length)
            return false;
        for (int i = 0; i < ps.Length; i++)
            if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i]))
                return false;
        return true;
    }

    public override string ToString()
    {
        return "View (" + viewID + ") on " + (this != null ? gameObject.name : "destroyed") + " owner " + owner;
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        // The PhotonView on this object, added when there is none yet.
        public PhotonView photonView
        {
            get
            {
                PhotonView view = GetComponent<PhotonView>();
                // PUN's photonView gives null on an object with no PhotonView; this stub adds one
                // instead and gives it a view id from PhotonNetwork.AllocateViewID.
                if (view == null)
                {
                    view = gameObject.AddComponent<PhotonView>();
                    view.viewID = PhotonNetwork.AllocateViewID();
                }
                return view;
            }
        }
    }
}
