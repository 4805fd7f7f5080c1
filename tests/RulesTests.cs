/*
 * Checks the game's rules in isolation: ballistic range, speed and intercept, the rectangle and
 * vector helpers and Mathx, radar queries over nearby ships, cargo capacity, repair smoke and
 * cannon reload timing, hit damage and scoring, market price bands, random routes, and
 * MeshHelper's vertex merge.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesTests
{
	[Fact]
	public void Ballistics()
	{
		Assert.Equal(15.62f, global::Ballistics.GetDistance(25, 10), 2);
		// GetSpeed inverts GetDistance: passing the distance back together with 25 returns the
		// original 10.
		Assert.Equal(10, global::Ballistics.GetSpeed(global::Ballistics.GetDistance(25, 10), 25), 3);
		Vector3 v = global::Ballistics.Velocity(Vector3.zero, new Vector3(50, 3, 0), 25);
		// The returned velocity keeps the horizontal speed of 25 toward the target, has a vertical
		// component of 7.848 and no sideways part.
		Assert.Equal(new[] { 25, 7.848f, 0 }, new[] { v.x, (float)System.Math.Round(v.y, 3), v.z });

		// A shot of speed 5 from the origin meets a target at (10,0,0) moving along +z at unit
		// speed, so hit.z is the travel time t. From √(100 + t²) = 5t, t = √(100/24) ≈ 2.04.
		Vector3 hit = global::Ballistics.GetCollision(new Vector3(10, 0, 0), new Vector3(0, 0, 1), Vector3.zero, 5);
		float t = hit.z;
		Assert.True(t > 0);
		Assert.Equal(5 * t, hit.magnitude, 3);
	}

	[Fact]
	public void GuiHelperAndMathx()
	{
		Rect r = new Rect(100, 50, 400, 200);
		Assert.Equal(new Rect(110, 60, 380, 180), r.Inset(10));
		// Inset(1,2,3,4) trims left 1, top 2, right 3 and bottom 4: the width is 400 - 1 - 3 = 396
		// and the height is 200 - 2 - 4 = 194.
		Assert.Equal(new Rect(101, 52, 396, 194), r.Inset(1, 2, 3, 4));
		// Resize places a 60x20 rect at a fractional anchor. (1,1) puts it in the bottom-right
		// corner at (500 - 60, 250 - 20), and (0.5,0.5) centres it at (300 - 30, 150 - 10).
		Assert.Equal(new Rect(440, 230, 60, 20), r.Resize(1, 1, 60, 20));
		Assert.Equal(new Rect(270, 140, 60, 20), r.Resize(0.5f, 0.5f, 60, 20));
		// Scale(1,0,0.5,0.5) halves the size and anchors it at the top right: x = 100 + (400 -
		// 200) · 1 = 300.
		Assert.Equal(new Rect(300, 50, 200, 100), r.Scale(1, 0, 0.5f, 0.5f));
		Assert.Equal(new Rect(50, 25, 200, 100), r.Scale(0.5f));
		// Truncate clamps (1,0.25) to the 0.5 extents while keeping its direction, giving
		// (0.5,0.125).
		Vector2 edge = new Vector2(1, 0.25f).Truncate(0.5f, 0.5f);
		Assert.Equal(0.5f, edge.x, 5);
		Assert.Equal(0.125f, edge.y, 5);
		// GUI space spans 960x640, so viewport (1,1) maps to x 960.
		Assert.Equal(960, Controller.GuiFromViewport(1, 1).x);
		Assert.Equal(new Rect(0, 0, 960, 640), Controller.bounds);

		// Berrier takes the barrier off the magnitude, keeps the sign and gives 0 inside it: 5→2,
		// -5→-2, -1→0.
		Assert.Equal(2, Mathx.Berrier(5, 3));
		Assert.Equal(-2, Mathx.Berrier(-5, 3));
		Assert.Equal(0, Mathx.Berrier(-1, 3));
		// 200 draws are enough to see both RandomSign values and nothing else.
		int[] signs = Enumerable.Range(0, 200).Select(i => Mathx.RandomSign).Distinct().OrderBy(s => s).ToArray();
		Assert.Equal(new[] { -1, 1 }, signs);
	}

	[Fact]
	public void RadarQueries()
	{
		Controller controller = Play.Continue(s => s.transform.position = new Vector3(-800, 0, -600));
		Ship me = controller.ship;
		Radar radar = me.radar;
		Vector3 pos = me.transform.position;
		Ship trader = Play.Ship(0, pos + me.transform.forward * 14, 1);
		Ship neutral = Play.Ship(0, pos - me.transform.forward * 5, 0);
		Host.Run(0.2f);
		// Ships at peace count as opponents but not enemies, so GetFarestEnemy returns 0 and no
		// fire point is found.
		Assert.True(radar.HasOpponent());
		Assert.False(radar.HasEnemies());
		Assert.Equal(0, radar.GetFarestEnemy());
		Assert.Equal(trader, radar.GetNearestOpponent());
		Vector3 point;
		Assert.False(radar.GetFirePoint(15, 5, out point));
		// Even when no fire point is found, GetFirePoint writes a point of unit length.
		Assert.Equal(1, point.magnitude, 3);

		Ship pirate = Play.Ship(1, me.transform.position + me.transform.right * 8, 1);
		pirate.peace = false;
		Host.Run(0.2f);
		Assert.True(radar.HasEnemies());
		Assert.Equal(pirate, radar.GetNearestOpponent());
		Assert.True(radar.GetFirePoint(15, 5, out point));
		Assert.True((point - pirate.transform.position).magnitude < 2);
		// The pirate 8 to the right lies within strike distance 9 but not 7.
		Assert.True(radar.HasOpponentOnStrikeDistance(9));
		Assert.False(radar.HasOpponentOnStrikeDistance(7));

		Target target = neutral;
		// CheckTarget swaps a peaceful target for the hostile pirate.
		radar.CheckTarget(ref target);
		Assert.Equal(pirate, target);
		pirate.Remove();
		Host.Run(0.1f);
		// A removed ship drops out of radar.targets within 0.1 s.
		Assert.DoesNotContain(pirate, radar.targets);
	}

	[Fact]
	public void ShipCargoRepairAndFireTiming()
	{
		Controller controller = Play.Continue(s => s.transform.position = new Vector3(-800, 0, -600));
		Ship ship = controller.ship;
		// The hold takes 100: 70 sugar fit, rum is cut from 50 to 30 yet reported as added, and
		// then no fish fits.
		Assert.True(ship.GoodAdd(Good.Sugar, 70));
		Assert.True(ship.GoodAdd(Good.Rum, 50));
		Assert.Equal(new[] { 0, 0, 0, 70, 30, 0 }, ship.cargo);
		Assert.False(ship.GoodAdd(Good.Fish, 10));

		ParticleEmitter smoke = ship.GetComponentInChildren<ParticleEmitter>();
		// A negative repair adds damage and turns on smoke emitting 3 to 6. A repair larger than
		// the damage clamps it to 0 and stops the smoke.
		ship.Repair(-60);
		Assert.True(smoke.emit);
		Assert.Equal(new[] { 3f, 6f }, new[] { smoke.minEmission, smoke.maxEmission });
		ship.Repair(100);
		Assert.Equal(0, ship.damage);
		Assert.False(smoke.emit);

		ship.levelCannon = 10;
		// At cannon level 10 the reload is 2.5 s and the range 24. A second Fire during the reload
		// plays nothing, progress reads 0.5 halfway, and firing is allowed again by 2.55 s.
		Assert.Equal(2.5f, ship.GetCannonTime(), 3);
		Assert.Equal(24, ship.GetBallRange(), 3);
		Assert.Contains("sound audioCannon", Play.Output(() => ship.Fire()));
		Assert.False(ship.CanFire());
		Assert.DoesNotContain("sound audioCannon", Play.Output(() => ship.Fire()));
		Host.Run(1.25f);
		Assert.Equal(0.5f, ship.FireProgress(), 1);
		Host.Run(1.3f);
		Assert.True(ship.CanFire());
	}

	[Fact]
	public void TargetHitWithAndWithoutShooter()
	{
		Controller controller = Play.Continue(s => s.transform.position = new Vector3(-800, 0, -600));
		Ship target = Play.Ship(0, new Vector3(-700, 0, -600), 1);
		target.levelArmor = 2;
		// A hit of 10 with no shooter does 3.5 to 7 damage to this armour level-2 target and ends
		// its peace. A huge hit leaves it alive above its life until a shot with a shooter sinks
		// it, scoring its life rounded.
		Play.Shoot(target, 10, null);
		Assert.InRange(target.damage, 3.5f, 7);
		Assert.False(target.peace);
		Play.Shoot(target, 1e6f, null);
		Assert.True(target && target.damage > target.life);
		Play.Shoot(target, 1, controller.ship);
		Assert.False(target);
		Assert.Equal(Mathf.RoundToInt(target.life), controller.ship.scores);
	}

	[Fact]
	public void MarketPrices()
	{
		ControllerMarket market = new GameObject().AddComponent<ControllerMarket>();
		foreach (Vector3 pos in new[] { Vector3.zero, new Vector3(300, 0, 0), new Vector3(-900, 40, 500) }) {
			for (int i = 0; i < (int)Good.Last; i++) {
				int price = market.GetGoodPrice((Good)i, pos);
				// The base price is 30 per good index plus 30. Prices are multiples of 10 within
				// 60% to 140% of the base, plus a margin of 10.
				float basePrice = i * 30 + 30;
				Assert.Equal(0, price % 10);
				Assert.InRange(price, basePrice * 0.6f, basePrice * 1.4f + 10);
			}
		}
		Assert.Equal("Coffee", ControllerMarket.GetGoodName(Good.Coffee));
	}

	[Fact]
	public void GeneratorRoutes()
	{
		Vector3 center = new Vector3(100, 0, -50);
		// Ten flat points lie within 300 of the centre, each at least 100 from the one before.
		Vector3[] route = Generator.RandomRoute(10, center, 300);
		Assert.Equal(10, route.Length);
		for (int i = 0; i < route.Length; i++) {
			Assert.Equal(0, route[i].y);
			Assert.True((route[i] - center).magnitude <= 300);
			if (i > 0) {
				Assert.True((route[i] - route[i - 1]).magnitude >= 100);
			}
		}
	}

	[Fact]
	public void MeshHelperMergesVerticesAndLinksOneWay()
	{
		Mesh mesh = new Mesh();
		// The two triangles share the origin and the up point, so six raw vertices merge to four,
		// and the origin keeps the later normal, right. The origin gains 4 edges while forward
		// gains none.
		mesh.vertices = new[] { Vector3.zero, Vector3.right, Vector3.up, Vector3.zero, Vector3.up, Vector3.forward };
		mesh.normals = new[] { Vector3.up, Vector3.up, Vector3.up, Vector3.right, Vector3.right, Vector3.right };
		mesh.triangles = new[] { 0, 1, 2, 3, 4, 5 };
		MeshHelper.Vertex[] vertices = new MeshHelper(mesh).GetVertices();
		Assert.Equal(4, vertices.Length);
		MeshHelper.Vertex origin = vertices.Single(v => v.pos == Vector3.zero);
		Assert.Equal(Vector3.right, origin.normal);
		Assert.Equal(4, origin.edges.Count);
		Assert.Empty(vertices.Single(v => v.pos == Vector3.forward).edges);
	}
}
