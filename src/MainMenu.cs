/*
 * Runs the title menu as a state machine that is redrawn on each GUI pass. In menuState, 0 is the
 * main menu, 1 the save-slot list, 2 waiting on a store purchase, 3 loading, 4 sound options and 5
 * a message screen. Buttons change the state. Store callbacks send it back to 0, or to 5 to show
 * the thank-you message. Starting a game stores the slot on the Game singleton and loads the
 * "Sail" scene.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
	public AudioClip audioClick, audioBell, audioTap;
	public Texture wallpaper;
	public GUISkin skin;
	public Texture textureQuest, textureNo, textureYes, textureExit;
		
	int menuState;
	string message;
	int slot = -1;
	
	void callback ()
	{
		menuState = 1;
	}
	
	void Start ()
	{
		// Reading Game.Instance here makes sure the persistent singleton, along with its music,
		// exists from the first menu frame.
		Game g = Game.Instance;
	}
	
	void OnDisable ()
	{
		// Unhooks the purchase handlers so store events that arrive after this menu is disabled no
		// longer reach it.
		StoreKitManager.purchaseCancelled -= HandleStoreKitManagerCanceled;
		StoreKitManager.purchaseFailed -= HandleStoreKitManagerError;
		StoreKitManager.purchaseSuccessful -= HandleStoreKitManagerpurchaseSuccessful;
	}
	
	void OnGUI ()
	{
		GUI.matrix = Controller.GuiMatrix();
		GUI.skin = skin;
		
		
		Rect center = Controller.bounds;
		
		if (menuState == 0) {
			GUI.DrawTexture (new Rect (400, 0, 422, 640), wallpaper);
			GUILayout.BeginArea (new Rect (400, 250, 422, 390));
			
			if (GUILayout.Button ("Play", "ButtonBig")) {
				Game.PlayClipAtPoint (audioClick, Camera.mainCamera.transform.position);
				menuState = 1;
			}	
			GUILayout.FlexibleSpace ();
			
			if (GUILayout.Button ("Options")) {				
				Game.PlayClipAtPoint (audioClick, Camera.mainCamera.transform.position);
				menuState = 4;
			}
			
			GUILayout.FlexibleSpace ();			
			if (!Game.IsFullVersion()) {
				
				if (GUILayout.Button ("Full Version")) {
					Game.PlayClipAtPoint (audioClick, Camera.mainCamera.transform.position);
					menuState = 2;
					// Removing before adding keeps repeated presses from attaching a handler more
					// than once.
					StoreKitManager.purchaseCancelled -= HandleStoreKitManagerCanceled;
					StoreKitManager.purchaseFailed -= HandleStoreKitManagerError;
					StoreKitManager.purchaseSuccessful -= HandleStoreKitManagerpurchaseSuccessful;
		
					StoreKitManager.purchaseCancelled += HandleStoreKitManagerCanceled;
					StoreKitManager.purchaseFailed += HandleStoreKitManagerError;
					StoreKitManager.purchaseSuccessful += HandleStoreKitManagerpurchaseSuccessful;

					Game.Instance.BuyFullVersion ();
				}
			} else {
				if (GameCenterBinding.isPlayerAuthenticated ()) {
					if (GUILayout.Button ("Leaderboard")) {
						GameCenterBinding.showLeaderboardWithTimeScope (GameCenterLeaderboardTimeScope.Week);
					}
					
					if (GUILayout.Button ("Achivements")) {
						GameCenterBinding.showAchievements ();
					}
				}
			}
			GUILayout.FlexibleSpace ();
			
			GUILayout.EndArea ();
		} else if (menuState == 1) {
			GUI.DrawTexture (center, textureQuest);
			GUILayout.BeginArea (center.Inset (100, 100, 100, 100));
			// Slots run from 1 to 4. A slot titled "Empty" gets no delete button. Picking any
			// slot, empty or not, goes straight to loading.
			for (int i = 1; i < 5; i++) {
				string title = Game.GetSlotTitle (i);
				GUILayout.BeginHorizontal ();
				if (GUILayout.Button (title)) {
					slot = i;
					menuState = 3;
				}
				if (title != "Empty") {
					if (GUILayout.Button (textureNo, GUILayout.MaxWidth (64), GUILayout.MaxHeight (64))) {
						Game.SetSlotData (i, null);
						Game.SetSlotTitle (i, null);
					}
				}
				GUILayout.EndHorizontal ();
			}
			
			GUILayout.FlexibleSpace ();
			if (GUILayout.Button ("Back")) {
				Game.PlayClipAtPoint (audioClick, Camera.mainCamera.transform.position);
				menuState = 0;
			}
			GUILayout.EndArea ();
		} else if (menuState == 2) {
			GUI.DrawTexture (center, textureQuest);
			GUI.Label (center.Inset (100, 100, 100, 250), "Connecting...", "LabelTitle");
		} else if (menuState == 3) {
			GUI.DrawTexture (center, textureQuest);
			GUI.Label (center.Inset (100, 100, 100, 250), "Loading...", "LabelTitle");
			// The load request is made in the same GUI pass, right after the loading label is
			// issued.
			StartGame (slot);
		} else if (menuState == 4) {
			GUI.DrawTexture (center, textureQuest);
			// The options area is laid out with Resize anchors: labels pinned to its left edge and
			// toggles to its right, with music on the top row and effects on the bottom.
			Rect r = center.Inset (100, 150, 100, 250);
			GUI.Label (r.Resize (0, 0, 200, 80), "Music:", "LabelBig");
			if (Game.Music) {
				if (GUI.Button (r.Resize (1, 0, 200, 80), "ON")) {
					Game.Music = false;
					Game.PlayClipAtPoint (audioClick, Camera.mainCamera.transform.position);
				}
			} else {
				if (GUI.Button (r.Resize (1, 0, 200, 80), "OFF")) {
					Game.Music = true;
					Game.PlayClipAtPoint (audioClick, Camera.mainCamera.transform.position);
				}
			}
			GUI.Label (r.Resize (0, 1, 200, 80), "Effects:", "LabelBig");
			if (Game.Effects) {
				if (GUI.Button (r.Resize (1, 1, 200, 80), "ON")) {
					Game.Effects = false;
					// The click plays after the switch changes, so turning effects off is silent
					// and turning them on is heard.
					Game.PlayClipAtPoint (audioClick, Camera.mainCamera.transform.position);
				}
			} else {
				if (GUI.Button (r.Resize (1, 1, 200, 80), "OFF")) {
					Game.Effects = true;
					Game.PlayClipAtPoint (audioClick, Camera.mainCamera.transform.position);
				}
			}
			
			if (GUI.Button (center.Resize (1, 1, 200, 200), textureExit)) {
				Game.PlayClipAtPoint (audioClick, Camera.mainCamera.transform.position);
				menuState = 0;
			}
		} else if (menuState == 5) {			
			GUI.DrawTexture (center, textureQuest);
			GUI.Label (center.Inset (100, 100, 100, 250), message, "LabelTitle");
			if (GUI.Button (center.Resize (0.5f, 1, 200, 200), textureYes)) {
				Game.PlayClipAtPoint (audioTap, Camera.mainCamera.transform.position);
				menuState = 0;
			}
		}
	}
	
	void HandleStoreKitManagerpurchaseSuccessful (string productIdentifier, string receipt, int quantity)
	{
		message = "Thank you for your purchase!!!";
		Game.Instance.PlayApplause ();
		menuState = 5;
	}
	
	void HandleStoreKitManagerCanceled (string error)
	{
		// A cancelled purchase and a failed one both return to the main menu without a message.
		menuState = 0;
	}
	
	void HandleStoreKitManagerError (string error)
	{
		menuState = 0;
	}
	

	
	public void StartGame (int slot)
	{
		// The slot is stored on the persistent Game object so it survives the scene change.
		Game.Instance.slot = slot;		
		Application.LoadLevel ("Sail");
	}	

	void Update ()
	{
		Controller.ChangeOrientation ();
	}
		
}
