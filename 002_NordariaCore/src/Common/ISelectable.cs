/*
 * Marks an item whose selected state can be read and set.
 */
namespace Nordaria.Core.Common;

public interface ISelectable
    {
        public bool IsSelected { get; set; }
    }
