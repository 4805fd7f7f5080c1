/*
 * Moves a projectile by hand under gravity each frame, with no rigidbody. Start adds a 0.3-radius
 * trigger sphere on layer 12 and starts a 0.2 s repeat that turns the plane toward the camera. The
 * first trigger contact with a collider other than self sends Hit upward with the ball and
 * destroys it.
 */
using UnityEngine;

/// <summary>
/// Класс описывает поведение снаряда
/// </summary>
public class CannonBall : MonoBehaviour 
{	
	const int BALL_LAYER = 12;
	const int TARGET_MASK = (1 << World.WATER_LAYER) | (1 << World.TARGET_LAYER) | (1 << BALL_LAYER);
	
	public float damage = 5f;
	public Collider self;
	public Vector3 velocity;
	public TrailRenderer trail;
	public Transform plane;
	
	Transform cameraTransform;
	Transform myTransform;
	int layerMask;
	
	float lifeTime = 10;
	
	void Start()
	{
		useGUILayout = false;
		
        myTransform = transform;
	    cameraTransform = Camera.mainCamera.transform;		
		
		gameObject.layer = BALL_LAYER;
		SphereCollider s = gameObject.AddComponent<SphereCollider>();
        s.radius = 0.3f;
		s.isTrigger = true;
		
		InvokeRepeating("rotateToCamera", 0, 0.2f);
	}
	
	public Vector3 position 
	{        
		get {
            return myTransform.position;
        }
    }

	void rotateToCamera()
	{
		Vector3 direction = cameraTransform.position - myTransform.position;
		plane.rotation = Quaternion.LookRotation(direction);
		
		// Subtracts the repeat interval, so the 10 s lifetime runs out after about 50 calls if
		// nothing is hit.
		lifeTime -= 0.2f;
		if (lifeTime < 0)
			Destroy(gameObject);
	}
	
	void Update()
	{
	    velocity += Physics.gravity * Time.deltaTime;
	    myTransform.position += velocity * Time.deltaTime;
	}
	
	void OnTriggerEnter(Collider collider)
	{
		if (collider != self)
		{
			collider.gameObject.SendMessageUpwards("Hit", this, SendMessageOptions.DontRequireReceiver);
			Destroy(gameObject);
		}
	}
}
