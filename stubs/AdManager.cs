// Stand-in for the ad networks (Unity Ads and AdMob): it prints which ad would be shown and reaches no network.
using System;

public class AdManager {

	public static void showUnityAd() { Console.WriteLine("Ad: Unity Ads"); }

	public static void showAdMobAd() { Console.WriteLine("Ad: AdMob"); }
}
