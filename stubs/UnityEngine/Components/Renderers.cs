// Stand-in for the Unity engine's renderers (Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, TrailRenderer): materials with per-renderer instances, property blocks, trail points.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        // Instances this renderer made on `material`/`materials` access; other materials are shared.
        private readonly HashSet<Material> ownInstances = new HashSet<Material>();
        private readonly ShaderValues propertyBlock = new ShaderValues();

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isVisible
        {
            // Only the enabled flag and the object's active state are checked. Unity's isVisible
            // is true only when some camera actually renders the renderer.
            get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        private Material Instance(int index)
        {
            Material m = m_Materials[index];
            if (m == null)
            {
                return null;
            }
            if (!ownInstances.Contains(m))
            {
                m = new Material(m) { name = m.name + " (Instance)" };
                m_Materials[index] = m;
                ownInstances.Add(m);
            }
            return m;
        }

        public Material material
        {
            get { return m_Materials.Length == 0 ? null : Instance(0); }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    Instance(i);
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length == 0 ? null : m_Materials[0]; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public bool HasPropertyBlock()
        {
            return !propertyBlock.IsEmpty;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                propertyBlock.Clear();
                return;
            }
            propertyBlock.CopyFrom(properties.values);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.values.CopyFrom(propertyBlock);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Mesh m_Mesh;
        [SerializeField] private Transform[] m_Bones = new Transform[0];
        [SerializeField] private Transform m_RootBone;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        public Transform[] bones
        {
            get { return (Transform[])m_Bones.Clone(); }
            set { m_Bones = value == null ? new Transform[0] : (Transform[])value.Clone(); }
        }

        public Transform rootBone
        {
            get { return m_RootBone; }
            set { m_RootBone = value; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_FlipX;
        [SerializeField] private bool m_FlipY;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public bool flipX
        {
            get { return m_FlipX; }
            set { m_FlipX = value; }
        }

        public bool flipY
        {
            get { return m_FlipY; }
            set { m_FlipY = value; }
        }
    }

    // Keeps the points a trail would draw: while emitting, the object's position each frame it has
    // moved at least minVertexDistance; points older than `time` seconds fade out.
    public sealed class TrailRenderer : Renderer, IComponentTicked
    {
        [SerializeField] private float m_Time = 5f;
        [SerializeField] private float m_MinVertexDistance = 0.1f;
        [SerializeField] private bool m_Emitting = true;
        [SerializeField] private Color m_StartColor = Color.white;
        [SerializeField] private Color m_EndColor = Color.white;
        private readonly List<Vector3> points = new List<Vector3>();
        private readonly List<float> pointTimes = new List<float>();

        public TrailRenderer()
        {
            ComponentTicker.Register(this);
        }

        public float time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        public float minVertexDistance
        {
            get { return m_MinVertexDistance; }
            set { m_MinVertexDistance = value; }
        }

        public bool emitting
        {
            get { return m_Emitting; }
            set { m_Emitting = value; }
        }

        public Color startColor
        {
            get { return m_StartColor; }
            set { m_StartColor = value; }
        }

        public Color endColor
        {
            get { return m_EndColor; }
            set { m_EndColor = value; }
        }

        public int positionCount
        {
            get { return points.Count; }
        }

        public Vector3 GetPosition(int index)
        {
            return points[index];
        }

        public void AddPosition(Vector3 position)
        {
            points.Add(position);
            pointTimes.Add(Time.time);
        }

        public void Clear()
        {
            points.Clear();
            pointTimes.Clear();
        }

        void IComponentTicked.Tick()
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                return;
            }
            while (pointTimes.Count > 0 && Time.time - pointTimes[0] > m_Time)
            {
                points.RemoveAt(0);
                pointTimes.RemoveAt(0);
            }
            Vector3 head = transform.position;
            if (m_Emitting && (points.Count == 0 || Vector3.Distance(points[points.Count - 1], head) >= m_MinVertexDistance))
            {
                AddPosition(head);
            }
        }
    }
}
