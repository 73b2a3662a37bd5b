// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): offline, no token or message ever arrives; topic requests complete without effect.
using System;
using System.Collections.Generic;

namespace Firebase.Messaging
{
	public sealed class FirebaseMessage
	{
		public string MessageId { get; private set; }
		public string MessageType { get; private set; }
		public IDictionary<string, string> Data { get; private set; }
		public byte[] RawData { get; private set; }
		public string Error { get; private set; }
		public string ErrorDescription { get; private set; }
	}

	public sealed class MessageReceivedEventArgs : EventArgs
	{
		public FirebaseMessage Message { get; private set; }
	}

	public sealed class TokenReceivedEventArgs : EventArgs
	{
		public string Token { get; private set; }
	}

	public static class FirebaseMessaging
	{
		/// <summary>
		/// Neither event is ever raised in this stub. Firebase Messaging raises TokenReceived when
		/// the device gets a registration token and MessageReceived for each incoming message.
		/// </summary>
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

		public static System.Threading.Tasks.Task SubscribeAsync(string topic) { return System.Threading.Tasks.Task.CompletedTask; }
		public static System.Threading.Tasks.Task UnsubscribeAsync(string topic) { return System.Threading.Tasks.Task.CompletedTask; }
	}
}
