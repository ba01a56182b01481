using DigitalRubyShared;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    [System.Serializable]
    public struct References
    {
        public ScoreManager scoreManager;
    }

    public References refs;

    public static GameManager instance;
    public static SaveSystem saveSystem;

    public TapGestureRecognizer tapGesture;

    const string showTutorialKey = "showTutorial";

    /// <summary>
    /// Saved; true until the first city is built.
    /// </summary>
    public bool ShowTutorial
    {
        get => saveSystem.GetValue(showTutorialKey, true);
        set => saveSystem.SetValue(showTutorialKey, value);
    }

    void Awake()
    {
        instance = this;
        saveSystem = new SaveSystem();
        tapGesture = new TapGestureRecognizer();
    }

    /// <summary>
    /// Lets scaled time run again after the end screen stopped it.
    /// </summary>
    public void resumeEndLock()
    {
        Time.timeScale = 1f;
    }
}
