/*
 * Shows a nectar source's fill level. A progress view is used while the source has nectar, and an
 * idle view asking for water is used when it is empty. ApplyObject sets the header and icons.
 * LazyUpdate switches views and updates the bar. Dragging the action button casts a ray at the
 * Buildings layer; on a hit with water in the barn, it waters the source unless the source is
 * full.
 */
using UnityEngine;
using UnityEngine.UI;

public class NectarSourceInfoPanel : Panel {

	protected Transform _defaultPanel, _idlePanel;
	ProgressBar _productionProgressBar;

	protected DragObject _actionButton;
	Text _infoLabel;

	NectarSource _nectarSource;

	ObjectSwipeDetector _swiper;

	protected override void Awake() {
		base.Awake();
		_defaultPanel = transform.Find("Wrapper/Content/Default");
		_idlePanel = transform.Find("Wrapper/Content/Idle");
		_productionProgressBar = transform.Find("Wrapper/Content/Default/ProgressBar").GetComponent<ProgressBar>();
		_actionButton = transform.Find("BackgroundWrapper/ActionButton").GetComponent<DragObject>();
		_infoLabel = _idlePanel.transform.Find("Text").GetComponent<Text>();
		_actionButton.onDragStartEvent = delegate(DragObject e) {
			// A new WaterDispenser tied to this panel is created at the start of every drag.
			_swiper = new WaterDispenser(this);
		};
		_actionButton.onDragEvent = delegate(DragObject e) {
			return OnDragUpdate();
		};
	}

	protected override void ApplyObject(object obj) {
		_nectarSource = obj as NectarSource;
		transform.Find("Wrapper/BuildingInfoHeader/Title").GetComponent<Text>().text = _nectarSource.GetType().Name;
		UIController.GetSprite(_nectarSource.GetType(), delegate(Sprite s) {
			transform.Find("Wrapper/BuildingInfoHeader/Image").GetComponent<Image>().sprite = s;
		});
		UIController.DisplaySprite(typeof(Nectar), _defaultPanel.Find("Icon").GetComponent<Image>());
		UIController.DisplaySprite(typeof(Nectar), _idlePanel.Find("Icon").GetComponent<Image>());
	}

	protected override void LazyUpdate() {
		if(_nectarSource.HasNectar()) {
			// Views are switched only when the state changes, so the idle label text is written
			// once per switch to idle.
			if(!_defaultPanel.gameObject.activeSelf) {
				_idlePanel.gameObject.SetActive(false);
				_defaultPanel.gameObject.SetActive(true);
			}
			// The float casts avoid integer division. For example, fill 3 and capacity 10 give
			// progress 0.3 and the text "3/10".
			_productionProgressBar.SetProgress((float)_nectarSource.fill / (float)_nectarSource.capacity);
			_productionProgressBar.text = string.Format("{0}/{1}", _nectarSource.fill, _nectarSource.capacity);
		} else {
			if(!_idlePanel.gameObject.activeSelf) {
				_idlePanel.gameObject.SetActive(true);
				_defaultPanel.gameObject.SetActive(false);
				_infoLabel.text = "To get more nectar, water this decoration.";
			}
		}
	}

	bool OnDragUpdate() {
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit rayHit;
		// The ray reaches 100 units and only considers colliders on the Buildings layer.
		if(Physics.Raycast(ray, out rayHit, 100f, LayerMask.GetMask("Buildings"))) {
			if(Storage.barn.Count(typeof(Water)) > 0) {
				if(_nectarSource.fill == _nectarSource.capacity) {
					UIController.ShowToastMessage("Nectar source is full");
					return false;
				}
				_nectarSource.Water();
				// Every building hit returns false, whether the source was watered, was full or no
				// water was left. The method returns true only while the pointer is over no
				// building.
				return false;
			} else {
				UIController.ShowToastMessage("No water left!");
				return false;
			}
		}
		return true;
	}
}
