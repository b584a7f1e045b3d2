/*
 * Finds and announces sessions over LAN broadcast. A device that is neither a viewer nor a
 * cardboard edition starts a server at Start and broadcasts a colon-joined payload. On a viewer,
 * StartUpBroadcast listens for five seconds, OnReceivedBroadcast lists each new matching sender,
 * and clickServer points the client at the chosen entry and connects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class SimNetworkManager : NetworkDiscovery {

	public bool autostart = true;

	UIInput ipadress;
	GameObject master;
	GameObject vrServerListRoot;

	/// <summary>
	/// Servers heard in the current listening window, one per sender address; ClearVrServerList
	/// empties it together with its UI entries.
	/// </summary>
	List<vrServer> vrServerList = new List<vrServer>();

	struct vrServer
	{
		public string adress;
		public int port;
	}
	
	/// <summary>
	/// The inspector's broadcast data, kept before StartServer appends to it so incoming payloads
	/// can still be matched on their first field.
	/// </summary>
	string bData;

	UIButton b_refresh;
	int myNetNumber;

	bool clientStarted;

	void Awake()
	{
		bData = broadcastData;
	}

	void Update ()
	{

	}

	void Start ()
	{
		Debug.Log("MYNet@: " + Network.player.ipAddress);
		string[] quad = Network.player.ipAddress.Split('.');
		int.TryParse(quad[3], out myNetNumber);


		if (!API.isViewer)
		{
			if (!API.cardboardEdition)
			{
				StartServer();
			}
		}
		else
		{
			master = GameObject.Find("master");
			b_refresh = GameObject.Find("refresh").GetComponent<UIButton>();
			vrServerListRoot = GameObject.Find("vrServerListRoot");

			// The master object is the template cloned for each list entry, so the template itself
			// stays hidden.
			master.SetActive(false);
		}
	}

	public void StartUpBroadcast()
	{
		StartCoroutine(StartUpBroadcastIE());
	}

	private void ClearVrServerList()
	{
		foreach (Transform child in vrServerListRoot.transform)
		{
			Destroy(child.gameObject);
		}
		vrServerList.Clear();
	}



	IEnumerator StartUpBroadcastIE()
	{
		Debug.Log("listen!");
		b_refresh.isEnabled = false;
		Initialize();
		StartAsClient();
		ClearVrServerList();
		float t = 0;
		while (t < 5)
		{
			t += Time.deltaTime;
			yield return null;
		}
		StopBroadcast();
		b_refresh.isEnabled = true;
	}




	public void StartServer()
	{
		// Payload is base:port:name; for example, base data "sim", port 7777 and name "Tab" give
		// "sim:7777:Tab".
		broadcastData = bData + ":" + NetworkManager.singleton.networkPort + ":" + SystemInfo.deviceName;
		Debug.Log("StartHost: " + broadcastData);
		Initialize();
		NetworkManager.singleton.StartServer();
		StartAsServer();
	}

	public void StopServer()
	{
		NetworkManager.singleton.StopServer();
		if (running)
		{
			StopBroadcast();
		}
	}

	public void Disconnect()
	{
		BlackFade.SetBlack();
		NetworkManager.singleton.StopClient();
		clientStarted = false;

		if (running)
		{
			StopBroadcast();
		}
		NetworkTransport.Shutdown();
	}

	public void Quit()
	{
		Application.Quit();
	}

	public override void OnReceivedBroadcast(string fromAddress, string data)
	{
		Debug.Log("Got broadcast from [" + fromAddress + "] " + data);
		string[] dataParts = data.Split(new char[] { ':' });
		string[] serverParts = fromAddress.Split(':');
		// Accepts only payloads with at least three fields whose first field equals the stored
		// base data.
		if (dataParts.Length > 2 && dataParts[0] == bData)
		{
			if ((NetworkManager.singleton != null) && !clientStarted)
			{
				// The sender address comes in the IPv6-mapped form ::ffff:a.b.c.d, so its fourth
				// colon-separated part is the IPv4 address.
				string serverAddress = serverParts[3];
				bool alreadyListed = false;
				foreach (vrServer server in vrServerList)
				{
					if (server.adress == serverAddress)
					{
						alreadyListed = true;
						break;
					}
				}
				if (alreadyListed)
				{
					Debug.Log("got it already");
				}
				else
				{
					Debug.Log("add new server, port: " + dataParts[2]);
					vrServer newOne = new vrServer();
					newOne.adress = serverAddress;
					int port = 0;
					int.TryParse(dataParts[1], out port);
					// A missing or non-numeric port field leaves 0, and the server is then not
					// listed.
					if (port == 0)
					{
						Debug.Log("get no port");
					}
					else
					{
						newOne.port = port;

						vrServerList.Add(newOne);
						GameObject go = NGUITools.AddChild(vrServerListRoot, master);
					
						// The entry is named after the address, which clickServer matches against
						// the clicked collider's name.
						go.name = newOne.adress;
						NGUITools.SetActive(go, true);
						go.transform.GetComponentInChildren<UILabel>().text = go.name + "\n" + dataParts[2];
						vrServerListRoot.GetComponent<UIGrid>().Reposition();
					}
				}
			}
			else
			{
				Debug.Log(NetworkManager.singleton + " client: " + (NetworkManager.singleton != null ? NetworkManager.singleton.client : null) + ":(");
			}
		}
	}

	IEnumerator StartClient()
	{
		Debug.Log("Start Client");
		clientStarted = true;
	
		NetworkManager.singleton.StartClient();
		GameObject.Find("menueToggle").GetComponent<UIPlayTween>().Play(false);
		yield return null;
	}



	public void clickServer(GameObject go)
	{
		// The item is found from the collider last hit by the UI camera, not from the go argument.
		string pressedItem = UICamera.lastHit.collider.gameObject.name;
		foreach (vrServer server in vrServerList)
		{
			if (server.adress == pressedItem)
			{
				NetworkManager.singleton.networkAddress = server.adress;
				NetworkManager.singleton.networkPort = server.port;
				StartCoroutine(StartClient());
				break;
			}
		}
		ClearVrServerList();
	}
}
