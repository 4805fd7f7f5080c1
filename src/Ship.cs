/*
 * Ship used both as controller.ship and as spawned enemies, built on Target. One movement
 * coroutine at a time, movingAction or stopAction, smooths speed and heel into fields that Update
 * applies each frame, sliding along shores hit by a short forward raycast. Fire spreads a salvo
 * along the hull toward a point chosen by the radar, with a cooldown that shrinks with
 * levelCannon. Hits and sinking drop cargo crates, and Encode/Decode persist upgrades, money,
 * cargo and scores by key.
 */
using System.Collections;
using UnityEngine;

public class Ship : Target {
	public int levelSail;
	public int levelCannon;
	public int money;
	public float speed = 1;
	public float turnSpeed;
	public Radar radar;
	
	public Vector3 cannonCenter = new Vector3 (0, 0.5f, 0);
	public float cannonStep = 0.5f;
	
	public int cargoCapacity = 100;
	public int[] cargo = new int[(int)Good.Last];
	
	public Ship leader;
	
	public Target target;
	public bool harvest;
	public bool isVisible;
	public string achivementID;
	public int price = 10000;

	private float portAccepted;

    public float cannonDamage = 10;
    public int cannonCount = 1;
	public bool availableInFullGame =  true;
	
	public GameObject model;
	private Transform modelTransform;
	private Transform mirrorTransform;
	
	const float BALL_SPEED = 5;
	const float FIRE_TIME = 3.5f;
	public const float MAX_HORIZONTAL_ANGLE = 20;
	
	public AudioClip audioCannon;
	
	public override void Encode(Coder coder){
		base.Encode(coder);
		coder.Encode("levelSail", levelSail);
		coder.Encode("levelCannon", levelCannon);
		coder.Encode("money", money);
		coder.Encode("cargo", cargo);
		coder.Encode("scores", scores);
	}
	
	public override void Decode(Coder coder){
		base.Decode(coder);
		levelSail = coder.DecodeInt("levelSail");
		levelCannon = coder.DecodeInt("levelCannon");
		money = coder.DecodeInt("money");
		cargo = coder.DecodeIntArray("cargo");
		scores = coder.DecodeInt("scores");
	}
	
	public override void Start () {
		base.Start();
		modelTransform = model.transform;
		modelTransform.parent = myTransform;
		modelTransform.localPosition = Vector3.zero;
		modelTransform.localRotation = Quaternion.identity;
		GameObject mirrorObject = (GameObject)GameObject.Instantiate(model);
		mirrorTransform = mirrorObject.transform;
		mirrorTransform.parent = modelTransform.parent;
		mirrorTransform.localPosition = modelTransform.localPosition;
		// The copy is flipped on y, making a reflection under the hull whose roll Update mirrors.
		mirrorTransform.localScale = Vector3.Scale(mirrorTransform.localScale, new Vector3(1, -1, 1));
		// Added after the copy, so only the hull reports visibility.
		RenderedListener.Add(modelTransform, this);
	}
	
	void OnBecameVisible() {
		isVisible = true;
	}
	
	void OnBecameInvisible() {
		isVisible = false;
	}
	
	void Update () {
		if (fireTime > 0) {
			fireTime -= Time.deltaTime;
		} else {
			fireTime = 0;
		}
		// Islands and targets are treated as shore for the forward raycast.
		const int shoreMask = 1<<World.ISLAND_LAYER | 1<<World.TARGET_LAYER;
		
		Vector3 move = myTransform.forward * currentSpeed * Time.deltaTime;
		RaycastHit hit;
		
		if (Physics.Raycast(myTransform.position, myTransform.forward, out hit, 3, shoreMask)) {
			Vector3 normal = Vector3.Cross(hit.normal, Vector3.up);
			// The cross product of the hit normal and up gives the shore's tangent. Projecting
			// onto it keeps only the sliding direction, which is restored to full length with y
			// flattened.
			move = Vector3.Project(move, normal).normalized * move.magnitude;
			move.y = 0;
		}
		
		myTransform.position += move;		
		if (isVisible) {
			var angle = Quaternion.AngleAxis(currentAngle, Vector3.forward);
			modelTransform.localRotation = angle;
			if (mirrorTransform) {
				// Negating z in the quaternion reverses the roll for the reflection.
				angle.z = -angle.z;
				mirrorTransform.localRotation = angle;
			}
		}
	}
	
