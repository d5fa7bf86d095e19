/*
 * Greys a button with the preloaded grey material and shows its "imgLock" child, creating that
 * child with an asynchronously loaded lock sprite on first use.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>Marks a button as locked: greyed, with a lock icon over it.</summary>
public static class BtnAddLockUtils
{
    public static void AddLock(Button btn)
    {
        Image image = btn.GetComponent<Image>();
        if (image != null)
        {
            image.material = SingletonAutoMono<LoadPreloadRes>.getInstance().Gray;
        }
        Transform lockIcon = btn.transform.Find("imgLock");
        // A button locked again reuses its existing "imgLock" child, so repeated calls never stack
        // lock icons.
        if (lockIcon == null)
        {
            GameObject go = new GameObject("imgLock");
            go.transform.SetParent(btn.transform, false);
            Image icon = go.AddComponent<Image>();
            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "icon_lock", go, (sprite) =>
            {
                icon.sprite = sprite;
                icon.SetNativeSize();
            });
            lockIcon = go.transform;
        }
        lockIcon.gameObject.SetActive(true);
    }
}
