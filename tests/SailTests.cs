/*
 * Plays the sailing scene. Play.Sail starts a new game with the first-battle mission, whose
 * hostile waves end in a 100 bonus; Play.Continue resumes a save. The tests cover losing the ship
 * in battle and while exploring, tilt steering and the HUD, the automatic time speed-up, the map
 * and quitting. They also cover broadside fire, sinking a ship for score with its cargo thrown
 * out, crates dropped by hits, and picking up crates and med kits.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SailTests
{
	static Ship[] Enemies(BattleMission battle)
	{
		// A battle's enemies are the Ship components under its object.
		return battle.GetComponentsInChildren<Ship>();
	}

	/// <summary>Sinks every enemy wave of the first battle and confirms the victory.</summary>
	static void WinFirstBattle()
	{
		FirstBattleMission battle = Play.Find<FirstBattleMission>();
		// Each round sinks the current wave and waits a second, until the Yes prompt for victory
		// is drawn or 20 rounds pass.
		for (int i = 0; i < 20 && !Play.Drawn("textureYes"); i++) {
			foreach (Ship enemy in Enemies(battle)) {
				enemy.Remove();
			}
			Host.Run(1);
		}
		Play.Tap("textureYes");
	}

	[Fact]
	public void FirstBattleHoldsTheShipSendsWavesAndPaysItsBonus()
	{
		string output = Play.Output(() => Play.Sail());
		Controller controller = Play.Find<Controller>();
		FirstBattleMission battle = Play.Find<FirstBattleMission>();
		Host.Run(0.5f);
		// The start message may be printed during Sail or a little later, so both outputs are
		// searched.
		Assert.Contains("Start mission FirstBattleMission", Play.Output(() => Host.Run(0.1f)) + output);
		Assert.True((controller.ship.transform.position - battle.transform.position).magnitude < 50);
		Assert.Equal(100, battle.bonusMoneys);

		// A ship moved 90 out is pulled back onto the battle ring, about 50 from the origin, on
		// the next frame.
		controller.ship.transform.position = new Vector3(0, 0, 90);
		Host.Frame();
		Assert.InRange(controller.ship.transform.position.magnitude, 49, 50.5f);

		Ship first = Enemies(battle).Single();
		Assert.False(first.peace);
		first.Remove();
		// The next wave arrives 3.5 s after one is sunk, and after the second wave the battle is
		// won.
		Host.Run(3.5f);
		Ship second = Enemies(battle).Single();
		Assert.NotEqual(first, second);
		second.Remove();
		Host.Run(3.5f);
		Assert.True(Play.Drawn("First Battle: the battle is won!"));
		string exploring = Play.Output(() => Play.Tap("textureYes"));
		// Confirming pays the 100 bonus and switches to exploration, and the first-battle mission
		// is gone a frame later.
		Assert.Equal(100, controller.ship.money);
		Assert.Contains("Start mission ExploreMission", exploring);
		Assert.NotNull(Play.Find<ControllerSail>());
		Host.Frame();
		Assert.Null(Play.Find<FirstBattleMission>());
	}

	[Fact]
	public void ALostShipIsReplacedWith1000()
	{
		Controller controller = Play.Sail();
		Host.Run(1);
		Ship lost = controller.ship;
		Play.Shoot(lost, 1e6f, Enemies(Play.Find<FirstBattleMission>())[0]);
		Assert.False(lost);
		Assert.True(Play.Drawn("You died..."));
		// After Yes, a ship lost in the first battle is replaced at (0,0,-20) with 1000 money.
		Play.Tap("textureYes");
		Assert.True(controller.ship);
		Assert.Equal(1000, controller.ship.money);
		Assert.Equal(new Vector3(0, 0, -20), controller.ship.transform.position);
	}

	[Fact]
	public void LosingTheShipWhileExploringWaitsForYesThenLoadsTheSave()
	{
		Controller controller = Play.Continue(s => s.money = 4321);
		// Money changed after loading must not survive: what reloads is the save holding 4321.
		controller.ship.money = 50;
		Host.Run(1);
		Play.Shoot(controller.ship, 1e6f, Play.Ship(1, controller.ship.transform.position + Vector3.forward * 20, 1));
		Host.Run(1);
		Assert.True(controller);
		Assert.True(Play.Drawn("You died..."));
		Play.Tap("textureYes");
		Host.Run(0.2f);
		// The controller survives until Yes, and then a new one loads the save.
		Assert.False(controller);
		Assert.Equal(4321, Play.Find<Controller>().ship.money);
	}

	[Fact]
	public void SailingTurnsWithTiltDrawsTheHudSpeedsUpTimeAndQuits()
	{
		Controller controller = Play.Sail();
		WinFirstBattle();
		Ship ship = controller.ship;
		Assert.True(Play.Drawn("$ 100") && Play.Drawn("textureProgressArmor") && Play.Drawn("textureProgressCargo") && Play.Drawn("textureProgressCannon"));

		Vector3 heading = ship.transform.forward;
		// A tilt of -0.3 turns the ship so that the cross product of the old and new headings
		// points up. In LandscapeRight, +0.3 gives the same turn.
		Host.Tilt(0, -0.3f);
		Host.Run(2);
		Assert.True(Vector3.Cross(heading, ship.transform.forward).y > 0.3f);
		Host.Tilt(0, 0.3f);
		Host.Orient(DeviceOrientation.LandscapeRight);
		heading = ship.transform.forward;
		Host.Run(2);
		Assert.True(Vector3.Cross(heading, ship.transform.forward).y > 0.3f);
		Host.Tilt(0, 0);

		ship.transform.position = new Vector3(900, 0, -600);
		// After 10 s with nothing near, time speeds up to 4, and a hostile ship nearby drops it
		// back to 1.
		Host.Run(10);
		Assert.Equal(4, World.timeScale);
		Ship enemy = Play.Ship(0, ship.transform.position + ship.transform.right * 10, 1);
		enemy.peace = false;
		Host.Run(1);
		Assert.Equal(1, World.timeScale);

		// The tap at (480,600) opens the map, which slows time to 0.001 until sailing resumes.
		Play.Tap(480, 600);
		Host.Frame();
		Assert.NotNull(Play.Find<ControllerMap>());
		Assert.Equal(0.001f, Time.timeScale);
		Assert.True(Play.Drawn("shipIcon"));
		Play.Tap("textureSetSail");
		Host.Frame();
		Assert.NotNull(Play.Find<ControllerSail>());
		Assert.Equal(1, Time.timeScale);

		Play.Tap("textureExit");
		Assert.True(Play.Drawn("Are you sure you want to quit?"));
		Play.Tap("textureYes");
		Host.Frame();
		Assert.NotNull(Play.Find<MainMenu>());
	}

	[Fact]
	public void ABroadsideHitsAndASunkShipPaysAndThrowsItsCargo()
	{
		Controller controller = Play.Continue(s => { });
		Ship ship = controller.ship;
		Ship enemy = Play.Ship(1, ship.transform.position + ship.transform.right * 8, 1);
		Host.Run(0.5f);
		// A tap in the middle of the screen fires a broadside at the pirate on the right, and the
		// hit ends its peace.
		Assert.Contains("sound audioCannon", Play.Output(() => Play.Tap(480, 300)));
		Host.Run(2);
		Assert.True(enemy.damage > 0);
		Assert.False(enemy.peace);

		enemy.cargo = new[] { 10, 0, 0, 0, 0, 20 };
		// On sinking, each cargo kind the ship holds is thrown out as crates: 10 fish and 20
		// coffee make 30 units.
		Play.Shoot(enemy, 1e6f, ship);
		Assert.False(enemy);
		Assert.Equal(Mathf.RoundToInt(enemy.life), ship.scores);
		Assert.Equal(30, Play.All<Crate>().Sum(c => c.count));
		Assert.Equal(new[] { Good.Fish, Good.Coffee }, Play.All<Crate>().Where(c => c.count > 0).Select(c => c.good).Distinct().OrderBy(g => g));
	}

	[Fact]
	public void AHitCanDropACrateOfTen()
	{
		Controller controller = Play.Continue(s => { });
		Ship target = Play.Ship(0, controller.ship.transform.position + Vector3.right * 20, 1);
		target.cargo = new[] { 10, 10, 10, 10, 10, 10 };
		// Small hits repeat until one drops cargo, and that drop takes exactly ten units into a
		// single crate.
		for (int i = 0; i < 20 && target.GoodCount() == 60; i++) {
			Play.Shoot(target, 0.01f, null);
		}
		Assert.Equal(50, target.GoodCount());
		Assert.Equal(10, Play.All<Crate>().Single().count);
	}

	[Fact]
	public void CratesAndMedKitsNearTheShipComeAboard()
	{
		Controller controller = Play.Continue(s => { s.damage = 50; });
		Ship ship = controller.ship;
		World.Instance.ThrowCrate(ship.transform, Good.Rum, 10);
		World.Instance.ThrowMedKit(ship.transform, 30);
		// Within 6 s both pickups are collected: 10 rum, and 30 damage repaired, from 50 down to
		// 20.
		Host.Run(6);
		Assert.Equal(10, ship.cargo[(int)Good.Rum]);
		Assert.Equal(20, ship.damage, 3);
		Assert.Empty(Play.All<Crate>());
	}
}
