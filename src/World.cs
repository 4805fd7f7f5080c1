/*
 * Scene-wide hub: it holds layer and group constants and the playfield rectangle, and acts as a
 * singleton set while enabled. It follows the target object horizontally, scrolls the wave
 * textures, and once it leaves the cordon it spawns the unbound battle a single time. Shared
 * particle emitters and one cannon are moved to each request's position, and crates and garbage
 * are thrown from given transforms. Mission placeholders are built from resources at start.
 */
using UnityEngine;


public class World : MonoBehaviour
{
	/// <summary>
	/// Null whenever no World is enabled.
	/// </summary>
	public static World Instance
	{
		get
		{
			return instance;
		}
	}
	
	public const int MY_GROUP = 2;
	public const int ENEMY_GROUP = 1;
	public const int TARGET_LAYER = 9;
	public const int ISLAND_LAYER = 8;
	public const int REFERENCE_LAYER = 13;
	public const int ACTIVATOR_LAYER = 14;
	public const int PORT_LAYER = 10;
	public const int WATER_LAYER = 4;
	/// <summary>
	/// Layer 9 gives the bit value 512.
	/// </summary>
	public const int TARGET_MASK = 1 << TARGET_LAYER;
	public const float RADIUS = 350;
	private const float sqrRadius = RADIUS * RADIUS;//122500
	private const float sqrRadiusMax = (RADIUS + 50) * (RADIUS + 50);//160000
	/// <summary>
	/// Covers x from -1125 to 1125 and z from -750 to 750.
	/// </summary>
	public static readonly Rect bounds = new Rect(-1125, -750, 2250, 1500);
	/// <summary>
	/// Made from bounds with -300 passed to GUIHelper.Inset, and checked against the XZ position in
	/// Update.
	/// </summary>
	private static readonly Rect cordon = GUIHelper.Inset(bounds, -300);
	
	public static float timeScale = 1;

	private static World instance = null;
	public BattleMission unboundBattle;
	public GameObject target;
	public Water water;
	public Material wavesMaterial;
	public Crate crateSource;
	public Crate medkitSource;
	public Garbage[] garbages;
	public AudioClip audioBell;

	//objects from prefabs
	public Cannon cannon;
	private Transform cannonTransform;
	
	public ParticleEmitter splash;
	private Transform splashTransform;
	
	public ParticleEmitter boom;
	public ParticleEmitter boomSmoke;
	public AudioClip boomAudio;
	private Transform boomTransform;
	private Transform boomSmokeTransform;

	private Transform myTransform;
	private Transform targetTransform;
	
	Vector2 wavesTextureOffset = Vector2.zero;
	
	public TextMesh portTitle;
	
	void Start()
	{
		// Logs the current local time as month, day, hours and minutes.
		print(string.Format("{0:MMM-dd hh:mm}", System.DateTime.Now));

		useGUILayout = false;
		myTransform = transform;
		targetTransform = target.transform;
		// Snaps to the target at once, before the first LateUpdate.
		myTransform.position = targetTransform.position;
		
		Game.PlayClipAtPoint(audioBell, myTransform.position);
		
		cannonTransform = cannon.transform;
		
		splashTransform = splash.transform;
		
		boomTransform = boom.transform;
		boomSmokeTransform = boomSmoke.transform;
		
		createBattles();
		
		if(Game.Effects == false)
		{
			audio.volume = 0;
		}
	}//Start
	
	void createBattles()
	{
		GameObject parent = new GameObject();
		parent.name = "Missions";
		foreach(UnityEngine.Object rO in Resources.LoadAll("missions"))
		{
			if(rO is GameObject)
			{
				GameObject go = rO as GameObject;
				GameObject b = new GameObject();
				b.transform.position = go.transform.position;
				b.transform.rotation = go.transform.rotation;
				b.transform.parent = parent.transform;
				b.name = go.name;
				
				PrefabRef prefab = b.AddComponent<PrefabRef>();
				prefab.resourceName = "missions/" + go.name;
			}
		}
	}
	
	void LateUpdate()
	{	
		if(targetTransform)
		{
			// World's position is a horizontal copy of the player's target, with y kept at 0.
			Vector3 pos = targetTransform.position;
			pos.y = 0;
			myTransform.position = pos;
			
			// The wave drift is passed on so the water surface scrolls with it.
			water.UpdateTexture(wavesTextureOffset.y);
		}
	}//LateUpdate
	
