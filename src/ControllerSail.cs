/*
 * Controls the ship at sea. Update reads steering and fire input, then calculateCameraPos chooses
 * between a battle camera and a follow camera and sets World.timeScale from how long ago an enemy
 * was last seen. OnGUI draws a HUD with life, cargo and cannon bars when guiState is 0, or a quit
 * confirmation when it is 1. ShipHited and ShipFired shake the camera through oper.bounce.
 */
using UnityEngine;

public class ControllerSail : MonoBehaviour {
	
	public Controller controller;
	public Ship ship;
	public AudioClip audioTap;
	
	public GUISkin skin;
	
	public Texture textureExit;
	public Texture textureArmor;
	public Texture textureCannon;
	public Texture textureCargo;
	
	public Texture textureProgress;
	public Texture textureProgressCargo;
	public Texture textureProgressCannon;
	public Texture textureProgressArmor;
	
	public Texture textureProgressBarLeft;
	public Texture textureProgressBarRight;
	
	public Texture textureQuest;
	public Texture textureYes;
	public Texture textureNo;
	
	Transform shipTransform;
	
	CameraOperator oper;
	
	int turn = 0;
	
	/// <summary>
	/// Seconds since the radar last reported an opponent. It is reset to 4 while an opponent is
	/// seen, or to 10 when one is within cannon range, and counts down after that.
	/// </summary>
	float timeLeft;
	int guiState = 0;
	
	/// <summary>
	/// Start sets a nonzero world direction that the first battle view uses. It is captured from
	/// the ship when a later fight begins and cleared when the follow view takes over.
	/// </summary>
	Vector3 forward = Vector3.zero;
	
	float warCameraDistance = 20;

	void Start () {

		oper = Camera.mainCamera.GetComponent<CameraOperator>();
		oper.SetCompasVisible(true);
		
		forward = new Vector3(0, 3, -2);
		
		shipTransform = ship.transform;

		ship.group = 2;
		ship.Moving();
		
		oper.targets = ship.radar.targets;
		
	}
	
	void OnGUI() {
		
		GUI.skin = skin;

		GUI.matrix = Controller.GuiMatrix();

		float pw = 240.00002f;
		float ph = 42.600002f;
		
		Rect area = Controller.bounds;

		if(guiState == 0) {

			Rect panel = GUIHelper.Inset(area, 60, 20, 60, 20);

			// life
			
			Rect lifeRect = GUIHelper.Resize(panel, 0, 0, pw, ph);
			// The bar fills 92% of its width times the ratio. For example, life 100 with damage 25
			// fills 0.92 * 0.75 = 0.69 of lifeRect.
			GUI.DrawTexture(GUIHelper.Scale(lifeRect, 0, 0.5f, 0.92f * (ship.life - ship.damage) / ship.life, 0.9f), textureProgressArmor, ScaleMode.StretchToFill);		
			GUI.DrawTexture(lifeRect, textureProgressBarLeft, ScaleMode.StretchToFill);
			GUI.DrawTexture(GUIHelper.Resize(area, 0, 0, 90, 90), textureArmor);
			
			// cargo
			
			Rect cargoRect = GUIHelper.Resize(panel, 1, 0, pw, ph);
			GUI.DrawTexture(GUIHelper.Scale(cargoRect, 1, 0.5f, 0.92f * ship.GoodCount() / ship.cargoCapacity, 0.9f), textureProgressCargo, ScaleMode.StretchToFill);
			GUI.DrawTexture(cargoRect, textureProgressBarRight, ScaleMode.StretchToFill);
			GUI.DrawTexture(GUIHelper.Resize(area, 1, 0, 90,90), textureCargo);
			
			// cannon
			
			Rect cannonRect = GUIHelper.Resize(panel, 1, 1, pw, ph);
			GUI.DrawTexture(GUIHelper.Scale(cannonRect, 1, 0.5f, 0.92f * ship.FireProgress(), 0.9f), textureProgressCannon, ScaleMode.StretchToFill);	
			GUI.DrawTexture(cannonRect, textureProgressBarRight, ScaleMode.StretchToFill);
			GUI.DrawTexture(GUIHelper.Resize(area, 1, 1, 90, 90), textureCannon);
			
			// scores
			
			GUI.Label(GUIHelper.Resize(panel, 0, 1, pw, ph), string.Format("{0:#,##0}", ship.scores));
			
			GUI.Label(GUIHelper.Resize(panel, 0.5f, 0, 300, 40), string.Format("$ {0:#,##0}", ship.money), "LabelMoney");

			// Because of the else-if chain, a tap on the exit or map button is never also handled
			// by the full-screen fire button, which is tested last.
			if (GUI.Button(GUIHelper.Resize(GUIHelper.Inset(area, 0,90,0,0), 0, 0, 64, 64), textureExit, "Image")) {
				Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
				guiState = 1;
			} else if (GUI.Button(GUIHelper.Resize(area, 0.5f, 1, 160, 80), "", "Image")) {
				Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
				controller.Map();
			} else if (GUI.Button(area, "", "Image")) {
				ship.Fire();		
			}

		} else if(guiState == 1) {

			GUI.DrawTexture(area, textureQuest);
			GUI.Label(GUIHelper.Inset(area, 100, 100, 100, 250), "Are you sure you want to quit?", "LabelTitle");
			
			if (GUI.Button(GUIHelper.Resize(GUIHelper.Inset(area, 200, 0, 200, 0), 0, 1, 200, 200), textureYes)) {
				Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
				Exit();
			}
			
			if (GUI.Button(GUIHelper.Resize(GUIHelper.Inset(area, 200, 0, 200, 0), 1, 1, 200, 200), textureNo)) {	
				Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
				guiState = 0;
			}

		}
		
	}
	
