/*
 * Shows the shipyard upgrade screen. On start it points the camera operator at the ship and stops
 * the ship. Each GUI pass then draws the player's money and three upgrade rows, for cannon, armor
 * and sail. A pressed row plays a tap, subtracts that level's price and raises the level. The exit
 * button returns to the controller's shipyard view for this port.
 */
using UnityEngine;
using System.Xml.Serialization;

public class ControllerUpgrade : MonoBehaviour
{
	public GUISkin skin;
	public Ship ship;
	public Port port;
	public Controller controller;
	public AudioClip audioTap;
	public Texture wallpaper;
	public Texture textureSail, textureArmor, textureCannon, textureExit, textureStar, textureStarBW;
	CameraOperator oper;
	void Start ()
	{
		oper = Camera.mainCamera.GetComponent <CameraOperator> ();
		oper.look = ship.transform.position + new Vector3 (0, 2, 0) + ship.transform.forward * 2;
		oper.point = oper.look + ship.transform.right * 4 + ship.transform.forward * 2 + Vector3.up * 2;
		ship.Stop ();
	}
	
	int getPrice (int level)
	{
		// Price doubles with each level, starting from a sixteenth of the ship price: with a ship
		// price of 1600, level 0 costs 100 and level 3 costs 800.
		return ship.price * (1 << level) / 16;
	}
	
	/// <summary>
	/// Draws four stars to the left of the button, coloured up to the current level, with the next
	/// price on the first grey star when affordable; returns true only when the enabled button was
	/// clicked.
	/// </summary>
	bool skill (float x, float y, int value, Texture tex)
	{
		Rect re = new Rect (x, y, 200, 200);
		int price = 0;
		x -= 800 * 0.6f + 40;
		for (int i = 0; i < 4; i++) {
			Texture t = textureStar;
			if (i >= value)
				t = textureStarBW;
			Rect r = new Rect (x, y, 200, 200);
			GUI.DrawTexture (r, t);
			if (i == value) {
				price = getPrice (i);
				
				if (ship.money >= price) {
					GUI.Label (r, string.Format ("$ {0}", price), "LabelMiddleCenter");
				}
			}
			x += 120;
		}
		if (value < 4 && ship.money >= price) {
			return GUI.Button (re, tex);
		} else {
			GUI.DrawTexture (re, tex);
		}
		return false;
	}
	
	void OnGUI ()
	{
		GUI.skin = skin;

		GUI.matrix = Controller.GuiMatrix();
		Vector2 v = Controller.GuiFromViewport(1, 1);		
		GUI.DrawTexture (new Rect (v.x - 298, 0, 298, v.y), wallpaper);
		
		GUI.Label (new Rect (0, v.y - 100, 300, 100), string.Format ("$ {0}", ship.money), "LabelTitle");
				
		if (skill (v.x - 320, -20, ship.levelCannon, textureCannon)) {
			Game.PlayClipAtPoint (audioTap, Camera.mainCamera.transform.position);
			int price = getPrice (ship.levelCannon);
			ship.money -= price;
			ship.levelCannon++;			
		}

		if (skill (v.x - 240, 140, ship.levelArmor, textureArmor)) {
			Game.PlayClipAtPoint (audioTap, Camera.mainCamera.transform.position);
			int price = getPrice (ship.levelArmor);
			ship.money -= price;
			ship.levelArmor++;
		}

		if (skill (v.x - 200, 300, ship.levelSail, textureSail)) {
			Game.PlayClipAtPoint (audioTap, Camera.mainCamera.transform.position);
			int price = getPrice (ship.levelSail);
			ship.money -= price;
			ship.levelSail++;
		}
		if (GUI.Button (new Rect (v.x - 200, 460, 200, 200), textureExit)) {
			Game.PlayClipAtPoint (audioTap, Camera.mainCamera.transform.position);
			exit ();
		}
	}
	
	void exit ()
	{
		controller.Shipyard (port);
	}
	
	void repair ()
	{
	}
	
	void buy ()
	{
		controller.Buy (port);
	}

	void Update ()
	{
		Controller.ChangeOrientation ();
	}
	
}
