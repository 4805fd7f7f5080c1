// Stand-ins for the iOS StoreKit and Game Center plug-in classes. There is no store and no sign-in
// here: a purchase always answers unpaid, on a later frame, and no player is ever authenticated.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Tests")]

// purchaseFailed is never raised here: the stand-in only cancels
#pragma warning disable 0067, 0414

public enum GameCenterLeaderboardTimeScope { Today, Week, AllTime }

public static class StoreKitManager
{
	public static event Action<string, string, int> purchaseSuccessful;
	public static event Action<string> purchaseCancelled;
	public static event Action<string> purchaseFailed;

	/// <summary>Only a test's own call raises a successful purchase.</summary>
	internal static void RaisePurchaseSuccessful(string productIdentifier, string receipt, int quantity)
	{
		if (purchaseSuccessful != null) {
			purchaseSuccessful(productIdentifier, receipt, quantity);
		}
	}

	internal static void RaisePurchaseCancelled(string error)
	{
		if (purchaseCancelled != null) {
			purchaseCancelled(error);
		}
	}

	internal static void Reset()
	{
		purchaseSuccessful = null;
		purchaseCancelled = null;
		purchaseFailed = null;
	}
}

public static class StoreKitBinding
{
	public static void purchaseProduct(string productIdentifier, int quantity)
	{
		Debug.Log("purchaseProduct " + productIdentifier + " unpaid: there is no store here");
		Engine.Later(2, () => StoreKitManager.RaisePurchaseCancelled("There is no store here"));
	}
}

public static class GameCenterBinding
{
	public static void authenticateLocalPlayer() { Debug.Log("Game Center: no sign-in here"); }
	public static bool isPlayerAuthenticated() { return false; }
	public static void reportScore(long score, string leaderboardId) { Debug.Log("reportScore " + score + " " + leaderboardId); }
	public static void reportAchievement(string achievementId, float percentComplete) { Debug.Log("reportAchievement " + achievementId + " " + percentComplete); }
	public static void showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope timeScope) { }
	public static void showAchievements() { }
}
