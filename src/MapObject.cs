/*
 * Base behaviour for placeable, draggable map objects: it decides lock state from the farm level,
 * reserves and frees map sectors and the navigation graph from cached collider bounds, and runs
 * drag-and-drop placement through a snapping quad. Dragging starts in OnDragStarted, which caches
 * bounds, frees the object's space and disables its colliders. OnDrag snaps the quad through
 * SnapQuad and SetQuadPosition, and OnDragEnd verifies the drop and then either reserves space
 * again or disposes the object. Treasure chests wait in a QueuedSpawner so only the queue head is
 * shown at the reward spawn point, and WriteState and ReadState persist the id and that queue in a
 * matching order.
 */
using System;
using System.Linq;
using Pathfinding;
using UnityEngine;
using Utility = Utils;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public abstract class MapObject : DraggableComponent, SerializableObject, IDisposable {
    /// <summary>
    /// Optional extra check that OnDragEnd runs only after a physically valid drop; its result
    /// replaces DROPPED, so it can turn a drop into a failure such as NO_COINS.
    /// </summary>
    public Func<MapObject, DropResult> dropVerifier;
    private ParticleSystem _quad;
    /// <summary>
    /// World-space union of the bounding colliders, cached until the transform moves or the size is
    /// zeroed; while dragging, its center follows the quad so CanDrop tests the target spot.
    /// </summary>
    protected Bounds _cachedBounds;
    /// <summary>
    /// Offset from the bounds center to the transform position, captured at drag start and used to
    /// convert between object position and quad position.
    /// </summary>
    private Vector3 _boundsOffset;
    private Collider _mainCollider;
    private Collider[] _boundingColliders;
    /// <summary>
    /// Transform position when _cachedBounds was last computed; any difference makes GetBounds
    /// recompute.
    /// </summary>
    private Vector3 _boundsPosition;
    private GameObject _notification;
    private LayerMask _dropCollisionMask;
    protected CloudMessage _generalCloudMessage;
    protected MaterialModifier _materialModifier;
    private GameObject _highlight;
    /// <summary>
    /// Generation counter for async highlight loads: only the newest request may complete, and
    /// OnFocusLost bumps it to cancel one still pending.
    /// </summary>
    private int _highlightRequest;
    protected Animator _animator;

    private Transform _rewardSpawnPoint;
    private TreasureChest _treasureChest;
    /// <summary>
    /// Queue of chest types whose head is the chest currently spawned or being spawned.
    /// </summary>
    private QueuedSpawner<Type> _chestSpawner;

    public abstract int GetFarmMinLevel();

    public MapObject() {
        // The id comes from the current tick count; ReadState overwrites it with the saved value.
        id = DateTime.Now.Ticks;
    }

    public long id { get; private set; }
    public bool stateRead { get; protected set; }

    public override bool interactable {
        get { return base.interactable; }
        set {
            base.interactable = value;
            // Keeps an attached chest's interactability in step with the object's.
            if (_treasureChest != null) {
                _treasureChest.interactable = value;
            }
        }
    }

    protected override void Awake() {
        _rewardSpawnPoint = transform.Find("RewardSpawnPoint");
        // Whenever the spawner advances to a new head, SpawnChest creates that chest
        // asynchronously.
        _chestSpawner = new QueuedSpawner<Type>(SpawnChest);
        _mainCollider = GetComponentInChildren<Collider>();
        // Objects on these layers block a drop in CanDrop.
        _dropCollisionMask = LayerMask.GetMask("Animals", "Vehicle", "MapVehicle");

        base.Awake();

        _materialModifier = gameObject.GetOrAddComponent<MaterialModifier>();
        _materialModifier.RefreshMeshes();

        _animator = GetComponentInChildren<Animator>();
        // Unity's boolean check, so a missing Animator skips the hook.
        if(_animator) {
            OnAnimatorCreated(_animator);
        }
    }

    protected override void OnGameLoaded() {
        base.OnGameLoaded();

        // Only active objects claim sectors at load; the navigation graph is not updated here.
        if (gameObject.activeSelf) {
            UpdateReservedSpaceOnMap(false);
        }
    }

    protected override void OnResetState() {
        base.OnResetState();

        ClearChests();
        RemoveNotification();
        DismissCloudMessage();
        stateRead = false;
    }

    protected override void OnGamePostLoad() {
        base.OnGamePostLoad();

        // Runs only on the initial load. Unlocked objects get OnObjectUnlocked(false), and locked
        // ones whose minimum level is above 1 listen for the unlock events until CheckIfUnlocked
        // succeeds.
        if (GameController.isInitialGameLoad) {
            if (IsUnlocked()) {
                OnObjectUnlocked(false);
            } else if(GetFarmMinLevel() > 1) {
                Events.Register(CheckIfUnlocked, GetUnlockCheckEvents());
            }
        }
    }

    /// <summary>
    /// On the first event at which the level suffices, it reports the unlock as happening during
    /// gameplay and stops listening, so it fires once.
    /// </summary>
    private void CheckIfUnlocked(GameEvent ev) {
        if(IsUnlocked()) {
            OnObjectUnlocked(true);
            Events.Unregister(CheckIfUnlocked, GetUnlockCheckEvents());
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();

        // Unregisters in case the object is destroyed while still listening.
        Events.Unregister(CheckIfUnlocked, GetUnlockCheckEvents());
    }

    protected virtual GameEvent.Type[] GetUnlockCheckEvents() {
        return new GameEvent.Type[] { GameEvent.Type.FARM_LEVEL };
    }

    /// <summary>
    /// Before state is loaded the farm level can read 0, so the player's level is used instead. For
    /// example, farm level 0, player level 5 and minimum 3 give unlocked.
    /// </summary>
    public virtual bool IsUnlocked() {
        var level = GameController.farmLevel;
        if(level == 0 && !isStateLoaded) {
            var player = GameController.playerManager;
            if(player.player != null) {
                level = player.player.level;
            }
        }

        return level >= GetFarmMinLevel();
    }

    public virtual bool WasPlacedBeforeUnlock() {
        return false;
    }

    protected virtual void OnObjectUnlocked(bool duringGameplay) { }

    protected virtual void OnAnimatorCreated(Animator animator) {
        var renderer = GetMainRenderer(animator);
        if(renderer == null) {
            return;
        }

        // The attached cull fix watches the main renderer and forwards visibility changes to
        // OnVisibilityChanged.
        var fix = AnimatorCullFix.Attach(renderer, animator);
        fix.onVisibilityChanged += OnVisibilityChanged;
    }

    protected virtual Renderer GetMainRenderer(Animator animator) {
        return animator.GetComponentInChildren<MeshRenderer>();
    }

    protected virtual void OnVisibilityChanged(Renderer r, bool visible) {}

    protected void SetAnimatorEnabled(bool enabled) {
        // Acts only on a real change, so OnAnimatorEnabled fires once per off-to-on switch.
        if(_animator && (_animator.enabled != enabled)) {
            _animator.enabled = enabled;
            if(enabled) {
                OnAnimatorEnabled();
            }
        }
    }

    protected virtual void OnAnimatorEnabled() {}

    public virtual void OnFocusGained() {
        isFocused = true;
        PlayDefaultFocusAnimation();
    }

    public virtual void OnFocusLost() {
        isFocused = false;
        // Bumping the counter makes any in-flight ShowHighlight load fail its acceptance check, so
        // a late highlight does not appear after focus is lost.
        _highlightRequest++;

        if (_highlight != null) {
            ObjectPool.Dispose(_highlight);
            _highlight = null;
        }

        PlayDefaultFocusAnimation();
    }

    protected void PlayDefaultFocusAnimation() {
        // Fires only when the controller defines a Focus parameter, so animators without one are
        // left alone.
        if(isAnimatorEnabled && _animator.HasParameter("Focus")) {
            _animator.SetTrigger("Focus");
        }
    }

    public void ShowHighlight() {
        ShowHighlight(GetBounds().size);
    }

    public void ShowHighlight(Vector3 size) {
        // Any highlight already showing goes back to the pool first. The replacement loads
        // asynchronously, so _highlight stays empty until the callback runs.
        if (_highlight != null) {
            ObjectPool.Dispose(_highlight);
            _highlight = null;
        }

        // The lambda captures this request number; the pooled object is accepted only if no newer
        // request or focus loss has bumped the counter since.
        var request = ++_highlightRequest;
        ObjectPool.GetObjectAsync<GameObject>(Prefabs.FOCUS_QUAD, (go) => {
            _highlight = go;
            go.transform.position = transform.position;
            go.transform.localScale = size;
            go.GetComponentInChildren<ParticleSystem>().Play();
        }, go => request == _highlightRequest);
    }

    protected void ShowSparkles() {
        // Skipped until the game has finished loading.
        if(!LazyMonoBehaviour.isGameLoaded) {
            return;
        }

        // Position and scale are captured now, before the async load completes.
        var position = GetBounds().center;
        var scale = GetDimensionInSectors();
        ObjectPool.GetObjectAsync<GameObject>(Prefabs.BUILDING_SPARKLES, obj => {
            var p = obj.GetComponent<ParticleSystem>();
            obj.transform.localScale = scale;
            obj.transform.position = position;
            // The effect goes back to the pool one second after its particle duration ends.
            ObjectPool.Dispose(obj, p.duration + 1f);
            SoundManager.instance.Play("sparkles");
        });
    }

    public virtual Bounds GetBounds() {
        // Recomputes only when the object has moved since the last computation or the cache was
        // invalidated by a zero size.
        if(transform.position != _boundsPosition || _cachedBounds.size == Vector3.zero) {
            Utility.PhysicsSyncTransforms();

            if(_boundingColliders == null) {
                _boundingColliders = GetBoundsRoot().GetComponentsInChildren<Collider>();
            }

            // Unions the bounds of every collider, and the first collider becomes the main
            // collider; without colliders, a bounds helper over the whole object is used.
            if(_boundingColliders.Length > 0) {
                _mainCollider = _boundingColliders[0];
                _cachedBounds = _boundingColliders[0].bounds;
                for(int i = 1; i < _boundingColliders.Length; i++) {
                    _cachedBounds.Encapsulate(_boundingColliders[i].bounds);
                }
            } else {
                _cachedBounds = Utility.GetBounds(gameObject);
            }

            _boundsPosition = transform.position;
        }

        return new Bounds(_cachedBounds.center, _cachedBounds.size);
    }

    protected virtual Transform GetBoundsRoot() {
        return transform;
    }

    /// <summary>
    /// World Y of the object's top, the bottom plus the height. For example, bounds from y 0.5 to
    /// 2.5 give 2 + 0.5 = 2.5.
    /// </summary>
    public override float GetHeight() {
        var bounds = GetBounds();
        var sizeY = bounds.size.y;
        var minY = bounds.min.y;
        return sizeY + minY;
    }

    /// <summary>
    /// Zeroing the size forces GetBounds to recompute, clearing the collider list makes it rescan
    /// the children, and the immediate call refreshes the cache.
    /// </summary>
    public void InvalidateBounds() {
        _cachedBounds.size = Vector3.zero;
        _boundingColliders = null;

        GetBounds();
    }

    public virtual void UpdateReservedSpaceOnMap(bool updateGraph = true) {
        var bounds = GetBounds();
        // OverwriteSectors is passed as a callback so subclasses decide which occupants may be
        // overwritten; the base returns false for every object.
        GameController.map.MarkSectorsUsed(bounds, this, OverwriteSectors);

        if (updateGraph) {
            UpdateNavigationGraph(bounds);
        }
    }

    protected virtual bool OverwriteSectors(Object obj) {
        return false;
    }

    protected virtual void UpdateNavigationGraph(Bounds bounds) {
        Map.UpdateMapGraph(new GraphUpdateObject(bounds));
    }

    protected virtual void FreeSpaceOnMap() {
        var map = GameController.map;
        var bounds = GetBounds();
        GameController.map.MarkSectorsFree(bounds, this);

        UpdateNavigationGraph(bounds); //mark the building as walkable
    }

    public virtual void SetCollidersEnabled(bool enabled) {
        // The bounding colliders are toggled only once GetBounds has collected them.
        if (mainCollider != null) {
            mainCollider.enabled = enabled;
        }

        if (_boundingColliders != null) {
            for(int i = 0; i < _boundingColliders.Length; i++) {
                _boundingColliders[i].enabled = enabled;
            }
        }
    }

    public override bool IsMovable() {
        return false;
    }

    public override bool OnClick(UnityEngine.EventSystems.PointerEventData eventData) {
        // While dragging it returns true without dismissing the cloud message or checking the
        // lock.
        if (isDragging) return true;

        DismissCloudMessage();

        // Unlocked objects, or ones placed before unlocking, return false; locked ones show the
        // locked panel and return true.
        if (IsUnlocked() || WasPlacedBeforeUnlock()) {
            return false;
        } else {
            OnClickWhenLocked();
            return true;
        }
    }

    protected virtual void OnClickWhenLocked() {
        UIController.instance.ShowLockedMapObjectPanel(this);
    }

    /// <summary> Static shadow will be applied only if given transform has no
    /// child objects. </summary>
    protected virtual void ApplyStaticShadow(Transform root, string shadowName = null, bool castsLongShadow = true) {
        // The root must also be active. Without a given name, capsule colliders get rounded
        // shadows and others square ones, and the flat variants are used for objects under 0.3
        // units tall or when long shadows are off.
        if(root != null && root.childCount == 0 && root.gameObject.activeSelf) {
            if(shadowName == null) {
                var collider = GetComponentInChildren<Collider>();

                if(!castsLongShadow || GetBounds().size.y < .3f) {
                    shadowName = collider is CapsuleCollider ?
                        "Prefabs/Scene/RoundedFlatShadow" : "Prefabs/Scene/SquareFlatShadow";
                } else {
                    shadowName = collider is CapsuleCollider ?
                        "Prefabs/Scene/RoundedShadow" : "Prefabs/Scene/SquareShadow";
                }
            }

            ObjectPool.GetObjectAsync<GameObject>(shadowName, obj => {
                //parent the object
                obj.transform.localPosition = new Vector3(0, .02f, 0);
                obj.transform.SetParent(root, false);
            });
        }
    }

    public void ShowCloudMessage(Sprite sprite) {
        // The acceptance check takes the created message only while no message is assigned.
        CloudMessage.Create(msg => {
            _generalCloudMessage = msg;
            _generalCloudMessage.Show(this, sprite, OnCloudClicked);
            _generalCloudMessage.SetPulseEnabled(true);
            _generalCloudMessage.dismissOnClick = true;
            _generalCloudMessage.interactable = interactable;
        }, obj =>  _generalCloudMessage == null);
    }

    private void OnCloudClicked() {
        // The message dismisses itself on click, so the reference is cleared before OnClick, which
        // would otherwise dispose it again through DismissCloudMessage.
        _generalCloudMessage = null;
        OnClick(null);
    }

    private void DismissCloudMessage() {
        if (_generalCloudMessage != null) {
            _generalCloudMessage.Dispose();
            _generalCloudMessage = null;
        }
    }

    protected override void OnDragStarted() {
        // Returns any leftover quad to the pool before taking a new one.
        if (_quad != null) {
            ObjectPool.Dispose(_quad.gameObject);
        }

        //get and setup a new drag quad
        _quad = ObjectPool.GetObject<GameObject>("Prefabs/ConstructionQuad").GetComponent<ParticleSystem>();

        // Bounds are captured at the current spot, and _boundsOffset later lets GetDropPosition
        // map the quad back to the object's pivot.
        _cachedBounds = GetBounds();
        _boundsOffset = transform.position - _cachedBounds.center;

        var sectorSize = GetDimensionInSectors();
        // The quad is scaled in world units, with the Z sector count mapped to the quad's local Y.
        _quad.transform.localScale = new Vector3(sectorSize.x * Map.SECTOR_SIZE, sectorSize.z * Map.SECTOR_SIZE , 1f);

        SetCollidersEnabled(false);

        //free up the space we took on the map
        if ( isPlacedOnMap ) {
            FreeSpaceOnMap();
        }

        PlayDefaultFocusAnimation();
    }

    public Vector3 GetDimensionInSectors() {
        var bnd = GetBounds();
        //get building size in sectors
        return GameController.map.GetSizeInSectors(bnd);
    }

    protected override void OnDrag(Vector3 newPosition) {
        SnapQuad(newPosition);
    }

    private void SnapQuad(Vector3 hoverPosition) {
        // Converts the hover position from the object's pivot to its bounds center before
        // snapping.
        hoverPosition -= _boundsOffset;
        var roundPosition = _quad.transform.position;
        var sectorSize = GetSnapSize();

        var positionOffset = GameController.map.dragPositionOffset;
        // Each axis snaps on its own from the object's size along it, then the map's drag offset
        // is added, its y component going to world z.
        roundPosition.x = FindCoordinate(hoverPosition.x, _cachedBounds.size.x, sectorSize) + positionOffset.x;
        roundPosition.z = FindCoordinate(hoverPosition.z, _cachedBounds.size.z, sectorSize) + positionOffset.y;
        // Fixed height just above the ground.
        roundPosition.y = 0.11f;

        // Re-checks the drop only when the snapped cell changes.
        if (roundPosition != _quad.transform.position ) {
            SetQuadPosition(roundPosition);
        }
    }

    public virtual float GetSnapSize() {
        return Map.SECTOR_SIZE;
    }

    private float FindCoordinate(float current, float objectSize, float sectorSize) {
        // Objects spanning an even number of sectors snap their center to a grid line, odd ones to
        // a sector middle. With sector 1, size 2 and x 3.4 give 3; size 1 and x 3.4 give 3.5; x
        // -3.4 gives -3 - 0.5 = -3.5.
        if (Mathf.CeilToInt(objectSize/sectorSize) % 2 == 0) {
            current = Mathf.Round(current / sectorSize) * sectorSize;
        } else {
            current -= current % sectorSize;
            current += Mathf.Sign(current) * sectorSize / 2.0f;
        }
        return current;
    }

    private void SetQuadPosition(Vector3 position) {
        _quad.transform.position = position;
        // Moving the cached bounds center is what makes CanDrop test the new spot.
        _cachedBounds.center = position;
        var canDrop = CanDrop();
        _quad.startColor = canDrop ? Colors.BUILDING_QUAD_FREE : Colors.BUILDING_QUAD_LOCKED;

        // Restarting the particle system applies the new start color.
        _quad.Stop();
        _quad.Play();
        _materialModifier.SetErrorTintEnabled(!canDrop);

        OnTargetPositionChanged(position, canDrop);
    }

    protected virtual void OnTargetPositionChanged(Vector3 position, bool canDrop) { }

    protected override void OnBeforeLongClick() {
        base.OnBeforeLongClick();

        if(_animator && IsMovable()) {
            _animator.SetTrigger("Lift");
        }
    }

    protected override void OnBeginDrop() {}

    /// <summary>
    /// Plays the fail sound for any result, and shows a toast only for the three listed failures.
    /// </summary>
    protected virtual void OnDropFailed(DropResult result) {
        SoundManager.instance.Play("actionFail");

        switch(result) {
            case DropResult.CANT_DROP:
                UIController.ShowToastMessage(Utils.GetLocalized("UI.CantPlaceHere"), trackedPosition);
                break;
            case DropResult.NO_COINS:
                UIController.ShowToastMessage(Utils.GetLocalized("UI.NotEnoughCoins"), trackedPosition);
                break;
            case DropResult.NO_GEMS:
                UIController.ShowToastMessage(Utils.GetLocalized("UI.NotEnoughGems"), trackedPosition);
                break;
        }

        //the bounds can had been cached in OnDrag(), so invalidate it
        InvalidateBounds();
    }

    protected virtual void OnDropSuccessful() {
        if(!isPlacedOnMap) {
            OnBeforeMapPlace();
        }

        // Dropping back at the starting position counts as no move and raises no MAP_OBJECT_PLACED
        // event.
        if(transform.position == originalPosition) {
            OnDropBack();
        } else {
            OnLocationChanged();
        }

        PlayDefaultFocusAnimation();
    }

    protected virtual void OnDropBack() {}

    protected virtual void OnLocationChanged() {
        Events.Trigger(GameEvent.Type.MAP_OBJECT_PLACED, this);
    }

    public virtual void OnBeforeMapPlace() {
        interactable = true;
    }

    protected override void OnDragEnd(bool dropped) {
        // Re-enables the colliders turned off in OnDragStarted.
        SetCollidersEnabled(true);

        DropResult result = dropped ? DropResult.DROPPED : DropResult.CANT_DROP;

        // The verifier runs only for physically valid drops and may downgrade the result.
        if (result == DropResult.DROPPED && dropVerifier != null) {
            result = dropVerifier(this);
        }

        if (result == DropResult.DROPPED) {
            OnDropSuccessful();

            // Space freed at drag start is reserved again at the new spot, including the
            // navigation graph update.
            UpdateReservedSpaceOnMap();

            // isPlacedOnMap depends on having a parent, so parenting to the map marks the object
            // as placed.
            if(transform.parent == null) {
                transform.SetParent(GameController.map.transform);
            }
        } else {
            OnDropFailed(result);

            //placement animating is not finished it wasn't a drag & drop placement
            if(!isPlacedOnMap) {
                // An object never placed has nothing to return to and goes back to the pool.
                Dispose();
            } else {
                // A placed object reserves space again at its current position, undoing the free
                // from OnDragStarted.
                UpdateReservedSpaceOnMap();
            }
        }

        ObjectPool.Dispose(_quad.gameObject);
        _quad = null;
        _materialModifier.SetErrorTintEnabled(false);
    }

    protected override Vector3 GetDropPosition() {
        // Reverses the offset from OnDragStarted and puts the object on the ground at y 0.
        Vector3 position = _quad.transform.position + _boundsOffset;
        position.y = 0; //force value
        return position;
    }

    /// <summary>
    /// A drop needs free map sectors and no animal or vehicle overlap inside the cached,
    /// quad-centered bounds.
    /// </summary>
    protected override bool CanDrop() {
        return GameController.map.IsOnFreeSpace(_cachedBounds) &&
               !Physics.CheckBox(_cachedBounds.center, _cachedBounds.extents, Quaternion.identity, _dropCollisionMask);
    }

    public bool SpawnTreasureChest(Type treasureChest) {
        var max = GetMaxQueuedChestsCount();
        // Returns false once the queue holds the per-object maximum; the base maximum is
        // int.MaxValue.
        if(_chestSpawner.count < max) {
            _chestSpawner.Add(treasureChest);

            //there was 0 queued chests, start the chain
            if(_chestSpawner.count == 1) {
                _chestSpawner.SpawnHead();
            }

            // The received event fires even when the chest waits behind others in the queue.
            Events.Trigger(GameEvent.Type.TREASURE_CHEST_RECEIVED, treasureChest);
            return true;
        } else {
            return false;
        }
    }

    private void SpawnChest(Type type) {
        TreasureChest.Spawn(type, OnTreasureChestCreated);
    }

    // synchronous version used when reading from the saved state
    private void SpawnChestSync(Type type) {
        // Loads the prefab by the type's simple name from the chests folder without waiting.
        var treasure = ObjectPool.GetObject<GameObject>("Prefabs/Objects/TreasureChests/" + type.Name).GetComponent<TreasureChest>();
        OnTreasureChestCreated(treasure);
    }

    public virtual void OnTreasureChestCreated(TreasureChest treasure) {
        // Parented with its local transform kept, so the chest sits at the reward spawn point.
        treasure.transform.SetParent(_rewardSpawnPoint, false);
        _treasureChest = treasure;
        _treasureChest.interactable = interactable;
        _treasureChest.sourceObject = this;

        Events.Trigger(GameEvent.Type.TREASURE_CHEST_SPAWNED, _treasureChest);
    }

    /// <summary>
    /// Clears the current chest and lets the spawner move to the next queued type.
    /// </summary>
    public void OnTreasureCollected() {
        _treasureChest = null;
        _chestSpawner.SpawnNext();
    }

    public bool HasTreasure() {
        // Counts every queued chest, including ones not yet spawned.
        return _chestSpawner.count > 0;
    }

    public virtual void WriteState(ES2Writer writer) {
        writer.Write(id);
        WriteChestSpawnerState(writer);
    }

    protected void WriteChestSpawnerState(ES2Writer writer) {
        // Layout: count, each queued type name, then a flag and the active chest's state;
        // ReadChestSpawnerState reads in this same order.
        writer.Write(_chestSpawner.count);

        if(_chestSpawner.count > 0) {
            _chestSpawner.queue.ForEach(t => writer.Write(t.Name));
            writer.Write(_treasureChest != null);
            if (_treasureChest != null) {
                _treasureChest.WriteState(writer);
            }
        }
    }

    public virtual void ReadState(StateReader reader) {
        id = reader.Read<long>();
        ReadChestSpawnerState(reader);
        stateRead = true;
    }

    protected void ReadChestSpawnerState(StateReader reader) {
        // Every saved name is read so the reader stays aligned, but only the first max are queued.
        var count = reader.Read<int>();
        if(count > 0) {
            var max = GetMaxQueuedChestsCount();
            for(int i = 0; i < count; i++) {
                var typeName = reader.Read<string>();
                if(i < max) {
                    _chestSpawner.Add(Type.GetType(typeName));
                }
            }

            // The head chest is created synchronously so _treasureChest exists before its saved
            // state is read below.
            SpawnChestSync(_chestSpawner.queue.Peek());

            var hasTreasure = reader.Read<bool>();
            if(hasTreasure) {
                _treasureChest.ReadState(reader);
            }
        }
    }

    protected virtual int GetMaxQueuedChestsCount() {
        return int.MaxValue;
    }

    /// <summary>
    /// Frees sectors first while the object is still parented, since isPlacedOnMap depends on the
    /// parent, then resets state and returns it to the pool.
    /// </summary>
    public virtual void Dispose() {
        if (isPlacedOnMap) {
            FreeSpaceOnMap();
        }

        OnResetState();

        ObjectPool.Dispose(gameObject);
    }

    public bool IsDisposed() {
        return ObjectPool.IsDisposed(gameObject) || Utility.IsDestroyed(gameObject);
    }

    public virtual bool IsDisposable() {
        return true;
    }

    protected void ClearChests() {
        //cancel spawning
        _chestSpawner.queue.Clear();

        //remove active one
        if (_treasureChest != null) {
            ObjectPool.Dispose(_treasureChest.gameObject);
            _treasureChest = null;
        }
    }

    public void ShowNotification() {
        // A new marker is requested only when none is shown, and the async result is taken only if
        // none has been assigned meanwhile.
        if(_notification == null) {
            RemoveNotification(); //reset first

            //add a new one
            ObjectPool.GetObjectAsync<GameObject>(Prefabs.OBJECT_EXCLAMATION_MARK, m => {
                m.transform.SetParent(transform);
                _notification = m;

                var hovering = _notification.GetComponent<HoveringObject>();
                // Floats the marker at 110% of the object's top height.
                hovering.SetPosition(GetHeight() * 1.1f);
            }, o => _notification == null);
        }
    }

    public void RemoveNotification() {
        if (_notification != null) {
            ObjectPool.Dispose(_notification);
            _notification = null;
        }
    }

    public bool HasTreasureChest(Type type) {
        return _chestSpawner.queue.Any(t => t == type);
    }

    public Vector3 hoverPosition {
        get {
            // While dragging, reports the snapped quad position instead of the object's.
            return _quad == null ? transform.position : _quad.transform.position;
        }
    }

    public TreasureChest treasureChest {
        get { return _treasureChest; }
    }

    public Transform rewardSpawnPoint {
        get { return _rewardSpawnPoint; }
    }

    public bool isPlacedOnMap {
        // Placement is inferred from having a parent transform.
        get { return transform.parent != null; }
    }

    public Collider mainCollider {
        get { return _mainCollider; }
    }

    public bool isFocused { get; private set; }

    public bool isShowingGeneralCloudMessage {
        get { return _generalCloudMessage != null; }
    }

    public bool isAnimatorEnabled {
        // True only with an animator that is active and enabled on an active object.
        get { return _animator && _animator.isActiveAndEnabled && gameObject.activeSelf; }
    }
}
