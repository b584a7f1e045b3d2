/*
 * Sets up this device's network role. Builds that are not viewers start a server and advertise it
 * through discovery. Viewers listen for broadcasts, list each matching server as a menu entry and
 * connect as a client when an entry is clicked. A broadcast payload carries the base key, the port
 * and the device name, separated by colons. Once a click has set autoconnect, losing the local
 * head calls Shutdown(false) and starts listening again, and a later broadcast from the same
 * address reconnects on its own. NetworkEvent applies colon-separated commands, and Update applies
 * a queued alignment once the local head client has been found.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;
using System.Collections; 
using System.Linq;

public class MyNetControl : MonoBehaviour{
	/// <summary>
	/// One discovered server. adress is the fourth colon-separated part of the broadcast sender,
	/// and port is read from the payload.
	/// </summary>
	private struct vrServer {
		public string adress;
		public int port;
	}
	private List<vrServer> vrServerList = new List<vrServer>();
	
    private UIInput ipadress;
	public bool autostart = true;
	private MyDiscovery discovery;

	private GameObject master;
	private GameObject vrServerListRoot;
	private float speed = 8f;
    public bool userPresent = true;
	private string bData;
	private UIButton b_refresh;
	/// <summary>
	/// Last dot-separated part of this device's address, parsed in Start; it stays 0 if that part
	/// is not a number.
	/// </summary>
	private int myNetNumber;
	private bool clientStarted = false;

	/// <summary>
	/// Set once the user picks a server. While it is true, only broadcasts from the chosen address
	/// are used, and they reconnect without showing the menu.
	/// </summary>
	private bool autoconnect = false;
	private float rotationTimer;
	public float userNotPresentTimer;
	private bool setRotation;
	private float setRotationValue;
	private myNet client;
	private API api;

   void Awake () {
		discovery = GetComponent<MyDiscovery>();
		// The unmodified base key is kept because StartServer overwrites broadcastData, and
		// incoming payloads are matched against this base key.
		bData = discovery.broadcastData;
		api = FindObjectOfType<API>();
	}
	
	void Start() {
		// Get my NetNumber
		Debug.Log("MYNet@: "+Network.player.ipAddress);
		string[] ips =  Network.player.ipAddress.Split(new char[] {'.'});
		// For a dotted address ending in .17, myNetNumber becomes 17.
		int.TryParse(ips[3],out myNetNumber);
		//start or join server
		if(!API.isViewer) {
			if(!API.cardboardEdition) StartServer();
			// Servers turn this component off, so Update's head lookup and timers run only on
			// viewers.
			base.enabled = false;
			userPresent = true;
		}
		else {
			master = GameObject.Find("master");
			b_refresh = GameObject.Find("refresh").GetComponent<UIButton>();
			vrServerListRoot = GameObject.Find("vrServerListRoot");
			
			// master is the template for server list entries; it stays hidden and is cloned once
			// for each server found.
			master.SetActive(false);
			this.enabled=true;
		}
	}
	public void StartUpBroadcast() {
		StartCoroutine(StartUpBroadcastIE());
	}
	void ClearVrServerList() {
		foreach(Transform go in vrServerListRoot.transform) {
			Destroy(go.gameObject);
		}
		vrServerList.Clear();
	}
	IEnumerator StartUpBroadcastIE() {
		b_refresh.isEnabled=false;
		yield return new WaitForSeconds(0.5f);
		UnityEngine.Debug.Log("listen to available server!");
		discovery.Initialize();
		discovery.StartAsClient();
		ClearVrServerList();
		float t = 0;
		// Waits for up to 5 seconds of frame time. If autoconnect is already true, as when
		// LocalHeadDead restarts listening, the loop ends at once and discovery keeps running
		// until StartClient stops it.
		while(t < 5f && !autoconnect) {
			t += Time.deltaTime;
			yield return null;
		}
		// The refresh button is enabled again only if the wait ended with autoconnect still false.
		if(!autoconnect) {
			if(discovery.running) discovery.StopBroadcast();
			b_refresh.isEnabled=true;
		}
		yield return null;
	}
	
	   /* Server */
    public void StartServer() {
		// The payload becomes key:port:device name, the format that OnReceivedBroadcast splits
		// into datas[0] to datas[2].
		discovery.broadcastData = bData+":"+NetworkManager.singleton.networkPort+":"+SystemInfo.deviceName;
		Debug.Log("StartHost: "+discovery.broadcastData);
		
		NetworkManager.singleton.StartServer ();
		discovery.Initialize();
		discovery.StartAsServer();
	}

	public void StopServer() {
		NetworkManager.singleton.StopServer();
		if(discovery.running) discovery.StopBroadcast();
		
		NetworkTransport.Shutdown();
	}

    public void Disconnect() {
		Shutdown ();
	}

	/// <summary>
	/// With manuell true, the disconnect came from the user: it clears autoconnect and blacks the
	/// screen. LocalHeadDead passes false so autoconnect survives for a reconnect.
	/// </summary>
	void Shutdown (bool manuell = true)
	{
    	Debug.Log ("Disconnect");
		if (manuell) {
			Debug.Log ("manuell Disconnect, so disable autoconnect");
			autoconnect = false;// manuell Disconnect, so disable autoconnect
            BlackFade.SetBlack();
        }
		NetworkManager.singleton.StopClient();
		clientStarted = false;
        userPresent = false;
        if (discovery.running) discovery.StopBroadcast ();
		NetworkTransport.Shutdown();
		
		b_refresh.isEnabled=true;
	}

    public void Quit() {
        Application.Quit();
    }

	public void OnReceivedBroadcast(string fromAddress, string data) {
		UnityEngine.Debug.Log("bc from "+fromAddress+" ("+data+")");
		string[] datas = data.Split(new char[] {':'});
		string[] addressParts = fromAddress.Split(new char[] {':'});
		// A broadcast is used only if it has at least three parts and a matching key, the
		// NetworkManager exists, and no client is running; anything else is ignored.
		if(datas.Length > 2 && datas[0] == bData && NetworkManager.singleton!=null && !clientStarted) {
			string serverAddress = addressParts[3];
			bool alreadyListed = false;
			if(autoconnect) {
				UnityEngine.Debug.Log ("compare: "+NetworkManager.singleton.networkAddress+" "+serverAddress);
				// Only the address that clickServer stored in networkAddress triggers a reconnect;
				// other servers are ignored while autoconnect is on.
				if(serverAddress == NetworkManager.singleton.networkAddress) {
					UnityEngine.Debug.Log ("autoreconnect");
					StartCoroutine(StartClient());
					hideMenu();
				}
			}
			else {
				foreach(vrServer vs in vrServerList) {
					if(vs.adress == serverAddress) {
						alreadyListed = true;
						break;
					}
				}
				if(!alreadyListed) {
					UnityEngine.Debug.Log("add new server, port: "+datas[2]);
					vrServer temp = new vrServer();
					temp.adress = serverAddress;
					int port = 0;
					int.TryParse(datas[1], out port);
					// A missing or non-numeric port parses to 0, and that server is not listed.
					if(port==0) {
						UnityEngine.Debug.Log("get no port");
						return;
					}
					temp.port = port;
					vrServerList.Add(temp);
					// The clone is named after the address, which is how clickServer finds the
					// matching entry.
					GameObject newVrServer = NGUITools.AddChild(vrServerListRoot, master);
					newVrServer.name = temp.adress;
					NGUITools.SetActive(newVrServer,true);
					newVrServer.transform.GetComponentInChildren<UILabel>().text = newVrServer.name+"\n"+datas[2];
					vrServerListRoot.GetComponent<UIGrid>().Reposition();
				}
			}
		}
	}
    IEnumerator StartClient() {
		UnityEngine.Debug.Log("Start Client");
		// clientStarted is set first, so later broadcasts are ignored and LocalHeadDead can tell
		// that a session is active.
		clientStarted = true;
		userPresent = true;
		NetworkManager.singleton.StartClient();
		hideMenu();
		yield return null;
		yield return new WaitForSeconds(0.5f);
		if(discovery.running)	discovery.StopBroadcast ();
	}

	public void hideMenu() {
		GameObject netmenue = GameObject.Find("networkMenue");
		if(netmenue!=null) {
			UITweener tween = netmenue.GetComponent<UITweener>();
			tween.PlayReverse();
		}
	}
	
	public void clickServer(GameObject go) {
		// The server is looked up by the name of the object that was clicked last, which is the
		// address set in OnReceivedBroadcast.
		string pressedItem = UICamera.lastHit.collider.gameObject.name;
		autoconnect = true;
		foreach(vrServer vs in vrServerList) {
			if(vs.adress == pressedItem) {
				NetworkManager.singleton.networkAddress = vs.adress;
				NetworkManager.singleton.networkPort = vs.port;
				StartCoroutine(StartClient());
				break;
			}
		}
		ClearVrServerList();
	}

	public void LocalHeadDead() {
		// If no client is running, Shutdown has already run from a manual disconnect, so there is
		// nothing to do.
		if(!clientStarted) {
			Debug.Log("no need for action, because manuell disconnect");
			return;
		}
		Shutdown(false);
		if(autoconnect)  {
			b_refresh.isEnabled=false;
			StartUpBroadcast();
		}
		else {
			Debug.Log("no autoconnect");
		}
	}
	
	/// <summary>
	/// Commands have the form NAME:argument. For example, ALIGN:90 queues a yaw of 90 degrees,
	/// which Update applies. A command without a colon does nothing.
	/// </summary>
	void NetworkEvent(string cmd) {
		Debug.Log("[MyNetCtrl:]:NetEvent:"+cmd);
		char[] separator = new char[] {':'};
		string[] parts = cmd.Split(separator);
		string command = parts[0];
		if(parts.Length>1) {
			string argument = parts[1];
			if(command=="CMD") {
			switch (argument)
			{
				case "PauseApp":
					userNotPresentTimer = 0f;
                    userPresent = false;
					break;
				case "ResumeApp":
                    userPresent = true;
					VRButtonController.Active = true;
					break;
				case "FadeIn":
					BlackFade.FadeToBlack(false);
					break;
			}
			}
			else if(command=="ALIGN") {
				// An argument that is not an integer makes int.Parse throw, and the alignment is
				// not queued.
				int value = int.Parse(argument);
				Debug.Log("Align CMD from client to rotate to: "+value);
				setRotation = true;
				setRotationValue = value;
				rotationTimer = 0;
			}
			else if(command=="CREATE") {
				FindObjectOfType<localAPI>().BuildViewByName(argument);
			}
		}
	}

	void Update() {
		if(userPresent) {
			// Looks for the local head client until it is found; a queued alignment waits until
			// then.
			if(client==null) {
				myNet[] clients = FindObjectsOfType<myNet>();
				foreach(myNet mn in clients) {
					if(mn.localHead)  {
						client = mn;
						break;
					}
				}
			}
			else {
				rotationTimer += Time.deltaTime;
                if(setRotation) {
					api.transform.rotation = Quaternion.Euler(0f,setRotationValue,0f);
					setRotation = false;
				}
			}
		}
		else {
			// The timer stops growing once it passes 20 seconds.
			if(userNotPresentTimer > 20f) {
				return;
			}
			userNotPresentTimer += Time.deltaTime;
		}
	}
}
