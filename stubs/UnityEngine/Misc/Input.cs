// Stand-in for the Unity engine (UnityEngine): Input (nothing pressed unless the host delivers input through the Set* hooks), Touch, KeyCode, Screen, SystemInfo, ScreenCapture.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }
	public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }
	public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
		public TouchType type { get; set; }
		public float pressure { get; set; }
		public float maximumPossiblePressure { get; set; }
		public float radius { get; set; }
		public float radiusVariance { get; set; }
		public float altitudeAngle { get; set; }
		public float azimuthAngle { get; set; }
	}

	// Input given between frames counts from the next frame; given inside a frame, from that frame.
	// Down/Up answers hold for one frame; touches that began turn stationary and ended ones go away after their frame.
	public class Input
	{
		sealed class Button { public bool held; public int downFrame = -1, upFrame = -1; }

		static readonly Dictionary<KeyCode, Button> s_Keys = new Dictionary<KeyCode, Button>();
		static readonly Dictionary<string, Button> s_Buttons = new Dictionary<string, Button>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static Touch[] s_Touches = new Touch[0];
		static int s_TouchFrame;
		static Vector3 s_MousePosition;

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		/// <summary>
		/// The value stays until the host calls SetMouseScroll again or ResetInputAxes clears it,
		/// whereas Unity reports scrolling only for the frame in which it happened.
		/// </summary>
		public static Vector2 mouseScrollDelta { get; private set; }
		public static bool mousePresent { get { return true; } }
		public static bool touchSupported { get; set; }
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool simulateMouseWithTouches { get; set; } = true;
		public static DeviceOrientation deviceOrientation { get; set; }
		public static Vector3 acceleration { get; set; }
		/// <summary>
		/// Always empty, since no hook feeds typed text; Unity returns the characters typed during
		/// the current frame.
		/// </summary>
		public static string inputString { get { return ""; } }
		public static bool anyKey { get { foreach (Button b in s_Keys.Values) if (b.held) return true; return false; } }
		public static bool anyKeyDown { get { foreach (Button b in s_Keys.Values) if (b.downFrame == Time.frameCount) return true; return false; } }

		static int TargetFrame { get { return Engine.s_Phase == Engine.Phase.Idle ? Time.frameCount + 1 : Time.frameCount; } }

		static void Set(Button b, bool held)
		{
			if (held == b.held) return;
			b.held = held;
			if (held) b.downFrame = TargetFrame; else b.upFrame = TargetFrame;
		}

		static Button Key(KeyCode key)
		{
			Button b;
			if (!s_Keys.TryGetValue(key, out b)) s_Keys[key] = b = new Button();
			return b;
		}

		// ---- host hooks
		public static void SetMouse(Vector3 position, bool leftButtonDown)
		{
			s_MousePosition = position;
			Set(Key(KeyCode.Mouse0), leftButtonDown);
		}

		public static void SetMousePosition(Vector3 position) { s_MousePosition = position; }
		public static void SetMouseButton(int button, bool down) { Set(Key(KeyCode.Mouse0 + button), down); }
		public static void SetMouseScroll(Vector2 delta) { mouseScrollDelta = delta; }
		public static void SetKey(KeyCode key, bool down) { Set(Key(key), down); }

		public static void SetButton(string buttonName, bool down)
		{
			Button b;
			if (!s_Buttons.TryGetValue(buttonName, out b)) s_Buttons[buttonName] = b = new Button();
			Set(b, down);
		}

		public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

		public static void SetTouches(params Touch[] touches)
		{
			s_Touches = touches != null ? (Touch[])touches.Clone() : new Touch[0];
			s_TouchFrame = TargetFrame;
		}

		// Clears every held key, button, axis and touch.
		public static void ResetInputAxes()
		{
			// Cleared state stays cleared until the host sends input again, whereas in Unity
			// buttons and axes read as released for just one frame.
			s_Keys.Clear();
			s_Buttons.Clear();
			s_Axes.Clear();
			s_Touches = new Touch[0];
			mouseScrollDelta = Vector2.zero;
		}

		// ---- queries
		static Touch[] Current()
		{
			if (Time.frameCount < s_TouchFrame) return new Touch[0];
			if (Time.frameCount > s_TouchFrame)
			{
				List<Touch> next = new List<Touch>();
				foreach (Touch t in s_Touches)
				{
					if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
					Touch n = t;
					n.phase = TouchPhase.Stationary;
					n.deltaPosition = Vector2.zero;
					next.Add(n);
				}
				s_Touches = next.ToArray();
				s_TouchFrame = Time.frameCount;
			}
			return s_Touches;
		}

		public static int touchCount { get { return Current().Length; } }
		public static Touch[] touches { get { return (Touch[])Current().Clone(); } }

		public static Touch GetTouch(int index)
		{
			Touch[] t = Current();
			if (index < 0 || index >= t.Length) throw new ArgumentException("Index out of bounds.");
			return t[index];
		}

		static bool Held(Button b) { return b != null && b.held && b.downFrame <= Time.frameCount; }
		static bool Down(Button b) { return b != null && b.downFrame == Time.frameCount; }
		static bool Up(Button b) { return b != null && b.upFrame == Time.frameCount; }

		static Button Find(KeyCode key)
		{
			Button b;
			return s_Keys.TryGetValue(key, out b) ? b : null;
		}

		public static bool GetKey(KeyCode key) { return Held(Find(key)); }
		public static bool GetKeyDown(KeyCode key) { return Down(Find(key)); }
		public static bool GetKeyUp(KeyCode key) { return Up(Find(key)); }
		public static bool GetKey(string name) { return GetKey(ParseKey(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(ParseKey(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(ParseKey(name)); }
		public static bool GetMouseButton(int button) { return Held(Find(KeyCode.Mouse0 + button)); }
		public static bool GetMouseButtonDown(int button) { return Down(Find(KeyCode.Mouse0 + button)); }
		public static bool GetMouseButtonUp(int button) { return Up(Find(KeyCode.Mouse0 + button)); }

		static Button FindButton(string name)
		{
			Button b;
			if (s_Buttons.TryGetValue(name, out b)) return b;
			// Any other unknown button reads as not pressed, where Unity throws an
			// ArgumentException for a button missing from its input settings; only Fire1 falls
			// back to the left mouse button here.
			return name == "Fire1" ? Find(KeyCode.Mouse0) : null;
		}

		public static bool GetButton(string buttonName) { return Held(FindButton(buttonName)); }
		public static bool GetButtonDown(string buttonName) { return Down(FindButton(buttonName)); }
		public static bool GetButtonUp(string buttonName) { return Up(FindButton(buttonName)); }

		public static float GetAxis(string axisName)
		{
			float v;
			// An axis never set reads 0 here (apart from the scroll wheel), where Unity throws an
			// ArgumentException for an axis not defined in its input settings.
			if (s_Axes.TryGetValue(axisName, out v)) return v;
			return axisName == "Mouse ScrollWheel" ? mouseScrollDelta.y : 0f;
		}

		/// <summary>
		/// No smoothing exists here, so raw and smoothed reads match; Unity's GetAxis eases
		/// key-driven values over time while GetAxisRaw does not.
		/// </summary>
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

		static readonly Dictionary<string, KeyCode> s_Names = new Dictionary<string, KeyCode>
		{
			{ "backspace", KeyCode.Backspace }, { "tab", KeyCode.Tab }, { "return", KeyCode.Return }, { "enter", KeyCode.Return },
			{ "escape", KeyCode.Escape }, { "space", KeyCode.Space }, { "delete", KeyCode.Delete },
			{ "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow },
			{ "left shift", KeyCode.LeftShift }, { "right shift", KeyCode.RightShift }, { "left ctrl", KeyCode.LeftControl },
			{ "right ctrl", KeyCode.RightControl }, { "left alt", KeyCode.LeftAlt }, { "right alt", KeyCode.RightAlt }
		};

		static KeyCode ParseKey(string name)
		{
			string n = (name ?? "").ToLowerInvariant();
			KeyCode k;
			if (s_Names.TryGetValue(n, out k)) return k;
			if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return (KeyCode)n[0];
			if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return (KeyCode)n[0];
			int f;
			if (n.Length > 1 && n[0] == 'f' && int.TryParse(n.Substring(1), out f) && f >= 1 && f <= 12) return KeyCode.F1 + (f - 1);
			if (n.StartsWith("mouse ") && int.TryParse(n.Substring(6), out f) && f >= 0 && f <= 6) return KeyCode.Mouse0 + f;
			// Names outside the table and the single letter, digit, f1 to f12 and mouse 0 to mouse
			// 6 forms throw here, although Unity accepts more key names.
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public sealed class Screen
	{
		static int s_Width = 1920, s_Height = 1080;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static float dpi { get; set; } = 160f;
		public static bool fullScreen { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static Rect safeArea { get { return new Rect(0f, 0f, s_Width, s_Height); } }
		public static Resolution currentResolution { get { return new Resolution { width = s_Width, height = s_Height, refreshRate = 60 }; } }
		public static Resolution[] resolutions { get { return new[] { currentResolution }; } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// The new size applies at once here, while Unity switches resolution only when the
			// current frame has finished.
			s_Width = Math.Max(1, width);
			s_Height = Math.Max(1, height);
			fullScreen = fullscreen;
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { SetResolution(width, height, fullscreen); }
	}

	// Answers describe the machine the headless build runs on; the graphics device is the Null device.
	public sealed class SystemInfo
	{
		public const string unsupportedIdentifier = "n/a";
		static string s_Id;

		public static string deviceModel { get { return "Headless"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
		/// <summary>
		/// Reports the memory the .NET garbage collector may use, which a container or heap limit
		/// can set below the physical memory Unity reports.
		/// </summary>
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		public static bool supportsGyroscope { get { return false; } }
		public static bool supportsAccelerometer { get { return false; } }
		public static bool supportsVibration { get { return false; } }

		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_Id != null) return s_Id;
				byte[] h = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return s_Id = Convert.ToHexString(h).ToLowerInvariant();
			}
		}

		// From /proc/cpuinfo where there is one, else 0.
		public static int processorFrequency
		{
			get
			{
				try
				{
					foreach (string line in File.ReadLines("/proc/cpuinfo"))
					{
						if (!line.StartsWith("cpu MHz")) continue;
						double mhz;
						if (double.TryParse(line.Substring(line.IndexOf(':') + 1).Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out mhz)) return (int)mhz;
					}
				}
				catch (Exception) { }
				return 0;
			}
		}

		public static UnityEngine.Rendering.GraphicsDeviceType graphicsDeviceType { get { return UnityEngine.Rendering.GraphicsDeviceType.Null; } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static string graphicsDeviceVendor { get { return ""; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static bool graphicsMultiThreaded { get { return false; } }
		public static int graphicsShaderLevel { get { return 0; } }
		public static int maxTextureSize { get { return 16384; } }
		public static int supportedRenderTargetCount { get { return 1; } }
		public static bool supportsImageEffects { get { return false; } }
		public static bool supportsRenderTextures { get { return true; } }
	}

	// Nothing is drawn headless, so there is nothing to capture.
	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename) { }
		public static void CaptureScreenshot(string filename, int superSize) { }
	}
}
