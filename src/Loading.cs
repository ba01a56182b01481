/*
 * Starts loading one scene by build index on the first frame and shows its progress on a slider
 * and a percent label, while the loading text's alpha pulses. Update launches the loading
 * coroutine once, guarded by loadScene, and keeps animating the text on every frame. The coroutine
 * polls the async operation once per frame until it reports done.
 */
using GameEventSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Loading : MonoBehaviour
{
    bool loadScene = false;
    AsyncOperation asynOperation;

    [System.Serializable]
    public struct References
    {
        public int sceneIndexToLoad;
        public Text loadingText;
        public GameObject loadingScreen;
        public Slider slider;
        public Text fillText;
    }

    public References refs = new References();

    void Update()
    {
        if (!loadScene)
        {
            loadScene = true;
            refs.loadingText.text = "Loading...";
            StartCoroutine(loadAsynchronously(refs.sceneIndexToLoad));
        }


        if (loadScene)
        {
            // PingPong on Time.time swings the alpha from 0 up to 1 and back down over two
            // seconds, keeping the text's colour channels unchanged.
            refs.loadingText.color = new Color(refs.loadingText.color.r, refs.loadingText.color.g, refs.loadingText.color.b, Mathf.PingPong(Time.time, 1));
        }
    }

    IEnumerator loadAsynchronously(int sceneIndex)
    {
        asynOperation = SceneManager.LoadSceneAsync(sceneIndex);
        
        refs.loadingScreen.SetActive(true);
        while (!asynOperation.isDone)
        {
            // Unity reports load progress only up to 0.9 before scene activation, so dividing by
            // 0.9 maps that to full; for example, 0.45 becomes 0.5 and the label reads "50%".
            float progress = Mathf.Clamp01(asynOperation.progress / 0.9f);
            refs.slider.value = progress;
            refs.fillText.text = (progress * 100) + "%";
            yield return null;
        }
    }
   
}
