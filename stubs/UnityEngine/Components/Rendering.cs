// Stand-in for UnityEngine's Camera, CanvasGroup and renderers (headless: they keep their settings; the camera maps screen to world).
using System.Linq;

namespace UnityEngine
{
    /// <summary>An orthographic camera looking down +z; screen pixels map to world units through orthographicSize (half the screen height).</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f, nearClipPlane = 0.3f;

        /// <summary>The first active camera tagged "MainCamera"; when none is tagged (the scene tables set no tags), the first active camera.</summary>
        public static Camera main
        {
            get
            {
                Camera[] cameras = FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                return cameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
            }
        }

        float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward); }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true;
    }

    public class Renderer : Component
    {
        Material instance;
        public bool enabled = true;
        public int sortingOrder;
        /// <summary>The renderer's own material, made on first use as Unity does.</summary>
        public Material material { get { return instance ?? (instance = new Material((Shader)null)); } set { instance = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component { public string text = ""; }
}
