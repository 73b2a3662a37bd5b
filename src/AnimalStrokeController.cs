/*
 * Turns touch gestures on a FarmAnimal into animator states and sounds. Tap, swipe and pan
 * recognizers are built once in Awake, but BeginInteraction registers them with TouchKit only
 * after limiting them to a screen rectangle. StopInteraction removes them again, so calls should
 * come in Begin then Stop pairs.
 */
using UnityEngine;

public class AnimalStrokeController : MonoBehaviour {
    // Other
    private FarmAnimal _animal;

    // Interaction
    private bool _interaction;
    private TouchKit _touchKit;
    private TKTapRecognizer _tapRecognizer;
    private TKSwipeRecognizer _horSwipeRecognizer;
    private TKSwipeRecognizer _verSwipeRecognizer;
    private TKPanRecognizer _panRecognizer;
    private Animator _animator;
    /// <summary>
    /// The last pan delta. A sign change between it and the next delta on either axis counts as a
    /// back-and-forth stroke.
    /// </summary>
    private Vector2 _previousPan = Vector3.zero;

    protected virtual void Awake()
	{
        _animal = GetComponent<FarmAnimal>();
        _animator = _animal.GetComponentInChildren<Animator>();

        _touchKit = gameObject.AddComponent<TouchKit>();

        _tapRecognizer = new TKTapRecognizer(0.5f);
        _tapRecognizer.gestureRecognizedEvent += (e) =>
        {
            OnTap();
        };

        _horSwipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Horizontal, 1.0f, 1.5f);
        _horSwipeRecognizer.gestureRecognizedEvent += (e) =>
        {
            OnSwipe(TKSwipeDirection.Horizontal);
        };

        _verSwipeRecognizer = new TKSwipeRecognizer(TKSwipeDirection.Vertical, 1.0f, 1.5f);
        _verSwipeRecognizer.gestureRecognizedEvent += (e) =>
        {
            // The vertical recognizer reports Up, which OnSwipe turns into the hop animation.
            OnSwipe(TKSwipeDirection.Up);
        };

        _panRecognizer = new TKPanRecognizer(0.5f);
        _panRecognizer.gestureRecognizedEvent += (e) =>
        {
            OnPan(e);
        };
        _panRecognizer.gestureCompleteEvent += (e) =>
        {
            OnPanComplete();
        };
    }

    /// <summary>
    /// Converts a pixel rect into TouchKit design resolution. For a 1000×800 screen, a rect at
    /// (100, 200) sized 400×300, and a 2000×1600 design, this gives xMin 200, yMin 600 (y is
    /// flipped using yMax) and a size of 800×600.
    /// </summary>
    public void BeginInteraction(Rect screenArea)
    {
        Debug.Log("Start interaction");
        // Enable interaction
        _interaction = true;

        Debug.Log("TouchKit rect: " + _touchKit.designTimeResolution);
        // Calculate touchable area
        Vector2 designTimeResolution = _touchKit.designTimeResolution;
        float xScale = screenArea.x / Screen.width;
        float yScale = (Screen.height - screenArea.yMax) / Screen.height;

        float xMin = designTimeResolution.x * xScale;
        float yMin = designTimeResolution.y * yScale;
        // The area spans from the rect's offset over the rect's own size, scaled to the design
        // resolution.
        TKRect rect = new TKRect(xMin, yMin, designTimeResolution.x * (screenArea.width / Screen.width), designTimeResolution.y * (screenArea.height / Screen.height));
        _tapRecognizer.boundaryFrame = rect;
        _horSwipeRecognizer.boundaryFrame = rect;
        _verSwipeRecognizer.boundaryFrame = rect;
        _panRecognizer.boundaryFrame = rect;

        // Enable touch gesture
        _touchKit.addGestureRecognizer(_tapRecognizer);
        _touchKit.addGestureRecognizer(_horSwipeRecognizer);
        _touchKit.addGestureRecognizer (_verSwipeRecognizer);
        _touchKit.addGestureRecognizer(_panRecognizer);
    }

    public void StopInteraction()
    {
        _interaction = false;
        _touchKit.removeGestureRecognizer(_tapRecognizer);
        _touchKit.removeGestureRecognizer(_horSwipeRecognizer);
        _touchKit.removeGestureRecognizer(_verSwipeRecognizer);
        _touchKit.removeGestureRecognizer(_panRecognizer);
    }

    public bool HasInteraction()
    {
        return _interaction;
    }

    protected void OnTap()
    {
        _animator.SetBool("IsTouching", true);
        _animator.Play("AnimalPrepareJump");
        _animal.SpeakSound();
    }

    protected void OnSwipe(TKSwipeDirection direction)
    {
        if(direction == TKSwipeDirection.Horizontal)
        {
            _animator.SetTrigger("IsChasing");
        }
        else if(direction == TKSwipeDirection.Up)
        {
            _animator.Play("AnimalHop");
        }
        _animal.SpeakSound();
    }

    protected void OnPan(TKPanRecognizer r)
    {
        Vector2 position = r.deltaTranslation;

        // A product below zero means the pan reversed on that axis, which switches on the laying
        // state.
        if (_previousPan.y * position.y < 0.0f || _previousPan.x * position.x < 0.0f)
        {
            _animator.SetBool("IsLaying", true);
        }

        _previousPan = position;
    }

    /// <summary>
    /// When the pan ends, the laying state is turned off and the animal makes its sound.
    /// </summary>
    protected void OnPanComplete()
    {
        _animator.SetBool("IsLaying", false);
        _animal.SpeakSound();
    }

    protected void OnRotate(float rotation)
    {
        Debug.Log("Rotate: " + rotation);
    }
}
