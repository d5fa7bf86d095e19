using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On a tab or button whose picture carries text: its image is reloaded from the locale images
/// when the locale changes, then onImageLoadSuccessedDelegate runs. The button keeps its size.
/// </summary>
public class LocaleForImageButton : LocaleForStaticImage
{
    protected override void Apply(Image image, Sprite sprite)
    {
        image.sprite = sprite;
    }
}
