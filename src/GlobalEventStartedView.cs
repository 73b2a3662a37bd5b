/*
 * Notification shown when a global event starts. It displays the event's title and the sprite from
 * the events board controller, mutes the parent notification panel's sound and points the camera
 * at the events board.
 */
using UnityEngine.UI;
using UnityEngine;

public class GlobalEventStartedView: View {

    private Text _eventName;
    private Image _eventIcon;
    
    public GlobalEventStartedView() {
        
    }

    private void Awake() {
        _eventName = transform.Find("EventName").GetComponent<Text>();
        _eventIcon = transform.Find("EventImage").GetComponent<Image>();
        transform.Find("Label").GetComponent<Text>().text = Utils.GetLocalized("GlobalEvent.Started");
    }

    protected override void ApplyObject(object obj) {
        GlobalEventController gb = obj as GlobalEventController;
        TimedEvent evt = gb.currentEvent;
        _eventName.text = evt.GetTitle();
        GameController.eventsBoard.eventController.GetSpriteForEvent(evt, s => {
            _eventIcon.sprite = s;
        });
        // Needs a NotificationPanel ancestor; otherwise this lookup returns null.
        GetComponentInParent<NotificationPanel>().playSound = false;
        CameraController.instance.SetLookAt(
            gb.GetEventsBoard().transform.position
        );
    }
}
