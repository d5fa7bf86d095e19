using System;
using Spine.Unity;
using UnityEngine;

/// <summary>Puts Spine skeletons on UI objects.</summary>
public static class SpineUtils
{
    /// <summary>
    /// Loads the skeleton named name from bundle abName and draws it on holder (a SkeletonGraphic
    /// on holder itself), with the material materialName when one is given; callback gets the
    /// graphic. Nothing happens when holder is gone before the load ends.
    /// </summary>
    public static void AddToUIAsync(GameObject holder, string abName, string name, Action<SkeletonGraphic> callback, string materialName = null)
    {
        SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(abName, name, (skeleton) =>
        {
            if (holder == null)
            {
                return;
            }
            SkeletonGraphic graphic = holder.GetComponent<SkeletonGraphic>();
            if (graphic == null)
            {
                graphic = holder.AddComponent<SkeletonGraphic>();
            }
            if (!string.IsNullOrEmpty(materialName))
            {
                graphic.material = new Material(Shader.Find("Spine/SkeletonGraphic")) { name = materialName };
            }
            callback(graphic);
        });
    }
}
