/*
 * Fills in the game-over screen's score readout and picks which of two label objects shows it: the
 * normal score or a new high score. Both objects are switched off before one is switched on, so
 * repeated calls never leave both visible.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOverView : MonoBehaviour
{
    [System.Serializable]
    public struct References
    {
        public Text     scoreValueLabel;
        public GameObject    scoreGameObject;
        public GameObject    highScoreGameObject;

        public GameObject    topHud;
        public TweenSlide    topHudTween;

    }
    public References refs;
    

    /// <summary>
    /// The caller decides isNewHighScore, and this method only displays it; for example,
    /// setScore(120, true) shows "120" with only the high-score object active.
    /// </summary>
    public void setScore(int score, bool isNewHighScore)
    {
        resetLabels();
        refs.scoreValueLabel.text = score.ToString();
        if (isNewHighScore)
            refs.highScoreGameObject.SetActive(true);
        else
            refs.scoreGameObject.SetActive(true);
    }

    private void resetLabels()
    {   
        refs.scoreGameObject.SetActive(false);
        refs.highScoreGameObject.SetActive(false);
    }

    private void tweenTopHud(bool visible)
    {
        var newPos = refs.topHud.transform.localPosition;

        if(!visible)
        {
            newPos.y += 300;
        }
        else
        {
            newPos.y -= 300;
        }
        
        DOTween.To(() => refs.topHud.transform.localPosition, x => refs.topHud.transform.localPosition = x, newPos, 0.75f);

    }

}
