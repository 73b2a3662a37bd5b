using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// What a touch screen gives: a tap on an object and a drag from one object onto another, as
/// touches in Input and pointer events through the event system, the way Unity's input module
/// delivers them. Nothing is drawn, so the object under the finger is the one named.
/// </summary>
public static class Device
{
	const int Finger = 0;
	// A finger rests this long on an object before moving it: the game's long press picks map objects up.
	const float Hold = 1.2f;
	const float Move = 0.5f;
	const int Sweep = 3;
	const float SwipeOut = 80f;
	const int Settle = 60;

	public static string Tap(string path)
	{
		GameObject go = Find(path);
		if (go == null) return "no active object " + path;
		Tap(go);
		return "tapped " + HostScene.PathOf(go.transform);
	}

	// A long press: the finger rests on the object, then lifts.
	public static string LongPress(string path)
	{
		GameObject go = Find(path);
		if (go == null) return "no active object " + path;
		Vector2 pos = ScreenPoint(go);
		PointerEventData data = Press(go, pos);
		SetTouch(pos, Vector2.zero, TouchPhase.Stationary);
		HostScene.Wait(Hold);
		Release(data, go, pos);
		return "held " + HostScene.PathOf(go.transform);
	}

	// "TO@X,Z" is the spot X, Z metres beside TO on the ground.
	public static string Drag(string fromPath, string toPath)
	{
		Vector3 offset = Vector3.zero;
		int at = toPath.LastIndexOf('@');
		if (at > 0)
		{
			string[] xz = toPath.Substring(at + 1).Split(',');
			offset = new Vector3(float.Parse(xz[0], System.Globalization.CultureInfo.InvariantCulture), 0f, float.Parse(xz[1], System.Globalization.CultureInfo.InvariantCulture));
			toPath = toPath.Substring(0, at);
		}
		GameObject from = Find(fromPath), to = Find(toPath);
		if (from == null) return "no active object " + fromPath;
		if (to == null) return "no active object " + toPath;
		Drag(from, to, offset);
		return "dragged " + HostScene.PathOf(from.transform) + " onto " + HostScene.PathOf(to.transform);
	}

	// A device keyboard: the finger taps the field, the text typed takes the place of its text, and
	// the keyboard's done key ends the edit.
	public static string TypeInto(string path, string text)
	{
		GameObject go = Find(path);
		if (go == null) return "no active object " + path;
		InputField field = go.GetComponent<InputField>();
		if (field == null) return "no input field " + HostScene.PathOf(go.transform);
		Tap(go);
		if (!field.isFocused) return "no keyboard for " + HostScene.PathOf(go.transform);
		field.text = text;
		HostScene.Frame();
		field.DeactivateInputField();
		HostScene.Frame();
		return "typed \"" + field.text + "\" into " + HostScene.PathOf(go.transform);
	}

	public static void Tap(GameObject go)
	{
		Vector2 pos = ScreenPoint(go);
		PointerEventData data = Press(go, pos);
		Release(data, go, pos);
	}

