/*
 * Keeps a correction, in whole seconds, between the device clock and a network time source, and
 * exposes corrected Now and UtcNow by subtracting that offset from the system clock.
 * SyncWithNetwork is a coroutine: it asks the backend for the time, or else runs three NTP queries
 * on background threads, and stores the agreed offset. Each session start reloads a locally
 * persisted offset from PlayerPrefs and corrects it when the computed boot time has moved. Pausing
 * or quitting saves that offset with boot and uptime values. Positive increases in both offsets
 * are summed into cumulative counters, which are saved and restored through WriteState and
 * ReadState.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using System.Collections;
using System.Threading;
using System.Collections.Generic;

public class TimeSync : MonoBehaviour, SerializableObject
{
    /// <summary>
    /// Groups several background jobs so the coroutine can poll, once per frame, until all threads
    /// have finished and then collect their results in creation order.
    /// </summary>
    class BackgroundJobList<T>
    {
        public List<BackgroundJob<T>> jobList = new List<BackgroundJob<T>>();

        public BackgroundJobList(params BackgroundJob<T>[] jobs)
        {
            jobList.AddRange(jobs);
        }

        /// <summary>
        /// Counts threads still running; zero means every result field has been written and
        /// GetResults can be read safely.
        /// </summary>
        public int GetAliveJobCount()
        {
            var count = 0;
            for (int i = 0; i < jobList.Count; i++)
            {
                if (jobList[i].thread.IsAlive) count++;
            }

            return count;
        }

        public T[] GetResults()
        {
            return jobList.Select(job => job.result).ToArray();
        }
    }

    /// <summary>
    /// Starts its thread in the constructor, so the work begins as soon as the job exists; the
    /// thread writes result, which is only meaningful once IsAlive is false.
    /// </summary>
    class BackgroundJob<T>
    {
        public Thread thread;
        public T result;

        public BackgroundJob(Func<T> execution)
        {
            thread = new Thread(() => result = execution());

            // Background threads do not keep the process alive, so a hung NTP socket cannot block
            // application exit.
            thread.IsBackground = true;
            thread.Start();
        }
    }

    private const bool SYNC_WITH_BACKEND = true;
    /// <summary>
    /// OffsetComparer treats two offsets within this many seconds of each other as the same
    /// reading.
    /// </summary>
    private const float TOLERANCE = 5f; // in seconds
    /// <summary>
    /// A shift in computed boot time larger than this, for example 600 seconds, is treated as a
    /// device clock change and added to the local offset.
    /// </summary>
    private const int BOOT_TIME_OFFSET_THRESHOLD = 300; // in seconds
    private const float NTP_TRY_COUNT = 3;

    public static long DEBUG_OFFSET = 0;

    private long _localTimeOffset = 0;
    private long? _ntpTimeOffset = null;
    private long _previousLocalTimeOffset = 0;
    private long _previousNtpTimeOffset = 0;
    private long _cumulatedLocalTime = 0;
    private long _cumulatedNetworkTime = 0;
    /// <summary>
    /// Captured in Awake so networkAvailable can tell whether it is running on the Unity main
    /// thread.
    /// </summary>
    private Thread _mainThread;


    void Awake()
    {
        _mainThread = Thread.CurrentThread;
        SessionStart();
    }

    /// <summary>
    /// Must be started with StartCoroutine, since both branches yield. The offset is device UTC
    /// minus server time: if the device clock is 10 s ahead, the offset is 10 and UtcNow returns a
    /// time 10 s earlier than the device clock.
    /// </summary>
    public IEnumerator SyncWithNetwork()
    {
        // Save previous NTP measurement for cumulated timing
        if (_ntpTimeOffset != null) _previousNtpTimeOffset = _ntpTimeOffset.Value;

        // Only sync if network is available
        if (networkAvailable)
        {
            var watch = Stopwatch.StartNew();

            // First try to reach the backend and use that to sync
            if (Backend.instance != null)
            {
                yield return Backend.instance.GetCurrentTime(time =>
                {
                    // The backend time arrives as milliseconds counted from Utils.EPOCH.
                    var date = Utils.EPOCH.AddMilliseconds(time);
                    _ntpTimeOffset = (long)(DateTime.UtcNow - date).TotalSeconds;

                    if (Utils.DEBUG_MODE)
                    {
                        Debug.LogFormat("Time offset from backend: {0}", _ntpTimeOffset);
                    }
                }).coroutine;
            }
            else
            {
                // Sync with NTP servers directly
                var jobs = new BackgroundJobList<long?>(
                    new BackgroundJob<long?>(() => NtpImpl(-1)),
                    new BackgroundJob<long?>(() => NtpImpl(-1)),
                    new BackgroundJob<long?>(() => NtpImpl(-1))
                );

                // Yielding null waits one frame per check, so the main thread keeps rendering
                // while the sockets block on their own threads.
                while (jobs.GetAliveJobCount() > 0)
                {
                    yield return null;
                }

                var results = jobs.GetResults();
                _ntpTimeOffset = ProcessNTPOffsets(results);
            }

            watch.Stop();

            if (Utils.DEBUG_MODE)
            {
                Debug.LogFormat("Time synced in {0}ms", watch.ElapsedMilliseconds);
            }

            // Update local time offset cache since NTP is more accurate than system time, but
            // not always available. We want to be able to use local system time immediately
            // if there is no internet at app launching time.
            if (_ntpTimeOffset != null) _localTimeOffset = _ntpTimeOffset.Value;
        }
        else
        {
            // Clearing the network offset makes timeOffset fall back to the local offset.
            _ntpTimeOffset = null;
        }

        UpdateCumulatedNetworkTime();
    }

    /// <summary>
    /// Picks one offset from the three NTP results, or returns null when they disagree. With
    /// results {10, 11, null}, 10 and 11 compare equal under OffsetComparer; if the distinct
    /// entries are 10 and null, 10 matches two results and null matches one, so 10 is returned.
    /// </summary>
    private long? ProcessNTPOffsets(long?[] results)
    {
        if (Utils.DEBUG_MODE)
        {
            Debug.LogFormat("NTP values: {0}, {1}, {2}", results[0], results[1], results[2]);
        }

        // If 3 servers returned, use the value that appears the most
        // If 2 servers returned, try to find if two values are the same. Otherwise return both for more checks
        // If 1 server returned, use it
        var filteredValues = Utils.Distinct(results, OffsetComparer).ToArray();

        if (filteredValues.Length == 1)
        {
            if (Utils.DEBUG_MODE)
            {
                Debug.LogFormat("NTP offset from all servers is the sme: {0}", filteredValues[0]);
            }

            return filteredValues[0];
        }
        else if (filteredValues.Length == 2)
        {
            // With two or more null results, this branch is skipped and null is returned below.
            if (results.Count(v => v == null) < 2)
            {
                var value = Utils.MaxT(filteredValues, v => results.Count(result => OffsetComparer(v, result)));
                if (Utils.DEBUG_MODE)
                {
                    Debug.LogFormat("NTP offset is similar from two servers, choosing {0}", value);
                }

                return value;
            }
        }

        Debug.LogErrorFormat("Returned NTP offsets are not matching! R1: {0}, R2: {1}, R3: {2}", results[0], results[1], results[2]);

        return null;
    }

    /// <summary>
    /// Two nulls count as equal, a null never equals a value, and two values match when they differ
    /// by at most TOLERANCE; for example, 3 and 7 match because their difference of 4 is within 5.
    /// </summary>
    private bool OffsetComparer(long? l, long? r)
    {
        if (l == null && r == null) return true;
        if (l == null && r != null) return false;
        if (l != null && r == null) return false;

        var val1 = l.Value;
        var val2 = r.Value;

        return Mathf.Abs(val1 - val2) <= TOLERANCE;
    }

    /// <summary>
    /// BackendManager's reachability is used first. Without it, Unity's reachability API is
    /// consulted only on the main thread, so any other thread sees false.
    /// </summary>
    bool networkAvailable
    {
        get
        {
            if (BackendManager.instance != null)
            {
                return BackendManager.instance.networkReachability != NetworkReachability.NotReachable;
            }

            // Unity Engine api access is not allowed from non-main threads
            if (Thread.CurrentThread.Equals(_mainThread))
            {
                return Application.internetReachability != NetworkReachability.NotReachable;
            }

            return false;
        }
    }

    /// <summary>
    /// Pausing saves state as if leaving. Resuming runs SessionStart again, which reloads and
    /// corrects the local offset.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            OnGameLeft();
        }
        else
        {
            SessionStart();
        }
    }

    void OnApplicationQuit()
    {
        OnGameLeft();
    }

    /// <summary>
    /// The network offset is used only when it exists and the network is reachable right now;
    /// otherwise the cached local offset is used. DEBUG_OFFSET is added in both cases.
    /// </summary>
    public long timeOffset
    {
        get
        {
            if (_ntpTimeOffset != null && networkAvailable)
            {
                return _ntpTimeOffset.Value + DEBUG_OFFSET;
            }
            else
            {
                return _localTimeOffset + DEBUG_OFFSET;
            }
        }
    }

    public int cumulatedLocalTime
    {
        get { return (int)_cumulatedLocalTime; }
    }

    public int cumulatedNetworkTime
    {
        get { return (int)_cumulatedNetworkTime; }
    }

    public DateTime Now
    {
        get { return DateTime.Now.AddSeconds(-1 * this.timeOffset); }
    }

    public DateTime UtcNow
    {
        get { return DateTime.UtcNow.AddSeconds(-1 * this.timeOffset); }
    }


    /// <summary>
    /// Only forward movement since the previous network offset is accumulated. For example, a
    /// change from 100 to 160 adds 60, while a decrease adds nothing. The sum is capped at
    /// Int32.MaxValue so that the int cast in cumulatedNetworkTime stays in range.
    /// </summary>
    private void UpdateCumulatedNetworkTime()
    {
        if (_ntpTimeOffset != null && _ntpTimeOffset > _previousNtpTimeOffset)
        {
            _cumulatedNetworkTime += _ntpTimeOffset.Value - _previousNtpTimeOffset;

            // Check integer overflow, limit to 32 bit max
            if (_cumulatedNetworkTime < 0 || _cumulatedNetworkTime > Int32.MaxValue)
            {
                _cumulatedNetworkTime = Int32.MaxValue;
            }
        }
    }

    /// <summary>
    /// Works in the same way as the network counter, but also requires a positive current local
    /// offset.
    /// </summary>
    private void UpdateCumulatedLocalTime()
    {
        if (_localTimeOffset > 0 && _localTimeOffset > _previousLocalTimeOffset)
        {
            _cumulatedLocalTime += _localTimeOffset - _previousLocalTimeOffset;

            // Check integer overflow, limit to 32 bit max
            if (_cumulatedLocalTime < 0 || _cumulatedLocalTime > Int32.MaxValue)
            {
                _cumulatedLocalTime = Int32.MaxValue;
            }
        }
    }

    /// <summary>
    /// The order matters: the previous offset must be saved before OnGameStarted overwrites it, so
    /// the network offset can be shifted by the same change. For example, a local offset going from
    /// 100 to 160 adds 60 to the network offset.
    /// </summary>
    private void SessionStart()
    {
        // Save previous value start new session
        _previousLocalTimeOffset = _localTimeOffset;

        OnGameStarted();
        UpdateCumulatedLocalTime();

        if (networkAvailable && _ntpTimeOffset != null)
        {
            _ntpTimeOffset = _ntpTimeOffset + (_localTimeOffset - _previousLocalTimeOffset);
        }
    }

    /// <summary>
    /// A negative serverNumber queries the pool host itself, while n &gt;= 0 queries the numbered
    /// subdomain n. Up to NTP_TRY_COUNT requests are tried until one returns a full 48-byte reply
    /// whose year is in range. Any exception, such as a DNS failure or socket timeout, ends all
    /// tries and the method returns null.
    /// </summary>
    private static long? NtpImpl(int serverNumber)
    {
        var ntpServer = "pool.ntp.org";

        if (serverNumber >= 0)
        {
            ntpServer = string.Format("{0}.{1}", serverNumber, ntpServer);
        }

        byte[] ntpData = new byte[48];

        // LeapIndicator = 0 (no warning)
        // VersionNum = 3 (IPv4 only)
        // Mode = 3 (Client Mode)
        ntpData[0] = 27;

        long? result = null;

        try
        {
            var addresses = Dns.GetHostEntry(ntpServer).AddressList;
            var ipEndPoint = new IPEndPoint(addresses[0], 123);

            var tryCount = 0;
            while (++tryCount <= NTP_TRY_COUNT)
            {
                //NOTE: SNTP here uses UDP datagram (DGRAM), which is unreliable.
                var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

                socket.ReceiveTimeout = 5000;
                socket.SendTimeout = 5000;

                // Connect on a UDP socket only fixes the default peer, so Send and Receive need no
                // address.
                socket.Connect(ipEndPoint);

                socket.Send(ntpData);
                int read = socket.Receive(ntpData);
                socket.Close();

                if (read == ntpData.Length)
                {
                    // Bytes 40 to 47 hold the server's transmit timestamp as big-endian 32-bit
                    // seconds and a 32-bit binary fraction since 1900. A fraction of 0x80000000
                    // gives 500 ms.
                    ulong intPart = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | ntpData[43];
                    ulong fractPart = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | ntpData[47];
                    ulong milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);

                    DateTime networkDateTime = (new DateTime(1900, 1, 1)).AddMilliseconds((long)milliseconds);

                    // Replies outside this year window are treated as garbage and retried.
                    if (networkDateTime.Year >= 2017 && networkDateTime.Year < 2030)
                    {
                        result = (long)(DateTime.UtcNow - networkDateTime).TotalSeconds;
                        break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

        return result;
    }

    /// <summary>
    /// Starts from the offset saved in PlayerPrefs. Missing or unparsable boot and uptime values
    /// fall back to the current readings, so no correction is applied. Because boot time is
    /// computed as current UTC minus uptime, moving the device clock forward by 600 s moves it by
    /// 600, and a saved offset of 1000 becomes 1600.
    /// </summary>
    private int GetTimeOffset()
    {
        var bootTimestamp = GetBootTimestamp();
        var systemUptime = GetSystemUptime();

        long lastBootTimestamp = 0;
        Int64.TryParse(PlayerPrefs.GetString("lastBootTime"), out lastBootTimestamp);
        if (lastBootTimestamp == 0)
        {
            lastBootTimestamp = bootTimestamp;
        }

        long lastSystemUptime = 0;
        Int64.TryParse(PlayerPrefs.GetString("lastUptime"), out lastSystemUptime);
        if (lastSystemUptime == 0)
        {
            lastSystemUptime = systemUptime;
        }

        int memLocalOffset = PlayerPrefs.GetInt("timeOffset");

        var result = memLocalOffset;

        /* Check if last local offset is valid:
         * Some devices does not reset the system uptime after reboot,
         * so we are checking current system uptime with our saved uptime value
         */
        if (systemUptime < lastSystemUptime)
        {
        }
        else
        {
            /* In order to correct local time offset, we compare our previous
             * boot timestamp with the current one.
             */
            if (Math.Abs(bootTimestamp - lastBootTimestamp) > BOOT_TIME_OFFSET_THRESHOLD)
            {
                result = result + (int)(bootTimestamp - lastBootTimestamp);
            }
        }

        return result;
    }

    private void OnGameStarted()
    {
        _localTimeOffset = GetTimeOffset();
    }

    /// <summary>
    /// Persists the values GetTimeOffset reads at the next session start.
    /// </summary>
    private void OnGameLeft()
    {
        PlayerPrefs.SetInt("timeOffset", (int)_localTimeOffset);
        PlayerPrefs.SetString("lastBootTime", GetBootTimestamp().ToString());
        PlayerPrefs.SetString("lastUptime", GetSystemUptime().ToString());
    }

    /// <summary>
    /// Uses Android's SystemClock.elapsedRealtime through the Java bridge, so this works only on
    /// Android. Integer division truncates milliseconds to whole seconds.
    /// </summary>
    long GetSystemUptime()
    {
        // Uptime in seconds
        AndroidJavaObject clazz = new AndroidJavaObject("android.os.SystemClock"); // Get SystemClock class
        long uptimeInMills = clazz.CallStatic<long>("elapsedRealtime"); // Uptime since last boot in mills
        return uptimeInMills / 1000;
    }

    /// <summary>
    /// This value stays steady while the device clock is unchanged, because uptime and UtcNow
    /// advance together.
    /// </summary>
    long GetBootTimestamp()
    {
        long uptime = GetSystemUptime();
        long timestamp = Utils.ToUnixTimestamp(DateTime.UtcNow.AddSeconds(-uptime));
        return (timestamp / 1000);
    }

    /// <summary>
    /// Write order must match the read order in ReadState exactly, since the fields are stored
    /// without keys.
    /// </summary>
    public void WriteState(ES2Writer writer)
    {
        writer.Write(_previousLocalTimeOffset);
        writer.Write(_cumulatedLocalTime);
        writer.Write(_previousNtpTimeOffset);
        writer.Write(_cumulatedNetworkTime);
    }

    public void ReadState(StateReader reader)
    {
        _previousLocalTimeOffset = reader.Read<long>();
        _cumulatedLocalTime = reader.Read<long>();
        _previousNtpTimeOffset = reader.Read<long>();
        _cumulatedNetworkTime = reader.Read<long>();

        // In case the app is closed for a while, we want to know cumulated timings from that time too
        UpdateCumulatedLocalTime();
        UpdateCumulatedNetworkTime();
    }

    public override string ToString()
    {
        // The "Uses system time" field always shows N/A.
        return string.Format(
            "Current time: {0}" +
            "\nUTC: {1}" +
            "\nUses system time: {2}" +
            "\nLocal Offset: {3}" +
            "\nNetwork Offset: {4}" +
            "\nCumulated local: {5}" +
            "\nCumulated NTP: {6}",
            Now.ToString(),
            UtcNow.ToString(),
            "N/A",
            Utils.FormatTime(_localTimeOffset),
            (_ntpTimeOffset == null ? "None" : Utils.FormatTime(_ntpTimeOffset.Value)),
            Utils.FormatTime(_cumulatedLocalTime),
            Utils.FormatTime(_cumulatedNetworkTime));
    }
}
