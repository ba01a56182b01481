using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    const string highScoreKey = "highScore";

    int roundScore;

    /// <summary>
    /// Set once the round's score passes the saved high score; a round starts with
    /// setRoundScore(0), which clears it.
    /// </summary>
    public bool wasNewHighScore { get; private set; }

    public void setRoundScore(int score)
    {
        roundScore = score;
        if (score == 0)
            wasNewHighScore = false;
        if (score > getHighScore())
        {
            GameManager.saveSystem.SetValue(highScoreKey, score);
            wasNewHighScore = true;
        }
    }

    public int getRoundScore() => roundScore;

    public int getHighScore() => GameManager.saveSystem.GetValue(highScoreKey, 0);
}
