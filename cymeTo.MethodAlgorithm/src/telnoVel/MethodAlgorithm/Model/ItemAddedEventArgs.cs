/*
 * Event data holding the item passed to NotificationList.Add and sent with its ItemAdded event.
 */
using System;

namespace telnoVel.MethodAlgorithm.Model
{
    public class ItemAddedEventArgs<T> : EventArgs
    {
        public T AddedItem { get; set; }
        public ItemAddedEventArgs(T added)
        {
            this.AddedItem = added;
        }
    }
}
