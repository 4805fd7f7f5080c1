/*
 * Drives the main menu with taps and frames and checks what Host.Drawn records, matching items by
 * kind, text and rect. The tests cover the save-slot list and loading a slot into a sailing scene,
 * deleting a slot, and the music and effects switches surviving a restart with the same prefs.
 * They also cover the full-version purchase, which unlocks only on a store success event, the
 * store button, landscape orientation tracking and the shared App sound. Each test begins with
 * Play.Menu().
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void PlayListsTheSlotsAndChoosingOneLoadsSail()
	{
		Play.Menu();
		Game.SetSlotTitle(3, "Tortuga Dec-14");
		Play.Tap("Play");
		// Four slots are listed. The filter drops buttons with empty text and the textureNo delete
		// icon, so slot 3 shows its title and the others read Empty.
		Assert.Equal(new[] { "Empty", "Empty", "Tortuga Dec-14", "Empty", "Back" },
		             Host.Drawn.Where(d => d.kind == "button" && d.text != "" && d.text != "textureNo").Select(d => d.text));

		Play.Tap("Tortuga Dec-14");
		Assert.True(Play.Drawn("Loading..."));
		// Loading happens a frame after Loading... is drawn, so the slot, the Controller and the
		// removal of MainMenu are checked only after Host.Frame.
		Host.Frame();
		Assert.Equal(3, Game.Instance.slot);
		Assert.NotNull(Play.Find<Controller>());
		Assert.Null(Play.Find<MainMenu>());
	}

	[Fact]
	public void DeletingASavedSlot()
	{
		Play.Menu();
		Game.SetSlotData(2, "<coder/>");
		Game.SetSlotTitle(2, "Port Royal Dec-14");
		Play.Tap("Play");
		// Tapping textureNo deletes slot 2: its title resets to Empty and its data to an empty
		// string, leaving four Empty buttons.
		Play.Tap("textureNo");
		Assert.Equal("Empty", Game.GetSlotTitle(2));
		Assert.Equal("", Game.GetSlotData(2));
		Assert.Equal(4, Host.Drawn.Count(d => d.text == "Empty"));
	}

	[Fact]
	public void OptionsSwitchAndPersist()
	{
		Play.Menu();
		Play.Tap("Options");
		Assert.Equal(new[] { "ON", "ON" }, Host.Drawn.Where(d => d.text == "ON" || d.text == "OFF").Select(d => d.text));
		// The taps at (760,190) and (760,350) hit the music and effects switches. Turning music
		// off also sets the game's audio volume to 0.
		Play.Tap(760, 190);
		Assert.False(Game.Music);
		Assert.Equal(0, Game.Instance.audio.volume);
		// Output captures what the tap prints. With effects already off, the click sound is no
		// longer played.
		string clicks = Play.Output(() => Play.Tap(760, 350));
		Assert.False(Game.Effects);
		Assert.DoesNotContain("sound audioClick", clicks);
		Assert.Equal(new[] { "OFF", "OFF" }, Host.Drawn.Where(d => d.text == "ON" || d.text == "OFF").Select(d => d.text));

		// Restarting the menu with the saved prefs must bring both switches back as OFF.
		Play.Menu(Play.prefs);
		Play.Tap("Options");
		Assert.Equal(new[] { "OFF", "OFF" }, Host.Drawn.Where(d => d.text == "ON" || d.text == "OFF").Select(d => d.text));
		Play.Tap(760, 350);
		// With effects back on, leaving Options through textureExit plays the click and returns to
		// the main buttons.
		Assert.Contains("sound audioClick", Play.Output(() => Play.Tap("textureExit")));
		Assert.True(Play.Drawn("Play"));
	}

	[Fact]
	public void FullVersionStaysUnpaidUnlessTheStoreSaysPaid()
	{
		Play.Menu();
		Play.Tap("Full Version");
		Assert.True(Play.Drawn("Connecting..."));
		// After 0.2 s with no store event, the Full Version button is drawn again and the game
		// stays unpaid.
		Host.Run(0.2f);
		Assert.True(Play.Drawn("Full Version"));
		Assert.False(Game.IsFullVersion());

		Play.Tap("Full Version");
		// Only a purchase-success event for the full-version product id marks the game full, with
		// a thank-you message on the next frame.
		StoreKitManager.RaisePurchaseSuccessful("com.prilelor.wind.fullversion2", "receipt", 1);
		Host.Frame();
		Assert.True(Play.Drawn("Thank you for your purchase!!!"));
		Assert.True(Game.IsFullVersion());
	}

	[Fact]
	public void AppStoreButtonOpensItsAddress()
	{
		Play.Menu();
		Host.Frame();
		// One frame in, the tap at (80,610) hits the store button, which is seen as a printed
		// OpenURL call.
		Assert.Contains("OpenURL http://itunes.apple.com/app/", Play.Output(() => Play.Tap(80, 610)));
	}

	[Fact]
	public void ScreenFollowsTheDevicesLandscapeSide()
	{
		Play.Menu();
		Host.Orient(DeviceOrientation.LandscapeRight);
		Host.Frame();
		Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
		// FaceUp is not a landscape side, so the screen keeps the last landscape orientation.
		Host.Orient(DeviceOrientation.FaceUp);
		Host.Frame();
		Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
		Host.Orient(DeviceOrientation.LandscapeLeft);
		Host.Frame();
		Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
	}

	[Fact]
	public void SharedAppSoundFadesMusicInAndFollowsEffects()
	{
		Play.Menu();
		App app = App.sharedApp;
		Host.Run(0.1f);
		Sound sound = app.sound;
		AudioClip clip = new AudioClip { name = "theme" };
		sound.MusicEnabled = true;
		// PlayBackgroundMusic plays the clip looped and fades it in: the volume is roughly halfway
		// after 0.5 s and full by 1.5 s.
		Assert.Contains("sound theme", Play.Output(() => sound.PlayBackgroundMusic(clip)));
		AudioSource music = Play.All<AudioSource>().First(a => a.clip == clip);
		Assert.True(music.loop);
		Host.Run(0.5f);
		Assert.InRange(music.volume, 0.3f, 0.7f);
		Host.Run(1);
		Assert.True(music.volume >= 1);

		sound.EffectsEnabled = false;
		// PlayClip stays silent while effects are disabled and plays again once they are enabled.
		Assert.DoesNotContain("sound", Play.Output(() => sound.PlayClip(clip)));
		sound.EffectsEnabled = true;
		Assert.Contains("sound theme", Play.Output(() => sound.PlayClip(clip)));
	}
}
