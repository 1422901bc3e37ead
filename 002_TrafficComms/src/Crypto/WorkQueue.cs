/*
 * Hands request items from any number of producer threads to one consumer thread: Enqueue adds
 * under a lock on the queue and then sets an auto-reset event, and WaitAndDequeue loops, either
 * taking the oldest item or blocking on that event.
 */
using System.Collections.Generic;

namespace Crypto
{
    /// <summary>
    /// Immutable bundle of what the worker needs for one request: the message to send, its request
    /// kind and the silent-fail flag.
    /// </summary>
    internal class RequestItem
    {
        bool silentFail;
        TrafficComms.Message message;
        TrafficComms.CommsHandler.RequestType requestType;

        public bool SilentFail { get { return silentFail; } }
        public TrafficComms.Message Message { get { return message; } }
        public TrafficComms.CommsHandler.RequestType RequestType { get { return requestType; } }

        public RequestItem(TrafficComms.Message message,
            TrafficComms.CommsHandler.RequestType requestType, bool silentFail)
        {
            this.message = message;
            this.requestType = requestType;
            this.silentFail = silentFail;
        }

    } 


    internal class RequestQueue
    {
        private System.Collections.Queue queue = new System.Collections.Queue();
        protected System.Threading.AutoResetEvent signal = new System.Threading.AutoResetEvent(false); // object is initially blocked

        public void Enqueue(RequestItem obj)
        {
            lock (queue)
            {
                queue.Enqueue(obj);	// enqueue the object
                if (queue.Count >= 1)	// check to see if the queue is now non empty and resume receive thread if so
                {
                    signal.Set();
                }
            }
        }

        /// <summary>
        /// Blocks until an item is available and returns the oldest one; a null that was enqueued
        /// comes back as null like any other item. The wait happens outside the lock. An auto-reset
        /// event stays set until a waiter consumes it, so a Set made between the empty check and
        /// WaitOne wakes the consumer at once.
        /// </summary>
        public RequestItem WaitAndDequeue()
        {
            RequestItem obj = null;

            while (true)
            {
                lock (queue)
                {
                    if (queue.Count > 0)
                    {
                        obj = (RequestItem)queue.Dequeue();	// release the object
                        break;
                    }
                }
                signal.WaitOne();	// wait for event to trigger
            }
            return obj;
        }
    }

}
