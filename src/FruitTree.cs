/*
 * Grows fruit on a tree model in two visual stages. Watering starts production of the single
 * recipe for GetProductType. A stage change then swaps in a stage prefab, and reaching the last
 * stage hangs fruit on its spawn points; hitting a fruit collects it. Three flags in
 * _spawnPointFlags record which spawn points hold fruit, and they are saved ahead of the base
 * state. The final-stage model must load before fruit can spawn, because loading it is what fills
 * _spawnPoints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Fruit trees represent growing fruits
/// </summary>
public abstract class FruitTree : StagedProductionBuilding
{
	/// <summary>
	/// Number of fruit slots; SpawnFruits reads _spawnPoints by flag index, so the final-stage
	/// prefab must supply a spawn point for each flag.
	/// </summary>
	private static readonly int FRUITS_MAX = 3;

	private Tree _tree;
	private List <Transform> _spawnPoints;
	/// <summary>
	/// True where a fruit hangs on the spawn point of the same index; ReadState replaces the whole
	/// array.
	/// </summary>
	private bool[] _spawnPointFlags = new bool[FRUITS_MAX];
	/// <summary>
	/// Set while the watering animation plays; OnStageChanged waits for it to clear before swapping
	/// models.
	/// </summary>
	private bool _watering = false;

	// Building - Overrides

	protected override bool ShouldAddBuildingGiftBox ()
	{
		return true;
	}

	// StagedBuilding - Implementation

	protected override IEnumerator Initialize() {
		// Binds the production controller to the one recipe this tree yields before the base
		// initialization runs.
		productionController.currentRecipe = RecipesManager.GetRecipe(GetProductType());
		return base.Initialize ();
	}

	// Building - Overrides

	protected override void OnModelChanged (GameObject model) {
		base.OnModelChanged (model);

		// Replace tree object and find spawn points
		if (this.isInitial || _state != State.BUILDING || this._constructionController.IsCompleted ()) {
			SetModelForStage (GetDefaultModelStage ());
		}
	}

	protected override void OnModelRemoved () {
		base.OnModelRemoved ();
		if (_tree != null) {
			ObjectPool.Dispose (_tree.gameObject);
			_tree = null;
		}
	}

	protected virtual int GetDefaultModelStage(){
		// Defaults to the last stage, 2, the only stage whose model carries spawn points.
		return GetStageCount ();
	}

	public override Bounds GetBounds ()
	{
		_cachedBounds.center = this.transform.position;
		// A tree is 1.5 sectors wide and deep and 2 tall; Water uses this height to place the
		// watering can.
		_cachedBounds.size = new Vector3 (Map.SECTOR_SIZE * 1.5f, Map.SECTOR_SIZE * 2f, Map.SECTOR_SIZE * 1.5f);
		return new Bounds(_cachedBounds.center, _cachedBounds.size);
	}

	// StagedProductionBuilding - Overrides

	protected override int GetStageCount() {
		return 2;
	}

	// StagedProductionBuilding - Overrides

	/// <summary>
	/// When the construction is finished, setup!
	/// </summary>
	protected override void OnStageChanged(int stage) {
		// The model swap waits until watering ends so the watering animation finishes on the
		// current model; reaching the last stage then hangs the fruit.
		RunWhen (() => {
			SetModelForStage (stage, () => {
				if(stage == GetStageCount()) {
					OnFruitsReady ();
				}
			});
		}, () => {
			return !this._watering;
		});
	}

	private void OnFruitsReady ()
	{
		// With no fruit left, every spawn point is refilled for a new harvest; with some still
		// flagged, for example after loading a save with one fruit left, only those are respawned.
		if (GetFruitCount () == 0) {
			for (int i = 0; i < _spawnPointFlags.Length; i++) {
				_spawnPointFlags [i] = true;
			}
		}
		SpawnFruits ();
	}

	/// <summary>
	/// Sets the model in animation.
	/// </summary>
	private void SetModelForStage(int stage, Action callback = null) {
		string buildingType = this.GetType ().Name;
		// For AppleTree at stage 2 this gives Prefabs/Buildings/AppleTree/AppleTreeStage2.
		string prefabName = "Prefabs/Buildings/" + buildingType + "/" + buildingType + "Stage" + stage;
		// The loaded tree is renamed to its prefab path below, so a matching name means this stage
		// is already shown and only the callback runs.
		if (_tree != null && _tree.name.Equals (prefabName)) {
			if (callback != null) {
				callback.Invoke ();
			}
			return;
		}
		// The old tree is disposed only when the new one arrives, so the previous model stays
		// visible while loading.
		ObjectPool.GetObjectAsync<GameObject> (prefabName, (newTree) => {
			if(_tree != null){
				ObjectPool.Dispose(_tree.gameObject);
			}
			_tree = newTree.GetComponent<Tree>();
			_tree.name = prefabName;
			_tree.transform.SetParent(_model.transform);
			_tree.transform.localPosition = Vector3.zero;
			// The animator follows the new model; Water plays its watering clip on it.
			_animator = _tree.GetComponentInChildren<Animator>();

			// Only the final-stage prefab provides spawn points; earlier stages keep the previous
			// list.
			if(stage == GetStageCount()) _spawnPoints = _tree.transform.Find("Model/SpawnPoints").ToList();

			if (callback != null) {
				callback.Invoke ();
			}

			// The new model changes the building's size and meshes, so the cached bounds and the
			// material modifier are refreshed.
			InvalidateBounds ();
			_materialModifier.RefreshMeshes ();
		});
	}

	// Clickable impl.

	public override bool OnClick (PointerEventData eventData)
	{
		if (_state == State.BUILDING) {
			PlayFocusSound ();
		}

		return base.OnClick (eventData);
	}

	/// Specific sound for fruits focus
	protected override void PlayFocusSound(){
		SoundManager.instance.Play("fruitTreeFocus");
	}

	// IProduction

	public override void ProductionSound (){
		// Dont override sound, we use another for watering, to use directly
	}

	public override void Water ()
	{
		// Watering starts only from idle production; otherwise nothing happens and no water is
		// used.
		if (this.productionController.IsIdle ()) {
			// Flag watering, to wait while watering the shake animation
			this._watering = true;

			// Consume water
			Storage.Remove (typeof(Water), 1);

			// Start watering the tree
			productionController.StartProduction (productionController.currentRecipe);

			// Play watering animation
			ObjectPool.GetObjectAsync<GameObject> (Prefabs.WATERING_CAN, delegate(GameObject o) {
				// Place the watering can above tree
				var dropPosition = this.transform.position;
				// Sets an absolute height equal to the bounds height plus 1.2, for example two
				// sectors plus 1.2 for a tree, not an offset from the tree's base.
				dropPosition.y = GetBounds ().size.y + 1.2f;
				o.transform.position = dropPosition;
				o.GetComponentInChildren<Animator>().Play("CloudRain");
				// Play water sound
				SoundManager.instance.PlayAndDispose ("watering", o);
				// Play tree watering animation
				_animator.Play("WateringTree");
				// After watering animation is finished, unflag watering state
				Invoke(()=>{
					// The 1.8 second delay matches the can's disposal below, so the flag clears as
					// the can goes away.
					this._watering = false;
				}, 1.8f);
				ObjectPool.Dispose (o, 1.8f);
			});

			Events.Trigger (GameEvent.Type.TREE_WATERED, this);
		}
	}

	// IFarmAsset - Implementation

	public override void CollectCrop (Crop crop)
	{
		// Only fruit parented to one of this tree's spawn points can be collected.
		var position = _spawnPoints.IndexOf (crop.transform.parent);
		if (position < 0)
			return;

		// The fruit leaves the tree only if the base class accepts collecting a produced good.
		if (CollectProducedGood ()) {
			_tree.Shake();
			Collect (crop);
		}
	}

	protected override bool CanFinalize ()
	{
		// True when exactly one fruit remains, for example flags false, true, false.
		return GetFruitCount () == 1;
	}

	private int GetFruitCount ()
	{
		return _spawnPointFlags.Count (b => b);
	}

	/// <summary>
	/// Spawns a fruit for each spawn point flagged.
	/// </summary>
	private void SpawnFruits()
	{
		for (var i = 0; i < _spawnPointFlags.Length; i++) {
			if (_spawnPointFlags [i]) {
				SpawnAndAddFruit (productionController.currentRecipe, _spawnPoints[i]);
			}
		}
	}

	/// <summary>
	/// Spawns a fruit and adds it to the spawn point.
	/// </summary>
	private void SpawnAndAddFruit(Recipe recipe, Transform spawnPoint)
	{
		ObjectPool.GetObjectAsync <GameObject> (Prefabs.GetProductName (recipe.product.type), (fruit) => {
			// Passing false keeps local coordinates, so the fruit sits exactly at the spawn point;
			// the Crop link routes a hit back to CollectCrop.
			fruit.transform.SetParent(spawnPoint, false);
			fruit.GetOrAddComponent<Crop>().building = this;

			var rigidbody = fruit.GetComponent<Rigidbody>();
			// Kinematic keeps the fruit hanging still until Collect releases it.
			rigidbody.isKinematic = true;
		});
	}

	private void Collect(Crop crop) {
		var fruit = crop.gameObject;
		var pos = _spawnPoints.IndexOf (crop.transform.parent);
		// Clearing the flag keeps GetFruitCount and the saved state in step with the fruit leaving
		// the tree.
		_spawnPointFlags[pos] = false;

		fruit.transform.SetParent(null);
		fruit.GetOrAddComponent<SelfCollectingProduct>().producedGood = productionController.currentRecipe;
		fruit.GetComponent<Rigidbody>().isKinematic = false;
		// Pushes the fruit in a random horizontal direction, each axis between -20 and 20 before
		// scaling, so it drops away from the tree.
		fruit.GetComponent<Rigidbody>().AddForce(new Vector3(UnityEngine.Random.Range(-20f,20f), 0f, UnityEngine.Random.Range(-20f,20f)) * Utils.rigidbodyForceFactor);
	}

	public override IEnumerable<Recipe> GetRecipes ()
	{
		var recipes = new List <Recipe>();
		recipes.Add(RecipesManager.GetRecipe(GetProductType()));
		return recipes;
	}

	public abstract Type GetProductType ();

	private void OnCollisionEnter (Collision collision){
		// Shake tree when having a medium impact
		if (Utils.Energy(collision) > Values.TREE_SHAKE_IMPACT_ENERGY){
			_tree.Shake ();
		}
	}

	public override int GetConstructionStagesCount ()
	{
		// One construction stage, separate from the two growth stages in GetStageCount.
		return 1;
	}

	// Clickable - Implementation

	public override Type GetPanelType(){
		return typeof(FruitTreePanel);
	}

	public override string GetPanelPrefab(){
		return "Prefabs/UI/BuildingPanels/FruitTreePanel";
	}

	protected override void OnResetState() {
		base.OnResetState ();

		_watering = false;
		if (_spawnPoints != null) {
			// Each spawn point's first child is its fruit, which returns to the pool before the
			// list is cleared.
			_spawnPoints.ForEach (t => {
				if (t != null && t.childCount > 0) {
					ObjectPool.Dispose (t.GetChild (0).gameObject);
				}
			});
			_spawnPoints.Clear ();
		}
	}

	public override void Dispose(){
		base.Dispose ();

		if (_tree != null) {
			ObjectPool.Dispose (_tree.gameObject);
			_tree = null;
		}

	}

	// Savable Impl.

	public override void WriteState(ES2Writer writer) {
		// Flags are written before the base state and ReadState reads them in the same order, so
		// both must change together.
		writer.Write (_spawnPointFlags);
		base.WriteState (writer);
	}
		
	public override void ReadState(StateReader reader) {
		_spawnPointFlags = reader.reader.ReadArray<bool>();
		base.ReadState (reader);
	}
}
