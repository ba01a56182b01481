// Stand-in for the TapticPlugin haptics package: there is no device here, so an impact does nothing.
namespace TapticPlugin
{
    public enum ImpactFeedback { Heavy }

    public static class TapticManager
    {
        public static void Impact(ImpactFeedback feedback) { }
    }
}
