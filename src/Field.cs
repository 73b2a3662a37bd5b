/*
 * Crop field that moves through unplowed, plowed and growing states, then back to unplowed on
 * harvest. Plow switches the ground model, external callers start production, and each production
 * stage swaps in a pooled crop model under the Crop child. Collecting a product spawns a flying
 * bundle. The field state is kept in _fieldState even before a model exists and is reapplied when
 * the model loads; it is saved after the base state, so reads must follow the same order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Building that represents a single field repository.
/// </summary>
public class Field : StagedProductionBuilding
{
    /// <summary>
    /// Number of growth stages reported to the base class through GetStageCount.
    /// </summary>
    private static readonly int MAX_STAGES = 3;

    protected GameObject _groundPlowed;
    protected GameObject _groundUnplowed;
    private FieldState _fieldState;
    private Transform _crop;
    private GameObject _stageModel;

    public int defaultTypeIndex = -1;

    protected enum FieldState
    {
        UNPLOWED,
        PLOWED,
        CROP,
    }

    /// <summary>
    /// Attaches a stage object at the parent's origin with no rotation.
    /// </summary>
    public static void SetParent(Transform stage, Transform parent)
    {
        stage.SetParent(parent);
        stage.localPosition = Vector3.zero;
        stage.localRotation = Quaternion.identity;
        stage.localScale = new Vector3(stage.localScale.z, stage.localScale.y, stage.localScale.z);
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnModelChanged(GameObject model)
    {
        base.OnModelChanged(model);

        // The Crop component lets swipe tools find this field from the model's colliders.
        model.GetOrAddComponent<Crop>().building = this;

        _groundPlowed = model.transform.Find("GroundPlowed").gameObject;
        _groundUnplowed = model.transform.Find("GroundUnplowed").gameObject;
        _crop = model.transform.Find("Crop");

        // Reapplies the stored state to the freshly found ground objects, which did not exist when
        // the state was last applied.
        ApplyFieldState(_fieldState);
    }

    protected override void OnCreateShadow()
    {
        ApplyStaticShadow(_model.transform.Find("Shadow"), Prefabs.SHADOW_SQUARE_FLAT);
    }

    public override IEnumerable<Recipe> GetRecipes()
    {
        List<Recipe> recipes = new List<Recipe>();

        recipes.Add(RecipesManager.GetRecipe(typeof(Wheat)));
        recipes.Add(RecipesManager.GetRecipe(typeof(Corn)));
        recipes.Add(RecipesManager.GetRecipe(typeof(Bean)));
        recipes.Add(RecipesManager.GetRecipe(typeof(Sugarcane)));
        recipes.Add(RecipesManager.GetRecipe(typeof(Carrot)));
        recipes.Add(RecipesManager.GetRecipe(typeof(Pumpkin)));
        recipes.Add(RecipesManager.GetRecipe(typeof(Cotton)));
        recipes.Add(RecipesManager.GetRecipe(typeof(Tomato)));
        recipes.Add(RecipesManager.GetRecipe(typeof(Potato)));
        recipes.Add(RecipesManager.GetRecipe(typeof(Strawberry)));

        return recipes;
    }

    public override bool OnClick(PointerEventData eventData)
    {
        if (!IsUnlocked())
        {
            OnClickWhenLocked();
            return true;
        }

        return base.OnClick(eventData);
    }

    public override void OnFocusGained()
    {
        base.OnFocusGained();
        _materialModifier.SetOutlineEnabled(true);
    }

    public override void OnFocusLost()
    {
        base.OnFocusLost();
        _materialModifier.SetOutlineEnabled(false);
    }

    protected override void PlayFocusSound()
    {
        SoundManager.instance.PlayAndDispose("clickOnField", gameObject);
    }

    public override void OnProductCollected(Recipe recipe)
    {
        base.OnProductCollected(recipe);
        SpawnBundle(recipe);

        // Removes the grown crop model and clears the reference so a later ApplyStage does not
        // dispose it again.
        ObjectPool.Dispose(_stageModel);
        _stageModel = null;
        ApplyFieldState(FieldState.UNPLOWED);

        SoundManager.instance.PlayAndDispose("harvestField", gameObject);
    }

    private void SpawnBundle(Recipe recipe)
    {
        // Position is captured before the asynchronous load so the bundle spawns where the field
        // was when harvested.
        Vector3 spawnPosition = transform.position;

        ObjectPool.GetObjectAsync<GameObject>("Prefabs/Products/" + recipe.product.type.Name, delegate (GameObject t)
        {
            t.transform.position = spawnPosition;
            SelfCollectingProduct product = t.GetOrAddComponent<SelfCollectingProduct>();

            // In intro mode the product gets no recipe and no harvest event is fired.
            if (!GameController.introMode)
            {
                product.producedGood = recipe;
                Events.Trigger(GameEvent.Type.FIELD_HARVESTED, recipe.product.type.Name);
            }

            Rigidbody r = t.GetComponent<Rigidbody>();
            r.AddForce(new Vector3(0, 300, 0) * Utils.rigidbodyForceFactor);
            r.AddTorque(new Vector3(200, 0, 200));
        });
    }

    protected override int GetStageCount()
    {
        return MAX_STAGES;
    }

    protected override void OnStageChanged(int stage)
    {
        // Deferred until a model exists, because the stage model is parented under the model's
        // Crop child.
        RunWhen(delegate
        {
            ApplyFieldState(FieldState.CROP);
            System.Type type = productionController.currentRecipe.product.type;
            ApplyStage(Prefabs.GetBuildingStage("Field", type.Name + "Field", stage));
        }, delegate
        {
            return _model != null;
        });
    }

    public void ApplyStage(string stageName)
    {
        // A null name clears the current stage model immediately.
        if (stageName == null)
        {
            ObjectPool.Dispose(_stageModel);
            _stageModel = null;
        }
        else
        {
            ObjectPool.GetObjectAsync<GameObject>(stageName, delegate(GameObject o)
            {
                // The previous stage stays visible until the new one has loaded, then is replaced.
                if (_stageModel != null)
                {
                    ObjectPool.Dispose(_stageModel);
                }

                _stageModel = o;
                _stageModel.transform.SetParent(_crop, false);

                // Lets the material modifier pick up the new meshes, such as for the focus
                // outline.
                _materialModifier.RefreshMeshes();
            });
        }
    }

    public void Plow()
    {
        // Plowing only applies to an unplowed field; other states are ignored.
        if (IsUnplowed())
        {
            ObjectPool.GetObjectAsync<GameObject>(Prefabs.PARTICLES_GROUND, delegate(GameObject obj)
            {
                obj.transform.SetParent(transform, false);
                obj.GetComponent<ParticleSystem>().Play();
                // Particles are returned to the pool after 1 second.
                ObjectPool.Dispose(obj, 1);
            });

            ApplyFieldState(FieldState.PLOWED);
            SoundManager.instance.PlayAndDispose("plowField", gameObject);
        }
    }

    protected void ApplyFieldState(FieldState state)
    {
        _fieldState = state;

        // Ground objects may not exist yet before the model loads; the state is still stored.
        if (_groundPlowed)
        {
            _groundPlowed.SetActive(state == FieldState.PLOWED);
        }
        if (_groundUnplowed)
        {
            _groundUnplowed.SetActive(state == FieldState.UNPLOWED);
        }
    }

    public bool IsUnplowed()
    {
        return _fieldState == FieldState.UNPLOWED;
    }

    public bool IsReadyForSeed()
    {
        return _fieldState == FieldState.PLOWED;
    }

    public override void Water()
    {
        // Watering works only during production and costs one Water from storage.
        if (productionController.IsInProduction())
        {
            Storage.Remove(typeof(Water), 1);

            ObjectPool.GetObjectAsync<GameObject>(Prefabs.WATERING_CAN, delegate(GameObject o)
            {
                Vector3 p = transform.position;

                p.z -= 1.2f; // trick to bring them front
                p.y = 1.2f;
                o.transform.position = p;

                o.GetComponentInChildren<Animator>().Play("CloudRain");

                // The speed-up lands 1 second after the can appears, and the can is returned to
                // the pool at 1.8 seconds.
                Invoke("SpeedUpWithWater", 1);
                SoundManager.instance.PlayAndDispose("watering", o);

                ObjectPool.Dispose(o, 1.8f);

                Events.Trigger(GameEvent.Type.FIELD_WATERED, this);
            });
        }
    }

    public override void ProductionSound()
    {
        // do not play any sound
    }

    private void SpeedUpWithWater()
    {
        productionController.SpeedUp(1f);
    }

    #region Panel

    public override Type GetPanelType()
    {
        return typeof(FieldInfoPanel);
    }

    public override string GetPanelPrefab()
    {
        return "Prefabs/UI/BuildingPanels/FieldInfoPanel";
    }

    protected override void OnClickWhenLocked()
    {
        ShowDefaultUnlockMessage();
    }

    #endregion

    #region Save/Load

    public override void WriteState(ES2Writer writer)
    {
        base.WriteState(writer);
        writer.Write((int)_fieldState);
    }

    public override void ReadState(StateReader reader)
    {
        base.ReadState(reader);

        // Read in the same position WriteState wrote it, right after the base state.
        FieldState state = (FieldState)reader.Read<int>();
        ApplyFieldState(state);
    }

    protected override void OnResetState()
    {
        base.OnResetState();
        // Clears any crop model before showing the unplowed ground.
        ApplyStage(null);
        ApplyFieldState(FieldState.UNPLOWED);
    }

    #endregion
}
