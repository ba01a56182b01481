// Stand-in for Unity's UI package (UnityEngine.UI) and TextMeshPro (TMPro): no renderer here,
// so the console is the screen: a text set to a new value is printed as "<object name>: <text>".
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => transform as RectTransform ?? gameObject.AddComponent<RectTransform>();

        internal string Show(string old, string value)
        {
            if (value != old && gameObject.activeInHierarchy && !Host.building)
                Console.WriteLine($"{name}: {value}");
            return value;
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1f;

        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        public string text { get => m_Text; set => m_Text = Show(m_Text, value); }
    }

    public class Slider : Behaviour
    {
        /// <summary>
        /// This is a plain field: setting it neither clamps nor fires an event, whereas Unity's
        /// Slider clamps value between minValue and maxValue.
        /// </summary>
        public float value;
    }

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        [Serializable]
        public class ButtonClickedEvent
        {
            [SerializeField] List<Action> calls = new List<Action>();

            public void AddListener(Action call) => calls.Add(call);
            public void Invoke() => calls.ToList().ForEach(call => call());
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        [UnityEngine.SerializeField] string m_text = "";

        public string text { get => m_text; set => m_text = Show(m_text, value); }
    }
}
