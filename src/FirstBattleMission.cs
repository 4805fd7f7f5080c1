/*
 * Battle variant that cannot be left or lost. On start it swaps the trigger sphere for a drawn
 * ring and clamps the player inside it every frame. A failure respawns a new ship with 1000 money
 * at respawnPoint instead of reloading the level.
 */
using UnityEngine;

public class FirstBattleMission : BattleMission {
	public Ship firstShipSource;
	public Transform respawnPoint;
	
	private Circle circle;	
	
	protected override void OnMissionFailed () {
		Ship failedShip = (Ship)GameObject.Instantiate(firstShipSource, respawnPoint.position, respawnPoint.rotation);
		failedShip.money = 1000;
		controller.SetShip(failedShip);
		controller.StartExploreMission();
		oper.look = respawnPoint.position;
		// The camera sits 60 units up and 60 behind the respawn point, looking at it.
		oper.point = respawnPoint.position + new Vector3(0, 2, -2)*30;
	}
	
	protected override void Update () {
		base.Update();
		if (ship) {
			Vector3 diff = shipTransform.position - mytransform.position;
			// Keeps the player inside the battle ring.
			if (diff.sqrMagnitude > battleRadius * battleRadius) {
				shipTransform.position = mytransform.position + diff.normalized * battleRadius;
			}
		}
	}
	
	public override void OnMissionExit(){
		Destroy(gameObject);
	}
	
	protected override void OnMissionStart() {
		base.OnMissionStart();
		Destroy(coll);

		circle = gameObject.AddComponent<Circle>();
		circle.radius = BattleMission.battleRadius;
		circle.width = 6;
		circle.material = circleMaterial;
	}
}
