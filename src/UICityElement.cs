/*
 * Fills one city entry in the menu: the name, the score against a maximum, and a click that
 * activates the city and then runs the caller's callback. If a skyline image file exists, it
 * replaces the default image and scrolls horizontally every frame. The loaded texture is destroyed
 * together with the element.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UICityElement : MonoBehaviour
{
    public TMP_Text nameField;

    public RawImage image;
    public Image defaultImage;
    public TMP_Text score;
    public TMP_Text homeless;
    public GameObject[] stars;
    public float scrollSpeed = 0.5f;

    private Texture2D tex;
    
    public void Init(CityData city, System.Action onClick)
    {
        nameField.text = city.name;
        // The maximum shown is houses times 50; for example, 12 houses displays as highScore/600.
        score.text = $"{city.highScore}/{city.houses*50f}";
        GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            CityManager.Instance.SetActiveCity(city);
            onClick();
        });

        string path = BitCityManager.SkylinePath(city.name);
        if (!File.Exists(path))
            return;

        // If the file is missing, the method returns before this line, so the default image stays
        // visible and the scrolling image stays in its prior state.
        defaultImage.enabled = false;
        
        // The 2x2 size is only an initial size; LoadImage resizes the texture to the image file's
        // dimensions.
        tex = new Texture2D(2, 2);
        tex.LoadImage(File.ReadAllBytes(path));
        image.texture = tex;
        image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, tex.width);
        image.enabled = true;
    }

    private void OnDestroy()
    {
        if (tex) Destroy(tex);
    }

    private void Update()
    {
        if (image.enabled)
            image.uvRect = new Rect((Time.time * scrollSpeed / (image.texture.width * 0.001f)) % 1, 0, 1, 1);
    }
}
