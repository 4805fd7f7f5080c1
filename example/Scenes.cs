// The host's part that the engine's scene data would do: scene 0 "Menu" and scene 1 "Sail" built from
// the scripts' own classes, their prefabs and resources, the layer matrix and blank placeholder art.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	static Ship[] ships;

	/// <summary>Registers the scenes and resources; saves go to prefsFile.</summary>
	public static void Setup(string prefsFile)
	{
		Host.Reset();
		Host.PrefsFile(prefsFile);
		for (int a = 0; a < 32; a++) {
			for (int b = 0; b < 32; b++) {
				Physics.IgnoreLayerCollision(a, b, true);
			}
		}
		// balls meet water, targets and balls; triggers meet targets; references meet the activator
		const int BALL_LAYER = 12;
		Physics.IgnoreLayerCollision(BALL_LAYER, World.WATER_LAYER, false);
		Physics.IgnoreLayerCollision(BALL_LAYER, World.TARGET_LAYER, false);
		Physics.IgnoreLayerCollision(BALL_LAYER, BALL_LAYER, false);
		Physics.IgnoreLayerCollision(World.PORT_LAYER, World.TARGET_LAYER, false);
		Physics.IgnoreLayerCollision(World.REFERENCE_LAYER, World.ACTIVATOR_LAYER, false);

		Host.Assets(() => {
			GameObject game = new GameObject("Game");
			Fill(game.AddComponent<Game>());
			game.AddComponent<AudioSource>();
			Host.Resource("Game", game);
			Host.Resource("App", new GameObject("App").AddComponent<App>().gameObject);

			ships = new Ship[] {
				MakeShip("Sloop", 100, 1.5f, 100, 2, 10, 2000, false),
				MakeShip("Brig", 250, 1.8f, 200, 3, 15, 8000, false),
				MakeShip("Frigate", 500, 2.1f, 300, 4, 20, 20000, true),
				MakeShip("Galleon", 800, 1.9f, 500, 6, 25, 40000, true),
			};
			foreach (Ship s in ships) {
				Host.Resource("ships/" + s.title, s.gameObject);
			}
			BattleMission battle = MakeBattle<BattleMission>("Pirate Nest", new Vector3(300, 0, -300), ships[1], ships[0], null, ships[1]);
			Host.Resource("missions/" + battle.name, battle.gameObject);
		});

		Host.AddScene(0, "Menu", BuildMenu);
		Host.AddScene(1, "Sail", BuildSail);
	}

	/// <summary>Gives every empty Texture, AudioClip, Material or GUISkin field a blank asset named after it.</summary>
	public static T Fill<T>(T c) where T : Component
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
			Type t = f.FieldType;
			if ((t == typeof(Texture) || t == typeof(AudioClip) || t == typeof(Material) || t == typeof(GUISkin)) && f.GetValue(c) == null) {
				UnityEngine.Object asset = (UnityEngine.Object)System.Activator.CreateInstance(t);
				asset.name = f.Name;
				f.SetValue(c, asset);
			}
		}
		return c;
	}

	static GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		return go;
	}

	static T Prefab<T>(string name) where T : Component
	{
		return Host.Prefab(Fill(new GameObject(name).AddComponent<T>()));
	}

	static ParticleEmitter Emitter(string name)
	{
		return new GameObject(name).AddComponent<ParticleEmitter>();
	}

	static Ship MakeShip(string title, float life, float speed, int capacity, int cannons, float damage, int price, bool fullGameOnly)
	{
		GameObject go = new GameObject(title);
		Ship ship = Fill(go.AddComponent<Ship>());
		ship.title = title;
		ship.objectID = "ship-" + title;
		ship.life = life;
		ship.speed = speed;
		ship.cargoCapacity = capacity;
		ship.cannonCount = cannons;
		ship.cannonStep = 1;
		ship.cannonDamage = damage;
		ship.price = price;
		ship.availableInFullGame = fullGameOnly;
		go.AddComponent<ShipAI>();
		go.AddComponent<SphereCollider>().radius = 3;
		Fill(go.AddComponent<Trail>());
		ship.model = Child(go, "model", Vector3.zero);
		ship.model.AddComponent<MeshFilter>();
		Fill(ship.model.AddComponent<MeshRenderer>());
		ship.radar = Child(go, "radar", Vector3.zero).AddComponent<Radar>();
		ParticleEmitter smoke = Emitter("smoke");
		smoke.gameObject.AddComponent<ParticleAnimator>();
		ship.smokeSource = Host.Prefab(smoke);
		return Host.Prefab(ship);
	}

	static T MakeBattle<T>(string title, Vector3 position, params Ship[] enemies) where T : BattleMission
	{
		T battle = Prefab<T>(title);
		battle.title = title;
		battle.completedInfo = title + ": the battle is won!";
		battle.enemies = enemies;
		battle.transform.position = position;
		return battle;
	}

	static void BuildMenu()
	{
		new GameObject("Main Camera").AddComponent<Camera>();
		Fill(new GameObject("Menu").AddComponent<MainMenu>());
	}

	static void BuildSail()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		camera.transform.position = new Vector3(0, 30, -30);
		CameraOperator oper = camera.AddComponent<CameraOperator>();
		oper.compas = Child(camera, "compass", new Vector3(0, -2, 5)).transform;
		GameObject marker = new GameObject("marker");
		Fill(marker.AddComponent<MeshRenderer>());
		oper.sourceMarker = Host.Prefab(marker).transform;

		World world = Fill(new GameObject("World").AddComponent<World>());
		world.gameObject.AddComponent<AudioSource>();
		world.gameObject.AddComponent<Activator>();
		world.target = camera;
		world.water = MakeWater(world.gameObject);
		world.crateSource = Prefab<Crate>("crate");
		world.medkitSource = Prefab<Crate>("medkit");
		world.garbages = new Garbage[] { Prefab<Garbage>("barrel"), Prefab<Garbage>("plank") };
		world.cannon = MakeCannon();
		world.splash = Emitter("splash");
		world.boom = Emitter("boom");
		world.boomSmoke = Emitter("boomSmoke");
		world.portTitle = Host.Prefab(new GameObject("title").AddComponent<TextMesh>());
		world.unboundBattle = MakeBattle<BattleMission>("Unbound Battle", Vector3.zero, ships[2], ships[1]);

		Controller controller = Fill(new GameObject("Controller").AddComponent<Controller>());
		controller.sourceShip = ships[0];
		controller.sourceSail = Prefab<ControllerSail>("sail");
		controller.sourceMap = Prefab<ControllerMap>("map");
		controller.sourcePort = Prefab<ControllerPort>("port");
		ControllerMarket market = Prefab<ControllerMarket>("market");
		market.textureGoods = new Texture[(int)Good.Last];
		for (int i = 0; i < market.textureGoods.Length; i++) {
			market.textureGoods[i] = new Texture { name = ((Good)i).ToString() };
		}
		controller.sourceMarket = market;
		controller.sourceShipyard = Prefab<ControllerShipyard>("shipyard");
		controller.sourceBuy = Prefab<ControllerBuy>("buy");
		controller.sourceUpgrade = Prefab<ControllerUpgrade>("upgrade");
		FirstBattleMission first = MakeBattle<FirstBattleMission>("First Battle", Vector3.zero, ships[0], null, ships[0]);
		first.firstShipSource = ships[0];
		first.respawnPoint = Child(first.gameObject, "respawn", new Vector3(0, 0, -20)).transform;
		controller.missionStartBattle = first;
		controller.missionExplore = Prefab<ExploreMission>("Explore");

		world.gameObject.AddComponent<Generator>().ships = ships;

		MakeHarbour("Port Royal", new Vector3(150, 0, 0), ships[0], ships[1], ships[2]);
		MakeHarbour("Tortuga", new Vector3(-500, 0, 350), ships[1], ships[3]);
		MakeIsland(new Vector3(-150, 0, -150));
	}

	static Water MakeWater(GameObject world)
	{
		GameObject go = Child(world, "water", Vector3.zero);
		go.layer = World.WATER_LAYER;
		Water water = go.AddComponent<Water>();
		Mesh quad = go.AddComponent<MeshFilter>().mesh;
		quad.vertices = new[] { new Vector3(-500, 0, -500), new Vector3(500, 0, -500), new Vector3(500, 0, 500), new Vector3(-500, 0, 500) };
		quad.triangles = new[] { 0, 2, 1, 0, 3, 2 };
		Fill(go.AddComponent<MeshRenderer>());
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(3000, 1, 3000);
		box.center = new Vector3(0, -0.5f, 0);
		GameObject explosion = new GameObject("WaterExplosion");
		Fill(explosion.AddComponent<WaterExplosion>());
		water.explosionSource = Host.Prefab(explosion);
		return water;
	}

	static Cannon MakeCannon()
	{
		Cannon cannon = new GameObject("Cannon").AddComponent<Cannon>();
		GameObject ball = new GameObject("CannonBall");
		CannonBall cannonBall = ball.AddComponent<CannonBall>();
		cannonBall.trail = ball.AddComponent<TrailRenderer>();
		cannonBall.plane = Child(ball, "plane", Vector3.zero).transform;
		cannon.cannonBall = Host.Prefab(cannonBall);
		cannon.fireEmiter = Child(cannon.gameObject, "fire", Vector3.zero).AddComponent<ParticleEmitter>();
		cannon.smokeEmiter = Child(cannon.gameObject, "smoke", Vector3.zero).AddComponent<ParticleEmitter>();
		return cannon;
	}

	static void MakeHarbour(string title, Vector3 position, params Ship[] offers)
	{
		GameObject harbour = new GameObject(title);
		harbour.transform.position = position;
		Port port = Fill(Child(harbour, "port", Vector3.zero).AddComponent<Port>());
		port.title = title;
		SphereCollider trigger = port.gameObject.AddComponent<SphereCollider>();
		trigger.radius = 15;
		trigger.isTrigger = true;
		for (int i = 0; i < offers.Length; i++) {
			Child(harbour, "offer", new Vector3(-20 + 20 * i, 0, 25)).AddComponent<ShipFake>().shipSource = offers[i];
		}
	}

	/// <summary>A low six-sided prism whose base reaches below the water, with radial normals.</summary>
	static void MakeIsland(Vector3 position)
	{
		GameObject island = new GameObject("Island");
		island.layer = World.ISLAND_LAYER;
		island.transform.position = position;
		BoxCollider box = island.AddComponent<BoxCollider>();
		box.size = new Vector3(40, 10, 40);
		List<Vector3> vertices = new List<Vector3>(), normals = new List<Vector3>();
		List<int> triangles = new List<int>();
		for (int i = 0; i < 6; i++) {
			float a = i * Mathf.PI / 3;
			Vector3 n = new Vector3(Mathf.Sin(a), 0, Mathf.Cos(a));
			vertices.Add(n * 20 + Vector3.up * -2);
			vertices.Add(n * 12 + Vector3.up * 5);
			normals.Add(n);
			normals.Add(n);
		}
		for (int i = 0; i < 6; i++) {
			int a = i * 2, b = (i * 2 + 2) % 12;
			triangles.AddRange(new[] { a, a + 1, b, b, a + 1, b + 1 });
		}
		triangles.AddRange(new[] { 1, 3, 5 });
		Mesh mesh = island.AddComponent<MeshFilter>().mesh;
		mesh.vertices = vertices.ToArray();
		mesh.normals = normals.ToArray();
		mesh.triangles = triangles.ToArray();
		Fill(island.AddComponent<MeshRenderer>());
		Fill(island.AddComponent<Wave>());
	}
}
