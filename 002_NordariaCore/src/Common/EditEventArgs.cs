/*
 * Passes an item to edit handlers, which set Succeded to report success.
 */
namespace Nordaria.Core.Common {
    public class EditEventArgs<T> {
        public T Item { get; set; }
        public bool Succeded { get; set; }

        public EditEventArgs(T item) {
            Item = item;
            Succeded = false;
        }
    }
}
