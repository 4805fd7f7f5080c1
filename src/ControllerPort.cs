/*
 * Port screen shown on arrival. Start turns the camera toward the port, stops the ship, hides the
 * compass and resets World.timeScale to 1. It also plays the port's own music or the default
 * track, and reports the score and, when an achievement ID is set, that achievement at 100. The
 * three buttons send the player through the controller to the market, the shipyard or back to sea.
 */
using UnityEngine;

public class ControllerPort : MonoBehaviour {

	public GUISkin skin;
	public Ship ship;
	public Port port;
	public Controller controller;
	public AudioClip audioTap;
	public Texture wallpaper;
	
	public Texture textureMarket;
	public Texture textureShipyard;
	public Texture textureSetSail;
	public Texture textureQuest;
	public Texture textureYes;
	public Texture textureNo;
	
	public AudioClip music;
	
	CameraOperator oper;
	
	void Start () {
	
		oper = Camera.mainCamera.GetComponent<CameraOperator>();
		
		// to port
		Vector3 pos = ship.position - port.transform.position;
		// The camera sits 30 units out along the port-to-ship direction, tilted upward by adding
		// Vector3.up before the scaling.
		Vector3 point = pos.normalized + Vector3.up;
		
		oper.look = port.transform.position;
		oper.point = oper.look + point*30;
		
		ship.Stop();
		
		// world
		oper.SetCompasVisible(false);
		World.timeScale = 1;
		
		ship.group = 0;
		
		if(port.music) {
			Game.Instance.PlayMusic(port.music);
		} else {
			Game.Instance.PlayMusic(music);
		}
		
		GameCenterBinding.reportScore(ship.scores, "Leaderboard");
		if(!string.IsNullOrEmpty(ship.achivementID)) {
			GameCenterBinding.reportAchievement(ship.achivementID, 100);
		}
		
	}
	
	void OnGUI() {
		
		GUI.skin = skin;
		GUI.matrix = Controller.GuiMatrix();
		
		Vector2 xy = Controller.GuiFromViewport(1, 1);

		GUI.DrawTexture(new Rect(xy.x - 298, 0, 298, xy.y), wallpaper);
		
		GUI.Label(new Rect(40,40, 660, 100), port.title, "LabelTitle");
		
		if (GUI.Button(new Rect(xy.x - 298 - 32, 0, 200, 200), textureMarket)) {
			Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
			market();
		}
		
		if (GUI.Button(new Rect(xy.x - 298 + 43, 210, 200, 200), textureShipyard)) {
			Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
			shipyard();
		}
		
		if (GUI.Button(new Rect(xy.x - 298 + 48, 420, 200, 200), textureSetSail)) {
			Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
			sail();
		}
		
	}
	
	void sail() {
		Vector3 forward = port.transform.forward;
		// Zeroing y keeps the ship upright while it is turned to face along the port's forward
		// direction.
		forward.y = 0;
		ship.transform.rotation = Quaternion.LookRotation(forward);
		controller.StartExploreMission();
	}

	void market() {
		controller.Market(port);
	}
	
	void shipyard() {
		controller.Shipyard(port);
	}
	
	void buyFullVersion() {
		Game.Instance.BuyFullVersion();
	}
	
	void Update () {
		Controller.ChangeOrientation();
	}
	
}
