/*
 * Reads and writes tracked lists and items as XML, attaching every item to an ITrackable parent. A
 * list is stored under a named element whose CrtUser, CrtDate, RevUser and RevDate attributes hold
 * the list's own tracking data. WriteTrackingData writes those attributes, and the private
 * ReadTrackableList reads them back; every public list reader passes through that method. Items
 * are built with a parameterless constructor and then filled by Initialize(parent, node).
 * DeepCloneTrackableItem combines the writer and the reader to copy an item under a new parent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Nordaria.Core.Common;

namespace Nordaria.Core.Data;

public static class TrackableExtension
{
    public static List<T> ReadList<T>(this XmlNode parentNode, ITrackable parent, string listName,
        string? itemName = null)
        where T : ITrackableAppender, new()
    {
        // Each child node goes through ReadTrackableItem, so every item gets parent as its parent.
        return parentNode.ReadList(n => ReadTrackableItem<T>(n, parent), listName, itemName);
    }

    public static TrackableList<T> ReadTrackableList<T>(this XmlNode parentNode, ITrackable parent, string listName,
        string? itemName = null)
        where T : IXmlAppender, new()
    {
        return ReadTrackableList<T>(parentNode, parent, listName,
            () => parentNode.ReadList<T>(listName, itemName));
    }

    public static TrackableList<T> ReadTrackableList<T>(this XmlNode parentNode, ITrackable parent,
        System.Func<XmlNode, T> factory, string listName, string? itemName = null)
    {
        return ReadTrackableList(parentNode, parent, listName,
            () => parentNode.ReadList(factory, listName, itemName));
    }

    private static TrackableList<T> ReadTrackableList<T>(XmlNode parentNode, ITrackable parent, string listName,
        System.Func<IEnumerable<T>> parser)
    {
        XmlNode? node = parentNode[listName];
        // When the list element is absent, an empty list is created owned by this device and dated
        // with the parent's creation date.
        if (node == null)
        {
            string device = ServiceLocator.Resolve<IHardware>().HardwareId;
            var empty = new TrackableList<T>(parent, []);
            empty.SetCreator(device, parent.CrtDate);
            // Passing false leaves the parent's revision unchanged, so loading does not count as
            // an edit.
            empty.SetRevision(device, parent.CrtDate, false);
            return empty;
        }

        var items = parser();
        var list = new TrackableList<T>(parent, items);
        // Missing attributes fall back to an empty user and a default date, and the revision is
        // again set without propagation.
        list.SetCreator(node.ReadAttributeString("CrtUser", ""),
                node.ReadAttributeDateTimeOffset("CrtDate", default));
        list.SetRevision(node.ReadAttributeString("RevUser", ""),
                node.ReadAttributeDateTimeOffset("RevDate", default), false);
        return list;
    }

    public static XmlNode AppendTrackableList<T>(this XmlNode node, TrackableList<T> list, string listName,
        string? itemName = null)
        where T : IXmlAppender, new()
    {
        var newNode = node.CreateElement(listName);
        newNode.WriteListToNode(list, itemName);
        WriteTrackingData(list, newNode);

        // Returns the node passed in, not the new list element.
        return node;
    }

    public static XmlNode AppendTrackableList<T>(this XmlNode node, TrackableList<T> list, System.Func<T, string> converter,
        string listName, string? itemName = null)
    {
        // The item element name is stored in the ItemName attribute so DeserializeListXml can find
        // the items. For example, a null itemName writes ItemName="Item" and one Item element per
        // entry holding the converter's string.
        string name = itemName ?? "Item";
        var newNode = node.CreateElement(listName);
        newNode.AppendAttributeString(name, "ItemName");
        foreach (T item in list)
        {
            newNode.AppendString(converter(item), name);
        }
        WriteTrackingData(list, newNode);

        return node;
    }

    private static void WriteTrackingData<T>(TrackableList<T> source, XmlNode target)
    {
        target.AppendAttributeString(source.CrtUser, "CrtUser");
        target.AppendAttributeDateTimeOffset(source.CrtDate, "CrtDate");
        target.AppendAttributeString(source.RevUser, "RevUser");
        target.AppendAttributeDateTimeOffset(source.RevDate, "RevDate");
    }

    public static T? ReadTrackableItem<T>(this XmlNode? parentNode, ITrackable parent, string name) 
        where T : ITrackableAppender, new() =>
        (parentNode?[name]).ReadTrackableItem<T>(parent);


    public static T? ReadTrackableItem<T>(this XmlNode? node, ITrackable parent) where T : ITrackableAppender, new()
    {
        // A missing node, or one judged a null element, yields default instead of an item.
        if (node == null || node.IsNullElement()) return default;
        T item = new();
        item.Initialize(parent, node);
        return item;
    }

    public static List<T> DeserializeListXml<T>(this XmlDocument doc, ITrackable parent, string? itemName = null)
        where T : ITrackableAppender, new()
    {
        // The item element name comes from the root's ItemName attribute, falling back to itemName
        // and then to "Item".
        string name = doc.DocumentElement!.ReadAttributeString("ItemName", itemName ?? "Item");
        return doc.DocumentElement!.SelectXpath(name).Select(n => ReadTrackableItem<T>(n, parent)).ToList();
    }

    public static T? DeserializeTrackableItem<T>(this XmlDocument doc, ITrackable parent)
        where T : ITrackableAppender, new()
    {
        return doc.DocumentElement.ReadTrackableItem<T>(parent);
    }
    
    public static T? DeepCloneTrackableItem<T>(this T? item, ITrackable parent)
        where T : ITrackableAppender, new()
    {
        // The round trip through XML yields a separate instance whose Parent is the given parent.
        return item.SerializeXml().DeserializeTrackableItem<T>(parent);
    }
}
