/*
 * Spawns AI ships around this object: a coroutine first fills the scene up to a target count of
 * grouped ships, then adds at most one caravan every ten seconds. Each caravan's start point has a
 * level relative to the world bounds, which chooses between a lone fisherman circling a square and
 * a group of prefab ships, no stronger than the zone allows, sharing one random route. Spawned
 * ships get random half-capacity cargo and reduced life, and are passed to Deactivation.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;
using System.Collections.Generic;

public class Generator : MonoBehaviour {
	const float RADIUS = 300f;
	const int ROUTE_LENGTH = 10;
	const float ROUTE_MIN_LINE = 100f;
	const int SHIP_COUNT = 20;
	public Ship[] ships;
	Transform myTransform;
	// Use this for initialization
	void Start () {
		myTransform = transform;
		StartCoroutine(generate());
	}

	IEnumerator generate() {
		yield return new WaitForSeconds(.1f);
		int shipCount = 0;
		// initial ships
		do {
			shipCount = 0;
			// Only ships with a group above zero count, and the count is taken before the new
			// caravan is added, so the fill can end above SHIP_COUNT.
			foreach (Ship ship in FindSceneObjectsOfType(typeof(Ship)))
				if (ship.group > 0) shipCount ++;

			CreateCaravan(myTransform, Random.Range(2,4), true);

			yield return new WaitForSeconds(.1f);
		} while (shipCount < SHIP_COUNT);

		// new ships
		while(true) {
			shipCount = 0;
			foreach (Ship ship in FindSceneObjectsOfType(typeof(Ship)))
				if (ship.group > 0) shipCount ++;

			print ("generate "+shipCount);

			if (shipCount < SHIP_COUNT)
				CreateCaravan(myTransform, Random.Range(2,4), false);

			yield return new WaitForSeconds(10f);
		}
	}

	float calculateLevel(Vector3 pos) {
		Vector2 v2 = new Vector2(pos.x, pos.z);
		Rect b = World.bounds;
		Vector2 vmin = new Vector2(b.xMin, b.yMin);
		Vector2 vsize = new Vector2(b.width, b.height);
		// Level is the XZ distance from the bounds' min corner divided by their diagonal; for
		// example, bounds at the origin sized 300 by 400 and a point at (150, 200) give 250/500 =
		// 0.5.
		float distance = (vmin - v2).magnitude;
		float size = vsize.magnitude;
		return distance / size;
	}

	// create simple route around fixed points
	static List<Vector3> routeAround(Vector3 pos) {
		List<Vector3> result = new List<Vector3>();

		// Corners come in the order (+80,+80), (-80,+80), (-80,-80), (+80,-80) from pos, forming a
		// square loop.
		pos.x += 80;
		pos.z += 80;
		result.Add(pos);

		pos.x -= 2*80;
		result.Add(pos);

		pos.z -= 2*80;
		result.Add(pos);

		pos.x += 2*80;
		result.Add(pos);
		
		return result;
	}

	public static Vector3[] RandomRoute(int length, Vector3 center, float radius) {
		Vector3[] result = new Vector3[length];
		for (int i=0; i<result.Length; ) {
			Vector3 v = center + Random.insideUnitSphere * radius;
			v.y = 0;
			// A rejected point does not advance i, so sampling repeats until each leg is at least
			// ROUTE_MIN_LINE long; y is zeroed first, so distances are horizontal.
			if (i>0 && (result[i-1]-v).sqrMagnitude < ROUTE_MIN_LINE * ROUTE_MIN_LINE) continue;
			result[i] = v;
			i++;
		}
		return result;
	}

	int[] randomCargo(int capacity) {
		int[] result = new int[(int)Good.Last];
		for (int i=0; i<result.Length; i++) {
			// Integer Range excludes its max, giving -30 to 20, and only 10 or 20 is stored;
			// capacity is checked after subtracting, so a capacity of 15 can end with 20 loaded.
			int amount = Random.Range(-3, 3) * 10;
			if (amount > 0) {
				result[i] = amount;
				capacity -= amount;
			}
			if (capacity <= 0) break;
		}
		return result;
	}

	public void CreateCaravan(Transform trans, int count, bool inside) {
		bool peace = Random.Range(0, 10) != 2;
		float angle = Random.Range(0, 2 * Mathf.PI);
		float radius = RADIUS;
		if (inside) radius = Random.Range(ROUTE_MIN_LINE, RADIUS);
		Vector3 localpos = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * radius;
		Vector3 pos = trans.TransformPoint(localpos);

		float level = calculateLevel(pos);
		if (level < ships[0].CalculateLevel() || Random.Range(0, 5) == 2) {
			// single Fisherman
			Ship fisher = createFisher(pos);
			fisher.Moving();
		} else {
			Ship leader = null;
			int group = 1;
			Vector3[] route = RandomRoute(ROUTE_LENGTH, trans.position, RADIUS);
			for(int i=0; i<count; i++) {
				Ship ship = createShip(pos, level);
				ship.group = group;
				ship.peace = peace;
				ship.speed -= 0.2f; // handicap
				// Each ship follows the one created before it; only the first has no leader and
				// gets no copy of the route.
				ship.leader = leader;
				ShipAI ai = ship.GetComponent<ShipAI>();
				if (leader != null) {
					ai.route = new List<Vector3>(route);
				}
				leader = ship;
				ship.Moving();
			}
		}
	}

	Ship createShip(Vector3 pos, float level) {
		Ship ship = null;
		while (ship == null) {
			int index = Random.Range(0, ships.Length);
			// Prefabs stronger than 1.2 times the zone level are skipped and another index is
			// drawn.
			if (ships[index].CalculateLevel() > level * 1.2f) {
				// ship too strong for this zone
			} else {
				ship = (Ship)Instantiate(ships[index], pos, Quaternion.identity);
				ship.group = 1;
				ship.cargo = randomCargo(ship.cargoCapacity / 2);
				ship.life *= 0.4f;
				Deactivation.MakeDeactivated (ship.gameObject);
			}
		}
		return ship;
	}

	Ship createFisher(Vector3 pos) {
		Ship ship = (Ship)Instantiate(ships[0], pos, Quaternion.identity);

		ship.group = 1;
		ship.cargo = randomCargo(ship.cargoCapacity / 2);
		ship.life *= 0.4f;
		ship.price = Mathf.RoundToInt(ship.price * 0.4f);
		ShipAI ai = ship.gameObject.GetComponent<ShipAI>();
		ai.route = routeAround(pos);
		Deactivation.MakeDeactivated (ship.gameObject);
		return ship;
	}
}
