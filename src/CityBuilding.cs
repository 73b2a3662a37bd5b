/*
 * A clickable town building tied to a citizen name. On Awake it registers itself in Town under
 * that name and listens for VISITOR_AT_HOME. When that citizen's visitor is already at home after
 * loading, or an at-home event for its category arrives, it starts the visitor walking along the
 * serialized waypoint path. The event path also first runs the DoQuestAction hook that subclasses
 * override. Clicking shows a toast naming the owner.
 */
using UnityEngine;
using UnityEngine.EventSystems;



public class CityBuilding : ClickableComponent
{
	[SerializeField]	protected string _citizenName;
	[SerializeField]	private bool _isShop;
	[SerializeField]	private Waypoint _walkingPath;

	private Collider _collider;


	protected override void Awake()
	{
		base.Awake();

		Town.Register(_citizenName, this);
		Events.Register(OnVisitorAtHome, GameEvent.Type.VISITOR_AT_HOME);

		_collider = GetComponentInChildren<Collider>();
	}

	protected override void OnGamePostLoad()
	{
		// A building with no citizen name skips the at-home check.
		if (_citizenName != null) {
			FarmVisitor person = GameController.instance.persons[_citizenName].vehicle;
			if (person.isAtHome) {
				StartWalking();
			}
		}
	}

	private void OnVisitorAtHome(GameEvent ev)
	{
		// The event's FarmEvent category is compared with this building's citizen name, so only
		// the matching building reacts.
		string category = ev?.GetObject<FarmEvent>().categoryName;
		if (_citizenName.Equals(category)) {
			DoQuestAction(ev);
			StartWalking();
		}
	}

	private void StartWalking()
	{
		// Without a waypoint path the visitor is left where it is.
		if (_walkingPath != null) {
			FarmVisitor person = GameController.instance.persons[_citizenName].vehicle;
			person.StartWalk(_walkingPath);
		}
	}

	/// <summary>
	/// An empty hook; subclasses override it to react to the quest carried by the at-home event.
	/// </summary>
	public virtual void DoQuestAction(GameEvent ev)
	{

	}

	public override bool OnClick(PointerEventData eventData)
	{
		Person owner = GameController.instance.persons[_citizenName];
		ToastMessage.Show(Utils.GetLocalized("Building.House.Owner", owner.visitorName), transform.position);

		return false;
	}

	/// <summary>
	/// Returns the bounds of the first collider found on this object or its children during Awake.
	/// </summary>
	public Bounds GetBounds()
	{
		return _collider.bounds;
	}

}
