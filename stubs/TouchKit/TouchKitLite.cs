// Stand-in for Prime31 TouchKit (the "lite" part the game's TLKSwipeDetector uses): the live touches of
// the current frame, read from the engine's input by a lazily created object.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	[System.Flags]
	public enum SwipeDirection
	{
		Left = 1 << 0,
		Right = 1 << 1,
		Up = 1 << 2,
		Down = 1 << 3,
		Horizontal = Left | Right,
		Vertical = Up | Down,
		All = Horizontal | Vertical
	}

	public class TouchKitLite : MonoBehaviour
	{
		public List<TKTouch> liveTouches = new List<TKTouch>();

		private static TouchKitLite _instance;
		private readonly TKTouchReader _reader = new TKTouchReader();

		public static TouchKitLite instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject go = new GameObject("TouchKitLite");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<TouchKitLite>();
				}
				return _instance;
			}
		}

		public float screenPixelsPerCm
		{
			get { return TouchKit.screenPixelsPerCm; }
		}

		private void OnDestroy()
		{
			if (_instance == this)
				_instance = null;
		}

		private void Update()
		{
			liveTouches = new List<TKTouch>(_reader.Read());
		}
	}
}
