/*
 * Plays a randomly chosen horn clip at a random volume and stereo pan, then uses Invoke to call
 * itself again after waitTime seconds.
 */
using UnityEngine;

public class SFXRandomizer : MonoBehaviour {
	
	[Header ("Audio Sources")]
	public AudioSource Horns;
	
	
	[Header ("Audio Clips")]
	public AudioClip[] HornClip;
	
	[Header ("Values")]
	private int waitTime;
	public int minTime;
	public int maxTime;
	public float minVolume;
	public float maxVolume;
	
	
	
	 
	
	// Use this for initialization
	void Start () {
		
		waitTime = Random.Range(minTime,maxTime);
		Invoke("PlayHorns", waitTime);
	
	}
	
	void PlayHorns()
	{
		Horns.volume = Random.Range(minVolume,maxVolume);
		Horns.panStereo = Random.Range(-1f, 1f);
		Horns.clip = HornClip[Random.Range(0,HornClip.Length)];			
		Horns.Play();
		
		// waitTime is drawn once in Start, and integer Random.Range excludes maxTime. Every repeat
		// therefore waits the same time.
		Invoke("PlayHorns", waitTime);
			
	}
}
