// Engine stand-in (not the engine): meshes with real arrays and bounds, renderers with world
// bounds, materials that keep their values, and cameras that cast rays. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private int[] _triangles = new int[0];
        private Color[] _colors = new Color[0];
        internal MeshFilter owner;

        public Bounds bounds { get; set; }

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = (Vector3[])value.Clone(); RecalculateBounds(); }
        }

        public int[] triangles
        {
            get { return (int[])_triangles.Clone(); }
            // Indices are not checked against the vertex count here, where Unity rejects triangles
            // that reference vertices out of range.
            set { _triangles = (int[])value.Clone(); }
        }

        public Color[] colors
        {
            get { return (Color[])_colors.Clone(); }
            set
            {
                if (value.Length != 0 && value.Length != _vertices.Length)
                    Debug.LogError("Mesh.colors is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                else
                    _colors = (Color[])value.Clone();
            }
        }

        public int vertexCount { get { return _vertices.Length; } }

        public void Clear()
        {
            _vertices = new Vector3[0];
            _triangles = new int[0];
            _colors = new Color[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(_vertices[0], Vector3.zero);
            foreach (Vector3 v in _vertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>
        /// Both do nothing here, where Unity computes normals and reorders the mesh data.
        /// </summary>
        public void RecalculateNormals() { }
        public void Optimize() { }

        public void CombineMeshes(CombineInstance[] combine)
        {
            var vertices = new List<Vector3>();
            var triangles = new List<int>();
            var colors = new List<Color>();
            bool anyColors = combine.Any(c => c.mesh != null && c.mesh._colors.Length > 0);
            foreach (CombineInstance c in combine)
            {
                if (c.mesh == null) continue;
                int offset = vertices.Count;
                // Only positions, triangles and colors are combined; normals, UVs and other
                // channels are dropped, unlike Unity.
                vertices.AddRange(c.mesh._vertices.Select(v => c.transform.MultiplyPoint(v)));
                triangles.AddRange(c.mesh._triangles.Select(i => i + offset));
                if (anyColors)
                    colors.AddRange(c.mesh._colors.Length > 0 ? c.mesh._colors : Enumerable.Repeat(Color.white, c.mesh._vertices.Length));
            }
            _vertices = vertices.ToArray();
            _triangles = triangles.ToArray();
            _colors = colors.ToArray();
            RecalculateBounds();
        }

        internal Mesh Copy()
        {
            var copy = (Mesh)MemberwiseClone();
            copy.name = name + " Instance";
            copy.owner = null;
            return copy;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        /// <summary>The object's own copy of the shared mesh, made on first use.</summary>
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null) sharedMesh = new Mesh { owner = this };
                else if (sharedMesh.owner != this) sharedMesh = CopyFor(sharedMesh);
                return sharedMesh;
            }
            set
            {
                sharedMesh = value;
                if (value != null) value.owner = this;
            }
        }

        private Mesh CopyFor(Mesh shared)
        {
            Mesh copy = shared.Copy();
            copy.owner = this;
            return copy;
        }
    }

    public class Renderer : Component
    {
        internal bool disabled;

        public bool enabled { get { return !disabled; } set { disabled = !value; } }

        public Material sharedMaterial { get; set; }

        /// <summary>The renderer's own copy of the shared material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (sharedMaterial == null) sharedMaterial = new Material { owner = this };
                else if (sharedMaterial.owner != this) sharedMaterial = sharedMaterial.CopyFor(this);
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }

        /// <summary>
        /// Unity reports whether any camera sees the renderer; here it is only whether it is
        /// enabled and its object is active.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

        /// <summary>The world-space box of the object's mesh.</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter == null || filter.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
                return filter.sharedMesh.bounds.Transformed(transform.localToWorldMatrix);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        internal Renderer owner;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get; set; }

        public void SetFloat(string propertyName, float value) { _floats[propertyName] = value; }
        public float GetFloat(string propertyName) { float v; return _floats.TryGetValue(propertyName, out v) ? v : 0f; }
        public void SetColor(string propertyName, Color value) { _colors[propertyName] = value; }
        public Color GetColor(string propertyName) { Color v; return _colors.TryGetValue(propertyName, out v) ? v : Color.white; }
        /// <summary>
        /// Always true and does nothing here, where Unity activates the pass for drawing.
        /// </summary>
        public bool SetPass(int pass) { return true; }

        internal Material CopyFor(Renderer renderer)
        {
            var copy = new Material { name = name + " (Instance)", mainTexture = mainTexture, owner = renderer };
            foreach (var pair in _floats) copy._floats[pair.Key] = pair.Value;
            foreach (var pair in _colors) copy._colors[pair.Key] = pair.Value;
            return copy;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Takes the size of a PNG image; false for anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("data");
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (data.Length < 24 || !data.Take(8).SequenceEqual(signature)) return false;
            // Only the header's width and height are read; pixels are not decoded, and JPEG data,
            // which Unity also loads, gives false.
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }

        public void Compress(bool highQuality) { }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public Color backgroundColor;
        public int cullingMask = -1;

        /// <summary>The first active, enabled camera.</summary>
        public static Camera main
        {
            get
            {
                // The camera's tag is not checked here, where Unity takes the first enabled camera
                // tagged MainCamera.
                return Engine.GameObjects.Where(go => go.IsLive && go.activeInHierarchy)
                    .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        /// <summary>The ray of a perspective camera through a screen point (pixels, y from the bottom).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            // The whole screen is the viewport and the ray starts at the camera's position, where
            // Unity uses the camera's pixel rect and starts on the near clip plane.
            float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            float aspect = (float)Screen.width / Screen.height;
            float nx = 2f * position.x / Screen.width - 1f, ny = 2f * position.y / Screen.height - 1f;
            Vector3 direction = transform.rotation * new Vector3(nx * tan * aspect, ny * tan, 1f);
            return new Ray(transform.position, direction);
        }
    }

    public static class GL
    {
        public const int LINES = 1;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void MultMatrix(Matrix4x4 m) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex(Vector3 v) { }
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
        public int fontSize { get; set; }
    }

    public class Animation : Behaviour
    {
        private string _playing;

        public bool isPlaying { get { return _playing != null; } }

        /// <summary>
        /// Any name is accepted and true returned, where Unity returns false if no clip has that
        /// name.
        /// </summary>
        public bool Play(string animation) { _playing = animation; return true; }
        public void Stop() { _playing = null; }
        public bool IsPlaying(string name) { return _playing == name; }
    }

    public class GUITexture : Behaviour
    {
        public Rect pixelInset { get; set; }

        /// <summary>
        /// Only pixelInset is tested here, where Unity also places the rectangle by the object's
        /// transform.
        /// </summary>
        public bool HitTest(Vector3 screenPosition) { return pixelInset.Contains(screenPosition); }
    }
}
