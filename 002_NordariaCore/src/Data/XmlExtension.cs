/*
 * Typed XML read and write helpers, most of which forward to the legacy XmlExtension, plus list
 * and document helpers built on IXmlAppender. Items write themselves through AppendTo and are read
 * back by constructing them empty and calling Initialize with their node. A list is written as one
 * child element per item, and null items are marked by an IsNull attribute so that a read gives
 * them back as default entries in the same positions. Dates in attributes are written in the
 * round-trip format and parsed back through the string converters.
 */
using System.Xml;
using Nordaria.Core.Extensions;

using LegacyXml = Nordaria.Core.Data.Legacy.XmlExtension;

namespace Nordaria.Core.Data;

/// <summary>
/// XML helpers for <see cref="IXmlAppender"/> items. The append methods return the node they were
/// called on so that calls chain; <see cref="CreateElement"/> returns the new child.
/// </summary>
public static class XmlExtension
{
    /// <summary>
    /// Marks an element that stands for a null item. IsNullElement requires the value to be exactly
    /// bool.TrueString, "True".
    /// </summary>
    private const string NullAttribute = "IsNull";

    public static XmlElement CreateElement(this XmlNode node, string name) => LegacyXml.AppendElement(node, name);

    public static XmlNode AppendString(this XmlNode node, string value, string name) =>
        LegacyXml.AppendValue(node, value, name);

    public static XmlNode AppendBool(this XmlNode node, bool value, string name) =>
        LegacyXml.AppendValue(node, value, name);

    public static XmlNode AppendNullableLong(this XmlNode node, long? value, string name) =>
        LegacyXml.AppendValue(node, value, name);

    public static XmlNode AppendNullableDateTimeOffset(this XmlNode node, DateTimeOffset? value, string name) =>
        LegacyXml.AppendValue(node, value, name);

    public static XmlNode AppendList<T>(this XmlNode node, IEnumerable<T> items, string name) where T : IXmlAppender =>
        LegacyXml.AppendList(node, items, name);

    public static string ReadString(this XmlNode parent, string name, string defaultValue = "") =>
        LegacyXml.ReadString(parent, name, defaultValue);

    public static bool ReadBool(this XmlNode parent, string name, bool defaultValue = false) =>
        LegacyXml.ReadBool(parent, name, defaultValue);

    public static long? ReadNullableLong(this XmlNode parent, string name) => LegacyXml.ReadNullableLong(parent, name);

    public static DateTimeOffset? ReadNullableDateTimeOffset(this XmlNode parent, string name) =>
        LegacyXml.ReadNullableDateTimeOffset(parent, name);

    public static string ReadAttributeString(this XmlNode parent, string name, string defaultValue = "") =>
        LegacyXml.ReadAttributeString(parent, name, defaultValue);

    public static IEnumerable<XmlNode> SelectXpath(this XmlNode node, string xPath) =>
        LegacyXml.SelectXpath(node, xPath);

    /// <summary>
    /// A missing attribute yields null and so the default. Text that does not parse also falls back
    /// to defaultValue inside ConvertToDateTimeOffset.
    /// </summary>
    public static DateTimeOffset ReadAttributeDateTimeOffset(this XmlNode node, string name,
        DateTimeOffset defaultValue = default) =>
        node.ReadAttributeString(name, null)?.ConvertToDateTimeOffset(defaultValue) ?? defaultValue;

    public static XmlNode AppendAttributeString(this XmlNode node, string value, string name)
    {
        LegacyXml.AppendAttribute(node, name).Value = value;
        return node;
    }

    /// <summary>
    /// Dates are written in the round-trip format, so they read back equal to the tick.
    /// </summary>
    public static XmlNode AppendAttributeDateTimeOffset(this XmlNode node, DateTimeOffset value, string name) =>
        node.AppendAttributeString(value.ToString("o"), name);

    /// <summary>
    /// The items under the list element, named by its ItemName attribute, else by itemName, else
    /// "Item"; a missing list element gives an empty list.
    /// </summary>
    public static List<T> ReadList<T>(this XmlNode parent, Func<XmlNode, T> factory, string listName,
        string? itemName = null)
    {
        // A null parent and a parent with no child element of that name both take the empty-list
        // path.
        XmlNode? node = parent?[listName];
        if (node == null)
        {
            return [];
        }

        string name = node.ReadAttributeString("ItemName", itemName ?? "Item");
        // The item name is used as an XPath relative to the list element, so it selects that
        // element's direct children of that name, in document order.
        return node.SelectXpath(name).Select(factory).ToList();
    }

    /// <summary>
    /// Null elements read back as default entries.
    /// </summary>
    public static List<T> ReadList<T>(this XmlNode parent, string listName, string? itemName = null)
        where T : IXmlAppender, new()
    {
        // For a reference type, default is null, so a null element reads back as a null entry.
        return parent.ReadList(n => n.IsNullElement() ? default : ReadItem<T>(n), listName, itemName);
    }

    /// <summary>
    /// Writes each item under the node; a null item becomes a null element.
    /// </summary>
    public static XmlNode WriteListToNode<T>(this XmlNode node, IEnumerable<T> items, string? itemName = null)
        where T : IXmlAppender
    {
        // No ItemName attribute is written here, so a reader must pass the same itemName or rely
        // on the "Item" fallback.
        string name = itemName ?? "Item";
        foreach (T item in items)
        {
            if (item == null)
            {
                // The marker element gets no content, only IsNull="True".
                node.CreateElement(name).AppendAttributeString(bool.TrueString, NullAttribute);
            }
            else
            {
                item.AppendTo(node, name);
            }
        }

        return node;
    }

    public static bool IsNullElement(this XmlNode node) =>
        node.ReadAttributeString(NullAttribute, null) == bool.TrueString;

    /// <summary>
    /// The root element of the document is named by the appender's DefaultNodeName.
    /// </summary>
    public static XmlDocument SerializeXml<T>(this T appender) where T : IXmlAppender =>
        LegacyXml.SerializeXml(appender, appender.DefaultNodeName);

    public static T DeserializeXml<T>(this XmlDocument doc) where T : IXmlAppender, new() =>
        ReadItem<T>(doc.DocumentElement);

    public static XmlDocument LoadFromFile(this XmlDocument doc, string path)
    {
        doc.Load(path);
        return doc;
    }

    public static XmlDocument LoadFromBytes(this XmlDocument doc, byte[] bytes)
    {
        LegacyXml.LoadFromBytes(doc, bytes);
        return doc;
    }

    public static void CreateOrOverwrite(this XmlDocument doc, string path) => doc.Save(path);

    /// <summary>
    /// Types read this way need a parameterless constructor that leaves them ready for Initialize,
    /// which fills them from the node.
    /// </summary>
    private static T ReadItem<T>(XmlNode node) where T : IXmlAppender, new()
    {
        T item = new();
        item.Initialize(node);
        return item;
    }
}
