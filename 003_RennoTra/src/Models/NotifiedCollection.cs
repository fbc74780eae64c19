/*
 * List that gives each added item a back-reference to itself and raises INotifyCollectionChanged
 * events for Add and Remove. Both operations take the same private lock, and handlers run inside
 * it. As a result, a change and its notification finish before the next change starts.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace RennoTra.Models
{

    public class NotifiedCollection<T> : List<T>, INotifyCollectionChanged
        where T : IWithParent<T>
    {
        private readonly object _lock = new();

        /// <summary>
        /// Происходит при добавлении или удалении записи в коллекции.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;


        /// <summary>
        /// Добавление записи.
        /// </summary>
        /// <param name="item">Новая запись.</param>
        public new void Add(T item)
        {
            // Add hides List<T>.Add rather than overriding it, so a call made through a List<T> or
            // IList reference skips both the Parent assignment and the event.
            lock (_lock)
            {
                item.Parent = this;
                base.Add(item);
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Add, item));
            }
        }

        /// <summary>
        /// Удаление записи.
        /// </summary>
        /// <param name="item">Удаляемая запись.</param>
        internal void Remove(T item)
        {
            lock (_lock)
            {
                // Remove does not clear the item's Parent, and the notification follows
                // base.Remove whatever that call returns.
                base.Remove(item);
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Remove, item));
            }
        }

    }

}
