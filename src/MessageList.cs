using System;
using System.Collections.Generic;

/// <summary>
/// Pull response of the Pub/Sub REST API: the received messages, each with the id used to
/// acknowledge it and the message itself (base64 data and publish time).
/// </summary>
[Serializable]
public class MessageList
{
    [Serializable]
    public class PubsubMessage
    {
        public string data;
        public string messageId;
        public string publishTime;
    }

    [Serializable]
    public class ReceivedMessage
    {
        public string ackId;
        public PubsubMessage message;
    }

    public List<ReceivedMessage> receivedMessages;
}
