/*
 * Pairs fixed display text with a changeable selection flag, unselected by default.
 */
namespace Nordaria.Core.Common {
    public class SelectableItem {
        public string Text { get; }
        public bool IsSeletced { get; set; }

        public SelectableItem(string text, bool isSeletced = false) {
            Text = text;
            IsSeletced = isSeletced;
        }
    }
}
