using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The drivable tractor: harvests the fields it drives over while its harvester is on, and carries
/// the tractor orders of the board through its cargo controller.
/// </summary>
public class TractorController : WheelVehicle
{
	/// <summary>
	/// Collision energy that gives the full penalty of a delivery.
	/// </summary>
	private const float MAX_COLLISION_ENERGY = 1000f;

	[SerializeField] private Transform _cargoAnchor;
	[SerializeField] private GameObject _cargoBoxes;
	[SerializeField] private GameObject _harvester;

	private readonly CargoController _cargo = new CargoController();
	private Tractor _building;
	private bool _harvesterEnabled;
	private int _cropsLayer;

	protected override void Awake()
	{
		base.Awake();
		_cropsLayer = LayerMask.NameToLayer("Crops");
		if (_harvester == null)
		{
			Transform harvester = transform.Find("Harvester");
			_harvester = harvester != null ? harvester.gameObject : null;
		}
		SetHarvesterEnabled(false);
		RefreshCargoVisibility();
	}

	public Tractor building
	{
		get
		{
			if (_building == null)
			{
				_building = GetComponentInParent<Tractor>();
			}
			return _building;
		}
	}

	public CargoController cargo
	{
		get { return _cargo; }
	}

	public Vector3 cargoPosition
	{
		get { return _cargoAnchor != null ? _cargoAnchor.position : transform.position; }
	}

	protected override string GetSoundKey()
	{
		return "tractorEngine";
	}

	public override Transform GetInputPanel()
	{
		return UIController.tractorPanel;
	}

	public override void AttachToInputPanel(Transform inputPanel)
	{
		base.AttachToInputPanel(inputPanel);

		Transform throttle = inputPanel.Find("Throttle");
		if (throttle != null)
		{
			BoatThrottle input = throttle.GetComponent<BoatThrottle>();
			input.onThrottle = OnThrottle;
			input.onThrottleReleased = Release;
		}

		Transform info = inputPanel.Find("InfoButton");
		if (info != null)
		{
			Utils.SetListener(info.GetComponent<UnityEngine.UI.Button>().onClick, () => UIController.instance.ShowTractorHintPanel(null, false));
		}
	}

	private void OnThrottle(float value)
	{
		if (value > 0f)
		{
			MoveForward(value);
		}
		else
		{
			MoveBackward(-value);
		}
	}

	public override void StartEngine()
	{
		base.StartEngine();
		SetHarvesterEnabled(true);
		_cargo.OnEngineStarted();
	}

	public override void StopEngine()
	{
		base.StopEngine();
		SetHarvesterEnabled(false);
		_cargo.OnEngineStopped();
	}

	public void SetHarvesterEnabled(bool enabled)
	{
		_harvesterEnabled = enabled;
		if (_harvester != null)
		{
			_harvester.SetActive(enabled);
		}
	}

	public void OnCargoStateChanged(CargoController.Step step)
	{
		RefreshCargoVisibility();
	}

	/// <summary>
	/// The boxes ride on the tractor from loading until the goods are delivered.
	/// </summary>
	private void RefreshCargoVisibility()
	{
		if (_cargoBoxes != null)
		{
			_cargoBoxes.SetActive(_cargo.step == CargoController.Step.DELIVER);
		}
	}

	public override bool OnClick(PointerEventData eventData)
	{
		if (!engineOn && building != null && building.IsRepaired())
		{
			StartEngine();
		}
		return true;
	}

	/// <summary>
	/// With the harvester on, crops of fields it touches are harvested like a swipe would.
	/// </summary>
	protected override void OnTriggerEnter(Collider collider)
	{
		base.OnTriggerEnter(collider);

		if (_harvesterEnabled && collider.gameObject.layer == _cropsLayer)
		{
			Crop crop = collider.GetComponentInParent<Crop>();
			if (crop != null && crop.building is Field)
			{
				crop.OnHit();
			}
		}
	}

	protected override void HandleCollision(Collision collision, float energy)
	{
		base.HandleCollision(collision, energy);
		if (_cargo.hasCargo)
		{
			_cargo.AddPenalty(energy / MAX_COLLISION_ENERGY);
		}
	}

	public override void WriteState(ES2Writer writer)
	{
		_cargo.WriteState(writer);
	}

	public override void ReadState(StateReader reader)
	{
		_cargo.ReadState(reader);
		RefreshCargoVisibility();
	}
}
