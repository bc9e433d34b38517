// Stand-in for the native NotificationFlip helper (device notification flip), for running the game off-engine.
public static class NotificationFlip
{
	// Host-readable: the last flag the game passed.
	public static bool Flipped { get; private set; }

	public static void FlipNotification(bool flip)
	{
		Flipped = flip;
	}
}