	public static void Drag(GameObject from, GameObject to, Vector3 offset = default(Vector3))
	{
		Vector2 start = ScreenPoint(from), end = ScreenPoint(to, offset);
		Vector3 fromStart = from.transform.position;
		PointerEventData data = PressToDrag(from, start);
		SetTouch(start, Vector2.zero, TouchPhase.Stationary);
		HostScene.Wait(Hold);
		// The finger leaves sideways to the right, then goes on to the target (this game's list items
		// come out of their list with a swipe to the right).
		int steps = Mathf.Max(2, Mathf.CeilToInt(Move / Engine.FixedStep));
		for (int i = 1; i <= steps; i++)
		{
			// The finger aims at the target where it shows now: the camera may follow the drag.
			end = Aim(from, fromStart, to, offset, data.position);
			Vector2 corner = new Vector2(Mathf.Max(end.x, start.x + SwipeOut), start.y);
			float f = i / (float)steps;
			Vector2 pos = f < 0.5f ? Vector2.Lerp(start, corner, f * 2f) : Vector2.Lerp(corner, end, f * 2f - 1f);
			MoveFinger(data, i == steps ? to : from, pos);
		}
		// The finger rests on the target until the target stays put under it (the camera may be
		// following the drag).
		for (int i = 0; i < Settle && (Aim(from, fromStart, to, offset, data.position) - end).sqrMagnitude > 0.25f; i++)
		{
			end = Aim(from, fromStart, to, offset, data.position);
			data.delta = Vector2.zero;
			data.position = end;
			SetTouch(end, Vector2.zero, TouchPhase.Stationary);
			HostScene.Frame();
		}
		// Over the target the finger sweeps on a little before it lifts, as it does across a field.
		for (int i = 1; i <= Sweep; i++)
		{
			end = Aim(from, fromStart, to, offset, data.position);
			data.delta = Vector2.right;
			data.position = end + Vector2.right * i;
			SetTouch(data.position, data.delta, TouchPhase.Moved);
			if (data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
			HostScene.Frame();
		}
		Release(data, to, end);
	}

	// Where the finger aims: at the target; when it carries a map object, so that the object (seen
	// on the ground) comes onto the target, wherever on the object the finger holds it.
	static Vector2 Aim(GameObject from, Vector3 fromStart, GameObject to, Vector3 offset, Vector2 finger)
	{
		Vector2 target = ScreenPoint(to, offset);
		Vector3 p = from.transform.position;
		if (from.transform is RectTransform || Camera.main == null || new Vector2(p.x - fromStart.x, p.z - fromStart.z).sqrMagnitude < 0.01f) return target;
		return target + finger - (Vector2)Camera.main.WorldToScreenPoint(new Vector3(p.x, 0f, p.z));
	}

	static PointerEventData Press(GameObject go, Vector2 pos)
	{
		Input.SetMousePosition(pos);
		SetTouch(pos, Vector2.zero, TouchPhase.Began);
		PointerEventData data = PointerData();
		data.position = data.pressPosition = pos;
		data.delta = Vector2.zero;
		data.pointerCurrentRaycast = data.pointerPressRaycast = Hit(go, pos);
		data.eligibleForClick = true;
		data.clickCount = 1;
		data.clickTime = Time.unscaledTime;
		data.rawPointerPress = go;
		data.pointerEnter = go;
		ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerEnterHandler);
		GameObject pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
		data.pointerPress = pressed ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
		HostScene.Frame();
		return data;
	}

