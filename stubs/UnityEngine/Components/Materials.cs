// Stand-in for the Unity engine's Shader, Material and MaterialPropertyBlock: property values kept by id (Shader.PropertyToID) so a run can read them back.
using System.Collections.Generic;

namespace UnityEngine
{
    // The values a material or property block holds; colours and vectors share one store, as in the engine.
    internal sealed class ShaderValues
    {
        internal readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        internal readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        internal readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        internal readonly Dictionary<int, Vector4[]> vectorArrays = new Dictionary<int, Vector4[]>();

        internal bool IsEmpty
        {
            get { return floats.Count + vectors.Count + textures.Count + vectorArrays.Count == 0; }
        }

        internal bool Has(int id)
        {
            return floats.ContainsKey(id) || vectors.ContainsKey(id) || textures.ContainsKey(id) || vectorArrays.ContainsKey(id);
        }

        internal void Clear()
        {
            floats.Clear();
            vectors.Clear();
            textures.Clear();
            vectorArrays.Clear();
        }

        internal void CopyFrom(ShaderValues other)
        {
            Clear();
            foreach (KeyValuePair<int, float> p in other.floats)
            {
                floats[p.Key] = p.Value;
            }
            foreach (KeyValuePair<int, Vector4> p in other.vectors)
            {
                vectors[p.Key] = p.Value;
            }
            foreach (KeyValuePair<int, Texture> p in other.textures)
            {
                textures[p.Key] = p.Value;
            }
            foreach (KeyValuePair<int, Vector4[]> p in other.vectorArrays)
            {
                vectorArrays[p.Key] = (Vector4[])p.Value.Clone();
            }
        }

        internal float GetFloat(int id)
        {
            return floats.TryGetValue(id, out float v) ? v : 0f;
        }

        internal Vector4 GetVector(int id)
        {
            return vectors.TryGetValue(id, out Vector4 v) ? v : Vector4.zero;
        }

        internal Texture GetTexture(int id)
        {
            return textures.TryGetValue(id, out Texture t) ? t : null;
        }

        internal void SetVectorArray(int id, Vector4[] values)
        {
            // The first call fixes the array size; later longer arrays are cut to it, as the engine does.
            if (vectorArrays.TryGetValue(id, out Vector4[] existing))
            {
                for (int i = 0; i < existing.Length; i++)
                {
                    existing[i] = i < values.Length ? values[i] : Vector4.zero;
                }
                return;
            }
            vectorArrays[id] = (Vector4[])values.Clone();
        }

        internal Vector4[] GetVectorArray(int id)
        {
            return vectorArrays.TryGetValue(id, out Vector4[] v) ? (Vector4[])v.Clone() : null;
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        private static readonly ShaderValues globals = new ShaderValues();

        static Shader()
        {
            Engine.OnReset += () =>
            {
                found.Clear();
                globals.Clear();
            };
        }

        private Shader(string name)
        {
            this.name = name;
        }

        // There are no shader assets: Find gives one placeholder shader per name.
        public static Shader Find(string name)
        {
            // An unknown name still gives a shader here; Unity's Find returns null when no shader
            // of that name is loaded.
            if (!found.TryGetValue(name, out Shader s) || s == null)
            {
                s = new Shader(name);
                found[name] = s;
            }
            return s;
        }

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id))
            {
                // Ids count up from 1 in the order names are first asked for, and a reset keeps
                // them; Unity's ids have other values.
                id = ids.Count + 1;
                ids[name] = id;
            }
            return id;
        }

        public static void SetGlobalFloat(string name, float value) { globals.floats[PropertyToID(name)] = value; }
        public static void SetGlobalFloat(int nameID, float value) { globals.floats[nameID] = value; }
        public static float GetGlobalFloat(string name) { return globals.GetFloat(PropertyToID(name)); }
        public static float GetGlobalFloat(int nameID) { return globals.GetFloat(nameID); }
    }

    public class Material : Object
    {
        [SerializeField] private Shader m_Shader;
        private readonly ShaderValues values = new ShaderValues();
        private readonly HashSet<string> keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = shader == null ? "" : shader.name;
        }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            name = source.name;
            values.CopyFrom(source.values);
            keywords.UnionWith(source.keywords);
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        /// <summary>
        /// True here only once a value has been set for the property; Unity answers from the
        /// shader's declared properties, set or not.
        /// </summary>
        public bool HasProperty(string name) { return values.Has(Shader.PropertyToID(name)); }
        public bool HasProperty(int nameID) { return values.Has(nameID); }

        public void SetFloat(string name, float value) { values.floats[Shader.PropertyToID(name)] = value; }
        public void SetFloat(int nameID, float value) { values.floats[nameID] = value; }
        public float GetFloat(string name) { return values.GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return values.GetFloat(nameID); }

        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public int GetInt(int nameID) { return (int)GetFloat(nameID); }

        public void SetColor(string name, Color value) { values.vectors[Shader.PropertyToID(name)] = value; }
        public void SetColor(int nameID, Color value) { values.vectors[nameID] = value; }
        public Color GetColor(string name) { return values.GetVector(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return values.GetVector(nameID); }

        public void SetVector(string name, Vector4 value) { values.vectors[Shader.PropertyToID(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { values.vectors[nameID] = value; }
        public Vector4 GetVector(string name) { return values.GetVector(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int nameID) { return values.GetVector(nameID); }

        public void SetTexture(string name, Texture value) { values.textures[Shader.PropertyToID(name)] = value; }
        public void SetTexture(int nameID, Texture value) { values.textures[nameID] = value; }
        public Texture GetTexture(string name) { return values.GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return values.GetTexture(nameID); }

        public void SetVectorArray(string name, Vector4[] values) { this.values.SetVectorArray(Shader.PropertyToID(name), values); }
        public void SetVectorArray(int nameID, Vector4[] values) { this.values.SetVectorArray(nameID, values); }
        public Vector4[] GetVectorArray(string name) { return values.GetVectorArray(Shader.PropertyToID(name)); }
        public Vector4[] GetVectorArray(int nameID) { return values.GetVectorArray(nameID); }

        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderValues values = new ShaderValues();

        public bool isEmpty
        {
            get { return values.IsEmpty; }
        }

        public void Clear() { values.Clear(); }

        public bool HasProperty(string name) { return values.Has(Shader.PropertyToID(name)); }
        public bool HasProperty(int nameID) { return values.Has(nameID); }

        public void SetFloat(string name, float value) { values.floats[Shader.PropertyToID(name)] = value; }
        public void SetFloat(int nameID, float value) { values.floats[nameID] = value; }
        public float GetFloat(string name) { return values.GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return values.GetFloat(nameID); }

        public void SetInt(string name, int value) { SetFloat(name, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }

        public void SetColor(string name, Color value) { values.vectors[Shader.PropertyToID(name)] = value; }
        public void SetColor(int nameID, Color value) { values.vectors[nameID] = value; }
        public Color GetColor(string name) { return values.GetVector(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return values.GetVector(nameID); }

        public void SetVector(string name, Vector4 value) { values.vectors[Shader.PropertyToID(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { values.vectors[nameID] = value; }
        public Vector4 GetVector(string name) { return values.GetVector(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int nameID) { return values.GetVector(nameID); }

        public void SetTexture(string name, Texture value) { values.textures[Shader.PropertyToID(name)] = value; }
        public void SetTexture(int nameID, Texture value) { values.textures[nameID] = value; }
        public Texture GetTexture(string name) { return values.GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return values.GetTexture(nameID); }
    }
}
