using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Drives the game through the example's scenes, as a player and the host do.</summary>
public static class Play
{
	public static string prefs;

	/// <summary>A fresh run on a new prefs file (or the given one), showing the menu.</summary>
	public static void Menu(string prefsFile = null)
	{
		prefs = prefsFile ?? Path.GetTempFileName();
		Scenes.Setup(prefs);
		World.timeScale = 1;
		Host.LoadLevel(0);
		Host.Frame();
	}

	/// <summary>A new game in slot 1: the first battle.</summary>
	public static Controller Sail()
	{
		Menu();
		Game.Instance.slot = 1;
		Host.LoadLevel(1);
		Host.Run(0.2f);
		return Find<Controller>();
	}

	/// <summary>A game saved by the game itself after setup, then loaded again: exploring, no first battle.</summary>
	public static Controller Continue(Action<Ship> setup)
	{
		Controller controller = Sail();
		setup(controller.ship);
		controller.Save(Port("Port Royal"));
		Host.LoadLevel(1);
		Host.Run(0.2f);
		return Find<Controller>();
	}

	/// <summary>Sails into a harbour once the ship takes ports again, and shows the port screen.</summary>
	public static ControllerPort EnterPort(Controller controller, string title)
	{
		Host.Run(10.5f);
		controller.ship.transform.position = Port(title).transform.position;
		Host.Run(0.2f);
		return Find<ControllerPort>();
	}

	public static Port Port(string title)
	{
		return All<Port>().First(p => p.title == title);
	}

	public static void Tap(string name)
	{
		Assert.True(Host.Tap(name), "no button " + name);
		Host.Frame();
	}

	public static void Tap(float x, float y)
	{
		Host.Tap(x, y);
		Host.Frame();
	}

	public static bool Drawn(string text)
	{
		return Host.Drawn.Any(d => d.text == text);
	}

	public static T Find<T>() where T : UnityEngine.Object
	{
		return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
	}

	public static T[] All<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
	}

	/// <summary>A ship from the generator's prefabs, placed and left still unless it is set moving.</summary>
	public static Ship Ship(int kind, Vector3 position, int group)
	{
		Ship ship = (Ship)UnityEngine.Object.Instantiate(Find<Generator>().ships[kind], position, Quaternion.identity);
		ship.group = group;
		return ship;
	}

	/// <summary>A cannon ball that hits the target on the next frames.</summary>
	public static void Shoot(Target target, float damage, Target shooter)
	{
		CannonBall ball = (CannonBall)UnityEngine.Object.Instantiate(World.Instance.cannon.cannonBall, target.transform.position + Vector3.up, Quaternion.identity);
		ball.damage = damage;
		ball.self = shooter ? shooter.collider : null;
		Host.Run(0.1f);
	}

	/// <summary>What the game printed while the action ran.</summary>
	public static string Output(Action action)
	{
		StringWriter writer = new StringWriter();
		TextWriter old = Console.Out;
		Console.SetOut(writer);
		try {
			action();
		} finally {
			Console.SetOut(old);
		}
		return writer.ToString();
	}
}
