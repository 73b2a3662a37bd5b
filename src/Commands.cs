using System.Collections.Generic;
using System.Linq;
using System;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Wenzil.Console;
using VoxelBusters.NativePlugins;

/// <summary>
/// Console commands available in the game
/// </summary>
public static class Commands 
{
	/// <summary>
	/// Register commands to database
	/// </summary>
	public static void EnableCommands ()
	{
		ConsoleCommandsDatabase.RegisterCommand (Commands.Call.name, Commands.Call.Execute, Commands.Call.description, Commands.Call.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.Set.name, Commands.Set.Execute, Commands.Set.description, Commands.Set.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.Demo.name, Commands.Demo.Execute, Commands.Demo.description, Commands.Demo.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.Main.name, Commands.Main.Execute, Commands.Main.description, Commands.Main.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.ToggleShadows.name, Commands.ToggleShadows.Execute, Commands.ToggleShadows.description, Commands.ToggleShadows.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.Reset.name, Commands.Reset.Execute, Commands.Reset.description, Commands.Reset.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.SoundsReload.name, Commands.SoundsReload.Execute, Commands.SoundsReload.description, Commands.SoundsReload.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.HUDSwitch.name, Commands.HUDSwitch.Execute, Commands.HUDSwitch.description, Commands.HUDSwitch.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.ToggleFPS.name, Commands.ToggleFPS.Execute, Commands.ToggleFPS.description, Commands.ToggleFPS.usage);	
		ConsoleCommandsDatabase.RegisterCommand (Commands.CameraGestures.name, Commands.CameraGestures.Execute, Commands.CameraGestures.description, Commands.CameraGestures.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.Gamecenter.name, Commands.Gamecenter.Execute, Commands.Gamecenter.description, Commands.Gamecenter.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.CanvasScale.name, Commands.CanvasScale.Execute, Commands.CanvasScale.description, Commands.CanvasScale.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.OfflineMode.name, Commands.OfflineMode.Execute, Commands.OfflineMode.description, Commands.OfflineMode.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.Save.name, Commands.Save.Execute, Commands.Save.description, Commands.Save.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.CameraFilter.name, Commands.CameraFilter.Execute, Commands.CameraFilter.description, Commands.CameraFilter.usage);															 
		ConsoleCommandsDatabase.RegisterCommand (Commands.CameraMove.name, Commands.CameraMove.Execute, Commands.CameraMove.description, Commands.CameraMove.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.CameraZoom.name, Commands.CameraZoom.Execute, Commands.CameraZoom.description, Commands.CameraZoom.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.DriveTractor.name, Commands.DriveTractor.Execute, Commands.DriveTractor.description, Commands.DriveTractor.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.Time.name, Commands.Time.Execute, Commands.Time.description, Commands.Time.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.CompleteAchievement.name, Commands.CompleteAchievement.Execute, Commands.CompleteAchievement.description, Commands.CompleteAchievement.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.Pause.name, Commands.Pause.Execute, Commands.Pause.description, Commands.Pause.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.Recovery.name, Commands.Recovery.Execute, Commands.Recovery.description, Commands.Recovery.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.Crash.name, Commands.Crash.Execute, Commands.Crash.description, Commands.Crash.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.LikeReset.name, Commands.LikeReset.Execute, Commands.LikeReset.description, Commands.LikeReset.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.Medal.name, Commands.Medal.Execute, Commands.Medal.description, Commands.Medal.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.BadWord.name, Commands.BadWord.Execute, Commands.BadWord.description, Commands.BadWord.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.OpenFarm.name, Commands.OpenFarm.Execute, Commands.OpenFarm.description, Commands.OpenFarm.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.RedeemCode.name, Commands.RedeemCode.Execute, Commands.RedeemCode.description, Commands.RedeemCode.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.Fishing.name, Commands.Fishing.Execute, Commands.Fishing.description, Commands.Fishing.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.OptimizeResolution.name, Commands.OptimizeResolution.Execute, Commands.OptimizeResolution.description, Commands.OptimizeResolution.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.DeviceInfo.name, Commands.DeviceInfo.Execute, Commands.DeviceInfo.description, Commands.DeviceInfo.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.Weather.name, Commands.Weather.Execute, Commands.Weather.description, Commands.Weather.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.NetStat.name, Commands.NetStat.Execute, Commands.NetStat.description, Commands.NetStat.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.Duties.name, Commands.Duties.Execute, Commands.Duties.description, Commands.Duties.usage);
	}
	/// <summary>
	/// Register cheat commands
	/// </summary>
	public static void EnableCheats ()
	{
		// These three cheats are registered with empty description and usage text.
		ConsoleCommandsDatabase.RegisterCommand (Commands.ExpMaster.name, Commands.ExpMaster.Execute, string.Empty, string.Empty);
		ConsoleCommandsDatabase.RegisterCommand (Commands.CoinMaster.name, Commands.CoinMaster.Execute, string.Empty, string.Empty);
		ConsoleCommandsDatabase.RegisterCommand (Commands.GemMaster.name, Commands.GemMaster.Execute, string.Empty, string.Empty);
		// The cheat commands are registered only through EnableCheats, separately from
		// EnableCommands.
		ConsoleCommandsDatabase.RegisterCommand (Commands.SpawnChest.name, Commands.SpawnChest.Execute, Commands.SpawnChest.description, Commands.SpawnChest.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.Collect.name, Commands.Collect.Execute, Commands.Collect.description, Commands.Collect.usage);
		ConsoleCommandsDatabase.RegisterCommand (Commands.GiveAll.name, Commands.GiveAll.Execute, Commands.GiveAll.description, Commands.GiveAll.usage);
	}
	/// <summary>
	/// Load new scene from console
	/// </summary>
	static void LoadNewScene ()
	{
		// The target level is set before the loading scene starts, so it is already in place when
		// "LoadScene" runs.
		Loader.levelToLoad = "NewScene";
		SceneManager.LoadScene ("LoadScene");	
	}

