/*
 * Fills an end-of-game screen with scores. Awake writes the stored high score, or "???" when no
 * GameManager instance exists, and activates one of two labels depending on whether the score
 * manager flagged a new high score. Start then writes the round score, and once the canvas has
 * appeared it calls resumeEndLock on GameManager.
 */
using UnityEngine;
using UnityEngine.UI;
using P7.CanvasFlow;

public class EndCanvas : CanvasController
{
    [System.Serializable]
    public struct References
    {
        public Text scoreLabel;
        public GameObject normalScoreLabel, newHighScoreLabel;
        public Text roundScore;
    }

    public References refs;

    protected override void Awake()
    {
        base.Awake();

        if (GameManager.instance != null)
        {
            refs.scoreLabel.text = GameManager.instance.refs.scoreManager.getHighScore().ToString();
        } else
        {
            refs.scoreLabel.text = "???";
        }

        if (isNewHighScore())
        {
            refs.newHighScoreLabel.SetActive(true);
        } else
        {
            refs.normalScoreLabel.SetActive(true);
        }
    }

    protected override void Start()
    {
        base.Start();
        refs.roundScore.text = GameManager.instance.refs.scoreManager.getRoundScore().ToString();
    }

    /// <summary>
    /// Returns false when no GameManager instance exists, so Awake can still pick a label.
    /// </summary>
    bool isNewHighScore()
    {
        if(GameManager.instance != null)
        {
            if (GameManager.instance.refs.scoreManager.wasNewHighScore)
                return true;
            else
                return false;
        } else
        {
            return false;
        }
    }
    protected override void CanvasDidAppear()
    {
        GameManager.instance.resumeEndLock();
    }
}
