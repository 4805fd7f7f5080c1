/*
 * Exercises the port screens. Play.Continue starts a saved game after the lambda sets the starting
 * money, cargo, damage, score or position, and Play.EnterPort then docks. Entering saves a slot
 * title and reports the score. The market trades in steps of ten, bounded by hold space and money,
 * and applies trades only on Yes. The shipyard repairs in full, in part, or refuses; cannon
 * upgrades double in cost up to level 4; buying a ship carries money and cargo over, while
 * full-game ships stay locked. A saved port visit comes back intact.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PortTests
{
	/// <summary>
	/// Returns the text of the last drawn label whose rect contains the point, so a later label
	/// wins where rects overlap. Last throws if no label matches.
	/// </summary>
	static string Label(float x, float y)
	{
		return Host.Drawn.Last(d => d.kind == "label" && d.rect.Contains(new Vector2(x, y))).text;
	}

	[Fact]
	public void EnteringAPortSavesReportsTheScoreAndShowsTheTitles()
	{
		Controller controller = Play.Continue(s => s.scores = 420);
		TextMesh title = Play.All<TextMesh>().Single(t => t.text == "Tortuga");
		Host.Run(1);
		Assert.True(title.gameObject.active);
		// Clearing the slot title first proves that entering the port writes a fresh title
		// starting with the port name.
		Game.SetSlotTitle(1, null);
		string output = Play.Output(() => Play.EnterPort(controller, "Tortuga"));
		// Three seconds after entering, the floating port title is hidden, exploration has stopped
		// and the port controller has taken over.
		Host.Run(3);
		Assert.False(title.gameObject.active);
		Assert.Null(Play.Find<ExploreMission>());
		Assert.NotNull(Play.Find<ControllerPort>());
		Assert.True(Play.Drawn("Tortuga") && Play.Drawn("textureMarket") && Play.Drawn("textureShipyard"));
		Assert.StartsWith("Tortuga ", Game.GetSlotTitle(1));
		// Entering also reports the ship's score to the leaderboard, which shows up in the printed
		// output.
		Assert.Contains("reportScore 420 Leaderboard", output);

		Play.Tap("textureSetSail");
		Host.Frame();
		Assert.NotNull(Play.Find<ControllerSail>());
		Assert.NotNull(Play.Find<ExploreMission>());
	}

	[Fact]
	public void MarketTradesInTensWithinSpaceAndMoneyOnYesOnly()
	{
		Controller controller = Play.Continue(s => {
			s.money = 1000;
			s.cargo = new[] { 0, 0, 0, 0, 0, 90 };
		});
		Ship ship = controller.ship;
		Play.EnterPort(controller, "Port Royal");
		Play.Tap("textureMarket");
		Host.Frame();
		ControllerMarket market = Play.Find<ControllerMarket>();
		int fish = market.GetGoodPrice(Good.Fish, ship.transform.position);
		int coffee = market.GetGoodPrice(Good.Coffee, ship.transform.position);
		Assert.Equal("$" + fish, Label(350, 150));
		// An Up arrow is drawn only for a good whose batch of ten costs no more than the 1000 on
		// hand. With 90 of 100 space used, only one batch more fits.
		int affordable = Enumerable.Range(0, (int)Good.Last).Count(i => 10 * market.GetGoodPrice((Good)i, ship.transform.position) <= 1000);
		Assert.Equal(affordable, Host.Drawn.Count(d => d.text == "textureUp"));

		// The first Up buys ten fish. The hold reads 100/100 and money drops by ten fish prices,
		// so no further Up is offered.
		Play.Tap("textureUp");
		Assert.Equal("10", Label(100, 100));
		Assert.Equal("100/100", Label(100, 10));
		Assert.Equal((1000 - 10 * fish) + "$", Label(700, 10));
		Assert.Equal(0, Host.Drawn.Count(d => d.text == "textureUp"));
		// textureNo discards the pending trade, leaving money and cargo unchanged.
		Play.Tap("textureNo");
		Host.Frame();
		Assert.Equal(1000, ship.money);
		Assert.Equal(0, ship.cargo[0]);

		Play.Tap("textureMarket");
		Host.Frame();
		Play.Tap("textureUp");
		// Several Down arrows are drawn. The last one sells ten of the good in cargo slot 5,
		// coffee, so it is tapped by position inside its rect.
		Rect down = Host.Drawn.Last(d => d.text == "textureDown").rect;
		Play.Tap(down.x + 1, down.y + 1);
		Play.Tap("textureYes");
		// Yes commits both pending changes at once: ten fish bought and ten coffee sold.
		Assert.Equal(new[] { 10, 0, 0, 0, 0, 80 }, ship.cargo);
		Assert.Equal(1000 - 10 * fish + 10 * coffee, ship.money);
	}

	[Fact]
	public void ShipyardRepairsInFullInPartOrNotWithoutMoney()
	{
		Controller controller = Play.Continue(s => {
			s.money = 1000;
			s.damage = 50;
		});
		Ship ship = controller.ship;
		Play.EnterPort(controller, "Port Royal");
		Play.Tap("textureShipyard");
		Host.Frame();
		Play.Tap("textureRepair");
		// A repair costs 5 per damage point, so 50 damage costs $250, which the 1000 covers in
		// full.
		Assert.True(Play.Drawn("Do you want to repair the ship for $ 250?"));
		Play.Tap("textureYes");
		Assert.Equal(0, ship.damage);
		Assert.Equal(750, ship.money);
		Assert.True(Play.Drawn("Ship repaired!"));
		Play.Tap("textureYes");
		// After a full repair the Repair button is no longer drawn.
		Assert.False(Play.Drawn("textureRepair"));

		ship.damage = 80;
		ship.money = 100;
		Host.Frame();
		Play.Tap("textureRepair");
		// With 80 damage and only $100 the repair is partial: 100 / 5 = 20 points, leaving 60
		// damage and no money.
		Assert.True(Play.Drawn("You want to repair the ship in part for $ 100?"));
		Play.Tap("textureYes");
		Assert.Equal(60, ship.damage, 3);
		Assert.Equal(0, ship.money);
		Play.Tap("textureYes");
		Play.Tap("textureRepair");
		// With no money left, the shipyard refuses to repair at all.
		Assert.True(Play.Drawn("You have no money for repairs!"));
	}

	[Fact]
	public void UpgradesCostTwiceTheLastUpToFour()
	{
		Controller controller = Play.Continue(s => s.money = 5000);
		Ship ship = controller.ship;
		Play.EnterPort(controller, "Port Royal");
		Play.Tap("textureShipyard");
		Host.Frame();
		Play.Tap("textureUpgrade");
		Host.Frame();
		int[] paid = new int[5];
		// Five cannon upgrades are attempted. Host.Tap reports whether the button was there, so a
		// missing button records a payment of 0.
		for (int i = 0; i < 5; i++) {
			int money = ship.money;
			if (Host.Tap("textureCannon")) {
				Host.Frame();
			}
			paid[i] = money - ship.money;
		}
		// Costs double from 125 and stop after the fourth level. The four levels add 3.2 to the
		// base cannon damage.
		Assert.Equal(new[] { 125, 250, 500, 1000, 0 }, paid);
		Assert.Equal(4, ship.levelCannon);
		Assert.Equal(3.2f, ship.GetBallDamage() - ship.cannonDamage, 3);

		ship.money = 100;
		Host.Frame();
		// With $100, no $125 price is shown and the sail upgrade button cannot be tapped.
		Assert.False(Play.Drawn("$ 125"));
		Assert.False(Host.Tap("textureSail"));
	}

	[Fact]
	public void BuyingAShipCarriesMoneyAndCargoAndFullGameShipsStayUnpaid()
	{
		Controller controller = Play.Continue(s => {
			s.money = 30000;
			s.cargo = new[] { 0, 30, 0, 0, 0, 0 };
		});
		Play.EnterPort(controller, "Port Royal");
		Play.Tap("textureShipyard");
		Host.Frame();
		Play.Tap("textureBuy");
		Host.Frame();
		Assert.True(Play.Drawn("Sloop"));
		// The ship list starts at Sloop, and two Next taps move past Brig to Frigate.
		Play.Tap("textureNext");
		Play.Tap("textureNext");
		Assert.True(Play.Drawn("Frigate"));
		Play.Tap("textureBuy");
		Assert.True(Play.Drawn("Frigate is only available in the full game. Do you want to purchase the full version?"));
		Play.Tap("textureYes");
		Assert.True(Play.Drawn("Connecting..."));
		// Agreeing to the full-version purchase with no store event returns to the Frigate screen,
		// and the Sloop is kept.
		Host.Run(0.2f);
		Assert.True(Play.Drawn("Frigate"));
		Assert.Equal("Sloop", controller.ship.title);

		Play.Tap("texturePrev");
		Play.Tap("textureBuy");
		Assert.True(Play.Drawn("A you sure want to buy Brig for 8000$?"));
		Play.Tap("textureYes");
		Host.Frame();
		Assert.Equal("Brig", controller.ship.title);
		// Buying the Brig leaves 30000 - 8000 = 22000, keeps the 30 cargo units, and leaves
		// exactly one ship under the controller.
		Assert.Equal(22000, controller.ship.money);
		Assert.Equal(30, controller.ship.cargo[1]);
		Assert.Single(Play.All<Ship>(), s => s.controller == controller);
	}

	[Fact]
	public void ASavedGameComesBack()
	{
		Controller controller = Play.Continue(s => {
			s.money = 30000;
			s.cargo = new[] { 0, 0, 20, 0, 0, 0 };
			s.scores = 77;
		});
		Play.EnterPort(controller, "Port Royal");
		Play.Tap("textureShipyard");
		Host.Frame();
		Play.Tap("textureBuy");
		Host.Frame();
		Play.Tap("textureNext");
		Play.Tap("textureBuy");
		Play.Tap("textureYes");
		Host.Frame();
		Ship brig = controller.ship;
		brig.levelSail = 2;
		brig.levelArmor = 1;
		brig.damage = 10;
		// The Brig and the levels set directly on it must appear in the save that is read back
		// below.
		Play.Tap("textureExit");
		Vector3 place = brig.transform.position;

		// Restarting with the saved prefs and picking slot 1 by its title reloads the ship as it
		// was in port.
		Play.Menu(Play.prefs);
		Play.Tap("Play");
		Assert.StartsWith("Port Royal ", Game.GetSlotTitle(1));
		Play.Tap(Game.GetSlotTitle(1));
		Host.Run(0.2f);
		Ship ship = Play.Find<Controller>().ship;
		Assert.Equal("Brig", ship.title);
		Assert.True((ship.transform.position - place).magnitude < 0.1f);
		Assert.Equal(22000, ship.money);
		Assert.Equal(new[] { 0, 0, 20, 0, 0, 0 }, ship.cargo);
		Assert.Equal(new[] { 2, 1, 77 }, new[] { ship.levelSail, ship.levelArmor, ship.scores });
		Assert.Equal(10, ship.damage);
		// A loaded save skips the first-battle mission.
		Assert.Null(Play.Find<FirstBattleMission>());
	}
}
