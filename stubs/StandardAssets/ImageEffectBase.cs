// Stand-in for Unity Standard Assets image effects (UnityStandardAssets.ImageEffects): base for a full-screen effect, with its shader and a material made from it.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ImageEffectBase : MonoBehaviour
	{
		public Shader shader;
		Material _material;

		// Without a shader the effect cannot run and switches itself off.
		protected virtual void Start()
		{
			if (!shader)
				enabled = false;
		}

		protected Material material
		{
			get {
				if (_material == null)
					_material = new Material(shader);
				return _material;
			}
		}
	}
}
