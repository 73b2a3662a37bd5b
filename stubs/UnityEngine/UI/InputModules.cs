// Stand-in for the Unity engine (UnityEngine.EventSystems): input modules; the pointer module keeps the event data of each pointer by id.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class BaseInputModule : UIBehaviour
	{
		protected EventSystem eventSystem
		{
			get { return GetComponent<EventSystem>(); }
		}
	}

	public abstract class PointerInputModule : BaseInputModule
	{
		protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

		// Returns true when the data was created by this call.
		protected bool GetPointerData(int id, out PointerEventData data, bool create)
		{
			if (!m_PointerData.TryGetValue(id, out data) && create)
			{
				data = new PointerEventData(eventSystem) { pointerId = id };
				m_PointerData.Add(id, data);
				return true;
			}
			return false;
		}

		protected void RemovePointerData(PointerEventData data)
		{
			m_PointerData.Remove(data.pointerId);
		}

		// What a pointer of this module rests on at a screen position.
		internal RaycastResult HitAt(Vector2 position)
		{
			foreach (var data in m_PointerData.Values)
				if (data.position == position && data.pointerCurrentRaycast.gameObject != null)
					return data.pointerCurrentRaycast;
			return default(RaycastResult);
		}
	}

	public class StandaloneInputModule : PointerInputModule
	{
	}
}
