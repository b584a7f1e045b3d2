/*
 * Networked head object that survives scene loads. The server copies its main camera rotation into
 * a synced field each frame and, on start, sends the current view and a fade-in to clients, which
 * pass them to MyNetControl as NetworkEvent messages.
 */
using UnityEngine;
using UnityEngine.Networking;


public class myNet : NetworkBehaviour {

	API api;

	void Awake()
	{
		api = GameObject.Find("API").GetComponent<API>();
		DontDestroyOnLoad(gameObject);
		GetComponent<MeshRenderer>().enabled = false;
	}

	//server part
	public override void OnStartServer()
	{
		Debug.Log("Start on Server: " + isServer);
		name = "clientHead";
		base.OnStartServer();
	}

	public override void OnStartClient()
	{
		Debug.Log("OnStartClient");
		base.OnStartClient();
	}


	public bool localHead;
	public override void OnStartLocalPlayer()
	{
		Debug.Log("OnStartLocalPlayer");
		localHead = true;
		base.OnStartLocalPlayer();
	}

	// Use this for initialization
	void Start()
	{
		Debug.Log("StartPlayer");
		name = "clientHead" + (localHead ? "_me" : "_other");
		if (isServer && GameObject.Find("localAPI") != null)
		{
			// Sent only by a server instance that has a localAPI object, creating the current view
			// before fading in.
			RpcDoOnClient("CREATE:" + localAPI.currentView.name);
			RpcDoOnClient("CMD:FadeIn");
		}
	}

	[ClientRpc]
	public void RpcDoOnClient(string cmd)
	{
		Debug.Log(cmd + " " + isServer + " "+localHead);
		// Only the owning client acts; server instances and other players' copies ignore the
		// command.
		if (isServer||!localHead)
		{
			Debug.Log("[RPC]do nothing on: " + gameObject.name);
			return;
		}

		Debug.Log("RPC Command on " + gameObject.name + " :" + cmd);
		FindObjectOfType<MyNetControl>().gameObject.SendMessage("NetworkEvent", cmd);
	}
	
	public override void OnNetworkDestroy()
	{
		Debug.Log("onNetDestroy");
		base.OnNetworkDestroy();
	}

	void OnDestroy()
	{
		// Only the local player's head reports its destruction to MyNetControl.
		if (localHead)
		{
			Debug.Log(gameObject.name + " is dead, was local is: " + localHead);

			if (FindObjectOfType<MyNetControl>())
			{
				FindObjectOfType<MyNetControl>().LocalHeadDead();
			}
		}
	}


	[SyncVar]
	public Quaternion headVec;
	// Update is called once per frame
	void Update()
	{
		if (isServer)
		{
			headVec = Camera.main.transform.rotation;
		}
	}
}
