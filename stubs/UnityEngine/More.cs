// Stand-in for more of the Unity engine: Animator and Renderer (they only hold what is set),
// render textures and Graphics.Blit (blank: nothing is drawn), the pointer (Input.mousePosition,
// set by the host or a test), RectTransformUtility's screen-space tests for an overlay canvas,
// RequireComponent, and members the screens use on the value types, Transform, Material and the
// UI components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Plays the object's animation controller; here it only holds what it was asked.</summary>
    public partial class Animator : Behaviour
    {
    }

    /// <summary>Draws a mesh; nothing is drawn here.</summary>
    public partial class Renderer : Component
    {
    }

    public partial class Texture
    {
        public Texture()
        {
        }

        protected Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    /// <summary>A texture the camera renders into; blank.</summary>
    public partial class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth = 0) : base(width, height)
        {
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0)
        {
            return new RenderTexture(width, height, depthBuffer) { name = "TempBuffer" };
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            Object.Destroy(temp);
        }
    }

    /// <summary>Copies between textures through a material; the textures are blank, so nothing changes.</summary>
    public static partial class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
        }
    }

    public partial class Material
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public void SetTexture(string name, Texture value) => textures[name] = value;
    }

    /// <summary>The pointer. Nothing moves it by itself: the host or a test sets where it is.</summary>
    public static partial class Input
    {
        public static Vector3 mousePosition { get; set; }
    }

    /// <summary>Screen-space tests for an overlay canvas, where screen points are world points.</summary>
    public static partial class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (rect == null) return false;
            var s = rect.lossyScale;
            var size = rect.sizeDelta;
            var p = rect.position;
            float left = p.x - rect.pivot.x * size.x * s.x;
            float bottom = p.y - rect.pivot.y * size.y * s.y;
            return screenPoint.x >= left && screenPoint.x <= left + size.x * s.x
                && screenPoint.y >= bottom && screenPoint.y <= bottom + size.y * s.y;
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect == null ? 0 : rect.position.z);
            return rect != null;
        }
    }

    /// <summary>A camera; the overlay canvases here need none.</summary>
    public partial class Camera : Behaviour
    {
    }

    /// <summary>Names components the class needs on the same object.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public partial class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    public enum HorizontalWrapMode
    {
        Wrap,
    }

    public partial struct Vector4
    {
        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return x;
                    case 1: return y;
                    case 2: return z;
                    case 3: return w;
                    default: throw new IndexOutOfRangeException("Invalid Vector4 index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    case 3: w = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Vector4 index!");
                }
            }
        }
    }

    public partial class Transform
    {
        /// <summary>Turns by angle degrees about the axis (added to the local angles).</summary>
        public void Rotate(Vector3 axis, float angle)
        {
            localEulerAngles += axis.normalized * angle;
        }
    }
}

namespace UnityEngine.UI
{
    public partial class Image
    {
        /// <summary>The sprite's own width; none without a sprite.</summary>
        public float preferredWidth => sprite == null ? 0 : sprite.rect.width;
    }

    public partial class Text
    {
        public HorizontalWrapMode horizontalOverflow { get; set; }
    }

    public partial class ToggleGroup
    {
        /// <summary>The toggles of the group that are on.</summary>
        public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t.isOn).ToList();
    }
}
