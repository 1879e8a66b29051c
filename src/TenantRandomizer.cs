/*
 * Runs five independent ambient tenant channels plus one looping bed. Start gives each channel its
 * own random first delay and starts the loop. Each PlayTenant wrapper then plays a random clip and
 * reschedules itself. Meanwhile Update sets all six volumes every frame from the orthographic
 * camera size, or to zero while muted.
 */
using UnityEngine;

public class TenantRandomizer : MonoBehaviour {
	
	[Header ("Audio Sources")]
	public AudioSource TenantSource1;
	public AudioSource TenantSource2;
	public AudioSource TenantSource3;
	public AudioSource TenantSource4;
	public AudioSource TenantSource5;
	
	public AudioSource TenantLoopSource;
	
	[Header ("Audio Clips")]
	public AudioClip[] TenantClip1;
	public AudioClip[] TenantClip2;
	public AudioClip[] TenantClip3;
	public AudioClip[] TenantClip4;
	public AudioClip[] TenantClip5;
	
	public AudioClip[] TenantLoop;

	[Header ("Camera")]
	public Camera orthoCamera;
	
	private int waitTime;
	public int minTime;
	public int maxTime;
	public float minVolume;
	public float maxVolume;
	[Header ("Values")]
	public bool muted = true; 
	private float maxOrthoDistance = 400f;
	private float orthoGain = 2f;
	
	// Update is called once per frame
	void Update () {


		// Gain falls linearly as the camera zooms out: size 100 gives 2 × (1 − 0.25) = 1.5, and
		// size 400 gives 0.
		float distanceGain = orthoGain * (1 - (orthoCamera.orthographicSize / maxOrthoDistance));
		if (muted)
		{
			distanceGain = 0;
		}

		TenantSource1.volume = distanceGain;
		TenantSource2.volume = distanceGain;
		TenantSource3.volume = distanceGain;
		TenantSource4.volume = distanceGain;
		TenantSource5.volume = distanceGain;
		TenantLoopSource.volume = distanceGain;


	}
	
	// Use this for initialization
	void Start () {
		
		Invoke("PlayTenant1", Random.Range(minTime,maxTime));
		Invoke("PlayTenant2", Random.Range(minTime,maxTime));
		Invoke("PlayTenant3", Random.Range(minTime,maxTime));
		Invoke("PlayTenant4", Random.Range(minTime,maxTime));
		Invoke("PlayTenant5", Random.Range(minTime,maxTime));
		
		
		// The loop starts even while muted; only its volume, which Update sets to zero, silences
		// it.
		TenantLoopSource.clip = TenantLoop[Random.Range(0,TenantLoop.Length)];
		TenantLoopSource.Play();
		
	
	}
	
	void PlayTenantN(AudioSource source, AudioClip[] clips)
	{
		// Returning here still lets the caller reschedule, so channels keep ticking while muted
		// and resume once muted is cleared.
		if (muted)
			return;

		if (clips.Length == 0)
			return;

		source.clip = clips [Random.Range (0, clips.Length)];
		if (source.clip == null)			
			return;


		// A clip that is still loading or failed to load is skipped this round; an unloaded one
		// gets a load request before Play.
		if (source.clip.loadState == AudioDataLoadState.Loaded)
		{
			source.Play();
		}
		else if (source.clip.loadState == AudioDataLoadState.Unloaded)
		{
			source.clip.LoadAudioData();

			source.Play();
		}
	}

	void PlayTenant1()
	{
		PlayTenantN(TenantSource1, TenantClip1); 		
		// Each channel draws a fresh delay every time, so the five drift apart.
		waitTime = Random.Range(minTime,maxTime);			
		Invoke("PlayTenant1", waitTime);
	}

	void PlayTenant2()
	{
		PlayTenantN(TenantSource2, TenantClip2); 		
		waitTime = Random.Range(minTime,maxTime);			
		Invoke("PlayTenant2", waitTime);
	}

	void PlayTenant3()
	{
		PlayTenantN(TenantSource3, TenantClip3); 		
		waitTime = Random.Range(minTime,maxTime);			
		Invoke("PlayTenant3", waitTime);
	}

	void PlayTenant4()
	{
		PlayTenantN(TenantSource4, TenantClip4); 		
		waitTime = Random.Range(minTime,maxTime);			
		Invoke("PlayTenant4", waitTime);
	}

	void PlayTenant5()
	{
		PlayTenantN(TenantSource5, TenantClip5); 		
		waitTime = Random.Range(minTime,maxTime);			
		Invoke("PlayTenant5", waitTime);
	}
}
