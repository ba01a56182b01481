using GameEventSystem;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EventButton : MonoBehaviour
{
    [Serializable]

    public struct References
    {
        public SimpleEvent eventToSend;
    }

    public References refs;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Called from a UI button; sends whatever event is set in the inspector.
    /// </summary>
    public void onClick()
    {
        // An unset eventToSend sends the enum's default value.
        GameEventSystem.EventManager.Send(refs.eventToSend);
        
    }
}
