// Stand-in for the iOS plug-in bindings (Etcetera, Game Center) and the engine's image-effect bases.
// No device here: each binding prints what it would show; Game Center is available and signs in.
using UnityEngine;

public static class EtceteraBinding {
	public static void showWebPage(string url) { Debug.Log("web page " + url); }
	public static void showActivityView() { Debug.Log("activity view shown"); }
	public static void hideActivityView() { Debug.Log("activity view hidden"); }
	public static void askForReview(int launches, int hours, string title, string message, string url) {
		Debug.Log("review prompt: " + title);
	}
}

public enum GameCenterLeaderboardTimeScope { Today, Week, AllTime }

public static class GameCenterBinding {
	internal static bool signedIn;
	public static bool isGameCenterAvailable() { return true; }
	public static bool isPlayerAuthenticated() { return signedIn; }
	public static void authenticateLocalPlayer() { signedIn = true; Debug.Log("Game Center: signed in"); }
	public static void reportScore(long score, string leaderboardId) { Debug.Log("Game Center: " + leaderboardId + " " + score); }
	public static void showLeaderboardWithTimeScopeAndCategory(GameCenterLeaderboardTimeScope scope, string category) {
		Debug.Log("Game Center: leaderboard " + category + " " + scope);
	}
}

public class ImageEffectBase : MonoBehaviour { }
public class PostEffectsBase : MonoBehaviour { }