	// A press that may turn into a drag of what is under it.
	static PointerEventData PressToDrag(GameObject go, Vector2 pos)
	{
		PointerEventData data = Press(go, pos);
		data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
		if (data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
		return data;
	}

	// One frame of a finger moving over an object to pos: the drag begins with the first move, and
	// the press is no longer a click.
	static void MoveFinger(PointerEventData data, GameObject over, Vector2 pos)
	{
		data.delta = pos - data.position;
		data.position = pos;
		data.pointerCurrentRaycast = Hit(over, pos);
		SetTouch(pos, data.delta, TouchPhase.Moved);
		if (!data.dragging && data.pointerDrag != null)
		{
			ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
			data.dragging = true;
		}
		if (data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
		data.eligibleForClick = false;
		HostScene.Frame();
	}

	static void Release(PointerEventData data, GameObject over, Vector2 pos)
	{
		data.position = pos;
		data.pointerCurrentRaycast = Hit(over, pos);
		SetTouch(pos, Vector2.zero, TouchPhase.Ended);
		if (data.pointerPress != null) ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
		GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
		if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
			ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
		else if (data.dragging)
			ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.dropHandler);
		if (data.dragging && data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
		data.dragging = false;
		data.eligibleForClick = false;
		data.pointerPress = data.rawPointerPress = data.pointerDrag = null;
		HostScene.Frame();
		if (data.pointerEnter != null) ExecuteEvents.ExecuteHierarchy(data.pointerEnter, data, ExecuteEvents.pointerExitHandler);
		data.pointerEnter = null;
		data.pointerCurrentRaycast = default(RaycastResult);
		Input.SetTouches();
		RemovePointerData();
		HostScene.Frame();
	}

	static void SetTouch(Vector2 pos, Vector2 delta, TouchPhase phase)
	{
		Input.SetMousePosition(pos);
		// Unity drives mouse button 0 from the first touch (Input.simulateMouseWithTouches).
		Input.SetMouseButton(0, phase != TouchPhase.Ended && phase != TouchPhase.Canceled);
		Input.SetTouches(new Touch { fingerId = Finger, position = pos, rawPosition = pos, deltaPosition = delta, phase = phase, tapCount = 1, pressure = 1f, maximumPossiblePressure = 1f, deltaTime = Time.deltaTime });
	}

	static RaycastResult Hit(GameObject go, Vector2 pos)
	{
		return new RaycastResult { gameObject = go, screenPosition = pos, worldPosition = go.transform.position, distance = 1f };
	}

	// The input module keeps a pointer's data by finger id; the game's InputModule reads it from there.
	static PointerEventData PointerData()
	{
		PointerInputModule module = EventSystem.current != null ? EventSystem.current.currentInputModule as PointerInputModule : null;
		if (module == null) return new PointerEventData(EventSystem.current) { pointerId = Finger };
		object[] args = { Finger, null, true };
		typeof(PointerInputModule).GetMethod("GetPointerData", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(module, args);
		return (PointerEventData)args[1];
	}

	static void RemovePointerData()
	{
		PointerInputModule module = EventSystem.current != null ? EventSystem.current.currentInputModule as PointerInputModule : null;
		if (module == null) return;
		PointerEventData data = PointerData();
		typeof(PointerInputModule).GetMethod("RemovePointerData", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(module, new object[] { data });
	}

	// A finger that stays down on an object while frames run: ":press PATH [X]" puts it down at X
	// across the object (0 its left edge, 1 its right; a UI object), ":move X [SECONDS]" slides it
	// there over that time, ":release" lifts it.
	static PointerEventData _finger;
	static GameObject _fingerOn;

	// The words of the line, the command first.
	public static string HeldFinger(string[] words)
	{
		float x, seconds = 0f;
		int n = words.Length;
		switch (words[0])
		{
			case "press":
				if (n > 2 && Number(words[n - 1], out x)) n--;
				else x = 0.5f;
				return n < 2 ? "usage: :press PATH [X]" : PressAt(string.Join(" ", words, 1, n - 1), x);
			case "move":
				if (n < 2 || n > 3 || !Number(words[1], out x) || n == 3 && !Number(words[2], out seconds)) return "usage: :move X [SECONDS]";
				return Slide(x, seconds);
			default:
				return Lift();
		}
	}

	static bool Number(string s, out float f)
	{
		return float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f);
	}

	public static string PressAt(string path, float x)
	{
		GameObject go = Find(path);
		if (go == null) return "no active object " + path;
		Lift();
		_fingerOn = go;
		_finger = PressToDrag(go, Across(go, x));
		return "finger down at " + x + " on " + HostScene.PathOf(go.transform);
	}

	public static string Slide(float x, float seconds)
	{
		if (_finger == null) return "no finger down";
		Vector2 start = _finger.position;
		int steps = Mathf.Max(1, Mathf.CeilToInt(seconds / Engine.FixedStep));
		for (int i = 1; i <= steps; i++)
		{
			Vector2 pos = Vector2.Lerp(start, Across(_fingerOn, x), i / (float)steps);
			MoveFinger(_finger, _fingerOn, pos);
		}
		return "finger at " + x + " on " + HostScene.PathOf(_fingerOn.transform);
	}

	public static string Lift()
	{
		if (_finger == null) return "no finger down";
		PointerEventData data = _finger;
		_finger = null;
		Release(data, _fingerOn, data.position);
		return "finger lifted from " + HostScene.PathOf(_fingerOn.transform);
	}

	// The screen point at x across a UI object's rect, halfway up it.
	static Vector2 Across(GameObject go, float x)
	{
		RectTransform rt = go.transform as RectTransform;
		if (rt == null) return ScreenPoint(go);
		Rect r = rt.rect;
		return ScreenPoint(go, rt.TransformPoint(new Vector3(r.xMin + x * r.width, r.center.y, 0f)) - rt.position);
	}

	/// <summary>
	/// What the sliders and bars at the path and under it show, out of 100; a bar's background may
	/// show a band too (the rod's catchability on the fishing resistance bar).
	/// </summary>
	public static string Read(string path)
	{
		GameObject go = Find(path);
		if (go == null) return "no active object " + path;
		string root = HostScene.PathOf(go.transform), shown = "";
		foreach (Component c in go.GetComponentsInChildren<Component>())
		{
			string value = null;
			if (c is UnityEngine.UI.Slider s) value = Percent(s.normalizedValue);
			else if (c is ProgressBar b) value = Percent(b.progressInt / (float)b.maxValue) + Band(b);
			if (value != null) shown += "\n  " + HostScene.PathOf(c.transform).Substring(root.Length - go.name.Length) + ": " + value;
		}
		return root + (shown.Length > 0 ? shown : ": no slider or bar");
	}

	static string Band(ProgressBar bar)
	{
		RectTransform bg = bar.transform.Find("Background") as RectTransform;
		if (bg == null || bg.childCount == 0 || !bg.GetChild(0).gameObject.activeInHierarchy) return "";
		RectTransform band = (RectTransform)bg.GetChild(0);
		float h = bg.rect.height;
		return " (band " + Percent(band.anchorMin.y + band.offsetMin.y / h) + "-" + Percent(band.anchorMax.y + band.offsetMax.y / h) + ")";
	}

	static string Percent(float f)
	{
		return Mathf.RoundToInt(f * 100f).ToString();
	}

	static Vector2 ScreenPoint(GameObject go, Vector3 offset = default(Vector3))
	{
		Vector3 p = go.transform.position + offset;
		if (go.transform is RectTransform)
		{
			Canvas canvas = go.GetComponentInParent<Canvas>();
			Camera cam = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
			return cam != null ? (Vector2)cam.WorldToScreenPoint(p) : (Vector2)p;
		}
		return Camera.main != null ? (Vector2)Camera.main.WorldToScreenPoint(p) : (Vector2)p;
	}

	/// <summary>
	/// An active object by its path from the root ("Canvas3D/HUD/ButtonShop"), or by the end of
	/// that path; names may hold slashes (pooled objects are named after their prefab path).
	/// "PATH#N" is the N-th (from 1) of the objects that path names, in the order they are shown
	/// (the rows of a list); "PATH#-1" is the last of them, the one shown last.
	/// </summary>
	public static GameObject Find(string path)
	{
		path = path.Trim('/');
		int hash = path.LastIndexOf('#'), nth;
		if (hash > 0 && int.TryParse(path.Substring(hash + 1), out nth)) return FindNth(path.Substring(0, hash).Trim('/'), nth);
		GameObject best = null;
		foreach (Transform t in Object.FindObjectsOfType<Transform>())
		{
			if (!Shown(t)) continue;
			string full = HostScene.PathOf(t);
			if (full == path) return t.gameObject;
			if (best == null && full.EndsWith("/" + path)) best = t.gameObject;
		}
		return best;
	}

	static GameObject FindNth(string path, int nth)
	{
		List<Transform> found = new List<Transform>();
		foreach (Transform t in Object.FindObjectsOfType<Transform>())
		{
			string full = HostScene.PathOf(t);
			if (Shown(t) && (full == path || full.EndsWith("/" + path))) found.Add(t);
		}
		found.Sort((a, b) => string.CompareOrdinal(Order(a), Order(b)));
		if (nth < 0) nth += found.Count + 1;
		return nth >= 1 && nth <= found.Count ? found[nth - 1].gameObject : null;
	}

	// Active, and for a UI object on a canvas (a panel waiting for its turn has none yet).
	static bool Shown(Transform t)
	{
		return t.gameObject.activeInHierarchy && (!(t is RectTransform) || t.GetComponentInParent<Canvas>() != null);
	}

	// The sibling indexes from the root down, as text that sorts in hierarchy order.
	static string Order(Transform t)
	{
		string order = "";
		for (; t != null; t = t.parent) order = (t.parent != null ? t.GetSiblingIndex() : 0).ToString("D5") + "/" + order;
		return order;
	}
}
