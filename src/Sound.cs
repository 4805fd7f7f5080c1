/*
 * Manages background music on its own AudioSource and keeps the music and effects switches as
 * PlayerPrefs integers where 1 means enabled. PlayBackgroundMusic crossfades: the old source fades
 * out and is destroyed while a fresh looping source fades in. PlayClip plays one-shot effects at
 * the camera position, and only when effects are enabled.
 */
using UnityEngine;
using System.Collections;

public class Sound : MonoBehaviour
{
	private const string MusicPrefKey = "Music";
	private const string EffectsPrefKey = "Effects";
	private AudioSource audioSource;
	private Transform cameraTransform;
	private AudioClip currentClip;
	
	void Start ()
	{
		cameraTransform = Camera.main.transform;
		audioSource = audio;
		// An AudioSource already on the object is used as it is; only a newly added one is set to
		// loop.
		if (audioSource == null) {
			audioSource = gameObject.AddComponent <AudioSource>();
			audioSource.loop = true;
		}
	}
	
	public bool EffectsEnabled {
		get {
			return PlayerPrefs.GetInt (EffectsPrefKey) == 1;
		}
		set {
			PlayerPrefs.SetInt (EffectsPrefKey, value ? 1 : 0);			
		}
	}
	
	public bool MusicEnabled {
		get {
			return PlayerPrefs.GetInt (MusicPrefKey) == 1;
		}
		set {
			PlayerPrefs.SetInt (MusicPrefKey, value ? 1 : 0);
			if (!value) {
				StopBackgroundMusic ();
			}
			else {
				ResumeBackgroundMusic ();
			}
		}
	}
	
	
	public void PlayBackgroundMusic (AudioClip clip)
	{
		currentClip = clip; 
		
		if (audioSource) {
			StartCoroutine (fadeSound (audioSource));
		}
		
		// Each call adds a new source, so the old one keeps fading on its own coroutine and is
		// destroyed once it is silent.
		audioSource = gameObject.AddComponent <AudioSource>();
		audioSource.clip = clip;
		audioSource.loop = true;
		if (MusicEnabled) {
			audioSource.Play ();
		}
		StartCoroutine (raiseSound (audioSource));
	}
	
	public IEnumerator fadeSound (AudioSource source)
	{		
		// The fade-out starts at full volume and lasts about one second; raiseSound does the same
		// in reverse, starting from zero.
		source.volume = 1;
		while (source.volume > 0) {
			source.volume -= Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}		
		Destroy (source);
	}
	public IEnumerator raiseSound (AudioSource source)
	{				
		source.volume = 0;
		while (source.volume < 1) {
			source.volume += Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}		 
	}
	
	public void StopBackgroundMusic ()
	{
		audioSource.Stop ();
	}
	
	public void ResumeBackgroundMusic ()
	{
		audioSource.Play ();
	}
		
	public void PlayClip (AudioClip clip)
	{		
		PlayClipAtPoint (clip, cameraTransform.position);
		
	}

	public void PlayClipAtPoint (AudioClip clip, Vector3 point)
	{
		if (EffectsEnabled) {
			AudioSource.PlayClipAtPoint (clip, point);
		}		
	}

}
