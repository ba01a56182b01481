// Stand-in for the IronSource ads SDK and its integration (PluginsIntegration.IronSrcIntegration):
// there is no ad network here, so showing an interstitial fails at once with "no ad available".
using System;

public class IronSourceError
{
    readonly string description;

    public IronSourceError(string description) => this.description = description;

    public override string ToString() => description;
}

public static class IronSourceEvents
{
    public static Action onInterstitialAdClosedEvent;
    public static Action<IronSourceError> onInterstitialAdShowFailedEvent;
}

namespace PluginsIntegration
{
    public class IronSrcIntegration
    {
        public enum InterstitialPlacement { OnGameOver }

        public static IronSrcIntegration instance { get; } = new IronSrcIntegration();

        public void loadInterstitial() { }

        public void showInterstitial(InterstitialPlacement placement)
        {
            var error = new IronSourceError("no interstitial ad available");
            Console.WriteLine($"ad ({placement}): {error}");
            IronSourceEvents.onInterstitialAdShowFailedEvent?.Invoke(error);
        }
    }
}