	private float currentSpeed;
	private float currentSpeedSpeed;
	
	private float currentAngle;
	
	private float fireTime;	
	
	IEnumerator movingAction () {
		yield return new WaitForSeconds(0.1f);
		float turnAcc = 0;
		float turnCurrentSpeed = 0;
		float angleVelocity = 0;
		// Port entry is ignored for ten seconds after Moving starts.
		portAccepted = 10;
		while (true) {
			portAccepted -= Time.deltaTime;
			// turnSpeed is clamped in place to [-1, 1]; a full turn leans the model toward 15
			// degrees.
			turnSpeed = Mathf.Max(-1, Mathf.Min(1, turnSpeed));
			turnCurrentSpeed = Mathf.SmoothDamp(turnCurrentSpeed, turnSpeed, ref turnAcc, 0.3f);
			currentSpeed = Mathf.SmoothDamp(currentSpeed, GetSpeed(), ref currentSpeedSpeed, 1);
			// The turn rate grows with levelSail: level 5 gives 0.75 + 0.3 = 1.05.
			myTransform.RotateAroundLocal(Vector3.up, (0.75f+levelSail*0.06f)*turnCurrentSpeed*Time.deltaTime);
			float angle = turnSpeed*15;
			currentAngle = Mathf.SmoothDamp(currentAngle, angle, ref angleVelocity, 1);
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	IEnumerator stopAction() {
		yield return new WaitForSeconds(0.1f);
		Transform trans = transform;
		while (true) {
			currentSpeed = Mathf.SmoothDamp(currentSpeed, 0, ref currentSpeedSpeed, 1);
			// Adding x offsets the phase so neighbouring idle ships do not bob in step. y is set
			// absolutely, staying within 0.05 of zero.
			float angle = Time.timeSinceLevelLoad+trans.position.x;
			Vector3 pos = trans.position;
			pos.y = Mathf.Sin(angle)*0.05f;
			trans.position = pos;
			currentAngle = Mathf.Cos(angle)*5;
			yield return new WaitForEndOfFrame();
		}
	}
	
	public float CalculateLevel() {
		float result = 0;
		result += 1 * life / 800;
		// Averages three ratios; life 800, speed 2.4 and six cannons of damage 25 give (1 + 1 + 1)
		// / 3 = 1.
		result += (speed - 1.4f) / (2.4f - 1.4f);
		result += (float)cannonCount/6 * (cannonDamage/25);
		result /= 3;
		return result;
	}
	
	public bool CanFire() {
		return fireTime <= 0;
	}
	
	public float GetBallRange() {
		return GetBallSpeed()*3;
	}
	
	public float GetBallSpeed() {
		return (BALL_SPEED+levelCannon*0.3f);
	}
	
	public float GetBallDamage() {
		return cannonDamage+levelCannon*0.8f;
	}

	public float GetCannonTime() {
		return FIRE_TIME - levelCannon*0.1f;
	} 
	
	public float GetSpeed() {
		float currentSpeed = 1;
		if (peace) {
			currentSpeed = 0.5f;
		}
		// Peaceful ships sail at half speed: speed 2 at levelSail 4 gives 2.2, or 1.1 when
		// peaceful, before World.timeScale.
		return currentSpeed*(speed+levelSail*0.05f) * World.timeScale;
	}
	
	public void Moving () {
		// Stopping all coroutines keeps only one movement coroutine alive.
		StopAllCoroutines();
		StartCoroutine(movingAction());
	}
	
	public void Stop() {
		StopAllCoroutines();
		StartCoroutine(stopAction());
	}
	
	public void Fire () {
		if (fireTime <= 0) {
			Fire(radar.GetFirePoint(GetBallRange(), GetBallSpeed()));
		}
	}
	
	public float FireProgress() {
		float ps = Mathf.Max(fireTime, 0 );
		float ms = GetCannonTime();
		// Runs from 0 right after firing to 1 when ready; with a 3.5 s cooldown and 1.75 s left it
		// reads 0.5.
		return (ms - ps) / ms;
	}
	
	public void Fire(Vector3 point) {
		if (fireTime <= 0) {
			fireTime = GetCannonTime();
			Collider myCollider = collider;
			World world = World.Instance;
			Vector3 forward = myTransform.forward;
			Vector3 sizeZ = forward * cannonStep;
			// The first cannon sits half the row ahead of centre, and each next one sits
			// cannonStep further back. Four cannons at 0.5 fire from +1, +0.5, 0 and -0.5 along
			// forward.
			Vector3 start = myTransform.position + cannonCenter + sizeZ * cannonCount * 0.5f;
			for (int i = 0; i < cannonCount; i ++) {
				// Each ball aims within 1.5 units of the point on the horizontal plane.
				Vector2 randVec = UnityEngine.Random.insideUnitCircle * 1.5f;
				world.Fire(start, point + new Vector3(randVec.x, 0, randVec.y), GetBallSpeed(), GetBallDamage(), myCollider);
				start -= sizeZ;
			}
			if (controller) {
				controller.ShipFired(point);
			}
			Game.PlayClipAtPoint(audioCannon, myTransform.position);
		}
	}
	
	protected override void Hit (CannonBall ball) {
		// Integer Range excludes the maximum, so the jolt is -5 to 4 degrees.
		currentAngle += UnityEngine.Random.Range(-5, 5);
		World.Instance.ThrowGarbages(ball.transform);
		throwAnyGoods();
		if (controller) {
			controller.ShipHited();
		}
		base.Hit(ball);
	}
	
	protected override void Crush () {
		// The sinking hull is detached from the ship as Garbage, rolled to one random side.
		Quaternion rot = Quaternion.LookRotation(modelTransform.forward, modelTransform.right*Mathx.RandomSign);
		modelTransform.parent = null;
		Garbage body = (Garbage)modelTransform.gameObject.AddComponent(typeof(Garbage));
		body.waterline = 0.5f;
		body.Deep(0.1f);
		body.rotation = rot;
		
		throwAllGoods();
		World.Instance.ThrowGarbages(myTransform);
		base.Crush();
	}
	
	void throwAnyGoods() {
		for (int i = 0; i < cargo.Length; i ++) {
			Good good = (Good)i;
			// Goods are tried in order with a one-in-seven roll each, and at most one crate of 10
			// is dropped per hit.
			if (cargo[i] >= 10 && UnityEngine.Random.Range(0, 7) == 1) {
				World.Instance.ThrowCrate(myTransform, good, 10);
				cargo[i] -= 10;
				return;
			}
		}
	}
	
	void throwAllGoods() {
		for (int i = 0; i < cargo.Length; i ++) {
			Good good = (Good)i;
			if (cargo[i] > 0) {
				World.Instance.ThrowCrate(myTransform, good, cargo[i]);
				cargo[i] = 0;
			}
		}
		// The roll yields 0 to 2, so a med kit worth a quarter of life drops one time in three.
		if (UnityEngine.Random.Range(0, 3) == 2) {
			World.Instance.ThrowMedKit(myTransform, life*0.25f);
		}
	}
	
	public int GoodCount() {
		int count = 0;
		foreach (int goodCount in cargo) {
			count += goodCount;
		}
		return count;
	}
	
	public bool GoodAdd (Good good, int count) {
		int goodCount = GoodCount();
		if (goodCount < cargoCapacity) {
			int index = (int)good;
			// Adds only what fits and returns true even when clipped: 90 held of 100 plus 30 adds
			// 10.
			cargo[index] += Mathf.Min(count, cargoCapacity - goodCount);
			return true;
		} else {
			return false;
		}
	}
	
	public override void OnDisable () {
		base.OnDisable();
	}
	
	private void OnCrateFinded(Crate crate) {
		if (harvest) {
			if (damage > 0 && life > 0) {
				crate.Harvest(myTransform);
			} else if (GoodCount() <= cargoCapacity) {
				crate.Harvest(myTransform);
			}
		}
	}

	public void OnPortEnter(Port aport) {
		print("OnPortEnter" + portAccepted);
		// Forwarded only once the movement countdown has expired and a controller is set.
		if (portAccepted <= 0 && controller) {
			controller.ShipPortEnter(aport);
		}
	}
}
