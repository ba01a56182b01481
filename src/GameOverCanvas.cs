/*
 * Runs the game-over screen. Before the canvas appears, it tags the session tracker with the
 * end-card screen and shows the round score against the city's maximum and the city name. It
 * enables the menu button only when the saved highest level reaches the largest city index. Next,
 * Restart and Menu each set a start reason and then go through ShowAd, which shows an interstitial
 * and runs the chosen transition once that ad closes or fails to show.
 */
using UnityEngine;
using UnityEngine.UI;
using P7.CanvasFlow;
using TMPro;
using PluginsIntegration;
using System.Linq;

public class GameOverCanvas : CanvasController
{
    [System.Serializable]
    public struct References
    {
        public TMP_Text levelLabel;
        public GameObject newHighScoreLabel;
        public TMP_Text highScore, roundScore;
        public GameObject[] stars;
        public TMP_Text homelessCount;
        public GameObject menuButton;
    }

    public References refs;

	protected override void CanvasWillAppear() {
        base.CanvasWillAppear();

        SessionTracker.manualOrigin = "endCard";
        SessionTracker.screen = "endCard";

        int score = GameManager.instance.refs.scoreManager.getRoundScore();
        // The maximum is the city's house count times the best quality score; for example, 8
        // houses with a top score of 5 and a round score of 23 shows "23/40".
        refs.roundScore.text = score.ToString() + "/" + (CityManager.Instance.CurrentCity.houses * BitCityManager.instance.qualities.Max(x => x.score));
        refs.levelLabel.text = CityManager.Instance.CurrentCity.name;
        refs.menuButton.SetActive(GameManager.saveSystem.GetValue("highestLevel", 0) >= CityManager.Instance.cities.Max(x => x.index) ? true : false);
    }

	public void Next() {

        SessionTracker.startReason = "start";
        ShowAd(() => {
            CityManager.Instance.SetNextCity();
		    PerformTransitionWithIdentifier("onNextLevel");
        });
	}

	public void Restart() {
        SessionTracker.startReason = "restart";
        ShowAd(() => {
            PerformTransitionWithIdentifier("onRestart");
        });
	}

    public void Menu()
    {
        SessionTracker.startReason = "start";
        ShowAd(() => {
            PerformTransitionWithIdentifier("toMenu");
        });
    }

    public void ShowAd(System.Action callback)
    {   
        void HandleInterstitialAdClosed()
        {
            HandleInterstitialAdFinished(null);
        }
            
        // The closed and show-failed events both end here. Both handlers are unsubscribed before
        // the callback runs, so a later ad cannot repeat this transition, and then the next
        // interstitial is loaded.
        void HandleInterstitialAdFinished(IronSourceError err)
        {
            IronSourceEvents.onInterstitialAdClosedEvent -= HandleInterstitialAdClosed;
            IronSourceEvents.onInterstitialAdShowFailedEvent -= HandleInterstitialAdFinished;
            callback?.Invoke();
            IronSrcIntegration.instance.loadInterstitial();
        }

        IronSourceEvents.onInterstitialAdClosedEvent += HandleInterstitialAdClosed;
        IronSourceEvents.onInterstitialAdShowFailedEvent += HandleInterstitialAdFinished;

        SessionTracker.screen = "ad";

        IronSrcIntegration.instance.showInterstitial(IronSrcIntegration.InterstitialPlacement.OnGameOver);
    }

	protected override void CanvasDidAppear()
	{
		GameManager.instance.resumeEndLock();
	}
}
