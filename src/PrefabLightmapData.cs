/*
 * Applies stored lightmap settings to listed renderers when the object starts. Small meshes with
 * the Palette1 material, or every listed mesh when vertex light is set, get the lightmap scale and
 * offset baked into their second UV channel. These then switch to a palette material and lose
 * their lightmap index. Other renderers get their stored lightmap index and scale/offset directly.
 * If any material was swapped, a MaterialModifier on this object or a parent reloads, so it saves
 * the new materials as originals.
 */
using UnityEngine;

[ExecuteInEditMode]
[DisallowMultipleComponent]
public class PrefabLightmapData : MonoBehaviour
{
    private const int MAX_VERT_COUNT = 225;
    private const string MODIFIED_NAME = "UV2 modified";
    private const string SHADER_NAME = "Custom/Lightmapped/Diffuse";
    /// <summary>
    /// Never assigned, so it keeps its default value; a verifier equal to it turns off the UV check
    /// in OffsetUV2.
    /// </summary>
    private static Vector2 _doNotVerify;

    [SerializeField]
    public RendererInfo[] rendererInfo;

    [SerializeField]
    private bool _useVertexLight;

    [SerializeField]
    private Material _material;

    private bool _applyOffsetToShadows;

    [System.Serializable]
    public struct RendererInfo
    {
        public Renderer renderer;
        public int lightmapIndex;
        public Vector4 lightmapScaleOffset;
        /// <summary>
        /// The expected first UV2 value, which OffsetUV2 checks before changing the mesh.
        /// </summary>
        public Vector2 verifier;
    }

    protected virtual void Start()
    {
        if (rendererInfo == null || rendererInfo.Length == 0)
            return;

        if (ApplyRendererInfo(rendererInfo))
        {
            var parent = GetComponentInParent<MaterialModifier>();
            if (parent)
            {
                parent.ReloadMeshes();
            }
        }
    }

    private bool ApplyRendererInfo(RendererInfo[] infos)
    {
        bool applied = false;

        for (int i = 0; i < infos.Length; i++)
        {
            var info = infos[i];
            if (info.renderer == null)
            {
                Debug.LogWarning(this.name + " renderer info is null");
                continue;
            }

            MeshFilter filter = info.renderer.GetComponent<MeshFilter>();
            Mesh mesh = filter.sharedMesh;

            // && binds tighter than ||, so this is (Palette1 with at most 225 vertices) or vertex
            // light. For example, a 300-vertex Palette1 mesh qualifies only when _useVertexLight
            // is set.
            bool usePaletteShader = info.renderer.sharedMaterial.name.Equals("Palette1") && mesh.vertexCount <= MAX_VERT_COUNT || _useVertexLight;

            //for static batching
            if (usePaletteShader)
            {
                // filter.mesh gives this renderer its own mesh copy, so the shared mesh asset
                // keeps its original UVs.
                mesh = filter.mesh;
                PrefabLightmapData.OffsetUV2(mesh, info.lightmapScaleOffset, info.verifier);
                filter.mesh = mesh;

                // Index -1 and identity scale/offset are used because the offset now lives in the
                // mesh UVs.
                info.renderer.lightmapIndex = -1;
                info.renderer.lightmapScaleOffset = new Vector4(1, 1, 0, 0);
                info.renderer.material = GetMaterial();
                applied = true;
            }
            else if (_applyOffsetToShadows &&
                info.renderer.sharedMaterial.name.Equals("ShadowDrop") &&
                !mesh.name.Equals(MODIFIED_NAME) &&
                Application.isPlaying)
            {
                mesh = filter.mesh;
                PrefabLightmapData.OffsetUV2(mesh, info.lightmapScaleOffset, info.verifier);
                filter.mesh = mesh;

                info.renderer.lightmapIndex = -1;
                info.renderer.lightmapScaleOffset = new Vector4(1, 1, 0, 0);
            }
            else
            {
                // Unchanged renderers use the stored lightmap slot and scale/offset directly.
                info.renderer.lightmapIndex = info.lightmapIndex;
                info.renderer.lightmapScaleOffset = info.lightmapScaleOffset;
            }
        }

        return applied;
    }

    private Material GetMaterial()
    {
        if (_material)
        {
            return _material;
        }

        // An assigned _material takes priority; otherwise the shared palette matches the lighting
        // mode.
        if (_useVertexLight)
        {
            return DynamicResources.instance.vertLightPalette;
        }
        else
        {
            return DynamicResources.instance.batchingPalette;
        }
    }

    #region tools
    public static bool OffsetUV2(Mesh mesh, Vector4 scaleOffset, Vector2 verifier)
    {
        var input = mesh.uv2;
        // The first UV2 value must equal the verifier, so a mesh whose UVs don't match is returned
        // unchanged with false.
        if (verifier != _doNotVerify)
        {
            if (input.Length == 0 || input[0] != verifier)
            {
                return false;
            }
        }

        for (int i = 0; i < input.Length; i++)
        {
            var value = input[i];
            // Each coordinate becomes uv times scale plus offset: uv (0.5, 0.5) with scaleOffset
            // (0.25, 0.25, 0.5, 0) becomes (0.625, 0.125).
            value.x = value.x * scaleOffset.x + scaleOffset.z;
            value.y = value.y * scaleOffset.y + scaleOffset.w;
            input[i] = value;
        }

        mesh.uv2 = input;

        mesh.tangents = null;
        // This name marks the mesh as rewritten, which the ShadowDrop branch in ApplyRendererInfo
        // checks.
        mesh.name = MODIFIED_NAME;

        return true;
    }
    #endregion
}
