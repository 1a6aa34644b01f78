/*
 * Passes an item to handlers, which set Canceled to veto; it starts false.
 */
namespace Nordaria.Core.Common {
    public class CancelEventArgs<T> {
        public T Item { get; set; }
        public bool Canceled { get; set; }

        public CancelEventArgs(T item) {
            Item = item;
            Canceled = false;
        }
    }
}
