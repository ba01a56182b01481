/*
 * Shows one of two sprites on the attached Image, depending on an on/off flag. Awake applies the
 * inspector value, and Toggle or SetState update the flag and the sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISpriteToggle : MonoBehaviour
{
    public Sprite offSprite;
    public Sprite onSprite;

    public bool isOn;

    private Image graphic;

    void Awake()
    {
        graphic = GetComponent<Image>();
        graphic.sprite = isOn ? onSprite : offSprite;
    }

    public void Toggle()
    {
        // The Image is fetched lazily here in case this runs before Awake.
        if (graphic == null)
            graphic = GetComponent<Image>();

        isOn = !isOn;
        graphic.sprite = isOn ? onSprite : offSprite;
    }

    public void SetState(bool state)
    {
        if (graphic == null)
            graphic = GetComponent<Image>();

        isOn = state;
        graphic.sprite = isOn ? onSprite : offSprite;
    }
}
