/*
 * Replays the attached AudioSource each time the timer passes randomFac. In multi-play mode, which
 * is turned on for objects named "cricket", it plays a burst of random length back to back before
 * the timer restarts.
 */
using UnityEngine;

public class RandomSoundPlayer : MonoBehaviour {

	AudioSource audioSource;
	public float randomFac;
	public float timer;
	public bool multiPlay;
	public int multiPlayCounter;
	public int multiPlayGoal;
	public int maxMultiPlays = 5;

	// Use this for initialization
	void Start () {
		audioSource = this.GetComponent<AudioSource>();
		if (this.name == "cricket") {
			multiPlay = true;	
		}
	}
	
	// Update is called once per frame
	void Update () {

		timer += Time.deltaTime;
		if (timer > randomFac) {
			if(!multiPlay){
				audioSource.Play ();
				timer = 0;
			}
			else{
				// The integer upper bound is excluded, so with maxMultiPlays 5 a burst is 1 to 4
				// plays.
				if(multiPlayCounter == 0)multiPlayGoal = Random.Range(1,maxMultiPlays);
				if(!audioSource.isPlaying){
					multiPlayCounter++;
					audioSource.Play();
					if(multiPlayCounter == multiPlayGoal){
						multiPlayCounter = 0;
						timer = 0;
					}
				}
			}
		}
	
	}
}
