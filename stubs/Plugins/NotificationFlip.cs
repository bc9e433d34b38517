// Stand-in for the native NotificationFlip helper (device notification flip), for running the game off-engine.
public static class NotificationFlip
{
	// A device call: off-device it only keeps the last flag the game passed.
	public static bool Flipped { get; private set; }

	public static void FlipNotification(bool flip)
	{
		Flipped = flip;
	}
}
