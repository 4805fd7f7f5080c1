/*
 * Lazily creates one shared App from the "App" resource prefab on first access; when that App
 * starts it adds a Sound component for audio.
 */
using UnityEngine;

public class App : MonoBehaviour
{	
	private static App _sharedApp;
	public Sound sound;
	public static App sharedApp {
		get {
			if (_sharedApp == null) {
				GameObject o = (GameObject)Object.Instantiate (Resources.Load ("App"));
				_sharedApp = o.GetComponent <App> ();				
			}
			return _sharedApp;
		}
	}
			

	void Start ()
	{	
		sound = gameObject.AddComponent <Sound>();		
	}

	void Update ()
	{

	}

}
