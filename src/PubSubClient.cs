/*
 * Subscribes to Google Cloud Pub/Sub topics, pulls their messages in a polling loop, turns each
 * message into an EventT and passes it to eventHandler. Subscribe creates the subscription with a
 * PUT and then starts a coroutine loop. Each round of the loop issues one pull, decodes the reply
 * on a background thread, acknowledges the whole batch and dispatches the parsed events.
 * _pollingRegistry holds the subscription URLs that are being polled and is the only loop
 * condition. StartPolling adds a URL, while Unsubscribe, Shutdown and BACKEND_ERROR events remove
 * it, and the loop ends at its next check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Text;

using CielaSpike;
using System.Linq;
using System;

/// <summary>
/// Handle that Execute returns so that callers can yield on the request's coroutine until it
/// finishes.
/// </summary>
public class PendingRestRequest
{
	public RestClient.RestRequest request;
	public Coroutine coroutine;
}

public class AckRequest
{
	/// <summary>
	/// JSON body for the Pub/Sub acknowledge call; the params constructor takes the ids straight
	/// from a LINQ array.
	/// </summary>
	public string[] ackIds;

	public AckRequest (params string[] ids)
	{
		ackIds = ids;
	}
}

/// <summary>
/// JSON body for a pull; returnImmediately defaults to false, so the server may hold the request
/// open until messages arrive.
/// </summary>
public class PullRequest
{
	public bool returnImmediately;
	public int maxMessages = 1;
}

public class SubscribeRequest
{
	public const string TOPIC_TEMPLATE = "projects/PROJECT_ID/topics/bf-{0}";
	public string topic;

	/// <summary>
	/// The topic name is formatted into TOPIC_TEMPLATE, so subscribing to "x" targets the topic
	/// ".../topics/bf-x".
	/// </summary>
	public SubscribeRequest (string topicName)
	{
		topic = string.Format (TOPIC_TEMPLATE, topicName);
	}
}

public class PubSubClient<EventT> where EventT : PubSubEvent
{
	public const string URL = "https://pubsub.googleapis.com/v1/";
	public const string SUBS_TEMPLATE = "projects/{0}/subscriptions/bf-{1}_{2}";
	public static readonly string[] SCOPES = new string[] { "https://www.googleapis.com/auth/pubsub", "https://www.googleapis.com/auth/cloud-platform"};
	private RestClient restClient = new RestClient (new CredentialProvider (SCOPES));
	private HashSet<string> _pollingRegistry = new HashSet<string> ();

	/// <summary>
	/// Keeps the raw reply, which is needed for the ack ids, together with the events that parsed.
	/// </summary>
	struct DeserializedMessages
	{
		public MessageList raw;
		public List<EventT> parsed;
	}

	public PubSubClient ()
	{
		// Every failed backend request raises BACKEND_ERROR; HandleClientError uses it to stop
		// polling.
		Events.Register (HandleClientError, GameEvent.Type.BACKEND_ERROR);
	}

	public event Action<EventT> eventHandler;

	public void Shutdown ()
	{
		eventHandler = null;
		_pollingRegistry.Clear ();
		restClient.Shutdown ();
	}

	public void Subscribe (string subscriberId, string publisherId, Action callback)
	{
		if (Utils.BACKEND_LOGS)
			Debug.Log ("Subscribing to " + publisherId);
		var request = new SubscribeRequest (publisherId);
		string subscriberUrl = BuildUrl (URL, subscriberId, publisherId);
		// A 409 (subscription already exists) counts as success, so subscribing again still
		// reaches the callback and StartPolling.
		var req = new RestClient.JsonRequest (subscriberUrl, request, "PUT").IgnoreResponseCodes (409);
		restClient.Execute<int> (req, v => {
			Debug.Log ("Subscribed successfully");
			callback ();
			// req.url is the subscription URL, the same key that IsSubscribed and StopPolling use.
			StartPolling (req.url);
		}, null);
	}

	public void Unsubscribe (string subscriberId, string publisherId)
	{
		UnityEngine.Debug.Log ("Unsubscribing from " + publisherId);
		string subscriberUrl = BuildUrl (URL, subscriberId, publisherId);
		var rawRequest = UnityWebRequest.Delete (subscriberUrl); // just a tool of conveniency
		// A 404 (subscription already gone) counts as success.
		var restRequest = new RestClient.SimpleRequest (subscriberUrl, "DELETE").IgnoreResponseCodes (404);
		restClient.Execute<int> (restRequest, v => Debug.Log ("Unsubscribed successfully"), null);
		// Polling stops right away without waiting for the DELETE; a pull already in flight still
		// completes and is handled.
		StopPolling (subscriberUrl);
	}

	public bool IsSubscribed (string subscriberId, string publisherId)
	{
		string subscriberUrl = BuildUrl (URL, subscriberId, publisherId);
		// Reflects only local polling state, not whether the subscription exists on the server.
		return _pollingRegistry.Contains (subscriberUrl);
	}

	private string BuildUrl (string url, string subscriberId, string publisherId)
	{
		return URL + string.Format (SUBS_TEMPLATE, Backend.backendAppId, subscriberId, publisherId);
	}

	private void HandleMessages (string subscriberUrl, DeserializedMessages list)
	{
		// The whole raw batch is acknowledged before dispatch, including messages the Deserializer
		// could not parse, so those are not redelivered.
		Acknowledge (subscriberUrl, list.raw);
		foreach (EventT ev in list.parsed) {
			eventHandler (ev);
		}
	}

	private void HandleClientError (GameEvent ev)
	{
		var req = ev.GetObject<UnityWebRequest> ();
		if (req == null)
			return;
		string url = req.url;
		// Assumes a pull URL and trims the 5-character ":pull" suffix, e.g. ".../bf-a_b:pull"
		// becomes ".../bf-a_b". Removing a string that is not registered has no effect.
		string sub = url.Substring (0, url.Length - ":pull".Length);
		_pollingRegistry.Remove (sub);
	}

	private void StartPolling (string subscriberURL)
	{
		// Guard that keeps a second loop from starting for the same subscription when Subscribe is
		// called again.
		if (_pollingRegistry.Contains (subscriberURL))
			return;
		_pollingRegistry.Add (subscriberURL);
		Backend.instance.StartCoroutine (PollingLoop (subscriberURL));
	}

	private void StopPolling (string subscriberURL)
	{
		_pollingRegistry.Remove (subscriberURL);
	}

	private IEnumerator PollingLoop (string subscriberURL)
	{
		// The registry is checked only between pulls, and each pull is awaited first, so each
		// subscription has at most one pull in flight.
		while (_pollingRegistry.Contains (subscriberURL)) {
			PendingRestRequest pr = Poll (subscriberURL, msgs => {
				HandleMessages (subscriberURL, msgs);
			});
			yield return pr.coroutine;
		}
	}

	private PendingRestRequest Poll (string subscriberURL, Action<DeserializedMessages> callback)
	{
		UnityEngine.Debug.Log ("Poll request to " + subscriberURL);

		string url = subscriberURL + ":pull";
		var request = new PullRequest {
			maxMessages = 10
		};
		// A 404 on pull is routed through the success path, so the loop keeps going.
		var restRequest = new RestClient.JsonRequest (url, request, "POST").IgnoreResponseCodes (404);
		return restClient.Execute<DeserializedMessages> (restRequest, callback, Deserializer);
	}

	private void Acknowledge (string subscriberURL, MessageList list)
	{
		// Null means the pull returned no messages, so there is nothing to acknowledge.
		if (list.receivedMessages == null)
			return;

		var ackRequest = new AckRequest (
			                 list.receivedMessages.Select (msg => msg.ackId).ToArray ());
		string url = subscriberURL + ":acknowledge";
		var request = new RestClient.JsonRequest (url, ackRequest, "POST");
		restClient.Execute<int> (request, v => Debug.Log ("Messages ack"), null);
	}

	/// <summary>
	/// RestClient calls this off the main thread. Each message's data is base64, then UTF-8 JSON,
	/// and gets the message's publishTime. A bad message is logged and skipped so the rest of the
	/// batch still parses.
	/// </summary>
	private DeserializedMessages Deserializer (byte[] bytes)
	{
		MessageList msgs = Utils.FromJson<MessageList> (Encoding.UTF8.GetString (bytes));

		List<EventT> parsedEvents = new List<EventT> ();
		if (msgs.receivedMessages != null)
			foreach (MessageList.ReceivedMessage m in msgs.receivedMessages) {
				MessageList.ReceivedMessage msg = m;
				try {
					string data = Encoding.UTF8.GetString (Convert.FromBase64String (msg.message.data));

					EventT ev = Utils.FromJson<EventT> (data);
					ev.publishTime = Utils.ParseDate (msg.message.publishTime);
					parsedEvents.Add (ev);

					Debug.Log ("Message received: " + data);
				} catch (Exception e) {
					Debug.LogException (e);
				}
			}
		return new DeserializedMessages () {
			raw = msgs,
			parsed = parsedEvents
		};
	}
}
