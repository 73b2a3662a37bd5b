/*
 * Base behaviour for farm animals: love with a collectible love cloud, worn glasses and hats,
 * panic on loud sounds, sleeping particles, saved state, drag and map placement, and a selfie
 * render. Love flows through OnLove into a pending amount shown as a cloud. Clicking the cloud
 * moves that amount into _love and pays a reward. Wearables add their gain on top whenever love is
 * read. The animator state machine drives idle behaviour through the callback methods, gated by
 * the _freeze and focus flags. WriteState and ReadState must keep the same field order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class FarmAnimal : Animal, Lover, StateMachineCallback {
	public Transform glassesLocation, hatLocation;
	[SerializeField] protected ParticleSystem _sleepingParticles;
	protected double _hibernationTime;
	/// <summary>
	/// _love stays within 0..ANIMAL_LOVE_MAX; _loveToCollect is love earned but not yet collected
	/// from the cloud.
	/// </summary>
	int _love, _loveToCollect;
	string _animalName;
	bool _focused, _freeze;
	protected CloudMessage _loveCloudMessage;
	protected CloudMessage _infoCloudMessage;
	private Dictionary<string, Wearable> _wearables = new Dictionary<string, Wearable>();
	private Dictionary<string, Transform> _wearableLocations = new Dictionary<string, Transform>();

	public abstract void DiscoStart();

	public abstract void DiscoEnd();

	public static T GetParameter<T>(Type type, string param) {
		return GameController.parameters.GetParam<T>("Animals", type.Name, param);
	}

	public virtual void Eat(Food food) { }

	protected override void Awake() {
		base.Awake();
		if (_sleepingParticles == null) {
			// Falls back to a child named SleepingParticles when none is assigned in the
			// inspector; the particles then start hidden.
			var particles = transform.Find("SleepingParticles");
			if (particles != null)
				_sleepingParticles = particles.GetComponent<ParticleSystem>();
		}
		OnSleep(false);
	}

	protected override int GetInitStepsCount() {
		return 1;
	}

	protected override IEnumerator Initialize() {
		movement.SetAutoLocation(false);
		_animalName = SmartLocalization.LanguageManager.Instance.GetTextValue("Animal." + GetType());

		// The handlers call the abstract disco methods, so each subclass reacts without
		// registering itself.
		Events.Register((GameEvent e) => DiscoStart(), GameEvent.Type.DISCO_START);
		Events.Register((GameEvent e) => DiscoEnd(), GameEvent.Type.DISCO_END);

		SetWearableLocation("Glasses", glassesLocation);
		// InsertWearable, RemoveWearable and GetWearableObject look up _wearableLocations by kind,
		// so these entries must exist first.
		SetWearableLocation("Hat", hatLocation);

		return base.Initialize();
	}

	protected override void OnAnimatorCreated(Animator animator) {
		var renderer = GetMainRenderer(animator);
		if (renderer == null) return;
		// Animals without a SkinnedMeshRenderer keep their culling mode and get no visibility
		// callback.
		animator.cullingMode = AnimatorCullingMode.CullCompletely;
		var visibilityCallback = animator.gameObject.GetOrAddComponent<RendererVisibilityCallback>();
		visibilityCallback.onVisibilityChanged += OnVisibilityChanged;
	}

	protected override Renderer GetMainRenderer(Animator animator) {
		return animator.GetComponentInChildren<SkinnedMeshRenderer>();
	}

	public override bool CanMove() {
		return false;
	}

	public override float GetMovementSpeed() {
		return _inPanic ? base.GetMovementSpeed() * 2f : base.GetMovementSpeed();
	}

	public virtual float GetMovementFrequency() {
		return 0.5f;
	}

	public override int GetFarmMinLevel() {
		return GetParameter<int>(GetType(), Params.MIN_FARM_LEVEL);
	}

	protected void OnSleep(bool sleeping) {
		if (_sleepingParticles != null) _sleepingParticles.gameObject.SetActive(sleeping);
	}

	public void OnLove(int amount = 1) {
		var hasControl = GameController.playerManager.IsCurrentPlayerMe();
		OnLove(hasControl, amount);
	}

	public void OnLove(bool showMessage, int amount = 1) {
		if (!showMessage) {
			// Without a message, the amount replaces _love (clamped) rather than adding to it, and
			// nothing becomes pending.
			_love = Mathf.Clamp(amount, 0, Values.ANIMAL_LOVE_MAX);
		} else {
			if (amount == 0) {
				// Skip
			} else if (amount > 0 || _loveToCollect > 0) {
				// Positive love, or negative love while some is pending, goes through the pending
				// amount first.
				_loveToCollect += amount;
				if (_loveToCollect <= 0) {
					// Pending love fell to zero or below, so the cloud goes and any shortfall is
					// taken from _love. Example: 3 pending and -5 gives -2, so _love loses 2.
					DismissLoveCloud();
					amount = _loveToCollect;
					_loveToCollect = 0;
				} else if (_loveToCollect == amount) {
					// Pending equals amount only when it was 0 before, so the cloud is created on
					// the first love and later gains just grow the amount. The second argument
					// checks that love is still pending.
					CloudMessage.Create(msg => {
						_loveCloudMessage = msg;
						_loveCloudMessage.Show(this, UIController.GetSprite(typeof(Love)), OnLoveCloudClicked);
						_loveCloudMessage.dismissOnClick = true;
						_loveCloudMessage.interactable = interactable;
						OnLoveCloudStateChanged();
					}, o => _loveToCollect > 0);
				} else if (amount < 0) {
					// A loss fully covered by pending love leaves _love untouched: 5 pending and
					// -2 leaves 3.
					amount = 0;
				}
			}
			// Also reached when nothing was pending, where a negative amount comes straight off
			// _love.
			if (amount < 0) AddLove(amount);
		}
	}

	private void OnLoveCloudClicked() {
		var amountToCollect = _loveToCollect;
		// Cleared before collecting, so only the captured amount is paid and a second call finds
		// nothing.
		_loveToCollect = 0;
		if (amountToCollect > 0) {
			AddLove(amountToCollect);
			GetLoveReward(amountToCollect).Collect();
		}
		_loveCloudMessage = null;
		OnLoveCloudStateChanged();
	}

	protected void OnLoveCollectedWithProduct() {
		// Dismisses only once the player's total collected love is above 2.
		if (_loveCloudMessage != null && GameController.stats.collectedLove > 2L) {
			_loveCloudMessage.Dismiss();
		}
	}

	protected virtual Reward GetLoveReward(int amount) {
		return new Reward(new ProductCount(new Love(), amount));
	}

	protected void OnLoveCloudStateChanged() {
		if (_infoCloudMessage != null) {
			// The info cloud hides while a love cloud is up and reappears when it goes.
			_infoCloudMessage.gameObject.SetActive(_loveCloudMessage == null);
		}
	}

	protected void RemoveInfoMessage() {
		if (_infoCloudMessage != null) {
			_infoCloudMessage.Dismiss();
			_infoCloudMessage = null;
		}
	}

	void AddLove(int amount) {
		// Example: with _love at MAX - 1, adding 5 gives MAX; going below zero gives 0.
		_love = Mathf.Clamp(Mathf.Min(_love + amount, Values.ANIMAL_LOVE_MAX), 0, Values.ANIMAL_LOVE_MAX);
	}

	private float GetWearablesLove() {
		return _wearables.Values.Sum(wearable => wearable.GetLoveGain());
	}

	public bool HasLoveCloudMessage() {
		return _loveCloudMessage != null;
	}

	bool DismissLoveCloud() {
		if (_loveCloudMessage != null) {
			_loveCloudMessage.Dismiss();
			_loveCloudMessage = null;
			return true;
		}
		return false;
	}

	public override bool OnClick(PointerEventData eventData) {
		// A click that closes a love cloud is consumed and never reaches the base handler.
		return DismissLoveCloud() || base.OnClick(eventData);
	}

	public virtual void OnFocus(bool focus) {
		_focused = focus;
		_animator.SetBool("IsFocused", focus);
		if (focus) movement.LookAtCamera();
		else movement.StopLookingAt();
		// Wearable animators run only while focused, which is when put-on animations can play.
		SetAnimatorEnabled(glassesLocation.GetComponent<Animator>(), focus);
		SetAnimatorEnabled(hatLocation.GetComponent<Animator>(), focus);

		if (focus) OnFocusGained();
		else OnFocusLost();
	}

	public virtual void SetFreeze(bool freeze) {
		_freeze = freeze;
		// Freezing stops movement at once; _freeze also blocks panic and IsMoving walks.
		if (freeze)
			movement.StopMoving();
	}

	private void SetAnimatorEnabled(Animator animator, bool enabled) {
		if (animator != null) animator.enabled = enabled;
	}

	private void SetWearableLocation(string kind, Transform dflt) {
		if (dflt != null) {
			_wearableLocations[kind] = dflt;
		} else {
			// Without an assigned transform, the child at Model/<kind> is used; its animator stays
			// disabled until focus.
			_wearableLocations[kind] = transform.Find("Model/" + kind);
		}
		SetAnimatorEnabled(_wearableLocations[kind].GetComponent<Animator>(), false);
	}

	public void SetWearable(Wearable w) {
		var kind = w.GetKind();
		// Removing first keeps one wearable per kind and disposes the old object before the new
		// one is requested.
		RemoveWearable(kind);
		InsertWearable(w);
		Events.Trigger(GameEvent.Type.WEARABLE_PUT_ON, w);
	}

	public void RemoveWearable(string kind) {
		if (_wearables.ContainsKey(kind)) {
			var w = _wearables[kind];
			var location = _wearableLocations[kind];
			// Only the location's first child is returned to the pool.
			if (location.childCount > 0) ObjectPool.Dispose(location.GetChild(0).gameObject);
			_wearables.Remove(kind);
			Events.Trigger(GameEvent.Type.WEARABLE_PUT_OFF, w);
		}
	}

	public void SetWearableVisibility(string kind, bool visible) {
		if (_wearables.ContainsKey(kind)) {
			// Toggles the object under Model/<kind>, and does nothing for a kind that is not worn.
			transform.Find("Model/" + kind).gameObject.SetActive(visible);
		}
	}

	public Wearable GetWearable(string kind) {
		return _wearables.ContainsKey(kind) ? _wearables[kind] : null;
	}

	public Transform GetWearableObject(string kind) {
		var location = _wearableLocations[kind];
		return location.childCount == 0 ? null : location.GetChild(0);
	}

	private void InsertWearable(Wearable w) {
		Prefabs.GetWearable(w.GetType().Name, obj => {
			var location = _wearableLocations[w.GetKind()];
			var animator = location.GetComponent<Animator>();
			// Plays <kind>PutOn only when the location's animator is active and enabled, which
			// OnFocus allows.
			if (animator != null && animator.isActiveAndEnabled)
				animator.Play(w.GetKind() + "PutOn");
			// Passing false keeps the prefab's local offsets relative to the location.
			obj.transform.SetParent(location, false);
		});
		// The entry is set right after the request, not inside the callback.
		_wearables[w.GetKind()] = w;
	}

	public override void OnHearSound(Sound<Animal> sound) {
		if (_freeze) return;
		if (sound is BoomSound || sound is FallingTreeSound || sound is FoxSound ||
		    sound is ToySound || sound is RegularImpactSound) {
			StartPanic(sound);
		}
	}

	protected override void StartPanic(Sound<Animal> sound) {
		base.StartPanic(sound);
		movement.StopMoving();
		ExitIdleAnimation();
		_animator.SetBool("IsPanic", true);
		// Calms down after a random 2 to 5 seconds.
		Invoke(CalmDown, UnityEngine.Random.Range(2f, 5f));
		// Example: hearCount 1 gives min(0.5, r), so at most 0.5 s; from hearCount 4 on, the
		// random 0.5 to 2 s always wins.
		float delay = Math.Min(sound.hearCount / 2f, UnityEngine.Random.Range(0.5f, 2.0f));
		Invoke(PanicSound, delay);
		OnSleep(false);
		movement.Panic();
	}

	protected override void CalmDown() {
		base.CalmDown();
		_animator.SetBool("IsPanic", false);
		movement.CalmDown();
		// Restores the particles to match the sleep state; isSleeping is false here unless a
		// subclass overrides it.
		OnSleep(this.isSleeping);
	}

	public virtual void EatingSound(Food food) {
		SoundManager.instance.Play("feeding", gameObject);
	}

	public virtual void FartSound() {
		SoundManager.instance.Play("fart", gameObject);
	}

	public virtual void PanicSound() {
		// The clip name is the lower-cased type name followed by "Panic".
		SoundManager.instance.Play(GetType().Name.ToLower() + "Panic", gameObject);
	}

	public override void WriteState(ES2Writer writer) {
		base.WriteState(writer);
		writer.Write(_animalName);
		writer.Write(_love);
		writer.Write(_loveToCollect);
		// The save time is written so that ReadState can restore it into _hibernationTime.
		writer.Write(Utils.CurrentTimeSeconds());
		// The count comes before the type names so that ReadState knows how many to read back.
		writer.Write(_wearables.Count);
		foreach (var w in _wearables.Values) {
			writer.Write(w.GetType().Name);
		}
	}

	public override void ReadState(StateReader reader) {
		base.ReadState(reader);
		_animalName = reader.Read<string>();
		_love = Mathf.Clamp(reader.Read<int>(), 0, Values.ANIMAL_LOVE_MAX);
		// Zeroed so that OnLove treats the saved pending love as new: a positive amount recreates
		// the cloud, and a negative one comes off _love.
		_loveToCollect = 0;
		int loveToCollect = reader.Read<int>();
		OnLove(true, loveToCollect);
		_hibernationTime = reader.Read<double>();
		int wc = reader.Read<int>();
		for (int i = 0; i < wc; i++) {
			var w = Product.FromName<Wearable>(reader.Read<string>());
			// InsertWearable is called directly, so loading raises no WEARABLE_PUT_ON events.
			InsertWearable(w);
		}
	}

	protected override void OnResetState() {
		base.OnResetState();
		RemoveWearable(Glasses.KIND);
		RemoveWearable(Hat.KIND);
		_animalName = SmartLocalization.LanguageManager.Instance.GetTextValue("Animal." + GetType());
		_love = 0;
		_loveToCollect = 0;
		OnSleep(false);
	}

	public Texture2D GetSelfie() {
		int size = Values.SELFIE_SIZE;
		var selfieCam = ObjectPool.GetObject<GameObject>(Prefabs.SELFIE_CAMERA).GetComponent<Camera>();
		// The camera sits at SelfiePoint with a square aspect to match the square texture.
		selfieCam.transform.SetParent(transform.Find("SelfiePoint"), false);
		selfieCam.aspect = 1;
		var prevPos = transform.position;
		var prevRot = transform.rotation;
		// Lifted to height 100 with identity rotation for the render, then restored once the
		// pixels are read.
		transform.position = new Vector3(transform.position.x, 100, transform.position.z);
		transform.rotation = Quaternion.identity;

		// Render image
		var rt = RenderTexture.GetTemporary(size, size, 8, RenderTextureFormat.ARGB32);
		selfieCam.targetTexture = rt;
		// Disabled so that it draws only on the explicit Render call.
		selfieCam.enabled = false;
		selfieCam.Render();
		// ReadPixels reads from the active render texture, so that texture must be set first.
		RenderTexture.active = rt;

		var selfie = new Texture2D(size, size, TextureFormat.ARGB32, false);
		selfie.filterMode = FilterMode.Bilinear;
		var rect = new Rect(0, 0, size, size);
		selfie.ReadPixels(rect, 0, 0);
		selfie.Apply();
		transform.position = prevPos;
		transform.rotation = prevRot;

		RenderTexture.active = null;
		// The temporary texture and pooled camera are released; the caller owns the returned
		// Texture2D.
		RenderTexture.ReleaseTemporary(rt);
		selfieCam.targetTexture = null;
		ObjectPool.Dispose(selfieCam.gameObject);
		return selfie;
	}

	public override bool IsMovable() {
		// Movable only until the animal is first placed on the map.
		return !isPlacedOnMap;
	}

	protected override void OnDragStarted() {
		base.OnDragStarted();

		// The collider is off while dragging and turned back on in OnDragEnd before the base runs.
		GetComponentInChildren<Collider>().enabled = false;
	}

	public override void OnBeforeMapPlace() {
		base.OnBeforeMapPlace();

		GameController.animals.Add(this);
		// Added to the list on each placement, but ANIMAL_ADDED fires only on the first.
		if (!isPlacedOnMap) {
			Events.Trigger(GameEvent.Type.ANIMAL_ADDED, this);
		}
	}

	protected override void OnDragEnd(bool dropped) {
		GetComponentInChildren<Collider>().enabled = true;
		base.OnDragEnd(dropped);
	}

	public override void Dispose() {
		base.Dispose();
		DismissLoveCloud();
		RemoveInfoMessage();
		GameController.animals.Remove(this);
	}

	#region Props

	public string animalName {
		get { return _animalName; }
		set { _animalName = value; }
	}

	public float love {
		// Wearables can lift love above _love but never above the maximum.
		get { return Mathf.Min(Values.ANIMAL_LOVE_MAX, _love + GetWearablesLove()); }
	}

	public int loveTotal {
		get { return _love + _loveToCollect; }
	}

	public bool hasLoveToCollect {
		get { return _loveToCollect > 0; }
	}

	public override bool focused {
		get { return _focused; }
	}

	public bool isWaitingForFood {
		get { return _animator.GetBool("IsWaitingForFood"); }
	}

	#endregion

	#region State machines callbacks

	public void MakePoo() {
		movement.StopMoving();
		ExitIdleAnimation();
		_animator.SetTrigger("Poo");
		FartSound();
	}

	public virtual void OnProductHover(Product product, bool hover) {
		if (hover) ExitIdleAnimation();
		_animator.SetBool("IsWaitingForFood", hover);
	}

	public virtual void OnProductDrop(Product product) {
		_animator.SetBool("IsWaitingForFood", false);
	}

	public virtual void OnParemeterValueChanged(string parameterName) {
		switch (parameterName) {
			case "IsMoving":
				// Off the map or frozen, IsMoving is forced back to false, so the state machine
				// cannot start a walk.
				if (isPlacedOnMap && !_freeze) {
					var isMoving = _animator.GetBool(parameterName);
					// Walks only when not focused and not already moving or jumping.
					if (isMoving && !focused && !movement.isMoving && !movement.isJumping)
						movement.Walk();
				} else {
					_animator.SetBool(parameterName, false);
				}
				break;
		}
	}

	public virtual float GetDefaultValueFrequency(string parameterName) {
		switch (parameterName) {
			case "IsMoving":
				return 0f;
			case "Pose":
				// Pose changes are suppressed while focused; IsMoving always gets 0 and any other
				// parameter gets 0.4.
				return focused ? 0f : GetMovementFrequency();
		}
		return 0.4f;
	}

	#endregion

	#region Animal overrides

	public virtual bool isSleeping {
		get { return false; }
	}

	public override bool interactable {
		get {
			return base.interactable;
		}
		set {
			// Passes the flag on to any open clouds so that they follow the animal's
			// interactivity.
			if (_loveCloudMessage != null) _loveCloudMessage.interactable = value;
			if (_infoCloudMessage != null) _infoCloudMessage.interactable = value;
			base.interactable = value;
		}
	}

	#endregion
}