	void ShipHited() {
		Vector3 v = Random.onUnitSphere;
		oper.bounce = v;
	}
	
	void ShipFired(Vector3 point) {
		Vector3 off = ship.transform.position - point;
		oper.bounce = off.normalized*2;
	}
	
	void Update () {
 
		if (ship) {
			input();
			calculateCameraPos();
		}
		
	}
	
	void input() {

		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			Vector3 a = Input.acceleration;
			// Tilt along the device's y axis, scaled by 15, sets the turn rate. The sign flips in
			// LandscapeRight so that tilting the same physical way turns the ship in the same
			// direction.
			float turnSpeed = Mathx.Berrier(-a.y, 0.05f) * 15;
			if (Input.deviceOrientation == DeviceOrientation.LandscapeRight) {
				turnSpeed = -turnSpeed;
			}
			ship.turnSpeed = turnSpeed;
			
		} else {

			// turn is set when a key is pressed and cleared when either key is released, so
			// releasing one arrow while still holding the other stops the turn.
			if (Input.GetKeyDown(KeyCode.RightArrow)) {
				turn = 1;
			}
			if (Input.GetKeyDown(KeyCode.LeftArrow)) {
				turn = -1;
			}
			if (Input.GetKeyUp(KeyCode.RightArrow)) {
				turn = 0;
			}
			if (Input.GetKeyUp(KeyCode.LeftArrow)) {
				turn = 0;
			}
			ship.turnSpeed = 15 * turn;
			if (Input.GetKeyDown(KeyCode.Space)) {
				ship.Fire();			
			}
			if (Input.GetKeyDown(KeyCode.Tab)) {
				controller.Map();			
			}
		}
		
	}
	
	void calculateCameraDistance() {
		
		float max = 25;
		// The distance is 1.5 times the distance to the farthest enemy, clamped to the range
		// 20..25.
		warCameraDistance = Mathf.Max(20, Mathf.Min(max, ship.radar.GetFarestEnemy()*1.5f));
		
	}
	
	void calculateCameraPos() {
		
		Vector3 center = shipTransform.position;
		
		if (ship.radar.HasOpponent())  {
			oper.targets = ship.radar.targets;
			if (forward == Vector3.zero) {
				// Captured once from the ship's local up-and-behind direction, so the battle
				// camera keeps a fixed world angle while the ship turns.
				forward = shipTransform.TransformDirection(new Vector3(0f, 2, -1f));
			}
			
			timeLeft = 4;
			
			if (ship.radar.HasOpponentOnStrikeDistance(ship.GetBallRange())) {
				timeLeft = 10;
			}
			
		} else {
			timeLeft -= Time.deltaTime;
		}

		// An enemy in strike range holds timeLeft at 10, giving speed 1; an enemy that is only on
		// radar gives 4 and speed 2. Once it is gone, the speed rises to 3 after 4 s and to 4
		// after 9 s.
		if (timeLeft > 5) {
			World.timeScale = 1;
		}
		else if (timeLeft > 0) {
			World.timeScale = 2;
		}
		else if (timeLeft > -5) {
			World.timeScale = 3;
		}
		else {
			World.timeScale = 4;
		}
		
		
		if (timeLeft > 0) {
			if(Time.frameCount % 30 == 0) {
				calculateCameraDistance();
			}
			oper.point = center + forward.normalized*warCameraDistance;
			oper.look = center;
		}
		else {
			
			oper.targets = null;
			// Clearing forward makes the next encounter capture a fresh direction from the ship's
			// heading.
			forward = Vector3.zero;
			oper.point = center - shipTransform.TransformDirection(new Vector3(0f, -1, 2).normalized) * 15;
			oper.look = center + shipTransform.forward*15;
			
		}
		
	}
	
	void OnDisable() {
		Time.timeScale = 1;
		if(oper) {
			oper.targets = null;
		}
	}
	
	public void Exit() {
		// Restores the global time scale, which the map screen lowers, before loading scene index
		// 0.
		Time.timeScale = 1;
		Application.LoadLevel(0);
		
	}

	
}
