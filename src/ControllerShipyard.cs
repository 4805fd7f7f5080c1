/*
 * Shipyard screen with three states. Normal shows the repair, upgrade, buy and exit buttons;
 * Repair asks the player to confirm a quoted price; Message shows a notice with one button that
 * returns to Normal. repairQuestion builds the quote and picks the state, and repair charges the
 * money, repairs the ship and switches to Message. Upgrade and buy pass the port to the
 * controller.
 */
using UnityEngine;

public class ControllerShipyard : MonoBehaviour {

	public GUISkin skin;
	public Ship ship;
	public Port port;
	public Controller controller;
	public AudioClip audioTap;
	
	public Texture wallpaper;
	public Texture textureUpgrade;
	public Texture textureRepair;
	public Texture textureBuy;
	public Texture textureExit;
	
	public Texture textureQuest;
	public Texture textureYes;
	public Texture textureNo;
	
	enum State {
		Normal,
		Repair,
		Message
	};
	
	CameraOperator oper;

	State state;
	string message;
	
	void Start () {

		oper = Camera.mainCamera.GetComponent<CameraOperator>();
		
		// The camera looks at a point 2 units up and 3 ahead of the ship, and sits beside it to
		// the right, forward and above.
		oper.look = ship.transform.position + new Vector3(0,2,0) + ship.transform.forward*3;
		oper.point = oper.look + ship.transform.right * 6 +  ship.transform.forward*4 + Vector3.up * 2;
		ship.Stop();
		
	}
	
	void OnGUI() {
		
		GUI.skin = skin;
		GUI.matrix = Controller.GuiMatrix();
		
		Vector2 xy = Controller.GuiFromViewport(1, 1);
		
		if (state == State.Normal) {
		
			GUI.DrawTexture(new Rect(xy.x - 298, 0, 298, xy.y), wallpaper);
			
			// Repair is offered only when the ship has damage.
			if(ship.damage > 0 && GUI.Button(new Rect(xy.x - 320, -20, 200, 200), textureRepair)) {
				Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
				repairQuestion();
			}
			
			if (GUI.Button(new Rect(xy.x - 298 + 58, 140, 200, 200), textureUpgrade)) {
				Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
				upgrade();
			}
		
			// Buying is offered only when the port lists at least one ship.
			if (port.ships != null && port.ships.Length > 0 && GUI.Button(new Rect(xy.x - 298 + 98, 300, 200, 200), textureBuy)) {
				Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
				buy();
			}
			
			if (GUI.Button(new Rect(xy.x - 298 + 98, 460, 200, 200), textureExit)) {
				Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
				exit();
			}
			
		} else if (state == State.Repair) {
			
			GUI.DrawTexture(new Rect(0, 0, xy.x, xy.y), textureQuest);
			GUI.Label(new Rect(100, 100, xy.x - 200, xy.y - 350), message, "LabelTitle");
			
			float bx, by;
			float bb = 200;
			
			bx = 200;
			by = xy.y - bb;
			
			if (GUI.Button(new Rect(bx, by, bb, bb), textureYes)) {
				Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
				repair();
			}
			
			bx = xy.x - 200 - bb;
			by = xy.y - bb;
			
			if (GUI.Button(new Rect(bx, by, bb, bb), textureNo)) {	
				Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
				state = State.Normal; 
			}
			
		} else if (state == State.Message) {
			
			GUI.DrawTexture(new Rect(0, 0, xy.x, xy.y), textureQuest);
			GUI.Label(new Rect(100, 100, xy.x - 200, xy.y - 350), message, "LabelTitle");

			float bx, by;
			float bb = 200;

			bx = (xy.x-bb)/2;
			by = xy.y - bb;
			
			if (GUI.Button(new Rect(bx, by, bb, bb), textureYes)) {
				Game.PlayClipAtPoint(audioTap, Camera.mainCamera.transform.position);
				state = State.Normal;
			}
			
		}

	}
	
	void exit() {
		controller.Port(port);
	}

	void repairQuestion() {
		
		if(ship.money == 0) {
			message = "You have no money for repairs!";
			state = State.Message;
		} else {
			// A full repair costs a quarter of the ship's price scaled by the damaged fraction;
			// for example, price 1000, life 100 and damage 40 give 100. If that is not less than
			// the player's money, the quote offers a partial repair for all of it.
			int min = Mathf.RoundToInt(0.25f * ship.damage / ship.life * ship.price);
			
			if(min < ship.money) {
				message = string.Format("Do you want to repair the ship for $ {0}?", min);
			} else {
				message = string.Format("You want to repair the ship in part for $ {0}?", ship.money);
			}

			state = State.Repair;
		}
		
	}
	
	void repair() {
		int min = Mathf.RoundToInt(0.25f * ship.damage / ship.life * ship.price);
		
		// Payment is capped at the ship's money and converted back into repaired life. With the
		// numbers above, paying 100 repairs 100*4*100/1000 = 40, which is all the damage, while
		// paying 50 repairs 20.
		min = Mathf.Min(ship.money, min);
		
		ship.money -= min;
		ship.Repair(min * 4 * ship.life / ship.price);

		message = "Ship repaired!";
		state = State.Message;
	}
	
	void upgrade() {
		controller.Upgrade(port);
	}
	
	void buy() {
		controller.Buy(port);
	}
	
	void Update () {
		Controller.ChangeOrientation();
	}

}
