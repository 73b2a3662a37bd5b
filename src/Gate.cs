using System;
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

//animation component that catches click events on farm name signs. 
//On click the Farmer's Diary is opened.
public class Gate : ClickableComponent, SerializableObject {
    #region overrides
    public override bool interactable {
        get {
            // Clicks stay disabled in read-only mode, whatever value was set.
            return !GameController.readonlyMode;
        }
        set {
            base.interactable = value;
        }
    }

	protected override int GetInitStepsCount() {
		return 1;
	}

    protected override IEnumerator Initialize() {
        _model = transform.GetChild(0).gameObject;
        _textMesh = GetComponentInChildren<TextMesh>();

        // The child model present at start is registered under the default gate prefab path, so
        // ChangeModel can dispose of it the same way as a loaded model.
        ObjectPool.Register("Prefabs/Decorations/FarmGate/DefaultGate", _model);

        return base.Initialize();
    }

    //it happens only once!
    protected override void OnGameInitialized() {
        base.OnGameInitialized();
        Events.Register(RefreshFarmNameText, GameEvent.Type.FARM_RENAMED);
    }

    //during every load of game
    protected override void OnGameLoaded() {

        // The current player's name takes priority over the farm name.
        if (GameController.playerManager.currentPlayer != null) {
            _textMesh.text = GameController.playerManager.currentPlayer.name;
        }
        else {
            _textMesh.text = GameController.farmName;
        }

    }

    //triggered when user changes farm name
    private void RefreshFarmNameText(GameEvent e) {
        _textMesh.text = GameController.farmName;
    }

    //Click event handler. It simply opens the Farmer's Diary popup.
    public override bool OnClick(PointerEventData eventData) { // eventData => mouse down
        UIController.instance.ShowFarmersDiaryPanel(1); // the player page, where the farm is named
        return true;
    }
    
    public void ChangeModel(Type type)
    {
        ObjectPool.Dispose(_model, 0);
        // The model and text mesh are replaced only when the async load finishes. _gateType
        // changes at once, so a save made before then already records the new type.
        ObjectPool.GetObjectAsync(Prefabs.GetDecoration(type), o =>
        {
            _model = o;
            _model.transform.SetParent(transform, false);
            _textMesh = _model.GetComponentInChildren<TextMesh>();
            _textMesh.text = GameController.farmName;
        });
        _gateType = type;
    }

    public void WriteState(ES2Writer writer)
    {
        // Only the short type name is written; ReadState resolves it with Type.GetType.
        writer.Write(_gateType.Name);
    }

    public void ReadState(StateReader reader)
    {
        _gateType = Type.GetType(reader.Read<string>());
        // The default gate is already in place from Initialize, so only other types cause a model
        // swap.
        if (!_gateType.Equals(typeof(DefaultGate)))
        {
            ChangeModel(_gateType);
        }
    }

    #endregion
    #region public
    public TextMesh textMesh {
        get { return _textMesh; }
    }
    #endregion
    #region private

    private TextMesh _textMesh;
    private GameObject _model;
    private Type _gateType = typeof(DefaultGate);

    protected override void OnDestroy() {
        base.OnDestroy();
        Events.Unregister(RefreshFarmNameText, GameEvent.Type.FARM_RENAMED);
    }
    #endregion
}
