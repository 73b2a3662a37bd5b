/*
 * Farm visitor bound to a quest event. On Awake it adds a pooled small rounded shadow under the
 * first child of the model's "Shadow" node. Clicks open the quest panel once the quest has started
 * and the engine is off; otherwise a click on the model while at home shows a VisitorBubble and
 * focuses the character. Every click path returns true. A prioritized, not yet started quest
 * visitor that arrives out of camera is sent straight on to a waypoint; saved state is empty.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class QuestVisitor : FarmVisitor
{

  protected override void Awake()
  {
    base.Awake();

    Transform shadow = visitorModel.transform.Find("Shadow");

    if (shadow != null && shadow.childCount > 0)
    {
      shadow = shadow.GetChild(0);

      ObjectPool.GetObjectAsync<GameObject>("Prefabs/Scene/RoundedShadowSmall", o =>
      {
        // Local offset is set before SetParent with worldPositionStays false, so the 0.02 lift
        // stays relative to the new parent.
        o.transform.localPosition = new Vector3(0, 0.02f, 0);
        o.transform.SetParent(shadow, false);
      });
    }
  }

  // Pointer handling

  public override bool OnClick(PointerEventData eventData)
  {
    if (_farmEvent != null && _farmEvent.started && !engineOn)
    {
      Quest quest = _farmEvent as Quest;
      bool hasController = GameController.dailyQuests.HasAttachedController(quest);

      // While a controller is attached to a quest not yet shown and not completed, the panel is
      // not opened, but the click is still reported as handled.
      if (!hasController || quest.shown || quest.IsCompleted())
      {
        UIController.instance.ShowQuestPanel((Quest)_farmEvent);
      }

      return true;
    }
    else if (eventData.pointerPressRaycast.gameObject == visitorModel)
    {
      if (isAtHome)
      {
        UIController.instance.CreatePanel<VisitorBubble>("Prefabs/UI/VisitorBubble", bubble =>
        {
          // Dismissing the bubble clears the focus set just below.
          bubble.AddDismissListener(p => _characterMovement.OnFocus(false)).Show(this);
        });

        _characterMovement.OnFocus(true);
      }

      return true;
    }

    return true;
  }

  public override void Arrive(FarmEvent farmEvent, ParkingSlot parkingSlot)
  {
    base.Arrive(farmEvent, parkingSlot);

    if (isArriving && !quest.started && quest.isPrioritized && Utils.IsOutOfCamera(transform.position))
    {
      // If no waypoint is found, the visitor keeps the movement set up by the base Arrive.
      Waypoint waypoint = _movementController.FindWaypoint(_movementController.currentWaypoint, residenceMask, parkingSlot.destinationMask, 15, null);

      if (waypoint != null)
      {
        _movementController.FollowPath(waypoint, parkingSlot.destinationMask);
      }
    }
  }

  protected override void ActivateEvent(FarmEvent ev)
  {
    // Assumes the event is a Quest; the cast throws otherwise.
    GameController.dailyQuests.ActivateQuest((Quest)ev);
  }

  // State handling

  public override void WriteState(ES2Writer writer)
  {

  }

  public override void ReadState(StateReader reader)
  {

  }

  // Accessors

  public Quest quest { get { return _farmEvent as Quest; } }
}
