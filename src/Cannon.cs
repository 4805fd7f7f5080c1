/*
 * Launches a cannonball at a point: Fire gets the launch velocity from Ballistics.Velocity, turns
 * the barrel along it, spawns the ball with damage and owner collider, and emits fire and smoke.
 */
using UnityEngine;

public class Cannon : MonoBehaviour {
	public const float CANNON_ANGLE = 25f;

	public CannonBall cannonBall;
	public ParticleEmitter fireEmiter;
	public ParticleEmitter smokeEmiter;

	private Transform myTransform;

	void Start () {
		useGUILayout = false;
		myTransform = transform;
		smokeEmiter.emit = false;
	}

	public void Fire(Vector3 point, float damage, float speed, Collider self) {
		if (!myTransform) {
			myTransform = transform;
		}
		Vector3 v = Ballistics.Velocity(myTransform.position, point, speed);
		myTransform.rotation = Quaternion.LookRotation(v);
		CannonBall ball = (CannonBall)Instantiate(cannonBall, myTransform.position, Quaternion.identity);
		ball.velocity = v;
		ball.damage = damage;
		ball.self = self;
		// Moves the new ball 0.1 to 0.3 seconds of travel ahead along its velocity.
		ball.transform.position += ball.velocity*Random.Range(0.1f, 0.3f);
		fireEmiter.Emit();
		smokeEmiter.Emit();
	}
}
