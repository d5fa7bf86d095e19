using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On an image drawn with text (a title, a tip): the sprite is reloaded from the locale images
/// when the locale changes; onImageLoadSuccessedDelegate runs once the new sprite is in, so the
/// screen can lay out around its new size.
/// </summary>
public class LocaleForStaticImage : MonoBehaviour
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

    /// <summary>Records the sprite the screen has just set, to reload it on the next locale change.</summary>
    public void UpdateImageName(string name)
    {
        imageName = name;
    }

    void OnLocaleChange()
    {
        if (string.IsNullOrEmpty(imageName))
        {
            return;
        }
        SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, imageName, this, (sprite) =>
        {
            Apply(GetComponent<Image>(), sprite);
            if (onImageLoadSuccessedDelegate != null)
            {
                onImageLoadSuccessedDelegate();
            }
        });
    }

    /// <summary>Puts the new sprite in, at its own size.</summary>
    protected virtual void Apply(Image image, Sprite sprite)
    {
        image.sprite = sprite;
        image.SetNativeSize();
    }
}
