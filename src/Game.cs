/*
 * A persistent singleton, built from the "Game" resource prefab and kept across scene loads, that
 * holds the chosen save slot and owns the music source. Static helpers keep slot data, slot titles
 * and the Music and Effects switches in PlayerPrefs. Sound effects go through PlayClipAtPoint, so
 * the Effects switch applies to them. Successful single-item store purchases are recorded, and
 * IsFullVersion reads that record.
 */
using UnityEngine;
using System.Collections;

public class Game : MonoBehaviour
{
	private const string FULL_VERSION = "com.prilelor.wind.fullversion2";
	private const string SLOT_DATA_FORMAT = "Slot {0} Data";
	private const string SLOT_TITLE_FORMAT = "Slot {0} Title";	

	static Game instance;
	public AudioClip audioStart;	
	public int slot;
	public AudioClip audioApplause;
	
	
	public static Game Instance {
		get {
			if (instance == null) {
				GameObject o = (GameObject)Object.Instantiate (Resources.Load ("Game"));
				instance = o.GetComponent <Game> ();
				DontDestroyOnLoad (o);
			}			
			return instance;
		}
	}
	
	/// <summary>
	/// Each slot keeps its data and its title under separate keys built from the slot number, so
	/// slot 2 uses "Slot 2 Data" and "Slot 2 Title".
	/// </summary>
	public static string GetSlotData (int slot)
	{
		return PlayerPrefs.GetString (string.Format (SLOT_DATA_FORMAT, slot));
	}
	public static string GetSlotTitle (int slot)
	{
		var title = PlayerPrefs.GetString (string.Format (SLOT_TITLE_FORMAT, slot));
		if (string.IsNullOrEmpty (title)) {
			title = "Empty";
		}
		return title;
	}
	
	public static void SetSlotData (int slot, string data)
	{
		PlayerPrefs.SetString (string.Format (SLOT_DATA_FORMAT, slot), data);
	}
	
	public static void SetSlotTitle (int slot, string title)
	{
		PlayerPrefs.SetString (string.Format (SLOT_TITLE_FORMAT, slot), title);
	}
	
	public static bool IsFullVersion ()
	{
		// Every platform except iPhone counts as the full version; on iPhone only a stored
		// purchase flag of 1 unlocks it.
		return Application.platform != RuntimePlatform.IPhonePlayer || PlayerPrefs.GetInt (FULL_VERSION) == 1;
	}
	
	public Texture appstoreTexture;
	public GUISkin skin;
	
	void Awake ()
	{
		name = System.Guid.NewGuid ().ToString ();
	}

	void Start ()
	{
		print ("Is full version " + IsFullVersion ());
		
		StoreKitManager.purchaseSuccessful += purchaseSuccessful;
		
		audio.clip = audioStart;
		if (Music) {
			audio.Play ();
		}
			
		GameCenterBinding.authenticateLocalPlayer ();
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			appstoreTexture = null;
			useGUILayout = false;
		}
	}
	
	void OnGUI ()
	{
		GUI.skin = skin;
		if (GUI.Button (new Rect (5, Screen.height - 55, 153, 50), appstoreTexture, "Image")) {
			Application.OpenURL ("http://itunes.apple.com/app/age-of-wind/idYOUR_APP_ID?mt=8");
		}
	}
	
	void OnDisable ()
	{
		StoreKitManager.purchaseSuccessful -= purchaseSuccessful;
	}

	private void purchaseSuccessful (string productIdentifier, string receipt, int quantity)
	{
		print ("StoreKitEventListener Success");
		// Only purchases with quantity 1 are stored, keyed by the product identifier, so buying
		// the product from BuyFullVersion sets the flag that IsFullVersion checks.
		if (quantity == 1) {
			PlayerPrefs.SetInt (productIdentifier, 1);
		}
	}
	
	public static bool Music {
		get {
			// A stored 0 means on, so a missing key, which reads as 0, leaves music enabled;
			// turning music off mutes the source instead of stopping it.
			return PlayerPrefs.GetInt ("Music") == 0;
		}
		set {
			if (value) {
				PlayerPrefs.SetInt ("Music", 0);
				Instance.audio.volume = 1;
				if (!Instance.audio.isPlaying) {
					Instance.audio.Play ();
				}
			} else {
				PlayerPrefs.SetInt ("Music", 1);
				Instance.audio.volume = 0;
			}
		}
	}
	public static bool Effects {
		get {
			return PlayerPrefs.GetInt ("Effects") == 0;
		}
		set {
			if (value) {
				PlayerPrefs.SetInt ("Effects", 0);				
			} else {
				PlayerPrefs.SetInt ("Effects", 1);				
			}
		}
	}
	
	public static void PlayClipAtPoint (AudioClip clip, Vector3 point)
	{
		if (Effects) {
			AudioSource.PlayClipAtPoint (clip, point);
		}
	}
	public void PlayApplause ()
	{
		PlayClipAtPoint (audioApplause, Vector3.zero);
	}
	
	public void PlayMusic (AudioClip clip)
	{
		if (Music) {
			if (audio.clip != clip) {
				// Restarting by name cancels any fade still running before fading to the new clip.
				StopCoroutine ("switchMusic");
				StartCoroutine ("switchMusic", clip);
			}
		} else {
			audio.Stop ();
		}
	}
	
	IEnumerator switchMusic (AudioClip clip)
	{
		// Fades out at one volume unit per second, swaps the clip, then fades back in, which takes
		// about a second each way.
		yield return new WaitForSeconds (0.05f);
		var source = audio;
		while (source.volume > 0) {
			source.volume -= Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}
		source.Stop ();
		source.clip = clip;
		source.Play ();
		while (source.volume < 1) {
			source.volume += Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}
	}
	
	public void BuyFullVersion ()
	{
		print ("buy full version");
		StoreKitBinding.purchaseProduct (FULL_VERSION, 1);
	}
	
}
