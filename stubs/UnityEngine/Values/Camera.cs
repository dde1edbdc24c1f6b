// Stand-in for UnityEngine (Unity 4 engine): Camera (orthographic projection over the whole screen; nothing drawn).
namespace UnityEngine
{
    /// <summary>
    /// Only two clear flags exist here; Unity also defines Depth and Nothing.
    /// </summary>
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

    public partial class Camera : Behaviour
    {
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0.0196078438f);

        float HalfWidth => orthographicSize * Screen.width / Screen.height;

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((l.x / HalfWidth + 1f) * 0.5f * Screen.width, (l.y / orthographicSize + 1f) * 0.5f * Screen.height, l.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 s = WorldToScreenPoint(p);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 p) =>
            transform.position + transform.rotation * new Vector3((p.x * 2f - 1f) * HalfWidth, (p.y * 2f - 1f) * orthographicSize, p.z);

        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z));
    }
}
