// Stand-in for the Unity engine (UnityEngine): renderers, materials, shaders, textures (real pixel buffers, PNG encoding), meshes, lights. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, BGRA32 = 14 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, DefaultHDR = 9 }
	public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }
	public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
	public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

	[Flags]
	public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();

		/// <summary>
		/// Always true in this stub, whatever the shader, unlike Unity, which reports false when
		/// the shader cannot run on the current graphics device.
		/// </summary>
		public bool isSupported { get { return true; } }
		public int renderQueue { get; set; } = 2000;
		public static int globalMaximumLOD { get; set; } = int.MaxValue;

		// One shader object per name, made on first request.
		public static Shader Find(string name)
		{
			if (name == null) return null;
			lock (s_Shaders)
			{
				Shader s;
				// Any non-null name yields a shader in this stub. A name is never refused, unlike
				// Unity's Shader.Find, which returns null when no shader of that name exists.
				if (!s_Shaders.TryGetValue(name, out s) || !IsAlive(s)) s_Shaders[name] = s = new Shader { name = name };
				return s;
			}
		}

		public static int PropertyToID(string name)
		{
			lock (s_PropertyIds)
			{
				int id;
				if (!s_PropertyIds.TryGetValue(name ?? "", out id)) s_PropertyIds[name ?? ""] = id = s_PropertyIds.Count + 1;
				return id;
			}
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
		readonly Dictionary<string, string> m_Tags = new Dictionary<string, string>();
		readonly HashSet<string> m_Keywords = new HashSet<string>();

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = -1;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public string[] shaderKeywords { get { return new List<string>(m_Keywords).ToArray(); } set { m_Keywords.Clear(); if (value != null) m_Keywords.UnionWith(value); } }

		T Get<T>(string name, T fallback)
		{
			object v;
			return name != null && m_Props.TryGetValue(name, out v) && v is T t ? t : fallback;
		}

		public bool HasProperty(string name) { return name != null && m_Props.ContainsKey(name); }
		public void SetColor(string name, Color value) { m_Props[name] = value; }
		public Color GetColor(string name) { return Get(name, name == "_Color" ? Color.white : Color.clear); }
		public void SetFloat(string name, float value) { m_Props[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetInt(string name, int value) { m_Props[name] = (float)value; }
		public int GetInt(string name) { return (int)Get(name, 0f); }
		public void SetVector(string name, Vector4 value) { m_Props[name] = value; }
		public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
		public void SetTexture(string name, Texture value) { m_Props[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetOverrideTag(string tag, string val) { m_Tags[tag] = val; }

		/// <summary>
		/// searchFallbacks is ignored, and only tags set through SetOverrideTag are read. Unity's
		/// GetTag also reads the tags declared by the material's shader, and with searchFallbacks
		/// set, those of its fallback shaders.
		/// </summary>
		public string GetTag(string tag, bool searchFallbacks, string defaultValue = "")
		{
			string v;
			return m_Tags.TryGetValue(tag, out v) ? v : defaultValue;
		}

		public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
		public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			foreach (KeyValuePair<string, object> p in mat.m_Props) m_Props[p.Key] = p.Value;
			foreach (KeyValuePair<string, string> p in mat.m_Tags) m_Tags[p.Key] = p.Value;
			m_Keywords.UnionWith(mat.m_Keywords);
		}

		public void Lerp(Material start, Material end, float t)
		{
			foreach (KeyValuePair<string, object> p in start.m_Props)
			{
				object e;
				if (!end.m_Props.TryGetValue(p.Key, out e)) continue;
				if (p.Value is float f && e is float g) m_Props[p.Key] = Mathf.Lerp(f, g, t);
				else if (p.Value is Color c && e is Color d) m_Props[p.Key] = Color.Lerp(c, d, t);
			}
		}
	}

	public class Texture : Object
	{
		internal int m_Width, m_Height;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
		public Vector2 texelSize { get { return new Vector2(m_Width > 0 ? 1f / m_Width : 0f, m_Height > 0 ? 1f / m_Height : 0f); } }
	}

	public sealed class Texture2D : Texture
	{
		internal Color[] m_Pixels;
		static Texture2D s_White, s_Black;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			m_Width = Math.Max(0, width);
			m_Height = Math.Max(0, height);
			this.format = format;
			mipmapCount = mipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
			m_Pixels = new Color[m_Width * m_Height];
			Color init = new Color(0.8039216f, 0.8039216f, 0.8039216f, 0.8039216f);
			for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = init;
		}

		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; }
		public override int width { get { return m_Width; } set { throw new NotSupportedException("Texture2D width cannot be set; use Resize"); } }
		public override int height { get { return m_Height; } set { throw new NotSupportedException("Texture2D height cannot be set; use Resize"); } }

		public static Texture2D whiteTexture { get { return s_White ?? (s_White = Solid(Color.white)); } }
		public static Texture2D blackTexture { get { return s_Black ?? (s_Black = Solid(new Color(0f, 0f, 0f, 0f))); } }

		static Texture2D Solid(Color c)
		{
			Texture2D t = new Texture2D(4, 4, TextureFormat.RGBA32, false);
			for (int i = 0; i < t.m_Pixels.Length; i++) t.m_Pixels[i] = c;
			return t;
		}

		public Color GetPixel(int x, int y)
		{
			if (m_Pixels.Length == 0) return Color.clear;
			return m_Pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)];
		}

		int Wrap(int v, int size)
		{
			if (wrapMode == TextureWrapMode.Clamp) return Mathf.Clamp(v, 0, size - 1);
			v %= size;
			return v < 0 ? v + size : v;
		}

		public Color GetPixelBilinear(float u, float v)
		{
			if (m_Pixels.Length == 0) return Color.clear;
			float x = u * m_Width - 0.5f, y = v * m_Height - 0.5f;
			int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
			float fx = x - x0, fy = y - y0;
			Color a = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
			Color b = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.LerpUnclamped(a, b, fy);
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
			m_Pixels[y * m_Width + x] = color;
		}

		public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] r = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
			return r;
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, m_Pixels, colors.Length);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
		}

		public Color32[] GetPixels32()
		{
			Color32[] r = new Color32[m_Pixels.Length];
			for (int i = 0; i < r.Length; i++) r[i] = m_Pixels[i];
			return r;
		}

		public void SetPixels32(Color32[] colors)
		{
			for (int i = 0; i < m_Pixels.Length && i < colors.Length; i++) m_Pixels[i] = colors[i];
		}

		/// <summary>
		/// Apply does nothing in this stub, whereas Unity uploads the CPU pixel copy to the GPU
		/// here. Since nothing is drawn, SetPixel changes are already all there is.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		public bool Resize(int width, int height)
		{
			m_Width = width;
			m_Height = height;
			m_Pixels = new Color[width * height];
			return true;
		}

		// Copies from RenderTexture.active (or the screen, which holds nothing headless) into this texture.
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			RenderTexture rt = RenderTexture.active;
			int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
			for (int j = 0; j < h; j++)
				for (int i = 0; i < w; i++)
				{
					Color c = rt != null ? rt.Read(sx + i, sy + j) : Color.black;
					SetPixel(destX + i, destY + j, c);
				}
		}

		// PNG, 8-bit RGBA, rows stored top first.
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = m_Height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < m_Width; x++)
				{
					Color32 c = m_Pixels[y * m_Width + x];
					raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			BigEndian(ihdr, 0, (uint)m_Width);
			BigEndian(ihdr, 4, (uint)m_Height);
			ihdr[8] = 8;
			ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			BigEndian(head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFFu;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			byte[] tail = new byte[4];
			BigEndian(tail, 0, ~crc);
			s.Write(tail, 0, 4);
		}
	}

	// Holds a pixel buffer; a camera rendering into it clears it to the camera's background colour.
	public class RenderTexture : Texture
	{
		static readonly List<RenderTexture> s_Pool = new List<RenderTexture>();
		Color[] m_Buffer;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_Width = width;
			m_Height = height;
			this.depth = depth;
			this.format = format;
		}

		public static RenderTexture active { get; set; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public int antiAliasing { get; set; } = 1;
		public bool IsCreated() { return m_Buffer != null; }

		public bool Create()
		{
			if (m_Buffer == null || m_Buffer.Length != m_Width * m_Height) m_Buffer = new Color[Math.Max(0, m_Width * m_Height)];
			return true;
		}

		public void Release() { m_Buffer = null; }

		internal void Fill(Color c)
		{
			Create();
			for (int i = 0; i < m_Buffer.Length; i++) m_Buffer[i] = c;
		}

		internal void Write(int x, int y, Color c)
		{
			if (m_Buffer != null && x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Buffer[y * m_Width + x] = c;
		}

		internal Color Read(int x, int y)
		{
			if (m_Buffer == null || x < 0 || y < 0 || x >= m_Width || y >= m_Height) return Color.clear;
			return m_Buffer[y * m_Width + x];
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default, int antiAliasing = 1)
		{
			lock (s_Pool)
			{
				for (int i = 0; i < s_Pool.Count; i++)
				{
					RenderTexture t = s_Pool[i];
					if (t.m_Width != width || t.m_Height != height || t.depth != depthBuffer || t.format != format || t.antiAliasing != antiAliasing) continue;
					s_Pool.RemoveAt(i);
					return t;
				}
			}
			RenderTexture rt = new RenderTexture(width, height, depthBuffer, format) { antiAliasing = antiAliasing };
			rt.Create();
			return rt;
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (temp == null) return;
			lock (s_Pool) if (!s_Pool.Contains(temp)) s_Pool.Add(temp);
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Vector4 border { get; private set; }
		/// <summary>
		/// Fixed to false in this stub, unlike Unity, where it is true for a sprite packed into an
		/// atlas.
		/// </summary>
		public bool packed { get { return false; } }

		public Bounds bounds
		{
			get
			{
				Vector2 size = rect.size / pixelsPerUnit;
				Vector2 centre = (rect.size * 0.5f - pivot) / pixelsPerUnit;
				return new Bounds(centre, new Vector3(size.x, size.y, 0f));
			}
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

		// pivot is given normalised (0..1 of the rect), stored in pixels like Unity's Sprite.pivot.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			if (texture == null) return null;
			return new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f, name = texture.name };
		}
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector4[] m_Tangents = new Vector4[0];
		Vector2[] m_Uv = new Vector2[0];
		Vector2[] m_Uv2 = new Vector2[0];
		Color[] m_Colors = new Color[0];
		int[] m_Triangles = new int[0];

		public Mesh() { }

		internal Mesh(Mesh src)
		{
			name = src.name;
			m_Vertices = (Vector3[])src.m_Vertices.Clone();
			m_Normals = (Vector3[])src.m_Normals.Clone();
			m_Tangents = (Vector4[])src.m_Tangents.Clone();
			m_Uv = (Vector2[])src.m_Uv.Clone();
			m_Uv2 = (Vector2[])src.m_Uv2.Clone();
			m_Colors = (Color[])src.m_Colors.Clone();
			m_Triangles = (int[])src.m_Triangles.Clone();
			bounds = src.bounds;
		}

		static T[] Copy<T>(T[] a) { return a != null ? (T[])a.Clone() : new T[0]; }

		public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); RecalculateBounds(); } }
		public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
		public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
		public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }
		public Vector2[] uv2 { get { return Copy(m_Uv2); } set { m_Uv2 = Copy(value); } }
		public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
		public int[] triangles { get { return Copy(m_Triangles); } set { m_Triangles = Copy(value); } }
		public int vertexCount { get { return m_Vertices.Length; } }
		/// <summary>
		/// Always 1 in this stub, and the setter ignores its value. The submesh arguments of
		/// GetTriangles and SetTriangles are ignored too, so every submesh shares one triangle
		/// list, unlike Unity, which keeps a separate index list per submesh.
		/// </summary>
		public int subMeshCount { get { return 1; } set { } }
		public bool isReadable { get { return true; } }
		public Bounds bounds { get; set; }

		public void GetVertices(List<Vector3> vertices) { vertices.Clear(); vertices.AddRange(m_Vertices); }
		public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
		public void GetTriangles(List<int> triangles, int submesh) { triangles.Clear(); triangles.AddRange(m_Triangles); }
		public int[] GetTriangles(int submesh) { return triangles; }
		public void SetTriangles(int[] triangles, int submesh) { this.triangles = triangles; }
		public void SetTriangles(List<int> triangles, int submesh) { this.triangles = triangles.ToArray(); }
		public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); else if (channel == 1) uv2 = uvs.ToArray(); }
		public void SetColors(List<Color> inColors) { colors = inColors.ToArray(); }
		public void SetNormals(List<Vector3> inNormals) { normals = inNormals.ToArray(); }
		public void MarkDynamic() { }
		/// <summary>
		/// markNoLongerReadable is ignored in this stub, so isReadable stays true. In Unity,
		/// passing true frees the CPU copy, after which the mesh data can no longer be read.
		/// </summary>
		public void UploadMeshData(bool markNoLongerReadable) { }

		public void Clear() { Clear(true); }

		public void Clear(bool keepVertexLayout)
		{
			m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0];
			m_Uv = new Vector2[0]; m_Uv2 = new Vector2[0]; m_Colors = new Color[0]; m_Triangles = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
			Vector3 lo = m_Vertices[0], hi = m_Vertices[0];
			foreach (Vector3 v in m_Vertices) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
			Bounds b = new Bounds();
			b.SetMinMax(lo, hi);
			bounds = b;
		}

		// Area-weighted face normals summed per vertex.
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
			{
				int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
				Vector3 f = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
				n[a] += f; n[b] += f; n[c] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_Normals = n;
		}

		/// <summary>
		/// Gives every vertex the same tangent (1, 0, 0, 1) in this stub, unlike Unity, which
		/// derives tangents from the mesh's normals and UVs.
		/// </summary>
		public void RecalculateTangents()
		{
			Vector4[] t = new Vector4[m_Vertices.Length];
			for (int i = 0; i < t.Length; i++) t[i] = new Vector4(1f, 0f, 0f, 1f);
			m_Tangents = t;
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;
		bool m_Owned;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Owned = false; } }

		// Like Unity: the first read gives this filter its own copy of the shared mesh.
		public Mesh mesh
		{
			get
			{
				if (m_Mesh != null && !m_Owned)
				{
					m_Mesh = new Mesh(m_Mesh) { name = m_Mesh.name + " Instance" };
					m_Owned = true;
				}
				else if (m_Mesh == null)
				{
					m_Mesh = new Mesh();
					m_Owned = true;
				}
				return m_Mesh;
			}
			set { m_Mesh = value; m_Owned = true; }
		}
	}

	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material[] m_Materials = new Material[0];
		bool m_Owned;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool receiveShadows { get; set; } = true;
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
		public int lightmapIndex { get; set; } = -1;
		public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get { return SortingLayer.IDToName(sortingLayerID); } set { sortingLayerID = SortingLayer.NameToID(value); } }
		public int sortingOrder { get; set; }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; m_Owned = false; }
		}

		public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_Owned = false; } }

		// Like Unity: reading material(s) gives this renderer its own copies.
		public Material material
		{
			get { Own(); return sharedMaterial; }
			set { sharedMaterial = value; m_Owned = true; }
		}

		public Material[] materials
		{
			get { Own(); return sharedMaterials; }
			set { sharedMaterials = value; m_Owned = true; }
		}

		void Own()
		{
			if (m_Owned) return;
			for (int i = 0; i < m_Materials.Length; i++)
				if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
			m_Owned = true;
		}

		public Bounds bounds { get { return ComputeBounds(); } }

		internal virtual Bounds ComputeBounds()
		{
			MeshFilter f = GetComponent<MeshFilter>();
			if (f != null && f.sharedMesh != null) return Collider.WorldBounds(transform.localToWorldMatrix, f.sharedMesh.bounds.center, f.sharedMesh.bounds.size);
			return new Bounds(transform.position, Vector3.zero);
		}

		// Seen when enabled on an active object and inside the view of an enabled camera.
		public bool isVisible
		{
			get
			{
				if (!m_Enabled || gameObject == null || !gameObject.activeInHierarchy) return false;
				Vector3 c = bounds.center;
				// Only the bounds centre is tested against each camera's viewport. A renderer
				// whose centre is off screen but whose edge is in view reads false here. Unity
				// instead reports whether the renderer was drawn by any camera, including for
				// shadows.
				foreach (Camera cam in Camera.allCameras)
				{
					Vector3 v = cam.WorldToViewportPoint(c);
					if (v.z > 0f && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f) return true;
				}
				return false;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public bool updateWhenOffscreen { get; set; }

		internal override Bounds ComputeBounds()
		{
			if (sharedMesh != null) return Collider.WorldBounds(transform.localToWorldMatrix, sharedMesh.bounds.center, sharedMesh.bounds.size);
			return base.ComputeBounds();
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }

		internal override Bounds ComputeBounds()
		{
			if (sprite != null) return Collider.WorldBounds(transform.localToWorldMatrix, sprite.bounds.center, sprite.bounds.size);
			return base.ComputeBounds();
		}
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[2];

		public int positionCount
		{
			get { return m_Positions.Length; }
			set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
		}

		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public float widthMultiplier { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public bool useWorldSpace { get; set; } = true;
		public bool loop { get; set; }

		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
		public Vector3 GetPosition(int index) { return m_Positions[index]; }

		public void SetPositions(Vector3[] positions)
		{
			for (int i = 0; i < positions.Length && i < m_Positions.Length; i++) m_Positions[i] = positions[i];
		}

		public int GetPositions(Vector3[] positions)
		{
			int n = Math.Min(positions.Length, m_Positions.Length);
			Array.Copy(m_Positions, positions, n);
			return n;
		}
	}

	public sealed class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public bool emitting { get; set; } = true;
		public void Clear() { }
	}

	public sealed class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public float spotAngle { get; set; } = 30f;
		public LightShadows shadows { get; set; }
		public float shadowStrength { get; set; } = 1f;
		public int cullingMask { get; set; } = -1;
	}

	public class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { Copy(source, dest); }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { Copy(source, dest); }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { Copy(source, dest); }

		// Copies pixels where both ends hold them (no shader runs).
		static void Copy(Texture source, RenderTexture dest)
		{
			if (dest == null) return;
			dest.Create();
			Texture2D t2 = source as Texture2D;
			RenderTexture rt = source as RenderTexture;
			for (int y = 0; y < dest.height; y++)
				for (int x = 0; x < dest.width; x++)
				{
					float u = (x + 0.5f) / dest.width, v = (y + 0.5f) / dest.height;
					Color c = t2 != null ? t2.GetPixelBilinear(u, v) : rt != null ? rt.Read((int)(u * rt.width), (int)(v * rt.height)) : Color.clear;
					dest.Write(x, y, c);
				}
		}
	}

	public sealed class QualitySettings : Object
	{
		public static int vSyncCount { get; set; } = 1;
		public static int antiAliasing { get; set; }
		public static int pixelLightCount { get; set; } = 4;
		public static float shadowDistance { get; set; } = 150f;
		public static string[] names { get { return new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" }; } }
		static int s_Level = 3;
		public static int GetQualityLevel() { return s_Level; }
		/// <summary>
		/// In this stub, the levels are a fixed list of six and the index is clamped to 0..5. Unity
		/// takes the levels from the project's quality settings.
		/// </summary>
		public static void SetQualityLevel(int index) { s_Level = Mathf.Clamp(index, 0, 5); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { SetQualityLevel(index); }
	}
}

namespace UnityEngine.Rendering
{
	public enum GraphicsDeviceType
	{
		OpenGL2 = 0, Direct3D9 = 1, Direct3D11 = 2, Null = 4, OpenGLES2 = 8, OpenGLES3 = 11, Metal = 16, OpenGLCore = 17, Direct3D12 = 18, Vulkan = 21
	}

	public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
