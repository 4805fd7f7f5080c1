/*
 * Flat-ground projectile helpers that read gravity's magnitude from the physics settings;
 * Cannon.Fire turns a target point into a launch velocity through Velocity.
 */
using UnityEngine;

public static class Ballistics {
	public static float GetDistance(float angleDeg, float speed)
	{
		float angleRad = 2*angleDeg*Mathf.Deg2Rad;
		float sin = Mathf.Sin(angleRad);
		return 2f * speed * speed * sin / Physics.gravity.magnitude;
	}

	public static float GetSpeed(float distance, float angleDeg) {
		float angleRad = 2*angleDeg*Mathf.Deg2Rad;
		float sin = Mathf.Sin(angleRad);
		// Inverts GetDistance: from d = 2v²·sin(2θ)/g it solves v = √(d·g / (2·sin 2θ)).
		return Mathf.Sqrt(distance*Physics.gravity.magnitude/(sin*2));
	}

	public static Vector3 Velocity(Vector3 source, Vector3 target, float speed) {
		Vector3 direction = target - source;
		direction.y = 0;
		float t = direction.magnitude/speed;
		// t is the horizontal flight time; g·t/2 is the upward speed that would bring the ball
		// back to launch height after t, here cut to 80%.
		float vertical = Physics.gravity.magnitude*t/2;
		Vector3 v = direction.normalized*speed;
		v.y = vertical*0.8f;
		return v;
	}

	public static Vector3 GetCollision(Vector3 tar, Vector3 vel, Vector3 source, float speed) {
		Vector3 C = tar - source;

		float a = (-speed*speed + vel.x*vel.x + vel.z*vel.z);
		float b = 2 * C.x * vel.x + 2 * C.z * vel.z;
		float c = C.x * C.x + C.z * C.z;

		float sqrt = Mathf.Sqrt(b*b - 4 * a * c);
		// Solves |C + vel·t|² = speed²·t² in the XZ plane; a negative discriminant makes the
		// result NaN.
		float t = (-b - sqrt)/(2*a);
		return tar + vel*t;
	}
}
