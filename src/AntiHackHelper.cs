/*
 * Android-only integrity helpers that make JNI calls through Unity's UnityPlayer class. One path
 * hashes the app's package signatures with SHA-1 and caches the hex strings. The other lists
 * installed packages on a background task and intersects them with a fixed list of package names.
 * It posts the SHA-1 hex of the first match back through the caller's synchronization context, or
 * null when nothing matches. Both paths return null on other platforms.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public static class AntiHackHelper
{
	/// <summary>
	/// Compared by Intersect, so matches are exact and case-sensitive whole package names.
	/// </summary>
	private static string[] ANDROID_BLACKLIST = new[]
	{
		"com.android.vending.billing.InAppBillingSorvice",
		"com.android.vending.billing.InAppBillingService",
		"com.forpda.lp",
		"com.dimonvideo.luckypatcher",
		"com.chelpus.lackypatch",
		"com.android.vendinc",
		"uret.jasi2169.patcher",
		"zone.jasi2169.uretpatcher",
		"p.jasi2169.al3",
		"cc.madkite.freedom",
		"cc.cz.madkite.freedom",
		"org.creeplays.hack",
		"com.happymod.apk",
		"org.sbtools.gamehack",
		"com.baseappfull.fwd",
		"com.zune.gamekiller",
		"com.aag.killer",
		"com.killerapp.gamekiller",
		"cn.lm.sq",
		"net.schwarzis.game_cih",
		"com.github.oneminusone.disablecontentguard",
		"com.oneminusone.disablecontentguard",
		"cm.aptoide.pt",
		"org.blackmart.market",
		"com.blackmartalpha",
		"com.mobogenie",
		"me.onemobile.android",
		"com.repodroid.app",
		"com.getjar.rewards",
		"com.slideme.sam.manager",
		"net.appcake",
		"ac.market.store",
		"com.appcake",
		"com.zmapp",
		"com.dv.marketmod.installer",
		"org.mobilism.android",
		"com.allinone.free"
	};

	/// <summary>
	/// Created only on Android in the static constructor. Elsewhere it stays null, which is why
	/// callers check the platform before any JNI call.
	/// </summary>
	private static AndroidJavaClass _activityClass;
	/// <summary>
	/// Holds the first computed signature array, and later calls return that same array.
	/// </summary>
	private static string[] _cachedSignatures;

	static AntiHackHelper()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			_activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		}
	}

	/// <summary>
	/// Returns app signatures SHA-1 or null.
	/// </summary>
	/// <returns>The android signature.</returns>
	public static string[] GetAndroidSignatures()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return null;
		}

		if (_cachedSignatures != null)
		{
			return _cachedSignatures;
		}

		var activity = _activityClass.GetStatic<AndroidJavaObject>("currentActivity");
		var appPackageName = NPBinding.Utility.GetBundleIdentifier();
		var getSignaturesFlag = 134217792;
		var packageInfo = activity
			.Call<AndroidJavaObject>("getPackageManager")
			.Call<AndroidJavaObject>("getPackageInfo", new object[] { appPackageName, getSignaturesFlag });

		var signatures = packageInfo.Get<AndroidJavaObject[]>("signatures");

		var hashes = new string[signatures.Length];
		using (var hashAlgorithm = new SHA1Managed())
		{
			for (var i = 0; i < signatures.Length; ++i)
			{
				var bytes = signatures[i].Call<byte[]>("toByteArray");
				var hash = hashAlgorithm.ComputeHash(bytes);
				// Each signature's SHA-1 becomes 40 uppercase hex characters, with BitConverter's
				// dashes removed.
				hashes[i] = BitConverter.ToString(hash).Replace("-", string.Empty);
			}
		}

		_cachedSignatures = hashes;

		return hashes;
	}

	/// <summary>
	/// Checks the hack app presence asynchronously.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void CheckHackAppPresence(Action<string> callback)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			callback(null);
			return;
		}

		// Captured on the calling thread before the task starts, so the result is posted back to
		// that thread's context.
		var syncContext = SynchronizationContext.Current;

		// Package enumeration runs on a thread-pool task so it stays off the calling thread.
		var task = System.Threading.Tasks.Task.Factory.StartNew<string>(FindBlacklistedPackage);

		task.ContinueWith(t =>
		{
			// The hash, or null when nothing matched, is delivered through Post rather than on the
			// worker thread.
			var hash = t.Result;
			syncContext.Post(s =>
			{
				callback(hash);
			}, null);
		});
	}

	private static string FindBlacklistedPackage()
	{
		string package = null;

		var packages = GetInstalledPackageNames();
		if (packages != null)
		{
			package = packages
				.Intersect(ANDROID_BLACKLIST)
				.FirstOrDefault();
		}

		if (package == null)
		{
			return null;
		}

		if (Utils.DEBUG_MODE)
			Debug.LogWarningFormat("Hacking app detected! {0}", package);

		// Reports the SHA-1 hex of the matched package name rather than the name itself.
		using (var hashAlgorithm = new SHA1Managed())
		{
			var bytes = Encoding.UTF8.GetBytes(package);
			var hash = hashAlgorithm.ComputeHash(bytes);
			return BitConverter.ToString(hash).Replace("-", string.Empty);
		}
	}

	private static string[] GetInstalledPackageNames()
	{
		// This runs on a worker thread, so it must attach to the Java VM before any JNI call and
		// detach afterwards. If attaching fails, it returns null and the result is treated as no
		// match.
		if (AndroidJNI.AttachCurrentThread() < 0)
		{
			Debug.LogWarning("Failed to attach thread to Android VM");
			return null;
		}

		var activity = _activityClass.GetStatic<AndroidJavaObject>("currentActivity");
		var packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
		var packages = packageManager.Call<AndroidJavaObject>("getInstalledPackages", 0);

		var count = packages.Call<int>("size");
		var names = new string[count];

		for (var i = 0; i < count; ++i)
		{
			var packageInfo = packages.Call<AndroidJavaObject>("get", i);
			names[i] = packageInfo.Get<string>("packageName");
		}

		// Releases the Java references for the activity and the package list once the names are
		// copied into managed strings.
		activity.Dispose();
		packages.Dispose();

		if (AndroidJNI.DetachCurrentThread() < 0)
		{
			Debug.LogWarning("Failed to detach thread from Android VM");
		}

		return names;
	}
}
