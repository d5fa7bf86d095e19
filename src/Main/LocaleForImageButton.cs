using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On a tab or button whose picture carries text: its image is reloaded from the locale images
/// when the locale changes, then onImageLoadSuccessedDelegate runs.
/// </summary>
public class LocaleForImageButton : MonoBehaviour
{
    public Action onImageLoadSuccessedDelegate;

    string imageName;

    void Awake()
    {
        Image image = GetComponent<Image>();
        if (image != null && image.sprite != null)
        {
            imageName = System.IO.Path.GetFileNameWithoutExtension(image.sprite.name);
        }
        LocaleManager.onLocaleChangeDelegate += OnLocaleChange;
    }

    void OnDestroy()
    {
        LocaleManager.onLocaleChangeDelegate -= OnLocaleChange;
    }

    void OnLocaleChange()
    {
        if (string.IsNullOrEmpty(imageName))
        {
            return;
        }
        SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, imageName, this, (sprite) =>
        {
            GetComponent<Image>().sprite = sprite;
            if (onImageLoadSuccessedDelegate != null)
            {
                onImageLoadSuccessedDelegate();
            }
        });
    }
}
