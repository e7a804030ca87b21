using System;
using System.Collections.Generic;
using System.Linq;

namespace CalibLibrary.Helper
{
    /// <summary>
    /// Queue of status messages, kept like Error: the oldest entry is dropped once the queue
    /// holds more than queueLength messages.
    /// </summary>
    public class StatusUpdate
    {
        public Queue<string> GetStatus { get; private set; } = new Queue<string>();

        internal void Add(string message, int queueLength = 100)
        {
            if (queueLength < GetStatus.Count())
            {
                GetStatus.Dequeue();
            }
            GetStatus.Enqueue(DateTime.Now + " : " + message);
        }
    }
}
