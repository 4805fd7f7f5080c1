/*
 * Base for damageable objects on TARGET_LAYER. Start spawns a smoke emitter and samples velocity
 * every 0.2 s. Hits add damage through Repair, which also scales the smoke. Once damage passes
 * life and a shooter is known, Crush pays the shooter and destroys the object. Encode and Decode
 * save and restore its state, and OnDisable tells radars and the controller that it is going away.
 */
using UnityEngine;


public class Target : MonoBehaviour
{
	public string title;
	public int group;
	public int levelArmor;
	/// <summary>
	/// Damage taken so far, never below zero; the object is crushed once it exceeds life.
	/// </summary>
	public float damage;
	public bool protect;
	public ParticleEmitter smokeSource;
	ParticleEmitter smoke;
	protected Transform myTransform;
	public GameObject handler;
	Vector3 prevPosition;
	Vector3 velocity;
	public Controller controller;
	public int scores;
	/// <summary>
	/// Each instance starts with a new GUID, which Decode replaces.
	/// </summary>
	public string objectID = System.Guid.NewGuid().ToString();
	public float life = 100;
	public bool peace = true;
	
	public Transform GetTransform()
	{
		return myTransform;
	}//GetTransform
	
	public virtual void Start()
	{
		useGUILayout = false;
		
		myTransform = transform;
		gameObject.layer = World.TARGET_LAYER;
		
		smoke = (ParticleEmitter)Instantiate(smokeSource);
		smoke.transform.parent = transform;
		smoke.transform.localPosition = Vector3.up;
		smoke.emit = false;
		
		prevPosition = myTransform.position;
		InvokeRepeating("updateVelocity", 0.2f, 0.2f);
	}//Start
	
	void updateVelocity()
	{
		// Position change divided by the 0.2 s invoke period; for example, 1 unit moved gives 5
		// units/s. Both numbers must change together.
		velocity = (myTransform.position - prevPosition) / 0.2f;
		prevPosition = myTransform.position;
	}//updateVelocity
	
	public virtual Vector3 GetVelocity()
	{
		return velocity;
	}//GetVelocity
	
	protected virtual void Hit(CannonBall ball)
	{
		peace = false;
		World.Instance.Boom(ball.position);
		
		// For example, damage 20, roll 0.8 and levelArmor 2 give 20·0.8·0.7 = 11.2.
		float hitDamage = ball.damage * Random.Range(0.5f, 1f) * (1 - levelArmor * 0.15f);
		// A negative repair adds damage.
		Repair(-hitDamage);
		
		// A crush needs both excess damage and a known shooter.
		if(damage > life && ball.self)
		{
			Target shooter = ball.self.GetComponent<Target>();
			if(shooter)
				shooter.scores += Mathf.RoundToInt(life);
			
			Crush();
		}
	}//Hit
	
	public void Repair(float alife)
	{
		damage -= alife;
		damage = Mathf.Max(0, damage);
		
		if(smoke)
		{
			// For example, damage 70 of life 100 gives ratio 0.7, so emission is 3..7 (integer
			// halving); smoke is off at or below half damage.
			float ratio = damage / life;
			smoke.emit = false;
			if(ratio > 0.5f)
			{
				smoke.emit = true;
				smoke.minEmission = Mathf.RoundToInt(ratio * 10) / 2;
				smoke.maxEmission = Mathf.RoundToInt(ratio * 10);
			}
		}
	}//Repair
	
	public Vector3 position
	{
		get
		{
			return myTransform.position;
		}
	}//position
	
	protected virtual void Crush()
	{
		if(controller)
			controller.TargetCrushed(this);
		
		if(smoke)
		{
			// Detached and set to autodestruct, the smoke fades after the object is destroyed.
			smoke.transform.parent = null;
			smoke.GetComponent<ParticleAnimator>().autodestruct = true;
			smoke.emit = false;
		}
		
		World.Instance.Boom(myTransform.position);
		Destroy(gameObject);
	}//Crush
	
	public virtual void Remove()
	{
		Destroy(gameObject);
	}//Remove
	
	public virtual void Encode(Coder coder)
	{
		Transform trans = transform;
		coder.Encode("objectID", objectID);
		coder.Encode("position", trans.position);
		coder.Encode("rotation", trans.rotation);
		coder.Encode("group", group);
		coder.Encode("levelArmor", levelArmor);
		coder.Encode("damage", damage);
	}//Encode
	
	public virtual void Decode(Coder coder)
	{
		Transform trans = transform;
		trans.position = coder.DecodeVector3("position");
		trans.rotation = coder.DecodeQuaternion("rotation");
		objectID = coder.DecodeString("objectID");
		group = coder.DecodeInt("group");
		levelArmor = coder.DecodeInt("levelArmor");
		damage = coder.DecodeFloat("damage");
		// Repairing by 0 refreshes the smoke for the loaded damage without changing it.
		Repair(0);
	}//Decode
	
	public virtual void OnDisable()
	{
		// Every radar in the scene is searched each time a target is disabled.
		foreach(Radar radar in FindObjectsOfType(typeof(Radar)))
			radar.TargetDisable(this);
		
		if(controller)
			controller.TargetDisposing(this);
	}//OnDisable
}