	/// <summary>
	/// SET command
	/// </summary>
	public class Set
	{
		public static readonly string name = "SET";
		public static readonly string description = "Set a property of an object";
		public static readonly string usage = "SET Type.Property value";
		
		/// <summary>
		/// Sets the contents of a variable
		/// </summary>
		public static string Execute (params string[] args) 
		{
			// The first segment is the type name and every later segment is a property name. For
			// "A.B.C", B is read from the found A object and C is then set on that value.
			string[] typeEntries = args[0].Split('.');
			
			// With no assembly qualifier, Type.GetType only finds types in the calling assembly
			// and mscorlib. A namespaced type also needs its full name here.
			Type type = System.Type.GetType(typeEntries[0]);
			if (type == null) 
			{
				return string.Format("Type {0} not found", typeEntries[0]);
			}
			
			// Only the first live object of this type is changed, even if several exist.
			var obj = (UnityEngine.Object)GameObject.FindObjectOfType(type);
			if (obj == null) 
			{
				return string.Format("No object found of type {0}", typeEntries[0]);
			}

			object inspectObject = obj;

			for (int i = 1; i < typeEntries.Length; i++)
			{
				var propertyName = typeEntries[i];
				// Non-public instance properties are included so private state can be set too.
				var propertyInfo = inspectObject.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (propertyInfo == null)
					return string.Format("Property {0} not found", propertyName);

				// Only the last segment is written; the segments in between are just walked.
				if (i == typeEntries.Length - 1)
				{
					// args[1] is converted with Convert.ChangeType, so the property type must be
					// IConvertible. Text that does not fit the type throws.
					propertyInfo.SetValue (inspectObject, Convert.ChangeType (args[1], propertyInfo.PropertyType), null);
					return "Property value set";
				}
				else
				{
					inspectObject = propertyInfo.GetValue(inspectObject, null);
				}
			}

			// This is reached only when no property segment was given, for example "SET Type".
			return "NOP";
		}
	}

	/// <summary>
	/// CALL command
	/// </summary>
	public class Call
	{
		public static readonly string name = "CALL";
		public static readonly string description = "Call a function on an object in the game";
		public static readonly string usage = "CALL Type.Method [arg1 arg2 ...]";
		
		/// <summary>
		/// Calls a method on an object
		/// </summary>
		public static string Execute(params string[] args) 
		{
			// The method name is the segment after the first dot, so the argument must contain
			// one.
			string[] typeEntries = args[0].Split('.');
			Type type = Type.GetType(typeEntries[0]);
			if (type == null) 
			{
				return string.Format("Type {0} not found", typeEntries[0]);
			}
			
			UnityEngine.Object obj = GameObject.FindObjectOfType(type);
			if (obj == null) 
			{
				return string.Format("No object found of type {0}", typeEntries[0]);
			}
			
			// Every console argument after the first becomes one method argument, so "CALL A.M 1
			// x" passes two.
			object[] methodArgs = new object[args.Length - 1];
			// The methods are read from the looked-up type and invoked on the found object.
			// Private instance methods are included.
			MethodInfo[] methods = type.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
			// The matcher already requires the same parameter count. The count check below
			// therefore never fails for a method it returns.
			MethodInfo method = tryMatchingMethod(methods, typeEntries[1], methodArgs.Length);
			
			if (method == null)
				return string.Format("No matching method found");
			
			ParameterInfo[] parameters = method.GetParameters();
			if (parameters.Length != methodArgs.Length) 
			{
				return string.Format("Invalid parameters count. Passed: {0}, required: {1}.", 
					methodArgs.Length, parameters.Length);
			}

			for (int i = 0; i < methodArgs.Length; i++) 
			{
				// Each string argument is converted to its parameter type. This works because the
				// matcher only accepts primitive or string parameters.
				methodArgs[i] = Convert.ChangeType(args[i + 1], parameters[i].ParameterType);
			}

			// A void method returns null here, which is reported as "No object returned".
			var retVal = method.Invoke(obj, methodArgs);
			return retVal != null ? retVal.ToString() : "No object returned";
		}
		
