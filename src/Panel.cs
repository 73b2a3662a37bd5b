using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public abstract class Panel : View, GestureDetector.GestureListener {
	public enum State {
		SHOWING,
		DISMISSED,
		HIDDEN,
	}
	public enum Side {
		LEFT,
		RIGHT,
		MIDDLE,
	}
	private const float MIN_APPEARANCE_TIME = 1f;

	private static Panel _activePanel;

	protected Panel _parent;
	private bool _dismissWithParent;

	public string panelName { get; set; }

	private State _state = State.DISMISSED;
	private bool _dimmedBackground;
	private CanvasGroup _canvasGroup;
	[SerializeField]
	private Animator _animator;
	private bool _canDismiss;
	private bool _isFrozen;
	private bool _ignoreGlobalBehaviour;
	private bool _isPriorityPanel;

	// Panel buttons
	public Button _closeButton;
	[SerializeField]
	protected Text     _title;


	// Callbacks
	private event System.Action<Panel> _dismissListener;
	private System.Action<Panel> _onShowListener;
	private System.Action<Panel> _hideListener;

	private GestureDetector _gestureDetector;

	private static Queue<System.Action> _panelsQueue = new Queue<System.Action>();
	
	public static event System.Action<Panel> onBeforePanelShow = delegate {};
	public static event System.Action<Panel> onPanelShow = delegate {};
	public static event System.Action<Panel> onPanelDismiss = delegate {};

	#region Show / Dismiss
	public static void EnqueueOrShowPanel(Panel panel, Panel parent, System.Action showAction) {
		if (IsShowing<Panel>() && current != parent) {
			if (panel.IsInterruptingPanel() || current.IsPriorityPanel() || !panel.CanReplace(current)) {
				_panelsQueue.Enqueue(showAction);
			} else {
				showAction.Invoke();
			}
		} else {
			showAction.Invoke();
		}
	}

	private static void ShowNextPanel(int pointerId = 0) {
		if (_panelsQueue.Count > 0) {
			UIController.instance.Invoke(_panelsQueue.Dequeue(), 0.05f);
		}
	}

	protected Panel() : base() {}

	public static Panel current {
		get { return _activePanel;}
	}

	public static bool IsShowing<T>() where T : Panel {
		return _activePanel is T && _activePanel.IsShowing();
	}

	public static void DismissCurrent(bool withParent = true) {
		if (_activePanel != null && _activePanel.IsShowing() && !_activePanel.IsPriorityPanel()) {
			_activePanel.SetDismissWithParent(withParent);
			_activePanel.Dismiss();
		}
	}

	public static void OnReloadGame() {
		_activePanel = null;
	}
	#endregion


	#region Lifecycle
	public virtual void Refresh() {
		Refresh(_object);
	}

	public virtual void Refresh(object obj) {
		Recreate(obj);
	}

	public virtual string GetPathToClosebutton() {
		return "CloseButton";
	}

	public virtual bool HideCurrencyIndicators() {
		return false;
	}

	protected virtual void Awake() {
		var container = GetContainer();
		if (container.parent != null) {
			container = container.parent as RectTransform;
		}

		FindCloseButton(container);

		if (_title == null) {
			var titleGO = transform.Find("Wrapper/Title");
			if (titleGO != null) {
				_title = titleGO.GetComponentInChildren<Text>();
			}
		}

		dismissOutside = !IsPriorityPanel();
		_gestureDetector = new GestureDetector(this);

		if (_animator == null) {
			_animator = GetComponent<Animator>();
		}
		if (_animator) {
			_canvasGroup = _animator.GetComponent<CanvasGroup>();
		}
	}

	private void FindCloseButton(Transform container) {
		if (_closeButton == null) {
			// There are three different ways the close button can be defined.
			Transform closeButtonContainer = container.Find("BackgroundWrapper/CloseButton");
			if (closeButtonContainer == null || closeButtonContainer.GetComponent<Button>() == null) {
				closeButtonContainer = container.Find("Wrapper/CloseButton");
				if (closeButtonContainer == null || closeButtonContainer.GetComponent<Button>() == null) {
					closeButtonContainer = transform.Find(GetPathToClosebutton());
				}
			}
			if (closeButtonContainer != null) {
				_closeButton = closeButtonContainer.GetComponent<Button>();
			}
		}
		if (_closeButton != null) {
			_closeButton.onClick.SetListener(OnCloseClick);
		}
	}

	public void SetDismissWithParent(bool dismiss) {
		_dismissWithParent = dismiss;
		if (_parent != null) {
			_parent.SetDismissWithParent(true);
		}
	}

	#endregion

	#region Show
	public virtual void OnBeforeShow() {}

	public Panel Show() {
		return Show(null);
	}

	public Panel Show(object obj) {
		return Show(obj, null /* no parent */, false /* don't dimm background */);
	}

	public Panel Show(object obj, Panel parent, bool dimmed = false) {
		return Show(obj, parent, true, dimmed);
	}

	public virtual Panel Show(object obj, Panel parent, bool hideParent, bool dimmed) {
		return Show(obj, parent, hideParent, UIController.canvas, dimmed);
	}

	public Panel Show(object obj, Panel parent, bool hideParent, Canvas container, bool dimmed) {
		canvas = container;
		EnqueueOrShowPanel(this, parent, () => {
			if (IsShowing()) {
				return;
			}

			_object = obj;
			_parent = parent;
			if (parent != null) {
				SetDismissWithParent(false);
			}

			if (!_ignoreGlobalBehaviour) {

				// Dismiss current active panel
				if (_activePanel != null && _activePanel != this &&  _activePanel.IsShowing() && parent == null) {
					_activePanel.SetDismissWithParent(true);
					_activePanel.Dismiss();
				}

				// This is the new active panel
				_activePanel = this;

			}

			onBeforePanelShow(this);
				
			_canDismiss = true;
			Show(obj, container.transform);
			if (UpdateSelf()) {
				StartLazyUpdate();
			}

			SetDimmedBackground(dimmed);
			AnimateAppearance(true);

			if (DismissOnCameraMove()) {
				CameraController controller = CameraController.instance;
				controller.onPositionChanged += OnCameraPositionChanged;
				controller.onZoomChanged     += OnCameraZoomChanged;
			}

			if (parent && hideParent) {
				parent.SetHidden(true);
			}

			_state = State.SHOWING;
			onPanelShow(this);

			if (_onShowListener != null) {
				_onShowListener(this);
				_onShowListener = null;
			}
		});
		return this;
	}
	#endregion

	protected override void OnEnable() {}

	protected void LockAppearance() {
		_canDismiss = false;
		Invoke(AllowDismiss, MIN_APPEARANCE_TIME);
	}

	protected void AllowDismiss() {
		_canDismiss = true;
	}

	public void Freeze(float freezeTime) {
		CancelInvoke(AllowDismiss);
		Button[] buttons = GetComponentsInChildren<Button>();
		foreach (Button b in buttons) {
			b.image.raycastTarget = false;
		}

		Invoke(Unfreeze, freezeTime);
		_isFrozen = true;
	}

	private void Unfreeze() {
		Button[] buttons = GetComponentsInChildren<Button>();
		foreach (Button b in buttons) {
			b.image.raycastTarget = true;
		}

		_isFrozen = false;
	}

	protected virtual bool DismissOnCameraMove() {
		return dismissOutside;
	}

	void OnCameraPositionChanged(Vector3 position) {
		if (CameraController.instance.state != CameraController.State.FOCUS && _canDismiss && !IsHidden()) {
			Dismiss();
		}
	}

	void OnCameraZoomChanged(float zoom) {
		if (CameraController.instance.state != CameraController.State.FOCUS && _canDismiss && !IsHidden()) {
			Dismiss();
		}
	}

	#region Behaviour
	public Panel AddDismissListener(System.Action<Panel> listener) {
		_dismissListener += listener;
		return this;
	}

	public Panel AddOnShowListener(System.Action<Panel> listener) {
		_onShowListener = listener;
		return this;
	}

	public Panel SetHideListener(System.Action<Panel> listener) {
		_hideListener = listener;
		return this;
	}

	protected virtual Panel SetDimmedBackground(bool dimmed) {
		if (_dimmedBackground != dimmed) {
			_dimmedBackground = dimmed;
			UIController.instance.SetDimmedBackground(dimmed, canvas);
		}
		return this;
	}
	#endregion

	public virtual void SetTitle(string title) {
		_title.text = title;
	}

	public virtual void SetImage(Sprite image) {
		var imageGO = transform.Find("Wrapper/Image");
		imageGO.GetComponent<Image>().sprite = image;
	}

	#region Closeable

	public void Shake() {
		if (_animator) {
			_animator.Play("UIShake");
		}
	}

	protected virtual void OnCloseClick() {
		Dismiss();
	}

	public virtual void Dismiss() {
		if (_state == State.DISMISSED) {
			return;
		}
		_state = State.DISMISSED;
		if (_dismissListener != null) {
			_dismissListener(this);
			_dismissListener = null;
		}

		if (_isFrozen) {
			CancelInvoke(Unfreeze);
			Unfreeze();
		}

		CameraController controller = CameraController.instance;
		controller.onPositionChanged -= OnCameraPositionChanged;
		controller.onZoomChanged     -= OnCameraZoomChanged;

		OnDismiss();
		onPanelDismiss(this);

		// Stop gestures
		_gestureDetector.Stop();

		_isPriorityPanel = false;

		Dispose();
		AnimateAppearance(false);
		SetDimmedBackground(false);

		if (_parent) {
			if (_dismissWithParent) {
				_parent.Dismiss();
			} else if (_parent._state != State.DISMISSED) {
				_parent.SetHidden(false);
			}
		} else {
			ShowNextPanel(/* 0 finger pointer id */);
		}

		CancelInvoke(AllowDismiss);
	}

	protected virtual void Dispose() {
		ObjectPool.Dispose(gameObject, 0.5f);
	}

	protected virtual void OnDismiss() {}

	#endregion

	public override bool IsShowing() {
		return _state != State.DISMISSED;
	}

	public bool IsVisible()
	{
		return (this._state == State.SHOWING);
	}

	public virtual Rect GetScreenFreeSpace() {
		float margin = this.GetContainer().rect.width * UIController.canvas.scaleFactor;
		return new Rect(margin, 0, Screen.width - margin, Screen.height);
	}

	protected virtual RectTransform GetContainer() {
		return transform as RectTransform;
	}

	public virtual Rect GetScreenRect() {
		return this.GetContainer().GetScreenRect();
	}

	public virtual bool HasPointer(bool canvasOnly = false) {
		UnityEngine.EventSystems.PointerEventData cursor = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
		cursor.position = Input.mousePosition;
		Rect screenRect = GetScreenRect();
		if (_canvasGroup != null && _canvasGroup.alpha < 1.0f) {
			return screenRect.Contains(cursor.position);
		}

		List<UnityEngine.EventSystems.RaycastResult> raycastResults = new List<UnityEngine.EventSystems.RaycastResult>();
		UnityEngine.EventSystems.EventSystem.current.RaycastAll(cursor, raycastResults);
		return raycastResults.Any(r => {
			if (r.gameObject != null && r.gameObject.transform is RectTransform) {
				var filter = r.gameObject.GetComponent<ICanvasRaycastFilter>();
				if (filter != null) {
					return filter.IsRaycastLocationValid(cursor.position, UIController.canvas.worldCamera);
				}
				return screenRect.Contains(r.gameObject.transform.position);
			}
			return false;
		});
	}

	public void SetHidden(bool hidden) {
		var newState = hidden ? State.HIDDEN : State.SHOWING;
		if (newState != _state && _state != State.DISMISSED) {
			AnimateAppearance(!hidden);

			if (!hidden) {
				if (_dimmedBackground) {
					UIController.instance.SetDimmedBackground(true);
				}
			}

			_state = newState;

			if (_hideListener != null) {
				_hideListener(this);
			}

			if (!hidden) {
				_activePanel = this;
			}

			// Stop gestures
			_gestureDetector.Stop();

			OnHidden(hidden);
		}
	}

	protected virtual void OnHidden(bool hidden) {
	}

	protected virtual void AnimateAppearance(bool isShowing) {
		if (_animator) {
			_animator.Play((isShowing ? "Show" : "Hide") + GetSide());
		} else {
			Debug.LogWarning("Please add an animator to the panel prefab!");
		}
	}

	public bool IsHidden() {
		return _state == State.HIDDEN;
	}

	public Side GetSide() {
		var rectTransform = transform as RectTransform;
		if (rectTransform.anchorMin.x == 0 && rectTransform.anchorMax.x < 1) {
			return Side.LEFT;
		}
		if (rectTransform.anchorMin.x > 0 && rectTransform.anchorMax.x == 1) {
			return Side.RIGHT;
		}
		return Side.MIDDLE;
	}

	public bool IsDialog() {
		return GetSide() == Side.MIDDLE;
	}

	#region Update
	void Update() {
		if (dismissOutside && _state == State.SHOWING) {
			_gestureDetector.Update();
		}
	}

	private bool CanReactToTapGesture() {
		return
			_canDismiss && !IsHidden()
#if !UNITY_EDITOR
			&& !HasPointer()
#endif
		;
	}

	public bool OnStartGesture() {
		return CanReactToTapGesture();
	}

	public bool OnTap() {
		if (CanReactToTapGesture()) {
			SoundManager.instance.PlayClick();
			Dismiss();
			return true;
		}
		return false;
	}

	public bool OnDoubleTap() {
		return false;
	}

	public bool dismissOutside {
		get; set;
	}

	public bool canDismiss {
		get {
			return _canDismiss;
		}
	}
	#endregion

	public Canvas canvas { get; protected set; }

	public bool ignoreGlobalBehaviour {
		get { return _ignoreGlobalBehaviour; }
		set {
			_ignoreGlobalBehaviour = value;
			if (_ignoreGlobalBehaviour && _activePanel == this) {
				_activePanel = null;
			}
		}
	}

	public virtual bool IsInterruptingPanel() {
		return false;
	}
		
	public virtual bool IsPriorityPanel() {
		return _isPriorityPanel;
	}

	public Panel SetPriorityPanel(bool priority) {
		_isPriorityPanel = priority;
		dismissOutside = !priority;
		return this;
	}

	public virtual bool CanReplace(Panel panel) {
		return true;
	}

	public Panel parent {
		get { return _parent; }
	}
}
