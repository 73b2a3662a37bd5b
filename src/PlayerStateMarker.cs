/*
 * Shows a badge for a player's flagged state. ResolveState picks one state from the player and an
 * optional exception. SetState swaps the child image's sprite, and it hides both images when the
 * state is None.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerStateMarker : MonoBehaviour {
    public enum State { None, Banned, SaveManipulated, ModifiedSignature }
    
    [SerializeField] private Sprite _modifiedSignatureState;
    [SerializeField] private Sprite _saveManipulationState;
    [SerializeField] private Sprite _bannedState;

    private Image _stateImage;
    private Image _background;
    private State _state;

    /// <summary>
    /// Checks run in priority order, so a modified player reports ModifiedSignature even when also
    /// banned or when the exception is an AccessViolationException.
    /// </summary>
    public static State ResolveState(Player player, System.Exception exception = null) {
        if(player.modified) return State.ModifiedSignature;
        if(exception is System.AccessViolationException) return State.SaveManipulated;
        if(player.banned) return State.Banned;
        return State.None;
    }

    void Awake() {
        _stateImage = transform.GetChild(0).GetComponent<Image>();
        _background = GetComponent<Image>();
    }

    void OnEnable() {
        SetState(_state);
    }

    public void SetState(State state) {
        _state = state;
        // The state is stored before this guard, so a call made before Awake finds the images is
        // reapplied by OnEnable.
        if(_stateImage == null || _background == null) return;
        _stateImage.enabled = !(state == State.None);
        _background.enabled = !(state == State.None);
        switch (state) {
            case State.Banned:
                _stateImage.sprite = _bannedState;
                break;
            case State.SaveManipulated:
                _stateImage.sprite = _saveManipulationState;
                break;
            case State.ModifiedSignature:
                _stateImage.sprite = _modifiedSignatureState;
                break;
        }
    }
}
