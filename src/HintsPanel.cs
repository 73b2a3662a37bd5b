/*
 * Hosts a HintsView content view in a panel that interrupts and takes priority. Callers chain
 * setters to attach the view and set header, title and hint texts, then show the panel.
 * ApplyObject shows the content view; a bool argument chooses whether to animate, and any other
 * argument animates. When animating, the canvas groups start transparent and the claim button
 * appears after 2.5 seconds. Dismissing notifies the view, and disabling the panel passes the view
 * to ObjectPool.Dispose and clears it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintsPanel : Panel
{
	protected Text _header;

	protected Transform _container;

	private bool _animate;

	private HintsView _contentView;

	private Button _claimButton;

	private CanvasGroup[] _canvasGroups;

	protected override void Awake()
	{
		base.Awake();
		this._container = base.transform.Find("Wrapper/Content");
		this._header = base.transform.Find("Wrapper/Header").GetComponent<Text>();
		this._canvasGroups = base.transform.GetComponentsInChildren<CanvasGroup>();
		this._claimButton = base.transform.Find("Wrapper/ClaimButton").GetComponent<Button>();
		Utils.SetListener(this._claimButton.onClick, new UnityEngine.Events.UnityAction(this.Dismiss));
	}

	public HintsPanel SetContentView(HintsView view)
	{
		this._contentView = view;
		return this;
	}

	public HintsPanel SetHeader(string header)
	{
		this._header.text = header;
		return this;
	}

	public HintsPanel SetTitle(string title)
	{
		base.SetTitle(title);
		return this;
	}

	/// <summary>
	/// The hint setters use _contentView, so they must be called after SetContentView.
	/// </summary>
	public HintsPanel SetHint1(string hint1)
	{
		this._contentView.hint1Text.text = hint1;
		return this;
	}

	public HintsPanel SetHint2(string hint2)
	{
		this._contentView.hint2Text.text = hint2;
		return this;
	}

	public HintsPanel SetHint3(string hint3)
	{
		this._contentView.hint3Text.text = hint3;
		return this;
	}

	protected override void ApplyObject(object obj)
	{
		// false disables animation; true, null or any other object, such as a Variant, enables it.
		this._animate = ((!(obj is bool)) || (bool)obj);
		if (this._contentView)
		{
			this._contentView.Show(obj, this._container);
			CanvasGroup[] canvasGroups = this._canvasGroups;
			for (int i = 0; i < canvasGroups.Length; i++)
			{
				CanvasGroup canvasGroup = canvasGroups[i];
				// Canvas groups start at alpha 0 when animating and at full alpha otherwise.
				canvasGroup.alpha = ((!this._animate) ? 1f : 0f);
			}
			if (this._animate && this._contentView.GetComponent<Animator>())
			{
				this._contentView.GetComponent<Animator>().Play("HintsAnimation");
			}
		}
		// Without animation the claim button shows at once; with it, after 2.5 seconds.
		this._claimButton.gameObject.SetActive(!this._animate);
		if (this._animate)
		{
			base.Invoke(delegate
			{
				this._claimButton.gameObject.SetActive(true);
			}, 2.5f);
		}
		this.LockAppearance();
	}

	protected override void OnDismiss()
	{
		base.OnDismiss();
		if (this._contentView != null)
		{
			this._contentView.OnPanelDismiss();
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (this._contentView != null)
		{
			// The view is not kept across showings, so SetContentView is needed before each
			// showing.
			ObjectPool.Dispose(this._contentView.gameObject, 0f);
			this._contentView = null;
		}
	}

	public override bool IsInterruptingPanel()
	{
		return true;
	}

	public override bool IsPriorityPanel()
	{
		return true;
	}
}
