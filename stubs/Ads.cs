// Stand-ins for Unity Ads (UnityEngine.Advertisements) and the Chartboost SDK, which can't be had here: each prints
// the ad that the service would show or cache.
using System;

namespace UnityEngine.Advertisements
{
	public static class Advertisement { public static void Show() { Console.WriteLine("[ad] Unity Ads video"); } }
}

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation();
		public override string ToString() { return "Default"; }
	}

	public static class Chartboost
	{
		public static void showInterstitial(CBLocation location) { Console.WriteLine("[ad] Chartboost shows an interstitial at " + location); }
		public static void cacheInterstitial(CBLocation location) { Console.WriteLine("[ad] Chartboost caches an interstitial at " + location); }
	}
}
