// Engine stand-in: LAN networking on the loopback — discovery datagrams, a server and a client over TCP, RPCs and synced fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace UnityEngine
{
    public sealed class Network
    {
        public static NetworkPlayer player { get { return new NetworkPlayer(); } }
    }

    public struct NetworkPlayer
    {
        /// <summary>This machine: the stand-in keeps all traffic on the loopback.</summary>
        public string ipAddress { get { return "127.0.0.1"; } }
    }
}

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { }

    public class NetworkDiscovery : MonoBehaviour
    {
        public int broadcastPort = 47777;
        UdpClient socket;
        Timer announcer;

        public string broadcastData { get; set; } = "HELLO";
        public bool running { get; private set; }

        public bool Initialize()
        {
            return broadcastPort > 0;
        }

        /// <summary>Sends broadcastData to this machine's broadcast port about once a second.</summary>
        public bool StartAsServer()
        {
            if (running) return false;
            socket = new UdpClient(AddressFamily.InterNetwork);
            IPEndPoint target = new IPEndPoint(IPAddress.Loopback, broadcastPort);
            UdpClient sender = socket;
            announcer = new Timer(_ =>
            {
                try
                {
                    byte[] data = Encoding.UTF8.GetBytes(broadcastData);
                    sender.Send(data, data.Length, target);
                }
                catch (Exception) { }
            }, null, 0, 1000);
            Started();
            return true;
        }

        /// <summary>Listens on the broadcast port; each datagram reaches OnReceivedBroadcast in the frame loop.</summary>
        public bool StartAsClient()
        {
            if (running) return false;
            socket = new UdpClient();
            socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            socket.Client.Bind(new IPEndPoint(IPAddress.Loopback, broadcastPort));
            UdpClient listener = socket;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                        string data = Encoding.UTF8.GetString(listener.Receive(ref from));
                        string address = from.Address.MapToIPv6().ToString();
                        Engine.mainThread.Enqueue(() =>
                        {
                            if (ReferenceEquals(socket, listener) && this) OnReceivedBroadcast(address, data);
                        });
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            Started();
            return true;
        }

        void Started()
        {
            running = true;
            Engine.realtimeUsers++;
        }

        public void StopBroadcast()
        {
            if (!running) return;
            running = false;
            Engine.realtimeUsers--;
            if (announcer != null) announcer.Dispose();
            announcer = null;
            socket.Close();
            socket = null;
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data) { }

        void OnDestroy()
        {
            StopBroadcast();
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        internal Link link;
        internal readonly Dictionary<string, string> synced = new Dictionary<string, string>();

        public bool isServer { get; internal set; }

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnNetworkDestroy() { }
    }

    public class NetworkClient { }

    public sealed class NetworkTransport
    {
        /// <summary>
        /// Does nothing here; in Unity it shuts down the transport layer and closes every host it
        /// opened.
        /// </summary>
        public static void Shutdown() { }
    }

    /// <summary>One TCP connection: lines of "KIND\tNAME\tJSON", read on a background thread and handled in the frame loop.</summary>
    internal sealed class Link
    {
        internal static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyProperties = true };
        readonly TcpClient tcp;
        readonly StreamWriter writer;
        internal GameObject player;
        internal bool closed;

        internal Link(TcpClient tcp, Action<Link, string[]> onMessage, Action<Link> onClose)
        {
            this.tcp = tcp;
            writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
            StreamReader reader = new StreamReader(tcp.GetStream(), Encoding.UTF8);
            new Thread(() =>
            {
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string[] parts = line.Split('\t');
                        Engine.mainThread.Enqueue(() => onMessage(this, parts));
                    }
                }
                catch (Exception) { }
                Engine.mainThread.Enqueue(() => { if (!closed) { Close(); onClose(this); } });
            }) { IsBackground = true }.Start();
        }

        internal void Send(string kind, string name, string payload)
        {
            try
            {
                if (!closed) writer.WriteLine(kind + "\t" + name + "\t" + payload);
            }
            catch (Exception) { }
        }

        internal void Close()
        {
            closed = true;
            tcp.Close();
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public NetworkClient client;
        public GameObject playerPrefab;

        TcpListener listener;
        readonly List<Link> serverLinks = new List<Link>();
        Link clientLink;
        static bool rpcsPatched;

        void Awake()
        {
            if (singleton == null) singleton = this;
        }

        void OnDestroy()
        {
            StopServer();
            StopClient();
        }

        public bool StartServer()
        {
            if (listener != null) return false;
            PatchRpcs();
            listener = new TcpListener(IPAddress.Loopback, networkPort);
            listener.Start();
            Engine.realtimeUsers++;
            Engine.frameHooks.Add(SendSyncVars);
            TcpListener server = listener;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient tcp = server.AcceptTcpClient();
                        Engine.mainThread.Enqueue(() => Accept(tcp));
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            return true;
        }

        /// <summary>A client joined: the server makes its copy of the player and tells the client to make its own.</summary>
        void Accept(TcpClient tcp)
        {
            if (listener == null) { tcp.Close(); return; }
            Link link = new Link(tcp, (l, m) => { }, DropOnServer);
            serverLinks.Add(link);
            link.Send("SPAWN", "", "");
            link.player = Instantiate(playerPrefab);
            foreach (NetworkBehaviour nb in link.player.GetComponents<NetworkBehaviour>())
            {
                nb.isServer = true;
                nb.link = link;
                nb.OnStartServer();
            }
        }

        void DropOnServer(Link link)
        {
            serverLinks.Remove(link);
            DestroyPlayer(link);
        }

        static void DestroyPlayer(Link link)
        {
            if (link.player == null) return;
            foreach (NetworkBehaviour nb in link.player.GetComponents<NetworkBehaviour>()) nb.OnNetworkDestroy();
            Destroy(link.player);
            link.player = null;
        }

        public void StopServer()
        {
            if (listener == null) return;
            listener.Stop();
            listener = null;
            Engine.realtimeUsers--;
            Engine.frameHooks.Remove(SendSyncVars);
            foreach (Link link in serverLinks.ToArray())
            {
                link.Close();
                DestroyPlayer(link);
            }
            serverLinks.Clear();
        }

        public NetworkClient StartClient()
        {
            // The connection is made synchronously, and a failure logs an error and returns null;
            // Unity's StartClient returns the client at once and reports a failed connection later
            // through its callbacks.
            if (clientLink != null) return client;
            client = new NetworkClient();
            Engine.realtimeUsers++;
            TcpClient tcp = new TcpClient(AddressFamily.InterNetwork);
            try
            {
                tcp.Connect(networkAddress == "localhost" ? "127.0.0.1" : networkAddress, networkPort);
            }
            catch (SocketException e)
            {
                Debug.LogError("Client could not connect: " + e.Message);
                client = null;
                Engine.realtimeUsers--;
                return null;
            }
            clientLink = new Link(tcp, OnClientMessage, l => EndClient(l));
            return client;
        }

        void OnClientMessage(Link link, string[] message)
        {
            if (link != clientLink) return;
            if (message[0] == "SPAWN")
            {
                link.player = Instantiate(playerPrefab);
                foreach (NetworkBehaviour nb in link.player.GetComponents<NetworkBehaviour>())
                {
                    nb.OnStartClient();
                    nb.OnStartLocalPlayer();
                }
                return;
            }
            if (link.player == null) return;
            foreach (NetworkBehaviour nb in link.player.GetComponents<NetworkBehaviour>())
            {
                if (message[0] == "RPC")
                {
                    MethodInfo m = nb.GetType().GetMethod(message[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (m == null) continue;
                    JsonElement[] raw = JsonSerializer.Deserialize<JsonElement[]>(message[2]);
                    ParameterInfo[] ps = m.GetParameters();
                    object[] args = new object[ps.Length];
                    for (int i = 0; i < ps.Length; i++) args[i] = raw[i].Deserialize(ps[i].ParameterType, Link.json);
                    Engine.Invoke(nb, m, args);
                }
                else if (message[0] == "SYNC")
                {
                    FieldInfo f = nb.GetType().GetField(message[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (f != null) f.SetValue(nb, JsonSerializer.Deserialize(message[2], f.FieldType, Link.json));
                }
            }
        }

        /// <summary>The link is gone: the client's copy of the player goes with it.</summary>
        void EndClient(Link link)
        {
            if (link != clientLink) return;
            clientLink = null;
            client = null;
            Engine.realtimeUsers--;
            DestroyPlayer(link);
        }

        public void StopClient()
        {
            if (clientLink == null) return;
            Link link = clientLink;
            link.Close();
            EndClient(link);
        }

        /// <summary>[SyncVar] fields changed on the server's copies reach the clients' copies.</summary>
        void SendSyncVars()
        {
            foreach (Link link in serverLinks)
            {
                if (link.player == null) continue;
                foreach (NetworkBehaviour nb in link.player.GetComponents<NetworkBehaviour>())
                    foreach (FieldInfo f in nb.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (f.GetCustomAttribute<SyncVarAttribute>() == null) continue;
                        string value = JsonSerializer.Serialize(f.GetValue(nb), f.FieldType, Link.json);
                        string last;
                        if (nb.synced.TryGetValue(f.Name, out last) && last == value) continue;
                        nb.synced[f.Name] = value;
                        link.Send("SYNC", f.Name, value);
                    }
            }
        }

        /// <summary>A [ClientRpc] method called on a server's copy is sent to that copy's client, as the engine's build step arranges.</summary>
        static void PatchRpcs()
        {
            if (rpcsPatched) return;
            rpcsPatched = true;
            HarmonyLib.Harmony harmony = new HarmonyLib.Harmony("UnityEngine.Networking.ClientRpc");
            MethodInfo prefix = typeof(NetworkManager).GetMethod("SendRpc", BindingFlags.Static | BindingFlags.NonPublic);
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); } catch (ReflectionTypeLoadException) { continue; }
                foreach (Type type in types)
                {
                    if (!typeof(NetworkBehaviour).IsAssignableFrom(type)) continue;
                    foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.GetCustomAttribute<ClientRpcAttribute>() != null) harmony.Patch(m, new HarmonyLib.HarmonyMethod(prefix));
                }
            }
        }

        /// <summary>
        /// The prefix returns nothing, so Harmony still runs the method's own body on the server's
        /// copy, and the call reaches only the one client whose link owns this copy. In Unity, the
        /// body of a ClientRpc runs on clients only, and the call is sent to every client that
        /// observes the object.
        /// </summary>
        static void SendRpc(object __instance, object[] __args, MethodBase __originalMethod)
        {
            NetworkBehaviour nb = __instance as NetworkBehaviour;
            if (nb != null && nb.isServer && nb.link != null)
                nb.link.Send("RPC", __originalMethod.Name, JsonSerializer.Serialize(__args, Link.json));
        }
    }
}
