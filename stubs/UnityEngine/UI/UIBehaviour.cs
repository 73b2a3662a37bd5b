// Stand-in for the Unity engine (UnityEngine.EventSystems): UIBehaviour, the base of the UI components, with the engine messages as overridable methods.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() {}
		protected virtual void OnEnable() {}
		protected virtual void Start() {}
		protected virtual void OnDisable() {}
		protected virtual void OnDestroy() {}
		protected virtual void OnRectTransformDimensionsChange() {}

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}
}
