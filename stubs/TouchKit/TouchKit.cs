// Stand-in for Prime31 TouchKit: gesture recognizers fed each frame from the engine's touches (or the
// left mouse button when there are none). Global recognizers live on a lazily created TouchKit object.
using System.Collections.Generic;
using UnityEngine;

public class TouchKit : MonoBehaviour
{
	public Vector2 designTimeResolution;

	private static TouchKit _instance;
	private readonly List<TKAbstractGestureRecognizer> _recognizers = new List<TKAbstractGestureRecognizer>();
	private readonly TKTouchReader _reader = new TKTouchReader();

	public static TouchKit instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("TouchKit");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<TouchKit>();
			}
			return _instance;
		}
	}

	// Default design resolution is the screen itself, so boundary frames are in pixels.
	private void Awake()
	{
		if (designTimeResolution == Vector2.zero)
			designTimeResolution = new Vector2(Screen.width, Screen.height);
	}

	private void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	public static float screenPixelsPerCm
	{
		get { return (Screen.dpi > 0f ? Screen.dpi : 160f) / 2.54f; }
	}

	public void addGestureRecognizer(TKAbstractGestureRecognizer recognizer)
	{
		if (!_recognizers.Contains(recognizer))
		{
			recognizer.Reset();
			_recognizers.Add(recognizer);
		}
	}

	public void removeGestureRecognizer(TKAbstractGestureRecognizer recognizer)
	{
		_recognizers.Remove(recognizer);
	}

	public static void addGlobalGestureRecognizer(TKAbstractGestureRecognizer recognizer)
	{
		instance.addGestureRecognizer(recognizer);
	}

	public static void removeGlobalGestureRecognizer(TKAbstractGestureRecognizer recognizer)
	{
		if (_instance != null)
			_instance.removeGestureRecognizer(recognizer);
	}

	// Converts a screen point (pixels, y up) to TouchKit's frame (design units, y down) for boundary checks.
	internal Vector2 ToTouchKitPoint(Vector2 screen)
	{
		float sx = Screen.width > 0 ? designTimeResolution.x / Screen.width : 1f;
		float sy = Screen.height > 0 ? designTimeResolution.y / Screen.height : 1f;
		return new Vector2(screen.x * sx, (Screen.height - screen.y) * sy);
	}

	private void Update()
	{
		List<TKTouch> touches = _reader.Read();
		if (touches.Count == 0 || _recognizers.Count == 0)
			return;
		// Callbacks may add or remove recognizers, so work on a copy.
		foreach (TKAbstractGestureRecognizer r in _recognizers.ToArray())
			if (_recognizers.Contains(r))
				r.Process(this, touches);
	}
}

public class TKTouch
{
	public int fingerId;
	public Vector2 position;
	public Vector2 deltaPosition;
	public Vector2 startPosition;
	public float startTime;
	public TouchPhase phase;

	public TKTouch(int fingerId)
	{
		this.fingerId = fingerId;
	}
}

// Keeps one TKTouch per finger across frames; fingerId -1 is the simulated mouse touch.
internal class TKTouchReader
{
	private readonly List<TKTouch> _touches = new List<TKTouch>();
	private readonly Dictionary<int, TKTouch> _live = new Dictionary<int, TKTouch>();
	private Vector2 _lastMouse;

	public List<TKTouch> Read()
	{
		_touches.Clear();
		int count = Input.touchCount;
		for (int i = 0; i < count; i++)
		{
			Touch t = Input.GetTouch(i);
			Add(t.fingerId, t.phase, t.position, t.deltaPosition);
		}
		if (count == 0)
		{
			Vector2 mouse = Input.mousePosition;
			if (Input.GetMouseButtonDown(0))
				Add(-1, TouchPhase.Began, mouse, Vector2.zero);
			else if (Input.GetMouseButtonUp(0))
				Add(-1, TouchPhase.Ended, mouse, mouse - _lastMouse);
			else if (Input.GetMouseButton(0))
				Add(-1, mouse == _lastMouse ? TouchPhase.Stationary : TouchPhase.Moved, mouse, mouse - _lastMouse);
			_lastMouse = mouse;
		}
		foreach (TKTouch t in _touches)
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				_live.Remove(t.fingerId);
		return _touches;
	}

	private void Add(int fingerId, TouchPhase phase, Vector2 position, Vector2 delta)
	{
		TKTouch touch;
		if (phase == TouchPhase.Began || !_live.TryGetValue(fingerId, out touch))
		{
			touch = new TKTouch(fingerId);
			touch.startPosition = phase == TouchPhase.Began ? position : position - delta;
			touch.startTime = Time.time;
			_live[fingerId] = touch;
		}
		touch.phase = phase;
		touch.position = position;
		touch.deltaPosition = delta;
		_touches.Add(touch);
	}
}

public struct TKRect
{
	public float x, y, width, height;

	public TKRect(float x, float y, float width, float height)
	{
		this.x = x;
		this.y = y;
		this.width = width;
		this.height = height;
	}

	public float xMax { get { return x + width; } }
	public float yMax { get { return y + height; } }

	public bool contains(Vector2 point)
	{
		return point.x >= x && point.x <= xMax && point.y >= y && point.y <= yMax;
	}
}

[System.Flags]
public enum TKSwipeDirection
{
	Left = 1 << 0,
	Right = 1 << 1,
	Up = 1 << 2,
	Down = 1 << 3,
	Horizontal = Left | Right,
	Vertical = Up | Down,
	All = Horizontal | Vertical
}
