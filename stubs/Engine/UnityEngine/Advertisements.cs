// Stand-in for the Unity Ads service of this project: records Initialize and shows nothing.
namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static bool isInitialized { get; private set; }
		public static void Initialize(string appId, bool testMode = false)
		{
			isInitialized = true;
			Host.Log("ads: Initialize " + appId);
		}
	}
}
