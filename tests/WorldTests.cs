/*
 * Checks the open world. The generator keeps at least 20 traffic ships, some with leaders, within
 * World.RADIUS of the player, and replaces them when the player moves away. AI ships follow their
 * leaders, avoid ports and start fights. Map battles spawn near the player, start when entered,
 * lapse after the player leaves, and give way to the unbound battle, and a ship lost in one waits
 * for Yes. The sea effects (battle ring, island foam, wake, splash, markers) are built as
 * expected.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests
{
	[Fact]
	public void GeneratorKeepsShipsSailingAroundThePlayerAndFarShipsGo()
	{
		Controller controller = Play.Continue(s => s.transform.position = new Vector3(-240, 0, -740));
		Host.Run(2);
		// Traffic ships are told apart by a Deactivation component among their children.
		Ship[] traffic = Play.All<Ship>().Where(s => s.GetComponentInChildren<Deactivation>()).ToArray();
		Assert.True(traffic.Length >= 20);
		Assert.Contains(traffic, s => s.leader);
		Assert.All(traffic, s => Assert.True((s.transform.position - controller.ship.transform.position).magnitude < World.RADIUS));
		Vector3[] before = traffic.Select(s => s.transform.position).ToArray();
		Host.Run(2);
		// More than half of them move over 1 unit in 2 s.
		Assert.True(traffic.Where((s, i) => (s.transform.position - before[i]).magnitude > 1).Count() > traffic.Length / 2);

		controller.ship.transform.position = new Vector3(500, 0, -740);
		// After a jump of 740 units, the old traffic is deactivated and destroyed within 25 s, and
		// new traffic appears around the new position.
		string output = Play.Output(() => Host.Run(25));
		Assert.Contains("Deactivate", output);
		Assert.All(traffic, s => Assert.False(s));
		Assert.Contains(Play.All<Ship>(), s => s.GetComponentInChildren<Deactivation>() && (s.transform.position - controller.ship.transform.position).magnitude < World.RADIUS);
	}

	[Fact]
	public void AIShipsFollowFightAndAvoidPorts()
	{
		Controller controller = Play.Continue(s => s.transform.position = new Vector3(-800, 0, -600));
		Ship leader = Play.Ship(0, new Vector3(600, 0, 400), 1);
		Ship follower = Play.Ship(0, new Vector3(580, 0, 380), 1);
		follower.transform.rotation = Quaternion.LookRotation(-Vector3.forward);
		follower.leader = leader;
		leader.Moving();
		follower.Moving();
		Ship sailor = Play.Ship(0, new Vector3(70, 0, 0), 1);
		sailor.transform.rotation = Quaternion.LookRotation(Vector3.right);
		sailor.Moving();
		float nearest = 100;
		// Over 300 frames the sailor's closest approach to Port Royal is tracked. It must stay
		// over 40 away, while the follower turns toward its leader.
		for (int i = 0; i < 300; i++) {
			Host.Frame();
			nearest = Mathf.Min(nearest, (sailor.transform.position - Play.Port("Port Royal").transform.position).magnitude);
		}
		Assert.True(Vector3.Dot(follower.transform.forward, (leader.transform.position - follower.transform.position).normalized) > 0.5f);
		Assert.True(nearest > 40);

		Ship pirate = Play.Ship(1, controller.ship.transform.position + Vector3.forward * 12, 1);
		pirate.peace = false;
		pirate.Moving();
		// Within 15 s a hostile pirate 12 ahead picks the player as its target, prints start fight
		// and fires.
		string fight = Play.Output(() => Host.Run(15));
		Assert.Contains("start fight", fight);
		Assert.Equal(controller.ship, pirate.target);
		Assert.Contains("sound audioCannon", fight);
	}

	[Fact]
	public void MapBattlesAppearStartLapseAndTheUnboundBattleSpawns()
	{
		Controller controller = Play.Continue(s => s.levelArmor = 6);
		// Before the player comes near, the Pirate Nest exists only as a PrefabRef to its
		// resource.
		Assert.Equal("missions/Pirate Nest", Play.All<PrefabRef>().Single().resourceName);
		Assert.DoesNotContain(Play.All<BattleMission>(), b => b.title == "Pirate Nest");

		controller.ship.transform.position = new Vector3(300, 0, -400);
		// Within 4 s of coming near, the nest is built with two ships.
		Host.Run(4);
		BattleMission nest = Play.All<BattleMission>().Single(b => b.title == "Pirate Nest");
		Assert.Equal(2, nest.GetComponentsInChildren<Ship>().Length);

		string start = Play.Output(() => {
			// Moving 80 closer enters the battle: exploration ends and its ships turn hostile.
			controller.ship.transform.position = new Vector3(300, 0, -320);
			Host.Run(0.2f);
		});
		Assert.Contains("Start mission BattleMission Pirate Nest", start);
		Assert.Null(Play.Find<ExploreMission>());
		Assert.All(nest.GetComponentsInChildren<Ship>(), s => Assert.False(s.peace));

		controller.ship.transform.position = new Vector3(300, 0, -420);
		Host.Run(9);
		// After the player leaves, the battle ends between 9.5 and 10.5 s, exploration restarts
		// and the ships make peace.
		Assert.DoesNotContain("Start mission ExploreMission", Play.Output(() => Host.Run(0.5f)));
		Assert.Contains("Start mission ExploreMission", Play.Output(() => Host.Run(1)));
		Assert.All(nest.GetComponentsInChildren<Ship>(), s => Assert.True(s.peace));

		// At (1500,0,0) an Unbound Battle appears and World.Instance.unboundBattle reads null, and
		// the nest left behind is destroyed within 20 s.
		controller.ship.transform.position = new Vector3(1500, 0, 0);
		Host.Run(1);
		Assert.Contains(Play.All<BattleMission>(), b => b.title == "Unbound Battle");
		Assert.Null(World.Instance.unboundBattle);
		Host.Run(20);
		Assert.False(nest);
	}

	[Fact]
	public void LosingTheShipInAMapBattleWaitsForYes()
	{
		Controller controller = Play.Continue(s => s.levelArmor = 6);
		controller.ship.transform.position = new Vector3(300, 0, -400);
		Host.Run(4);
		BattleMission nest = Play.All<BattleMission>().Single(b => b.title == "Pirate Nest");
		controller.ship.transform.position = new Vector3(300, 0, -320);
		Host.Run(0.2f);

		string waiting = Play.Output(() => {
			// For 15 s after dying, no mission starts and nothing throws. Only Yes reloads, with a
			// new controller and ship.
			Play.Shoot(controller.ship, 1e6f, nest.GetComponentInChildren<Ship>());
			Host.Run(15);
		});
		Assert.True(Play.Drawn("You died..."));
		Assert.DoesNotContain("Start mission", waiting);
		Assert.DoesNotContain("Exception", waiting);
		Play.Tap("textureYes");
		Host.Run(0.2f);
		Assert.False(controller);
		Assert.True(Play.Find<Controller>().ship);
	}

	[Fact]
	public void TheSeasEffects()
	{
		Play.Sail();
		Host.Run(1);
		Vector3[] ring = Play.Find<FirstBattleMission>().GetComponent<MeshFilter>().mesh.vertices;
		// The battle ring mesh has 66 vertices, starting with one at radius 47 and one at radius
		// 50.
		Assert.Equal(66, ring.Length);
		Assert.Equal(50, ring[1].magnitude, 3);
		Assert.Equal(47, ring[0].magnitude, 3);

		MeshFilter foam = Play.All<MeshFilter>().Single(f => f.transform.parent && f.transform.parent.name == "Island");
		// The island foam has 14 vertices raised 0.02 above the water, with its first two at radii
		// 19 and 26.
		Assert.Equal(14, foam.mesh.vertices.Length);
		Assert.All(foam.mesh.vertices, v => Assert.Equal(0.02f, v.y, 3));
		Assert.Equal(new[] { 19f, 26f }, foam.mesh.vertices.Take(2).Select(v => (float)System.Math.Round(new Vector2(v.x, v.z).magnitude)));

		Controller controller = Play.Continue(s => s.transform.position = new Vector3(-800, 0, -600));
		Host.Run(3);
		Transform wake = controller.ship.transform.Cast<Transform>().Single(t => t.name == "Trail");
		// After 3 s of sailing, the Trail child has built more than 4 wake vertices and is
		// rendered.
		Assert.True(wake.GetComponent<MeshFilter>().mesh.vertices.Length > 4 && wake.renderer.enabled);

		Object.Instantiate(World.Instance.cannon.cannonBall, controller.ship.transform.position + Vector3.forward * 30, Quaternion.identity);
		Host.Run(0.5f);
		WaterExplosion splash = Play.Find<WaterExplosion>();
		float scale = splash.transform.localScale.x;
		Host.Run(1);
		// A cannonball dropped 30 ahead makes a splash that grows 1 scale unit per second and
		// emits splash particles, and the splash is gone 3 s later.
		Assert.Equal(scale + 1, splash.transform.localScale.x, 2);
		Assert.True(World.Instance.splash.emitted > 0);
		Host.Run(3);
		Assert.False(splash);

		Assert.DoesNotContain(Play.All<Transform>(), t => t.name == "marker(Clone)");
		// A ship 45 to the side adds a marker clone within 2 s.
		Play.Ship(0, controller.ship.transform.position + controller.ship.transform.right * 45, 1);
		Host.Run(2);
		Assert.Contains(Play.All<Transform>(), t => t.name == "marker(Clone)");
	}
}
