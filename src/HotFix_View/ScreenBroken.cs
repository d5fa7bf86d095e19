/*
 * Post-processes the rendered image: in OnRenderImage the source goes through pass 0 of mat into a
 * same-size temporary texture, which is then copied to destination and released.
 */
using UnityEngine;

namespace HotFix_View
{
    public class ScreenBroken : MonoBehaviour
    {
        public Material mat;
        void Start()
        {

        }

        void Update()
        {

        }

        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            RenderTexture temp = RenderTexture.GetTemporary(source.width, source.height);
            mat.SetTexture("_MainTex", source);
            Graphics.Blit(source, temp, mat, 0);
            Graphics.Blit(temp, destination);
            RenderTexture.ReleaseTemporary(temp);
        }

    }
}
