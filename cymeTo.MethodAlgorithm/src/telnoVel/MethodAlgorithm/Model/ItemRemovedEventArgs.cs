/*
 * Event data holding the item passed to NotificationList.Remove, whether or not it was in the
 * list.
 */
using System;

namespace telnoVel.MethodAlgorithm.Model
{
    public class ItemRemovedEventArgs<T> : EventArgs
    {
        public T RemovedItem { get; set; }
        public ItemRemovedEventArgs(T removed)
        {
            this.RemovedItem = removed;
        }
    }
}
