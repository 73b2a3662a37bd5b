/*
 * Highlights an object by changing the materials of its child renderers, either to a white outline
 * or to a red tint, and can put the original shared materials back afterwards. ReloadMeshes
 * collects every child renderer, including inactive ones, and saves each one's shared material
 * into a second array at the same index. RestoreMaterials depends on those two arrays lining up
 * index by index. Only renderers whose shader name contains Diffuse, VertexLit or Unlit are
 * recolored. RefreshMeshes turns any highlight off before rescanning, so the saved materials are
 * the originals and not the highlighted copies.
 */
using System;
using System.Linq;
using UnityEngine;

public class MaterialModifier : MonoBehaviour
{
    private Renderer[] _meshes = new Renderer[0];
    /// <summary>
    /// Parallel to _meshes: entry i is the shared material renderer i had when ReloadMeshes last
    /// ran.
    /// </summary>
    private Material[] _sharedMaterials;

    public void RefreshMeshes()
    {
        if (this.gameObject.IsDestroyed())
        {
            return;
        }

        SetOutlineEnabled(false);
        ReloadMeshes();
    }

    public void ReloadMeshes()
    {
        _meshes = GetComponentsInChildren<Renderer>(true);
        RefreshMaterials();
    }

    void RefreshMaterials()
    {
        if (_meshes != null && !gameObject.IsDestroyed())
        {
            _sharedMaterials = _meshes.Select(m => m.sharedMaterial).ToArray();
        }
    }

    public void SetOutlineEnabled(bool enabled)
    {
        if (enabled)
        {
            ForEachSupportedRenderer(r =>
            {
                // Reading r.material makes a per-renderer material copy, so the shared asset is
                // left unchanged and can be restored later.
                r.material.shader = DynamicResources.instance.outlineShader;
                r.material.SetColor("_OutlineColor", Color.white);
                r.material.SetColor("_Color", new Color(0.15f, 0.15f, 0.15f));
            });
        }
        else
        {
            RestoreMaterials();
        }
    }

    public void SetErrorTintEnabled(bool enabled)
    {
        if (enabled)
        {
            ForEachSupportedRenderer(m =>
            {
                m.material.shader = DynamicResources.instance.colorDiffuseShader;
                m.material.SetColor("_Color", Color.red);
            });
        }
        else
        {
            RestoreMaterials();
        }
    }

    void ForEachSupportedRenderer(Action<Renderer> action)
    {
        _meshes.ForEach(m =>
        {
            if (!m.IsDestroyed() && m.sharedMaterial != null)
            {
                var shaderName = m.sharedMaterial.shader.name;
                // Renderers whose shaders match none of these three names are never modified.
                if (shaderName.Contains("Diffuse") || shaderName.Contains("VertexLit") || shaderName.Contains("Unlit"))
                {
                    action(m);
                }
            }
        });
    }

    void RestoreMaterials()
    {
        for (int i = 0; i < _meshes.Length; i++)
        {
            if (!_meshes[i].IsDestroyed())
            {
                // Assigning the saved shared material replaces the highlighted copy.
                _meshes[i].material = _sharedMaterials[i];
            }
        }
    }
}
