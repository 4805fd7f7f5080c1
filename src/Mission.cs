/*
 * Base class for missions. Start finds the shared Controller and camera operator, MissionStart
 * registers the mission and captures the player's ship, and Complete or Fail set a state that
 * OnGUI turns into a confirmation dialog. state is 0 before start, 1 while running, 2 when
 * completed and -1 when failed. Confirming, or having an empty message, runs OnMissionCompleted or
 * OnMissionFailed. OnMissionCompleted pays bonusMoneys, returns to exploration and destroys the
 * mission, while OnMissionFailed is left to subclasses.
 */
using System;
using UnityEngine;

public class Mission : MonoBehaviour {
	public string objectID = Guid.NewGuid().ToString();
	public Controller controller;
	public string title;
	public string startInfo;
	public string completedInfo;
	public string failedMessage = "You died...";
	public bool mandatory;	
	public int bonusMoneys = 10000;
	
	protected Transform mytransform;
	protected Ship ship;
	protected Transform shipTransform;
	protected CameraOperator oper;
	protected int state;
	public AudioClip music;
	
	protected virtual void Start () {
		mytransform = transform;
		controller = (Controller)FindObjectOfType(typeof(Controller));
		oper = Camera.mainCamera.GetComponent<CameraOperator>();
	}
	
	protected virtual void Update () {
	}
	
	protected virtual void OnGUI () {		
		GUI.skin = controller.skin;
		GUI.matrix = Controller.GuiMatrix();
		
		if (state == 0) {
		} else if (state == 2) {
			GUI.DrawTexture(Controller.bounds, controller.textureQuest);
			GUI.Label(GUIHelper.Inset(Controller.bounds, 100, 100, 100, 250), completedInfo, "LabelTitle");
			float size = 200;
			if (GUI.Button(GUIHelper.Resize(Controller.bounds, 0.5f, 1f, size, size), controller.textureYes)) {
				controller.Tap();
				OnMissionCompleted();
			}
		} else if (state == -1) {
			GUI.DrawTexture(Controller.bounds, controller.textureQuest);
			GUI.Label(GUIHelper.Inset(Controller.bounds, 100, 100, 100, 250), failedMessage, "LabelTitle");
			float size = 200;
			if (GUI.Button(GUIHelper.Resize(Controller.bounds, 0.5f, 1f, size, size), controller.textureYes)) {
				controller.Tap();
				OnMissionFailed();
			}
		}
	}
	
	protected void Complete() {
		state = 2;
		// With no completion text there is nothing to confirm, so the reward is paid at once.
		if (String.IsNullOrEmpty(completedInfo)) {
			OnMissionCompleted();
		}
	}
	
	protected void Fail() {
		state = -1;
		if (String.IsNullOrEmpty(failedMessage)) {
			OnMissionFailed();
		}
	}
	
	public void MissionStart() {
		state = 1;
		OnMissionStart();
	}

	public virtual void OnMissionExit(){
		Destroy(gameObject);
	}
	
	protected virtual void OnMissionStart () {
		controller.SetMission(this);
		print("Start mission " + GetType() + " " + title);
		// Requires controller.ship to be set; a null ship throws on the next line.
		ship = controller.ship;
		shipTransform = ship.transform;
		
		if (music){
			Game.Instance.PlayMusic(music);
		}
	}

	protected virtual void OnMissionCompleted () {
		print("Complete mission " + GetType() + " " + title);
		// ship is only set once the mission has started, so a mission that never started pays
		// nothing.
		if (ship && bonusMoneys > 0) {
			ship.money += bonusMoneys;
			controller.PlayBonus();
		}		
		controller.StartExploreMission();
		Destroy(gameObject);
		System.GC.Collect();
	}
	
	protected virtual void OnMissionFailed () {
	}
	
	public virtual void OnDispose() {
		print("Dispose mission " + GetType() + " " + title);
	}
	
	public virtual void PortEnter(Port port){
	}
	
	public virtual void ShipCrushed() {
		controller.SetShip(null);
		Fail();
	}
}
