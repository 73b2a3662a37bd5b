// Stand-in for the Unity engine (UnityEngine.UI): Selectable, the base of interactive controls (interactable flag, target graphic, pointer state); headless, no visual transition is played.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color disabledColor { get; set; }

		public static ColorBlock defaultColorBlock
		{
			get { return new ColorBlock { normalColor = Color.white, disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) }; }
		}
	}

	public struct SpriteState
	{
		public Sprite disabledSprite { get; set; }
	}

	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }

		bool m_Interactable = true;
		ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		SpriteState m_SpriteState;
		Transition m_Transition = Transition.ColorTint;
		Graphic m_TargetGraphic;

		protected bool isPointerInside { get; set; }
		protected bool isPointerDown { get; set; }

		public bool interactable
		{
			get { return m_Interactable; }
			// Unity also clears the selection when a selected control becomes non-interactable;
			// this stub only stores the flag.
			set { m_Interactable = value; }
		}

		public ColorBlock colors
		{
			get { return m_Colors; }
			set { m_Colors = value; }
		}

		public SpriteState spriteState
		{
			get { return m_SpriteState; }
			set { m_SpriteState = value; }
		}

		public Transition transition
		{
			get { return m_Transition; }
			set { m_Transition = value; }
		}

		public Graphic targetGraphic
		{
			get { return m_TargetGraphic; }
			set { m_TargetGraphic = value; }
		}

		public Image image
		{
			get { return m_TargetGraphic as Image; }
			set { m_TargetGraphic = value; }
		}

		// Without serialized data the target graphic is the one on the same object, as when the component is added in the editor.
		protected override void Awake()
		{
			base.Awake();
			if (m_TargetGraphic == null)
				m_TargetGraphic = GetComponent<Graphic>();
		}

		protected override void OnDisable()
		{
			isPointerInside = false;
			isPointerDown = false;
			base.OnDisable();
		}

		// Interactable itself and no parent CanvasGroup blocking interaction.
		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
				return false;
			for (var t = transform; t != null; t = t.parent)
			{
				var group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled)
				{
					if (!group.interactable)
						return false;
					if (group.ignoreParentGroups)
						break;
				}
			}
			return true;
		}

		public virtual void Select()
		{
			if (EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(gameObject);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			// Unity also skips selecting when the navigation mode is None; this stub has no
			// navigation, so an interactable control is always selected when EventSystem.current
			// exists.
			if (IsInteractable() && EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			isPointerDown = true;
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			isPointerDown = false;
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			isPointerInside = true;
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			isPointerInside = false;
		}
	}
}
