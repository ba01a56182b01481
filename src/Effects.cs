using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public static class Effects
{
    /// <summary>
    /// Enables the image and fades its white tint in over 0.2 seconds, holds it, then fades it out
    /// over the final 0.2 seconds of the duration.
    /// </summary>
    public static IEnumerator ShowImageCoroutine(this Image image, float duration)
    {
        image.enabled = true;

        var col = new Color(1, 1, 1, 0);
        var startCol = col;
        float alpha = 0;
        var timer = 0.0f;
        var fadeDuration = 0.2f;

        while (timer < duration)
        {
            if (timer < fadeDuration)
            {
                col = Color.Lerp(startCol, new Color(1, 1, 1, 1), timer / fadeDuration);
                alpha = col.a;
            }

            // When duration is under 0.4 the two windows overlap, and this later fade-out branch
            // overrides the fade-in.
            if (timer >= duration - fadeDuration)
            {
                col = Color.Lerp(new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), (timer - (duration - fadeDuration)) / fadeDuration);
                alpha = col.a;
            }

            image.color = col;
            timer += Time.deltaTime;
            yield return null;
        }

        // The image is left enabled, with the last tint computed, which is close to transparent.
        image.color = col;

    }

}