		/// <summary>
		/// Attempts to match a MethodInfo for the method to call
		/// </summary>
		private static System.Reflection.MethodInfo tryMatchingMethod(System.Reflection.MethodInfo[] methods, string name, int argsCount) {
			// Array.Find returns the first match or null. When overloads share a name and a
			// parameter count, the first one in the reflection order is used.
			return System.Array.Find(methods, (m) => {
				if (m.Name.Equals(name)) { 
					var parameters = m.GetParameters();
					return parameters.Length == argsCount && System.Array.TrueForAll(parameters, (p) => {
						// Only primitive and String parameters are accepted, so Convert.ChangeType
						// can build every argument from console text.
						return p.ParameterType.IsPrimitive || p.ParameterType.Name.Equals("String");
					});
				};
				return false;
			});
		}
	}
	/// <summary>
	/// Load demo scene
	/// </summary>
	public class Demo
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "DEMO";
		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Load the Demo scene";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "DEMO";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{

			Loader.demoMode = true;

			// The demo flag is also written to PlayerPrefs and saved at once, so it persists
			// beyond this session.
			PlayerPrefs.SetInt ("demo", 1);
			PlayerPrefs.Save ();

			Commands.LoadNewScene ();

			return "Loading scene...";
		}
	}
	/// <summary>
	/// Load main scene
	/// </summary>
	public class Main
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "MAIN";
		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Reload the main scene";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "MAIN";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{

			Loader.demoMode = false;

			// This clears the persisted demo flag before reloading, mirroring DEMO.
			PlayerPrefs.SetInt ("demo", 0);
			PlayerPrefs.Save ();

			Commands.LoadNewScene ();

			return "Loading scene...";
		}
	}
	/// <summary>
	/// Reset player state
	/// </summary>
	public class Reset
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "RESET";
		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Reset game state";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "RESET";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			GameSerializer.instance.ResetGameState();

			return "Resetting...";
		}
	}
	/// <summary>
	/// Sounds reload: reloads the sounds library into the game and forses it to replay the (hopefully new) track
	/// </summary>
	public class SoundsReload
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "SOUNDRELOAD";
		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Reload sounds in the game";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "SOUNDRELOAD";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			SoundManager.instance.ReloadLibrary();

			return "Reloading...";
		}
	}
	/// <summary>
	/// Hides/shows GUI.
	/// </summary>
	public class HUDSwitch
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "HUD";
		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Switch HUD visibility";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "HUD";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			// This flips the HUD's current active state, so running the command twice restores it.
			UIController.hud.gameObject.SetActive (!UIController.hud.gameObject.activeSelf);

			return "Changing...";
		}
	}
	/// <summary>
	/// Toggles the shadows.
	/// </summary>
	public class ToggleShadows
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "shadows";
		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Toggle shadows or on off";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "shadows";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			StaticShadow[] shadows = GameObject.FindObjectsOfType<StaticShadow>();
			foreach(var shadow in shadows)
			{
				// Each shadow flips from its own current state. Shadows that started out of step
				// therefore stay out of step.
				shadow.meshRenderer.enabled = !shadow.meshRenderer.enabled;
			}

			return "Done";
		}
	}
	/// <summary>
	/// Turns FPS counter on and off
	/// </summary>
	public class ToggleFPS
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "fps";
		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Set desired fps";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "fps 60";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			// With an argument this sets the frame rate. With none it toggles the FPSCounter on
			// the main camera instead.
			if (args.Length > 0)
			{
				int fps = 60;
				// TryParse writes 0 when parsing fails. "fps abc" therefore sets targetFrameRate
				// to 0, not 60.
				int.TryParse(args[0], out fps);

				Application.targetFrameRate = fps;
				return string.Format("FPS set to {0}", Application.targetFrameRate);
			}
			else
			{
				var fpsCounter = Camera.main.GetComponent<FPSCounter>();
				fpsCounter.enabled = !fpsCounter.enabled;

				return string.Format("FPS counter {0}", fpsCounter.enabled ? "enabled" : "disabled");
			}
		}
	}
	/// <summary>
	/// Switch on and off camera gestures, turns panning off
	/// </summary>
	public class CameraGestures
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "gestures";
		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Enable camera gestures, disable panning";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "gestures";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			var gestures = UIController.canvas.transform.Find ("CameraGesturesLayer").gameObject;

			// The layer is looked up by child name under the main canvas on every call.
			gestures.SetActive (!gestures.activeSelf);

			return string.Format("Gestures {0}", gestures.activeSelf ? "enabled" : "disabled");
		}
	}
	/// <summary>
	/// Launches gamecenter/googleplay UI
	/// </summary>
	public class Gamecenter
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "gamecenter";
		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Launch gamecenter UI";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "gamecenter";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			if (args.Length > 0)
			{
				if (args[0].Equals ("a"))
				{
					NPBinding.GameServices.ShowAchievementsUI (null);
					return "Showing Achievements";
				}
				else
				{
					return "Showing Leaderboards";
				}
			}
			else
			{
				VoxelBusters.NativePlugins.LocalUser localUser = NPBinding.GameServices.LocalUser;
				// The callback runs when authentication finishes, after "Login" has already been
				// returned.
				localUser.Authenticate ((b, error) => {
					Debug.LogFormat ("Social login: {0}", b);
					ToastMessage.Show ("Login success: " + b);
				});

				return "Login";
			}
		}
	}
	/// <summary>
	/// Scales Canvas UI that is rendered inside the 3D scene
	/// </summary>
	public class CanvasScale
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "canvasscale";
		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description =  "Change the scale of main Canvas";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "canvasscale 2.5";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			float scale = 1f;
			if (args.Length > 0)
			{
				// A failed parse sets scale to 0 rather than keeping 1. The default of 1 only
				// applies when no argument is given.
				float.TryParse (args [0], out scale);
			}

			// Both the screen canvas and the 3D canvas get the same factor.
			UIController.canvas.scaleFactor = scale;
			UIController.canvas3D.scaleFactor = scale;

			return "Scale set to " + scale;
		}
	}
	/// <summary>
	/// Triggers offline mode in the game
	/// </summary>
	public class OfflineMode
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "offline";
		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Trigger offline mode";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "offline";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			Events.Trigger (GameEvent.Type.BACKEND_ERROR, null);
			return "Offline mode triggered";
		}
	}
	/// <summary>
	/// Turns game state saving on and off
	/// </summary>
	public class Save
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "save";
		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Set game state saving on or off";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "save on|off";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			GameSerializer serializer = GameController.serializer;
			if (serializer == null)
			{
				// With no serializer present, one is added to the GameController object.
				// DontLoadState is called right after adding it.
				serializer = GameController.instance.gameObject.AddComponent<GameSerializer> ();
				serializer.DontLoadState ();
			}

			if (args.Length > 0)
			{
				// The option is lowercased, so "ON" and "On" also work.
				switch (args[0].ToLower ())
				{
					case "on":
						// Turning saving on also saves immediately, so the current state is
						// written without waiting.
						serializer.enabled = true;
						serializer.SaveGameState ();
						return "Serialization switched on";
					case "off":
						serializer.enabled = false;
						return "Serialziation disabled";
					default:
						return string.Format ("Unknown option: {0}", args[0]);
				}
			}
			else
			{
				return "No argument specified";
			}

		}
	}
	/// <summary>
	/// Camera filter switch with console command
	/// </summary>
	public class CameraFilter
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "camerafilter";
		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Turns camera filter on or off";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "camerafilter on|off";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			if (args.Length > 0)
			{
				switch (args[0].ToLower ())
				{
					case "on":
						return "Filter switched on";
					case "off":
						return "Filter disabled";
					default:
						return string.Format ("Unknown option: {0}", args[0]);
				}
			}
			else
			{
				return "No argument specified";
			}
		}
	}
	/// <summary>
	/// Move camera between points
	/// </summary>
	public class CameraMove
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "cm";
		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "CameraMove - Moves camera between defined set of points, from A to B with speed";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "cm 1|2|3|4 0.07";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			if (args.Length > 0)
			{
				CameraController cc = CameraController.instance;

				// All seven spots must exist under CameraSpots. If one is missing, Find returns
				// null and the .transform access throws.
				Transform t1 = GameObject.Find("CameraSpots/Spot1").transform;
				Transform t2 = GameObject.Find("CameraSpots/Spot2").transform;
				Transform t3 = GameObject.Find("CameraSpots/Spot3").transform;
				Transform t4 = GameObject.Find("CameraSpots/Spot4").transform;
				Transform t5 = GameObject.Find("CameraSpots/Spot5").transform;
				Transform t6 = GameObject.Find("CameraSpots/Spot6").transform;
				Transform t7 = GameObject.Find("CameraSpots/Spot7").transform;
		
				Vector3 targetPos = Vector3.zero;
				Vector3 posB = Vector3.zero;


				// The speed is read from args[1], so this command needs both arguments.
				float speed = Convert.ToSingle(args[1]);

				switch (args[0].ToLower ())
				{
					case "1":
						targetPos = t1.position;
						posB = t2.position;
						break;
					case "2":
						targetPos = t3.position;
						posB = t4.position;
						break;
					// Options 2 and 3 share Spot3 as the look-at target and differ only in the end
					// point.
					case "3":
						targetPos = t3.position;
						posB = t5.position;
						break;
					case "4":
						targetPos = t6.position;
						posB = t7.position;
						break;
					default:
						return string.Format ("Unknown option: {0}", args[0]);
				}

				// The look-at is applied now, while the move to posB is queued through Invoke with
				// 3.
				cc.SetLookAt(targetPos);

				UIController.instance.Invoke(() => {

					cc.MoveTo(posB, speed);

				}, 3);

				// The HUD is hidden and maxZoom is raised to 55 before zooming to 0 for the demo
				// shot.
				UIController.hud.gameObject.SetActive(false);

				CameraController.instance.maxZoom = 55;

				CameraController.instance.ZoomTo(0, 1);

				return "Moving...";
			}
			else
			{
				return "No argument specified";
			}
		}
	}
	/// <summary>
	/// Zoom camera with console command
	/// </summary>
	public class CameraZoom
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "camerazoom";
		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "CameraZoom - zooms camera from current to B with speed and delay";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "camerazoom 1 0.07 3";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			if (args.Length > 0)
			{
				// The zoom target is required. Speed and delay default to 1 when left out, and a
				// non-numeric value makes Convert.ToSingle throw.
				float zoomB = Convert.ToSingle(args[0]);

				float speed = 1;
				float delay = 1;

				if (args.Length > 1)	speed = Convert.ToSingle (args [1]);
				if (args.Length > 2)	delay = Convert.ToSingle (args [2]);

				CameraController cc = CameraController.instance;

				UIController.instance.Invoke(() => {

					CameraController.instance.ZoomTo(zoomB, speed);

				}, delay);

				return "Zooming...";
			}
			else
			{
				return "No argument specified";
			}
		}
	}
	/// <summary>
	/// Drive tractor along predefined field path
	/// </summary>
	public class DriveTractor
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "dt";

		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Drives tractor over a field waypoints";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "dt 0.8";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			// Without an argument the camera zooms to 0.
			float zoomTarget = 0;

			if (args.Length > 0)
			{
				zoomTarget = Convert.ToSingle(args[0]);
			}

			Debug.Log ("DEMOMODE: " + GameController.demoMode);

			// The movement controller is taken from, or added to, the first child of the tractor.
			// GetOrAddComponent keeps repeated runs from stacking controllers.
			GameObject _tractor = GameObject.FindObjectOfType<Tractor>().gameObject;
			IntroTractorMovementController wmc = _tractor.transform.GetChild(0).gameObject.GetOrAddComponent<IntroTractorMovementController>();

			// The rigidbody is made kinematic so physics does not push the tractor while it
			// follows the path.
			_tractor.GetComponentInChildren<Rigidbody>().isKinematic = true;

			Waypoint _pathWaypoint = GameObject.Find ("PlayArea/FieldWaypoint").GetComponent<Waypoint> ();

			CameraController.instance.ZoomTo(zoomTarget, 1);

			if (_pathWaypoint != null)
			{
				CameraController.instance.FocusOnTarget(_pathWaypoint.GetPosition(), 1);
				// The tractor is placed on the waypoint at once. The engine start and path
				// following are queued through Invoke with 3.
				_tractor.transform.position = _pathWaypoint.GetPosition();

				UIController.instance.Invoke(() => {

					TractorController tc = _tractor.GetComponentInChildren<TractorController>();
					tc.StartEngine();
					wmc.FollowPath(_pathWaypoint, Waypoint.Destination.FIELD);
					// Vehicle UI and the tractor panel are hidden so the drive is shown without
					// controls.
					UIController.hud.SetVehicleUIEnabled(false);
					UIController.tractorPanel.gameObject.SetActive(false);
					
					CameraController.instance.SetTargetSmooth(4f);

				}, 3);

				return "Driving...";
			}
			else
			{
				return string.Format ("No path waypoints on the scene!");
			}
		}
	}
	/// <summary>
	/// Gives experience reward with console command
	/// </summary>
	public class ExpMaster
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "expmaster";

		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Gives experience, 10000 by default";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "expmaster [100]";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			ProductCount reward = ProductCount.Exp (10000);
			
			if (args.Length > 0)
			{
				int expCount = 10000;
				// A failed parse gives 0, not 10000. The default only applies when no argument is
				// given.
				int.TryParse (args[0], out expCount);

				reward = ProductCount.Exp (expCount);
			}

			reward.CollectAndAnimate();

			return string.Format ("{0} experience given", reward.count);
		}
	}
	/// <summary>
	/// Gives coins reward with console command
	/// </summary>
	public class CoinMaster
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "coinmaster";

		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Gives coins, 50000 by default";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "coinmaster [100]";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			ProductCount reward = ProductCount.Coins (50000);

			
			if (args.Length > 0)
			{
				int coinCount = 50000;
				// A failed parse gives 0, not 50000.
				int.TryParse (args[0], out coinCount);

				reward = ProductCount.Coins (coinCount);
			}

			reward.CollectAndAnimate();

			return string.Format ("{0} coins given", reward.count);
		}
	}
	/// <summary>
	/// Gives all cards and increases silo and barn storages to 2000
	/// </summary>
	public class GiveAll
	{
		public static readonly string name = "giveall";

		public static readonly string description = "Gives all cards and increases silo and barn storages to 2000";
		public static readonly string usage = "giveall";

		public static string Execute (params string[] args) 
		{
			// Silo and barn capacity each grow by 20000 and fishing storage by 1000. Each run adds
			// again on top of the last.
			Storage.silo.IncreaseCapacityBy (20000);
			Storage.barn.IncreaseCapacityBy (20000);
			Storage.fishingStorage.IncreaseCapacityBy (1000);

			List<Type> products = Product.GetProductsOfType(typeof(FarmTool));
			products.AddRange(Product.GetProductsOfType (typeof(AnimalFeed)));
			products.AddRange(Product.GetProductsOfType (typeof(Fruit)));
			products.AddRange(Product.GetProductsOfType (typeof(Producable)));
			
			foreach (Type t in products)
			{
				// Tools, feed, fruit and producable items get 30 each. Essential products get 100.
				Storage.Add(t, 30);
			}

			products = Product.GetProductsOfType (typeof(EssentialProduct));

			foreach (Type t in products)
			{
				Storage.Add(t, 100);
			}

			Storage.Add(typeof(Hamburger), 10);
			Storage.Add(typeof(Milk), 10);

			var collectibles = Storage.GetProducts<CollectibleProduct>();
			foreach (var collectible in collectibles)
			{
				// Each collectible is topped up to its target. With a target of 10 and 3 stored, 7
				// are added.
				Storage.Add (collectible.GetType(), collectible.GetTarget() - collectible.GetStorageCount());
			}

			return "Products given";
		}
	}
	/// <summary>
	/// Gives gems reward with console command
	/// </summary>
	public class GemMaster
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "gemmaster";

		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Gives gems, 10000 by default";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "gemmaster [100]";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			ProductCount reward = ProductCount.Gems (10000);

			if (args.Length > 0)
			{
				int gemCount = 10000;
				// A failed parse gives 0, not 10000.
				int.TryParse (args[0], out gemCount);

				reward = ProductCount.Gems (gemCount);
			}
				
			reward.CollectAndAnimate();

			return string.Format ("{0} gems given", reward.count);
		}
	}
	/// <summary>
	/// Gives chest with console command
	/// </summary>
	public class SpawnChest
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "chest";

		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Spawn specified chest";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "chest [bronze|silver|gold|purple]";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			if (args.Length > 0)
			{
				switch (args[0].ToLower())
				{
				case "pet":
					GameController.home.SpawnTreasureChest(typeof(PetPatronChest));
					return "Pet Patron Chest";
				case "bronze":
					GameController.home.SpawnTreasureChest(typeof(TreasureChestBronze));
					return "Bronze Chest";
				case "silver":
					GameController.home.SpawnTreasureChest(typeof(TreasureChestSilver));
					return "Silver Chest";
				case "gold":
					GameController.home.SpawnTreasureChest(typeof(TreasureChestGold));
					return "Gold Chest";
				case "purple":
					GameController.home.SpawnTreasureChest(typeof(TreasureChestPurple));
					return "Purple Chest";
				default:
					return string.Format ("Unknown option: {0}", args[0]);
				}
			}
			else
			{
				return "No argument specified";
			}
		}
	}
	/// <summary>
	/// Collect some product being a reward
	/// </summary>
	public class Collect
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "collect";

		public static readonly string description = "Collect specified product";
		public static readonly string usage = "collect product-name [count]";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			//Parsing input
			if (args.Length > 0)
			{
				try
				{
					// The product needs a name Type.GetType can resolve. Any failure below is
					// caught and its message returned.
					Type t = Type.GetType(args[0]);
					int count = 1;

					if (args.Length > 1)
					{
						// A failed parse of the count gives 0.
						int.TryParse(args[1], out count);
					}

					// The product's storage is woken in force mode before the reward is collected.
					Storage.ForType(t).AwakeForceMode();
					new Reward(new ProductCount(t, count)).Collect();

					return string.Format("Spawned {0} of {1}", count, t.Name);
				}
				catch (Exception e)
				{
					return e.Message;
				}
			}
			else
			{
				return "No argument specified";
			}
		}
	}
	/// <summary>
	/// Set time offset
	/// </summary>
	public class Time
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "time";

		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Tells the unbiased time";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "time";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			if (args.Length > 0)
			{
				string timeString = args [0];
				long offset;

				// A plain integer such as "-3600" is taken as seconds with no suffix handling.
				bool parsed = long.TryParse (timeString, out offset);

				if (!parsed)
				{
					// The last character is a unit suffix: "2d" gives 2 * 86400 = 172800 seconds,
					// "3h" gives 10800 and "5m" gives 300. Any other suffix leaves the number as
					// plain seconds. A prefix that is not a number makes long.Parse throw.
					offset = long.Parse (timeString.Substring (0, timeString.Length - 1));

					if (timeString.EndsWith ("d")) {
						offset *= 86400L;
					} else if (timeString.EndsWith ("h")) {
						offset *= 3600L;
					} else if (timeString.EndsWith ("m")) {
						offset *= 60L;
					}
				}

				// The offset is stored before the daylight refresh so that the refresh works from
				// the shifted time.
				TimeSync.DEBUG_OFFSET = offset;

				GameController.dutyController.RefreshDaylightStatus ();

				// The offset is shown as a TimeSpan, so 172800 prints as "2.00:00:00".
				return "Time offset set to " + TimeSpan.FromSeconds(offset);
			}
			else
			{
				return GameController.unbiasedTime.ToString();
			}
		}
	}
	/// <summary>
	/// Complete current achievement by group id
	/// </summary>
	public class CompleteAchievement
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "compach";

		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Complete current achievement's level by group id";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "compach Production.Fruit";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			if (args.Length > 0)
			{
				string id = args[0];

				// Group ids match exactly and case-sensitively, for example "Production.Fruit".
				AchievementGroup group = Achievements.list.FirstOrDefault(g => g.groupId.Equals(id));
				if (group != null)
				{
					// The group is credited with exactly the remaining amount. A level with target
					// 50 and counter 20 gets 30.
					group.UpdateProgress(group.current.target - group.current.counter);
					return string.Format ("Achievement {0} completed", group.groupId);
				}

				return string.Format ("Achievement {0} not found", id);
			}
			else
			{
				return "No argument specified";
			}
		}

	}
	/// <summary>
	/// Pause the game on and off
	/// </summary>
	public class Pause
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "pause";

		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Pause the game on or off";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "pause on";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			if (args.Length > 0)
			{
				// Only the exact text "on" pauses. Any other argument, including "ON", unpauses.
				bool pause = args[0].Equals("on");

				GameController.SetPaused(pause);

				return pause ? "Game paused" : "Game unpaused";
			}
			else
			{
				return "No argument specified";
			}
		}
	}
	/// <summary>
	/// Recover user by id
	/// </summary>
	public class Recovery
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "recovery";

		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Recover farm by player id";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "recover [id]";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			if (args.Length > 0)
			{
				GameController.instance.RecoverFarm (args [0]);
				return "Recovering...";
			}
			else
			{
				return "No argument specified";
			}
		}
	}
	/// <summary>
	/// Causes test crash
	/// </summary>
	public class Crash
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "crash";

		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Causes a test crash";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "crash";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			return "Crash!";
		}
	}
	/// <summary>
	/// Resets liked farms history
	/// </summary>
	public class LikeReset
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "likereset";

		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Reset liked farms";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "likereset";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			GameController.likesController.Reset ();
			return "Liked farms reset";
		}
	}
	/// <summary>
	/// Gives a global metric medal with console command
	/// </summary>
	public class Medal
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "medal";

		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Give medal of provided type";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "medal [gold|silver|bronze]";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			if (args.Length > 0)
			{
				// The first letter is capitalised so "gold" matches the enum member. An unknown
				// name makes Enum.Parse throw.
				GlobalEventMetrics.Medal medal = (GlobalEventMetrics.Medal) Enum.Parse (typeof (GlobalEventMetrics.Medal), Utils.FirstCharToUpper (args[0]));
				
				GlobalEventMetrics.instance.GiveMedal(medal);

				return string.Format ("{0} medal given", medal);
			}
			else
			{
				return "No argument specified";
			}
		}
	}
	/// <summary>
	/// Bad word filter
	/// </summary>
	public class BadWord
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "bad";

		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Check if a given string contains bad words";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "bad \"string\"";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			if (args.Length > 0)
			{
				bool valid = BadWordFilter.IsBadWordSafe (args [0]);
				return valid ? "No bad words found" : "Bad word found!";
			}
			else
			{
				return "No argument specified";
			}
		}
	}
	/// <summary>
	/// Opens another farm
	/// </summary>
	public class OpenFarm
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "open";

		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Open farm by given id";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "open [b|f|g] id";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			// This needs both a prefix and an id.
			if (args.Length > 1)
			{
				Player p = new Player ();

				// The prefix picks which id field receives args[1]. Any other prefix leaves every
				// id unset, but the load still runs.
				switch (args[0])
				{
				case "b":
					p.id = args[1];
					break;
				case "f":
					p.facebookId = args[1];
					break;
				case "g":
					p.gameCenterId = args[1];
					break;
				}

				GameController.instance.LoadOtherFarm (p);
				return "Loading...";
			}
			else
			{
				return "No argument specified";
			}
		}
	}
	/// <summary>
	/// Starts Redeem Code process
	/// </summary>
	public class RedeemCode
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "redeem";

		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Redeem code";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "redeem code";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			UIController.instance.ShowRedeemCodePanel (null);
			return "Showing...";
		}
	}
	/// <summary>
	/// Catches a fish
	/// </summary>
	public class Fishing
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "fish";

		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Catch a fish";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "fish [type] [mass]";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			// This needs both a fish type name and a mass. The mass is parsed with
			// Convert.ToSingle.
			Fish fish = Fish.CreateInstance (Type.GetType (args [0]), Convert.ToSingle (args [1]));
			FishingRegistry.instance.OnFishCaught (fish);
			// The catch is registered at once, and the panel is queued through Invoke with 1.
			UIController.instance.Invoke (() => {
				UIController.instance.ShowFishCaughtPanel (fish);
			}, 1);
			return "Catching...";
		}
	}
	/// <summary>
	/// Decreases screen resolution to optimize performance
	/// </summary>
	public class OptimizeResolution
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "resopt";

		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Decreases screen resolution";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "resopt";
		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			UIController.instance.DecreaseScreenResolution ();
			return "Executing...";
		}
	}
	/// <summary>
	/// Prints device info
	/// </summary>
	public class DeviceInfo
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "devinfo";

		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Print device info";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "devinfo";
			
		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			return string.Format(
				"Model: {0}\n" +
				"Name: {1}\n" +
				"Type: {2}\n" +
				"Graphics ID: {3}\n" +
				"Graphics type: {4}\n" +
				"Graphics Vendor: {5}\n" +
				"Graphics version: {6}\n" +
				"Graphics memory size: {7}\n" +
				"Graphics multithreaded: {8}\n" +
				"Shader level: {9}\n" +
				"Max texture size: {10}\n" +
				"Processor count: {11}\n" +
				"Processor freq: {12}\n" +
				"Processor type: {13}\n" +
				"Render target count: {14}\n" +
				"System memory size: {15}",
					SystemInfo.deviceModel,
					SystemInfo.deviceName,
					SystemInfo.deviceType,
					SystemInfo.graphicsDeviceID,
					SystemInfo.graphicsDeviceType,
					SystemInfo.graphicsDeviceVendorID,
					SystemInfo.graphicsDeviceVersion,
					SystemInfo.graphicsMemorySize,
					SystemInfo.graphicsMultiThreaded,
					SystemInfo.graphicsShaderLevel,
					SystemInfo.maxTextureSize,
					SystemInfo.processorCount,
					SystemInfo.processorFrequency,
					SystemInfo.processorType,
					SystemInfo.supportedRenderTargetCount,
					SystemInfo.systemMemorySize);
		}
	}
	/// <summary>
	/// Prints netconnectivity status (backend, serializers, etc.)
	/// </summary>
	public class NetStat
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "netstat";

		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Print network connectivity status";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "netstat";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			StringBuilder sb = new StringBuilder ();

			sb.Append (BackendManager.instance.ToString());

			// Alias is read only for an authenticated local user. Otherwise the line prints with
			// an empty value.
			string gameservicesUser = (NPBinding.GameServices.LocalUser == null || !NPBinding.GameServices.LocalUser.IsAuthenticated) ? null : NPBinding.GameServices.LocalUser.Alias;
			sb.AppendFormat ("GameCenter/PlayGames user: {0}\n", gameservicesUser);
			sb.AppendFormat ("Cloud Serializer status: {0}\n", CloudSerializationProvider.instance.syncState);
			sb.AppendFormat ("Cloud Messaging status: {0}\n", CloudMessagingClient.instance.ToString ());

			return sb.ToString();
		}
	}
	/// <summary>
	/// Sets current weather
	/// </summary>
	public class Weather
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "weather";

		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Sets current weather";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "weather [sunny|windy|cloudy|rainy]";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			if (args.Length > 0)
			{
				WeatherController.WeatherType weather;

				// Weather names match case-sensitively, and anything else returns before the
				// weather changes.
				switch (args[0])
				{
				case "sunny":
					weather = WeatherController.WeatherType.SUNNY;
					break;
				case "windy":
					weather = WeatherController.WeatherType.WINDY;
					break;
				case "cloudy":
					weather = WeatherController.WeatherType.CLOUDY;
					break;
				case "rainy":
					weather = WeatherController.WeatherType.RAINY;
					break;
				default:
					return "Invalid argument " + args[0];
				}

				GameController.weatherController.SetWeather (weather);
				return "Weather set to " + args[0];
			}
			else
			{
				return "No argument specified";
			}
		}
	}
	/// <summary>
	/// Duty command
	/// </summary>
	public class Duties
	{
		/// <summary>
		/// Command name
		/// </summary>
		public static readonly string name = "duties";

		/// <summary>
		/// Command description
		/// </summary>
		public static readonly string description = "Completes one duty or skips whole day";
		/// <summary>
		/// Command usage
		/// </summary>
		public static readonly string usage = "duties [complete|skipday]";

		/// <summary>
		/// Execute specified console command in-game
		/// </summary>
		public static string Execute (params string[] args) 
		{
			if (args.Length > 0)
			{
				// The options match case-sensitively, unlike the commands that call ToLower first.
				switch (args[0])
				{
					case "complete": {
						GameController.instance.Invoke (()=>{
							GameController.dutyController.CompleteNextDuty();		
						}, 2);

						return "Completed next duty";			
					}

					case "skipday": {
						// Both duty options run through a delayed Invoke, so each returns its
						// message before the duty work happens.
						GameController.instance.Invoke (()=>{
							// This goes through the TIME command so the daylight refresh runs as
							// well. The value is the current offset minus 86400 seconds, passed as
							// a plain integer so no suffix parsing applies.
							Commands.Time.Execute((TimeSync.DEBUG_OFFSET - 86400L).ToString());
							GameController.dutyController.SkipDay();
						}, 2);

						return "Day skipped";			
					}
				}

				return "Unknown option " + args[0];
			}
			else
			{
				return "No argument specified";
			}
		}
	}

}
