/*
 * Steers a Ship by running one task coroutine at a time. think wakes about once a second and picks
 * a task by priority: runaway while inside a restricted area, fight when there is a target and the
 * ship is not at peace, follow when there is a leader, and sail otherwise. setCurrentTask starts
 * and stops these coroutines by their method names. Each task steers only by writing
 * ship.turnSpeed from calculateTurnSpeed, and fightTask also fires through checkFire. restrictArea
 * is set and cleared by the RestrictAreaEnter and RestrictAreaExit messages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic ;


public class ShipAI : MonoBehaviour
{
	public bool aiActive = true;
	
	Transform myTransform;
	public List<Vector3> route = new List<Vector3>();
	
	Vector3 targetPoint;
	Ship ship;
	/// <summary>
	/// Name of the running task coroutine; it must equal a method name because coroutines are
	/// started and stopped by string.
	/// </summary>
	string currentTask;
	
	Vector3 lastFire = Vector3.zero;
	Transform restrictArea;
	
	public void Start()
	{
		useGUILayout = false;

		myTransform = transform;
		ship = (Ship)GetComponent(typeof(Ship));
		
		if(aiActive)
			StartCoroutine(think());
	}
	
	/// <summary>
	/// Nothing restarts when the same name is chosen again, so a running task such as fightTask
	/// keeps its local state across think ticks.
	/// </summary>
	private void setCurrentTask(string taskName)
	{
		if(taskName != currentTask)
		{
			if(currentTask != null)
				StopCoroutine(currentTask);

			currentTask = taskName;
			if(currentTask != null)
				StartCoroutine(currentTask);
		}
	}//setCurrentTask
	
	IEnumerator think()
	{
		Radar radar = ship.radar;
		while(aiActive)
		{
			string taskName = "sailTask";
			
			// CheckTarget may replace or clear ship.target through the ref.
			radar.CheckTarget(ref ship.target);
			if(restrictArea)
				taskName = "runawayTask";
			else if(ship.target && AbilityToFight())
				taskName = "fightTask";
			else if(ship.leader)
				taskName = "followTask";
			
			setCurrentTask(taskName);
			
			// The random 0.9–1.0 s delay spreads out the decision ticks of different ships.
			yield return new WaitForSeconds(Random.Range(0.9f, 1.0f));
		}
		
		StopAllCoroutines();
	}//think
	
	IEnumerator runawayTask()
	{
		Vector3 center = restrictArea.position;
		// The side component of (point one unit ahead minus area centre) is taken once, so the
		// ship keeps turning toward the side facing away from the centre; with the centre to its
		// left, dir is the ship's right.
		Vector3 dir = Vector3.Project(myTransform.position + myTransform.forward - center, myTransform.right).normalized;

		while(restrictArea)
		{
			// The goal is rebuilt each tick from the current position, so it stays one unit along
			// dir.
			Vector3 pos = myTransform.position + dir;
			Vector3 localTarget = myTransform.InverseTransformPoint( pos );
			Vector3 localCurrent = Vector3.forward;
			
			ship.turnSpeed = calculateTurnSpeed(localCurrent, localTarget);
			
			yield return new WaitForSeconds(0.3f);
		}
	}//runawayTask
	
	IEnumerator sailTask()
	{
		currentTask = "sailTask";
		yield return new WaitForSeconds(0.1f);
		
		// Sailing stops when the route is empty or a leader is assigned.
		while(route.Count > 0 && ship.leader == null)
		{
			Vector3 pos = route[0];
			Vector3 localTarget = myTransform.InverseTransformPoint( pos );
			Vector3 localCurrent = Vector3.forward;
			
			ship.turnSpeed = calculateTurnSpeed(localCurrent, localTarget);
			
			// Within 10 units (squared 100), the reached waypoint moves to the end of the list, so
			// the route repeats forever.
			if(localTarget.sqrMagnitude < 100)
			{
				route.RemoveAt(0);
				route.Add(pos);
			}
			
			yield return new WaitForSeconds(0.25f);
		}
	}//sailTask
	
	IEnumerator followTask()
	{
		currentTask = "followTask";
		yield return new WaitForSeconds(0.1f);
		
		if(ship.leader)
		{
			Transform leaderTransform = ship.leader.transform;
					
			while(ship.leader)
			{
				// The follow point is 10 units behind the leader along its forward axis.
				Vector3 pos = leaderTransform.position - leaderTransform.forward * 10;
				Vector3 localTarget = myTransform.InverseTransformPoint( pos );
				Vector3 localCurrent = Vector3.forward;
				
				ship.turnSpeed = calculateTurnSpeed(localCurrent, localTarget);
				
				yield return new WaitForSeconds(0.25f);
			}
		}
	}//followTask
	
	/// <summary>
	/// Returns twice the signed difference, in radians, between the XZ headings of the two local
	/// directions; for example, current forward and target (1,0,0) give 2·π/2 ≈ 3.14. The
	/// difference is not wrapped.
	/// </summary>
	private float calculateTurnSpeed(Vector3 current, Vector3 target)
	{
		float angleCurrent = Mathf.Atan2(current.x, current.z);
		float angleTarget = Mathf.Atan2(target.x, target.z);
		float dA = angleTarget - angleCurrent;
		
		return dA * 2;
	}
	
	IEnumerator fightTask()
	{
		print("start fight");
		currentTask = "fightTask";
		
		float rotateTime = 0;

		yield return new WaitForSeconds(0.1f);
		
		Ship	ship		= (Ship)GetComponent(typeof(Ship));
		Radar	radar		= ship.radar;
		
		// Inside 80% of the ball range the ship changes from closing in to broadside manoeuvring.
		float strikeDistance = ship.GetBallRange() * 0.8f;
		
		// This loop never ends on its own; it ends when setCurrentTask stops it.
		while(true)
		{
			radar.CheckTarget(ref ship.target);
			
			if(ship.target)
			{
				Vector3 myPos	= ship.position;
				Vector3 tarPos	= ship.target.position;
				Vector3 tarVel	= ship.target.GetVelocity();
				// Three times the faster of the two speeds is passed to Ballistics.GetCollision,
				// and its result becomes the aim point.
				float speed		= Mathf.Max(ship.GetSpeed(), tarVel.magnitude) * 3;
				
				tarPos = Ballistics.GetCollision(tarPos, tarVel, myPos, speed);
				targetPoint = tarPos;
				
				float baseMag = (tarPos - myPos).magnitude;
				Vector3 localTarget = myTransform.InverseTransformPoint( tarPos );
				Vector3 localCurrent = Vector3.forward;
				
				if(baseMag > strikeDistance)
				{
					rotateTime = 0;
				}
				else
				{
						
					// Each 0.25 s tick in range adds 0.25, so after about ten seconds in range the
					// ship breaks away.
					rotateTime += 0.25f;
					if(rotateTime > 10)
					{
						// The breakaway heading is mostly backward, turned to the side of the
						// current turn. Steering and firing go on until |turnSpeed| is 0.1 or
						// less.
						Vector3 dir = Mathf.Sign(ship.turnSpeed) * myTransform.right - myTransform.forward * 5;
						do
						{
							ship.turnSpeed = calculateTurnSpeed(Vector3.forward, myTransform.InverseTransformDirection(dir));

							checkFire();
							
							yield return new WaitForSeconds(0.25f);						
						}
						while(Mathf.Abs(ship.turnSpeed) > 0.1f);
						rotateTime = 0;
					}
					
					// Using the side facing the target as the current heading steers a broadside
					// toward it, not the bow.
					if(localTarget.x > 0)
						localCurrent = Vector3.right;
					else
						localCurrent = Vector3.left;
				}
				
				ship.turnSpeed = calculateTurnSpeed(localCurrent, localTarget);
			}
			else
			{
				// With no target the ship holds its heading.
				ship.turnSpeed = 0;
			}
			
			checkFire();
			
			yield return new WaitForSeconds(0.25f);
		}//while
	}//fightTask
	
	void checkFire()
	{
		if(ship.peace == false && ship.CanFire())
		{
			Vector3	firePoint;
			// lastFire keeps the last aim point, or zero when the radar gave none.
			bool fired = ship.radar.GetFirePoint(ship.GetBallRange(), ship.GetBallSpeed(), out firePoint);
			if(fired)
			{
				lastFire = firePoint;
				ship.Fire(firePoint);
			}
			else
			{
				lastFire = Vector3.zero;
			}
		}
	}//checkFire
	
	public bool AbilityToFight()
	{
		// Fighting depends only on the ship's peace flag.
		return !ship.peace;
	}//AbilityToFight
	
	/// <summary>
	/// Sent by Activator when the ship leaves its sphere; ships with aiActive false are kept.
	/// </summary>
	public void Deactivate()
	{
		if(aiActive)
		{
			Ship ship = (Ship)GetComponent(typeof(Ship));
			ship.Remove();
		}
	}//Deactivate
	
	public void RestrictAreaEnter(Transform trans)
	{
		restrictArea = trans;
	}//RestrictAreaEnter
	
	public void RestrictAreaExit(Transform trans)
	{
		// Clears the area whichever transform was passed.
		restrictArea = null;
	}//RestrictAreaExit
}