	void Update()
	{
		// The offset grows 0.2 per second and resets at 100, so one cycle lasts about 500 s.
		wavesTextureOffset.y += 0.2f * Time.deltaTime;
		if(wavesTextureOffset.y > 100)
			wavesTextureOffset.y = 0;
		wavesMaterial.mainTextureOffset = wavesTextureOffset;
		
		Vector3 myPos = myTransform.position;
		
		if(unboundBattle)
		{
			// The battle spawns where the world centre first leaves the cordon; clearing the field
			// keeps it to one spawn.
			if(!cordon.Contains(new Vector2(myPos.x, myPos.z)))
			{
				BattleMission mission = (BattleMission)Instantiate(unboundBattle);
                Transform mTransform = mission.transform;
                mTransform.position = myTransform.position;
				unboundBattle = null;
			}
		}
	}//Update
	
	void OnEnable()
	{
		instance = this;
	}//OnEnable
	
	void OnDisable()
	{
		instance = null;
	}//OnDisable
	
	public void Boom(Vector3 pos)
	{
		// One shared emitter pair is moved and emitted for each explosion, rather than a new
		// object being created.
		boomTransform.position = pos;
		boom.Emit();
		boomSmokeTransform.position = pos;
		boomSmoke.Emit();
		Game.PlayClipAtPoint(boomAudio, pos);
	}//Boom

	public void Splash(Vector3 pos)
	{
		splashTransform.position = pos;
		splash.Emit();
	}//Splash
	
	public void Fire(Vector3 source, Vector3 point, float speed, float damage, Collider coll)
	{
		// World.Fire takes speed before damage, but Cannon.Fire receives them as damage, then
		// speed.
		cannonTransform.position = source;
		cannon.Fire(point, damage, speed, coll);
	}//Fire
	
	public void ThrowMedKit(Transform trans, float life)
	{
		Crate crate = (Crate)Instantiate(medkitSource, trans.position + Vector3.up, Quaternion.identity);
		// A medkit is a crate marked Coffee with count 0 that carries life.
		crate.good = Good.Coffee;
		crate.count = 0;
		crate.life = life;
		
		// The local direction points up (y = 2) and into the rear half (z ≤ 0); after normalizing,
		// the speed is 3–5.
		Vector3 dir = new Vector3(UnityEngine.Random.Range(-1, 1f), 2, -UnityEngine.Random.Range(0, 1f)).normalized;
		crate.Throw(trans.TransformDirection(dir) * UnityEngine.Random.Range(3, 5f));
	}//ThrowMedKit
	
	public void ThrowCrate(Transform trans, Good good, int count)
	{
		Crate crate = (Crate)Instantiate(crateSource, trans.position + Vector3.up, Quaternion.identity);
		crate.good = good;
		crate.count = count;
		
		Vector3 dir = new Vector3(UnityEngine.Random.Range(-1, 1f), 2, -UnityEngine.Random.Range(0, 1f)).normalized;
		crate.Throw(trans.TransformDirection(dir) * UnityEngine.Random.Range(3, 5f));
	}//ThrowCrate
	
	public void ThrowGarbages(Transform trans)
	{
		//throw garbages
		if(UnityEngine.Random.Range(0, 1000) % 3 == 0)
		{
			int i = UnityEngine.Random.Range(0, garbages.Length);
			Garbage garbage = garbages[i];
			Garbage instance = (Garbage)Instantiate(garbage, trans.position + Vector3.up, Quaternion.identity);
			
			Vector3 dir = new Vector3(UnityEngine.Random.Range(-1, 1f), 3, UnityEngine.Random.Range(-1, 1f)).normalized;
			// Range(3, 3f) always returns 3, so garbage flies at a fixed speed.
			instance.Throw(trans.TransformDirection(dir) * UnityEngine.Random.Range(3, 3f));
		}
	}//ThrowGarbages
	
	/// <summary>
	/// Loads every ship resource on each call and returns the Ship of the first one with a matching
	/// objectID, or null.
	/// </summary>
	public static Ship GetShipPrefab(string objectID)
	{
		foreach(UnityEngine.Object r in Resources.LoadAll("ships"))
		{
			GameObject go = r as GameObject;
			if(go != null)
			{
				Ship ship = go.GetComponent<Ship>();
				if(ship != null && ship.objectID == objectID)
					return ship;
			}
		}
		
		return null;
	}//GetShipPrefab
}
