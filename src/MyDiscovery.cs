/*
 * Logs each discovery broadcast it receives and passes it to MyNetControl on the same object,
 * which Awake fetches once.
 */
using UnityEngine;

public class MyDiscovery : UnityEngine.Networking.NetworkDiscovery {
	private MyNetControl mnc;

	void Awake() {
		mnc = GetComponent<MyNetControl>();
	}

	public override void OnReceivedBroadcast(string fromAddress, string data) {
		Debug.Log("bc from "+fromAddress+" ("+data+")");
		mnc.OnReceivedBroadcast(fromAddress, data);
	}
}
