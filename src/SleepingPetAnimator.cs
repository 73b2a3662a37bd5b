/*
 * Switches child Animator and SpriteRenderer pairs on or off one after another, 0.4 s apart. While
 * sleeping, it turns the object every frame to face the main camera on the horizontal plane only.
 * Entry i of the animator array is paired with entry i of the sprite renderer array.
 */
using UnityEngine;

public class SleepingPetAnimator : MonoBehaviour {
    private SpriteRenderer[] _spriteRenderers;
    private Animator[] _animators;
    private bool _isSleeping;

    private Vector3 _lookPos;

    void Awake() {
        _spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        _animators = GetComponentsInChildren<Animator>();
        _lookPos = Camera.main.transform.position - transform.position;
    }

    public void SetSleeping(bool isSleeping) {
        _isSleeping = isSleeping;

        for (int i = 0; i < _animators.Length; i++) {
            // Delays run 0, 0.4, 0.8 s and so on. Each coroutine reads _isSleeping when it fires,
            // so a later SetSleeping call made before a delay ends decides that pair's state.
            StartCoroutine(EnableAnimatorWithDelay(i, i * 0.4f));
        }
    }

    private System.Collections.IEnumerator EnableAnimatorWithDelay(int i, float delay) {
        yield return new WaitForSeconds(delay);
        _animators[i].enabled = _isSleeping;
        // The renderer array must be at least as long as the animator array for this index to be
        // valid.
        _spriteRenderers[i].enabled = _isSleeping;
    }

    public void Update() {
        if (_isSleeping) {
            _lookPos = Camera.main.transform.position - transform.position;
            // Zeroing y keeps only the yaw, so the object turns but never tilts toward the camera.
            _lookPos.y = 0;
            transform.rotation = Quaternion.LookRotation(_lookPos);
        }
    }
}
