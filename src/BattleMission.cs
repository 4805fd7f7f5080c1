/*
 * Runs a wave-based sea battle around this object. A trigger sphere starts the mission when the
 * player's ship enters it, and a coroutine spawns enemies from the enemies array wave by wave. The
 * mission completes once no enemy is left. Spawned ships are parented under this object, so child
 * lookups serve as the live enemy list. Leaving the sphere starts a ten-second countdown that
 * hands control back to exploration unless the player returns first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleMission : Mission {
	public const float battleRadius = 50;
	
	public Ship[] enemies;
	public Material circleMaterial;
	protected SphereCollider coll;
	const float LIFE_K = 0.3f;
	
	void OnDrawGizmos() {
		Gizmos.DrawWireSphere(transform.position, battleRadius);
	}
	
	protected override void Start () {
		base.Start();
		bonusMoneys = calculateBonus();
		coll = gameObject.AddComponent<SphereCollider>();
		coll.isTrigger = true;
		coll.radius = battleRadius;
		gameObject.layer = World.PORT_LAYER;
		StartCoroutine(updateBattle());
	}
	
	/// <summary>
	/// The bonus is the sum of each enemy's price scaled by LIFE_K, integer-divided by 12; one
	/// enemy priced 10000 gives 3000 / 12 = 250. Null entries are wave separators and are skipped.
	/// </summary>
	int calculateBonus() {
		int sum = 0;
		foreach (var ship in enemies) {
			if (ship != null) {
				sum += (Mathf.RoundToInt(ship.price*LIFE_K));
			}
		}
		return sum/12;
	}
	
	public override void OnMissionExit(){
	}
	
	void OnTriggerEnter(Collider collider){
		Ship ship = collider.GetComponent<Ship>();
		if (ship == controller.ship){
			MissionStart();
		}
	}
	
	void OnTriggerExit(Collider collider){
		Ship ship = collider.GetComponent<Ship>();
		if (ship == controller.ship){
			// Started by name so that OnMissionStart can cancel it with StopCoroutine by the same
			// name when the player comes back.
			StartCoroutine("missionExitTask");
		}
	}
	
	IEnumerator missionExitTask() {
		yield return new WaitForSeconds(10);
		ship = null;
		shipTransform = null;
		foreach (var ch in GetComponentsInChildren<Ship>()) {
			ch.peace = true;
			ch.leader = null;
		}
		controller.StartExploreMission();
	}
	
	protected override void OnMissionStart () {
		base.OnMissionStart();
		StopCoroutine("missionExitTask");
		controller.Sail();
		foreach (var ch in GetComponentsInChildren<Ship>()) {
			ch.peace = false;
			ch.leader = ship;
		}
	}
	
	protected override void OnMissionFailed () {
		base.OnMissionFailed();
		Application.LoadLevel(1);
	}
	
	/// <summary>
	/// The first wave spawns peaceful and later waves spawn hostile. Each later wave spawns only
	/// once the previous one is gone, checked every three seconds.
	/// </summary>
	IEnumerator updateBattle() {
		yield return new WaitForEndOfFrame();
		if (enemies != null) {
			int index = 0;
			createEnemyWave(ref index, true);
			yield return new WaitForSeconds(3);
			
			while (index < enemies.Length) {
				if (!hasEnemies()) {
					createEnemyWave(ref index, false);
				}
				yield return new WaitForSeconds(3);
			}
		}
		while (hasEnemies()) {
			yield return new WaitForSeconds(3);
		}
		Complete();
	}
	
	/// <summary>
	/// Spawns enemies until a null entry or the end of the array. The null is consumed, so the next
	/// call starts right after it.
	/// </summary>
	void createEnemyWave(ref int index, bool peace) {
		while (index < enemies.Length) {
			var source = enemies[index++];
			if (source == null) {
				break;
			} 
			createEnemie(source, peace);
		}
	}
	
	bool hasEnemies() {
		return GetComponentInChildren<Target>() != null;
	}
	
	List<Vector3> routeAroundPoint(Vector3 point, float radius) {
		int pointCount = 10;
		var arr = new List<Vector3>(pointCount);
		for (int i = 0; i < pointCount; i ++) {
			float angle = UnityEngine.Random.Range(0,Mathf.PI);
			Vector3 pointOnCircle = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle))*radius+point;
			arr.Add(pointOnCircle);
		}
		return arr;
	}
		
	void createEnemie(Ship source, bool peace) {
		Transform parent = transform;
		float randomAngle = UnityEngine.Random.Range(0, 2*Mathf.PI);
		Vector3 start = parent.position + new Vector3(Mathf.Sin(randomAngle), 0, Mathf.Cos(randomAngle))*60;
		var ship = (Ship)GameObject.Instantiate(source, start, Quaternion.identity);
		ship.group = 1;
		ship.leader = this.ship;
		ship.transform.parent = parent;
		ship.peace = peace;
		ship.life *= LIFE_K;
		ship.price = Mathf.RoundToInt(ship.price*LIFE_K);
		ship.cannonDamage *= 0.8f;
		ship.cargo = randomCargo(ship.cargoCapacity/3);
		var ai = ship.GetComponent<ShipAI>();
		ai.route = routeAroundPoint(parent.position, 40f);
		ship.Moving();
	}
	
	private int[] randomCargo(int capacity) {
		var arr = new int[(int)Good.Last];
		for (int i = 0; i < arr.Length; i ++) {
			// Integer Random.Range excludes the maximum, so values run from -30 to 20. Only 10 or
			// 20 is stored, and the loop stops once the budget is used up.
			int value = UnityEngine.Random.Range(-3, 3)*10;
  			if (value > 0) {
          		arr[i] = value;
	          	capacity -= value;
	        }       
	        if (capacity <= 0) {
	          break;
	        }
        }
		return arr;
	}
}
