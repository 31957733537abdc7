/*
 * Extends List<T> so that Add and Remove, after changing the list, raise ItemAdded or ItemRemoved
 * to subscribed handlers.
 */
using System;
using System.Collections.Generic;

namespace telnoVel.MethodAlgorithm.Model
{
    public class NotificationList<T> : List<T>
    {
        Func<T, Boolean> itemAddedPredicate;
        public event Action<Object, ItemAddedEventArgs<T>> ItemAdded;
        protected void OnItemAdded(T item)
        {
            if (null != this.ItemAdded && null != this.itemAddedPredicate && this.itemAddedPredicate(item))
            {
                this.ItemAdded(this, new ItemAddedEventArgs<T>(item));
            }
        }

        public NotificationList()
        {
            // This is the only filter: adding null still stores it but raises no ItemAdded.
            this.itemAddedPredicate += (item) => { return item != null; };
        }
        public event Action<Object, ItemRemovedEventArgs<T>> ItemRemoved;
        protected void OnItemRemoved(T item)
        {
            if (null != this.ItemRemoved)
            {
                this.ItemRemoved(this, new ItemRemovedEventArgs<T>(item));
            }
        }
        /// <summary>
        /// Hides List&lt;T&gt;.Add without overriding it, so calls through a List&lt;T&gt;
        /// reference, AddRange or Insert raise no event.
        /// </summary>
        public void Add(T item)
        {
            base.Add(item);
            this.OnItemAdded(item);
        }
        public void Remove(T item)
        {
            base.Remove(item);
            // Raised whether or not base.Remove found the item.
            this.OnItemRemoved(item);
        }
    }
}
