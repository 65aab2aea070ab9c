// Stand-in for the BetterStreamingAssets library (global static class): reads StreamingAssets on every platform; Initialize indexes them, which here has nothing to do.
public static class BetterStreamingAssets
{
	public static void Initialize()
	{
	}
}
