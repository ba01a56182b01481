using UnityEngine;

public static class SessionTracker
{
    public static string screen;
    public static string manualOrigin;
    public static string startReason = "start";
    public static int matchCount;

    /// <summary>
    /// Unscaled seconds since the start.
    /// </summary>
    public static float sessionTime => Time.realtimeSinceStartup;
}
