/*
 * Shows a full-screen world map with a marker at the ship's position, with game time running at a
 * thousandth of normal speed. Pressing the set-sail button tells the controller to resume sailing.
 * Start slows Time.timeScale and OnDisable puts it back to 1, so the slowdown lasts only while
 * this component is enabled.
 */
using UnityEngine;

public class ControllerMap : MonoBehaviour {

	public Controller controller;
	public Ship ship;
	public Texture map;
	public Texture shipIcon;
	public AudioClip audioTap;
	
	public GUISkin skin;
	public Texture textureSetSail;
	
	Transform shipTransform;
	
	void Start () {
		
		shipTransform = ship.transform;
		Time.timeScale = 0.001f;
		
	}
	
	void OnDisable() {
		
		Time.timeScale = 1;
				
	}
	
	void OnGUI() {
		
		GUI.skin = skin;
		
		// The map and the ship icon are drawn before GUI.matrix is set, so they use raw screen
		// pixels, which is the space calculateShipPosition returns.
		GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), map);
		
		Vector2 pos = calculateShipPosition();
		GUI.Label(new Rect(pos.x - 16, pos.y - 16, 32, 32), shipIcon, "Image");
		
		GUI.matrix = Controller.GuiMatrix();
		Vector2 xy = Controller.GuiFromViewport(1, 1);
		
		if (GUI.Button(new Rect(xy.x - 160, xy.y - 160, 160, 160), textureSetSail)) {
			Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
			exit();
		}
		
	}
	
	void Update () {
		
		if(Input.touchCount > 0) {
			if(Input.GetTouch(0).phase == TouchPhase.Began) {
			}
		}
		
	}
	
	void exit() {
		controller.Sail();
	}
	
	Vector2 calculateShipPosition() {
	
		Vector2 bs = new Vector2(World.bounds.width, World.bounds.height);
		Vector2 sp = new Vector2(shipTransform.position.x, shipTransform.position.z);
		// Adding half the bounds moves world x and z from a range centred on zero to 0..width and
		// 0..height. For example, with bounds of 1000x1000, the ship at (250, 250) and a 1024x768
		// screen, the result is (768, 192); y is flipped because GUI y grows downward.
		sp = sp + bs / 2;
		
		
		return new Vector2(sp.x * Screen.width / bs.x, Screen.height - sp.y * Screen.height / bs.y);
		
	}
	
}
