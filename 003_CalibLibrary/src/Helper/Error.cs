/*
 * Keeps a first-in, first-out queue of ErrorValue records, filled by HelperModule.Debug. Add
 * evicts one entry only when Count already exceeds queueLength, so with a length of 100 the queue
 * settles at 101 entries.
 */
using CalibLibrary.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace CalibLibrary.Helper
{
    public class Error
    {
        public Queue<ErrorValue> GetError { get; private set; }
        public Error()
        {
            GetError = new Queue<ErrorValue>();
        }
        internal void Add(DebugType type, string message, Exception ex, int queueLength = 100)
        {
            if (queueLength < Count())
            {
                GetError.Dequeue();
            }
            GetError.Enqueue(new ErrorValue { Exception = ex, DateTime = DateTime.Now, Message = message, Type = type });
        }
        public ErrorValue GetLatestError()
        {
            // Dequeue removes and returns the oldest entry, not the newest, and throws
            // InvalidOperationException when the queue is empty.
            return GetError.Dequeue();
        }
        internal void Clear()
        {
            GetError.Clear();
        }

        public int Count()
        {
            return GetError.Count();
        }
    }
}
