// Stand-in for the Unity engine (UnityEngine.EventSystems): the event system (current one, its input module, the selected object, the UI raycast).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> s_Systems = new List<EventSystem>();

		GameObject m_CurrentSelected;

		// The first enabled event system is the current one.
		public static EventSystem current
		{
			get { return s_Systems.Count > 0 ? s_Systems[0] : null; }
			set
			{
				if (value == null || !s_Systems.Remove(value))
					return;
				s_Systems.Insert(0, value);
			}
		}

		// The first enabled input module on this object.
		public BaseInputModule currentInputModule
		{
			get
			{
				foreach (var module in GetComponents<BaseInputModule>())
					if (module.enabled)
						return module;
				return null;
			}
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (selected == m_CurrentSelected)
				return;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
			m_CurrentSelected = selected;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
		}

		// Headless: nothing is drawn, so there is no screen to cast into. The hit is the object the
		// host put under the pointer (pointerCurrentRaycast), if it is still active; a cast made for
		// a bare screen point hits what a pointer of the input module rests on there.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			var hit = eventData.pointerCurrentRaycast;
			var module = currentInputModule as PointerInputModule;
			if (hit.gameObject == null && module != null)
				hit = module.HitAt(eventData.position);
			if (hit.gameObject != null && hit.gameObject.activeInHierarchy)
				raycastResults.Add(hit);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			s_Systems.Add(this);
		}

		protected override void OnDisable()
		{
			s_Systems.Remove(this);
			base.OnDisable();
		}
	}
}
