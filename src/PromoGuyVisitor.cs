using UnityEngine;
using UnityEngine.EventSystems;

public class PromoGuyVisitor : FarmVisitor, StateMachineCallback {
    // ------------------------------------------------ PUBLIC METHODS ---------------------------------------- //
    public PromoGuyVisitor() {
    }

    /// <summary>
    /// Clicks only reach the stand while an event has started and the engine is off. The click is
    /// always reported as handled, so it never falls through to whatever is behind the visitor.
    /// </summary>
    public override bool OnClick( PointerEventData eventData ) {
        // If we are already doing an event we can't start it yet again
        if ( _farmEvent != null
             && _farmEvent.started
             && !engineOn ) {
            GameController.promoGuyStand.OnClick( eventData );
        }
        return true;
    }

    // ------------------------------------------------ PRIVATE METHODS ---------------------------------------- //
    protected override void ActivateEvent( FarmEvent ev ) {
        // The timed event starts before the bubble is shown, so the bubble can already read a
        // running event.
        GameController.promoGuyStand.eventController.StartEvent( (TimedEvent) ev );
        ShoutPromo();
    }

    public void AnimatePromo() {
        _farmVisitorAnimator.Play( "ImpatientAnim2" );
    }

    public void ShoutPromo() {
        // A bubble already on screen is never replaced, and nothing is shown while the visitor
        // model is hidden.
        if ( visitorModel.activeSelf && _bubble == null && !_bubblePending ) {
            // Any pending timed dismissal is cancelled first so that an earlier timer cannot close
            // the bubble that is about to be created.
            CancelInvoke( DismissBubble );
            DismissBubble();
            AnimatePromo();

            // The panel is created asynchronously, so _bubble stays null until this callback runs.
            _bubblePending = true;
            UIController.instance.CreatePanel<PromoGuyBubble>( Prefabs.UI_PROMO_GUY_BUBBLE, bubble => {
                _bubblePending = false;
                _bubble = bubble;
                _bubble.SetIgnoreGlobalBehaviour( true )
                    .SetDismissOutside( false )
                    .AddDismissListener( p => {
                        DismissBubble();
                    } );
                // Showing waits one second after creation. The null check covers a bubble that was
                // dismissed during that second, for example by OnBecameInvisible.
                Invoke( () => {
                    if ( _bubble != null )
                        _bubble.Show( this );
                }, 1f );

                // The bubble closes by itself six seconds after creation, which leaves about five
                // seconds of visible time after the one second delay.
                Invoke( DismissBubble, 6f );

            } );
        }
    }

    // Used to start the promo bubble when the promo guy comes to the screen
    private void OnBecameVisible() {
        ShoutPromo();
    }

    // Used to dismiss bubble when promo guy is outside the screen
    private void OnBecameInvisible() {
        DismissBubble();
    }

    /// <summary>
    /// This is safe to call repeatedly. Clearing _bubble is what lets ShoutPromo create a new
    /// bubble next time.
    /// </summary>
    private void DismissBubble() {
        if ( _bubble != null ) {
            _bubble.Dismiss();
            _bubble = null;
        }
    }

    public void OnParemeterValueChanged( string parameterName ) {
        // Do nothing
    }

    public float GetDefaultValueFrequency( string parameterName ) {
        switch ( parameterName ) {
            case "IsMoving":
                return 1.0f;
            default:
                // A return of -1 means no override, and the default frequency is used instead.
                return -1.0f; // Use default value
        }
    }

    // ------------------------------------------------ SAVE & LOAD ------------------------------------------- //
    public override void WriteState( ES2Writer writer ) {
        // No need to save the visitor relationships and animation states
    }

    public override void ReadState( StateReader reader ) {
        // No need to save the visitor relationships and animation states
    }

    // ------------------------------------------------ GETTERS AND SETTERS ----------------------------------- //
    public PromoGuyEvent promo {
        // This is null when there is no event or when the event is not a PromoGuyEvent.
        get { return _farmEvent as PromoGuyEvent; }
    }

    PromoGuyBubble _bubble;
    bool _bubblePending;
}
