/*
 * Duck or swan on water. A click, or a collision with anything that has a Rigidbody in its
 * parents, makes it panic. Panic also switches the movement controller into panic and plays the
 * panic sound, and calming down reverts the controller. Sound names come from the lowercased enum
 * name: Swan gives swan and swanPanic.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class WaterBird : WildAnimal {
    public enum BirdType { Duck, Swan }

    [SerializeField]
    private BirdType _birdType;

    public override float GetMovementSpeed() {
        // In panic, speed is five times normal, capped at 2: a base of 0.3 gives 1.5, and a base
        // of 0.5 gives 2.
        return _inPanic ? Mathf.Min(_movementSpeed * 5, 2f) : _movementSpeed;
    }

    public override int GetMovementRange() {
        return 5;
    }

    protected override bool HasFlattenAnimation() {
        return false;
    }

    protected virtual void OnCollisionEnter(Collision collision) {
        var rigidBody = collision.gameObject.GetComponentInParent<Rigidbody>();
        if(rigidBody != null) {
            Panic();
        }
    }

    protected override void StartPanic(Sound<Animal> sound) {
        base.StartPanic(sound);

        // Panic movement
        movement.Panic();

        // Panic sound
        PanicSound();
    }

    protected override void CalmDown() {
        base.CalmDown();

        // Panic movement
        movement.CalmDown();
    }

    public override bool OnClick(PointerEventData eventData)
    {
        // Manually start panic
        Panic();

        // On click (could have some effect here)
        return base.OnClick(eventData);
    }

    public override void SpeakSound() {
        // Sound added through panic sound
        if(_inPanic) {
            PanicSound();
            return;
        }

        // While panicking, only the panic sound plays, never the normal call.
        SoundManager.instance.Play(_birdType.ToString().ToLower(), gameObject);
    }

    public virtual void PanicSound() {
        SoundManager.instance.Play(_birdType.ToString().ToLower() + "Panic", gameObject);
    }

    protected override void SoundLoop() {
        base.SoundLoop();
    }
}
