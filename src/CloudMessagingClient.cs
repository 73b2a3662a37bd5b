/*
 * Lazily created process-wide wrapper around Firebase Cloud Messaging. It initializes Firebase
 * once, maps each publisher ID to a topic, and turns incoming data messages into BackendEvent
 * objects for eventHandler. Subscriptions requested before initialization completes are queued in
 * _awaitingSubscriptions and flushed once Firebase reports its dependencies available, while
 * _subscribedPublishers records the publishers subscribed so far. With Utils.NO_GOOGLE_API set,
 * the same bookkeeping runs without Firebase calls. Shutdown undoes subscriptions and listeners
 * and returns to the uninitialized state, so Initialize can run again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Firebase;
using Firebase.Messaging;

public class CloudMessagingClient
{
    private static CloudMessagingClient _instance;

    public static CloudMessagingClient instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CloudMessagingClient();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Starts as a no-op delegate so raising the event needs no null check; Shutdown resets it to a
    /// no-op, dropping every handler.
    /// </summary>
    public event Action<BackendEvent> eventHandler = a => {};

    private string _registrationToken;
    private bool _initialized;

    private HashSet<string> _subscribedPublishers = new HashSet<string>();
    /// <summary>
    /// Publishers requested before initialization; emptied when flushed and at Shutdown.
    /// </summary>
    private HashSet<string> _awaitingSubscriptions = new HashSet<string>();

    public void Initialize(Action callback)
    {
        if (_initialized)
        {
            callback();
            return;
        }

        if (Utils.NO_GOOGLE_API)
        {
            // Marks the client ready without Firebase, so later Subscribe calls record publishers
            // directly.
            _initialized = true;
            callback();
            return;
        }

        if (!CanAskForNotificationPermission())
        {
            // Removing before adding keeps at most one registration if Initialize runs repeatedly
            // in this state; the callback fires now while initialization waits for Notifications.
            Notifications.onInitialized -= OnNotificationsInitialized;
            Notifications.onInitialized += OnNotificationsInitialized;
            callback();
            return;
        }

        // Captured before the async call because the continuation may run on another thread;
        // posting back to this context means the handlers, both sets and the callback are touched
        // on the calling thread.
        var syncContext = System.Threading.SynchronizationContext.Current;
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            var dependencyStatus = task.Result;
            syncContext.Post(s =>
            {
                if (dependencyStatus == DependencyStatus.Available)
                {
                    FirebaseMessaging.TokenReceived += OnTokenReceived;
                    FirebaseMessaging.MessageReceived += OnMessageReceived;

                    // Flushes the publishers queued before initialization; ToArray copies them
                    // before the set is cleared.
                    SubscribeWhenReady(() => {}, _awaitingSubscriptions.ToArray());
                    _awaitingSubscriptions.Clear();

                    _initialized = true;
                }
                else
                {
                    Debug.LogErrorFormat("Firebase not available! Status: {0}", dependencyStatus);
                }
                // The callback runs whether or not Firebase is available; on failure _initialized
                // stays false, so later Subscribe calls keep queueing.
                callback();
            }, null);
        });
    }

    private void OnNotificationsInitialized()
    {
        Initialize(() =>
        {
            if (Utils.BACKEND_LOGS) Debug.Log("Initialized CloudMessagingClient after Notifications component");
        });
        // The handler removes itself after one run, so each registration triggers Initialize once.
        Notifications.onInitialized -= OnNotificationsInitialized;
    }

    bool CanAskForNotificationPermission()
    {
        return true;
    }

    /// <summary>
    /// Unsubscribes all clients and removes listeners
    /// </summary>
    public void Shutdown()
    {
        if (_initialized)
        {
            // Iterates over a copy because Unsubscribe removes from _subscribedPublishers, and
            // changing a HashSet while enumerating it throws.
            foreach (var publisher in _subscribedPublishers.ToList())
            {
                Unsubscribe(null, publisher);
            }
            if (!Utils.NO_GOOGLE_API)
            {
                FirebaseMessaging.TokenReceived -= OnTokenReceived;
                FirebaseMessaging.MessageReceived -= OnMessageReceived;
            }
        }
        _awaitingSubscriptions.Clear();
        eventHandler = a => {};
        _initialized = false;
    }

    /// <summary>
    /// Subscribes a client for notifications
    /// </summary>
    /// <param name="subscriberId">Player ID</param>
    /// <param name="publisherId">Friend ID</param>
    public void Subscribe(string subscriberId, string publisherId, Action callback)
    {
        if (_initialized)
        {
            SubscribeWhenReady(callback, publisherId);
        }
        else
        {
            // The callback runs at once although no topic subscription exists yet, and
            // IsSubscribed stays false until the queue is flushed.
            _awaitingSubscriptions.Add(publisherId);
            callback();
        }
    }

    private void SubscribeWhenReady(Action callback, params string[] publisherIds)
    {
        foreach (var publisherId in publisherIds)
        {
            var topic = GetTopicName(publisherId);
            if (!Utils.NO_GOOGLE_API)
            {
                // The returned task is not awaited, so the publisher is recorded before Firebase
                // confirms the subscription.
                FirebaseMessaging.SubscribeAsync(topic);
            }

            _subscribedPublishers.Add(publisherId);
            if (Utils.BACKEND_LOGS) Debug.LogFormat("Subscribed to {0}", publisherId);
        }

        callback();
    }

    /// <summary>
    /// Unsubscribes a client from notifications
    /// </summary>
    /// <param name="subscriberId">Player ID</param>
    /// <param name="publisherId">Original player ID</param>
    public void Unsubscribe(string subscriberId, string publisherId)
    {
        if (_initialized && !Utils.NO_GOOGLE_API)
        {
            var topic = GetTopicName(publisherId);
            FirebaseMessaging.UnsubscribeAsync(topic);
        }
        // Both sets are cleared unconditionally, so this also cancels a subscription that is still
        // queued before initialization.
        _subscribedPublishers.Remove(publisherId);
        _awaitingSubscriptions.Remove(publisherId);
    }

    public bool IsSubscribed(string publisherId)
    {
        return _subscribedPublishers.Contains(publisherId);
    }

    private string GetTopicName(string publisher)
    {
        // For example, app ID "app" and publisher "42" give "/topics/app-42"; debug and release
        // builds have different app IDs and so different topics.
        return string.Format("/topics/{0}-{1}", Backend.backendAppId, publisher);
    }

    void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        _registrationToken = token.Token;
        if (Utils.BACKEND_LOGS) Debug.LogFormat("FCM token received");
    }

    void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        if (Utils.BACKEND_LOGS)
        {
            Debug.LogFormat("OnMessageReceived ID: {0}, type: {1}", e.Message.MessageId, e.Message.MessageType);
            Debug.LogFormat("Message: {0}", e.Message.RawData);
        }

        // A message error is logged, but processing continues with whatever data arrived.
        if (!Utils.IsEmpty(e.Message.Error))
        {
            Debug.LogErrorFormat("FCM error: {0}", e.Message.Error);
            Debug.LogErrorFormat("FCM error description: {0}", e.Message.ErrorDescription);
        }

        var ev = Deserialize(e.Message.Data);

        // Messages without an eventName stop here and never reach eventHandler.
        if (Utils.IsEmpty(ev.eventName))
        {
            Debug.LogError("Received backend event with no name");
            return;
        }

        eventHandler(ev);
    }

    private BackendEvent Deserialize(IDictionary<string, string> data)
    {
        var ev = new BackendEvent();
        // Each public instance field is matched to a data key of the same name, and missing or
        // empty values leave the default. Strings are copied, primitives go through
        // Convert.ChangeType ("3" becomes int 3 for boxIndex), DateTime goes through
        // Utils.ParseDate, and other types such as Player are read as JSON.
        var fields = typeof(BackendEvent).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
        foreach (var field in fields)
        {
            var key = field.Name;
            if (data.ContainsKey(key) && !Utils.IsEmpty(data[key]))
            {
                if (field.FieldType.Equals(typeof(string)))
                {
                    field.SetValue(ev, data[key]);
                }
                else if (field.FieldType.IsPrimitive)
                {
                    field.SetValue(ev, Convert.ChangeType(data[key], field.FieldType));
                }
                else if (field.FieldType.Equals(typeof(DateTime)))
                {
                    field.SetValue(ev, Utils.ParseDate(data[key]));
                }
                else
                {
                    field.SetValue(ev, JsonUtility.FromJson(data[key], field.FieldType));
                }
            }
        }
        return ev;
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.AppendFormat("Initialized: {0}\n", _initialized);
        sb.AppendFormat("Registration token: {0}\n", _registrationToken);
        sb.AppendFormat("Subscription count: {0}\n", _subscribedPublishers.Count);
        sb.AppendFormat("Awaiting subscriptions: {0}\n", _awaitingSubscriptions.Count);
        // Asks Firebase for dependency status even when NO_GOOGLE_API is set.
        sb.AppendFormat("Firebase deps status: {0}\n", FirebaseApp.CheckDependencies());
        return sb.ToString();
    }
}
