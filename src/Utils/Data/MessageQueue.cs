/*
 * Shows queued text messages one at a time, each for its own duration in seconds, driven by
 * Unity's per-frame Update. Callers enqueue messages with Add, listen to OnNextMessage, and then
 * read Message for the current one. OnNoMoreMessages fires once the last message has run its time
 * and the queue is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Utils.Data
{
    public class MessageQueue : MonoBehaviour
    {
        public delegate void MessageEventHandler(MessageQueue queue);

        /// <summary>
        /// Created in Awake, so Add needs Awake to have run first.
        /// </summary>
        Queue<MessageQueueMessage> messages;

        public MessageQueueMessage Message { get; protected set; }

        /// <summary>
        /// Seconds elapsed for the current message.
        /// </summary>
        float time;

        public event MessageEventHandler OnNextMessage;
        public event MessageEventHandler OnNoMoreMessages;

        void Awake()
        {
            messages = new Queue<MessageQueueMessage>();
            time = 0.0f;
        }

        void Update()
        {
            // From idle, a queued message starts on the next frame, and its time counts from the
            // frame after that.
            if (Message == null && messages.Count > 0)
            {
                Message = messages.Dequeue();
                OnNextMessage?.Invoke(this);
            }
            else if (Message != null)
            {
                time += Time.deltaTime;
                if (time >= Message.Duration)
                {
                    // Subtracting the duration keeps the overshoot, so the next message's time
                    // already includes it; e.g. a duration of 3 reached at 3.02 leaves 0.02.
                    time -= Message.Duration;
                    if (messages.Count > 0)
                    {
                        Message = messages.Dequeue();
                        OnNextMessage?.Invoke(this);
                    }
                    else
                    {
                        // Clearing Message lets the first branch pick up the next message added
                        // later, and resetting time drops the leftover overshoot.
                        Message = null;
                        OnNoMoreMessages?.Invoke(this);
                        time = 0.0f;
                    }
                }
            }
        }

        public void Add(MessageQueueMessage message)
        {
            messages.Enqueue(message);
        }

        public void Add(string text, float duration = 3.0f)
        {
            Add(new MessageQueueMessage(text, duration));
        }
    }

    public class MessageQueueMessage
    {
        public string Text;
        public float Duration;

        public MessageQueueMessage(string text, float duration = 3.0f)
        {
            Text = text;
            Duration = duration;
        }
    }
}
