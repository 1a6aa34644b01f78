/*
 * Extension helpers that convert XmlDocuments to and from streams and byte arrays, and that write
 * and read typed values as child elements holding the value as text. Serializing builds a new
 * document and appends an item, a value or a list. A list is one element with an Item child per
 * entry, which DeserializeListXml and ReadList look up by that name. Dates and seconds are written
 * and parsed with the de-CH culture; on read, a missing element or a null parent gives a default
 * or null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Nordaria.Core.Common;
using Nordaria.Core.Extensions;

namespace Nordaria.Core.Data.Legacy {
    public static class XmlExtension {
        /// <summary>
        /// The stream is rewound to the start so it can be read at once; the caller owns it and
        /// must dispose it.
        /// </summary>
        public static Stream ToStream(this XmlDocument doc) {
            MemoryStream stream = new MemoryStream();
            doc.Save(stream);
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        /// <summary>
        /// Writes an indented UTF-8 document with a fresh declaration but copies only the document
        /// element, so nodes outside it are dropped; ToArray still works after Close because a
        /// MemoryStream keeps its buffer.
        /// </summary>
        public static byte[] ToBytes(this XmlDocument doc) {
            using (MemoryStream stream = new MemoryStream()) {
                using (XmlTextWriter wrt = new XmlTextWriter(stream, Encoding.UTF8)) {
                    wrt.Formatting = Formatting.Indented;
                    wrt.WriteStartDocument();
                    doc.DocumentElement.WriteTo(wrt);
                    wrt.Flush();
                    wrt.Close();
                    return stream.ToArray();
                }
            }
        }

        public static void LoadFromBytes(this XmlDocument doc, byte[] data) {
            using (MemoryStream stream = new MemoryStream(data)) {
                doc.Load(stream);
            }
        }

        public static XmlDocument ToXmlDocument(this byte[] data) {
            XmlDocument doc = new XmlDocument();
            doc.LoadFromBytes(data);

            return doc;
        }

        public static IEnumerable<XmlNode> SelectXpath(this XmlNode node, string xPath) {
            return node.SelectNodes(xPath).Cast<XmlNode>();
        }

        /// <summary>
        /// Without a name, the root element is named after the static type T, for example
        /// ZalranorDriveItem.
        /// </summary>
        public static XmlDocument SerializeXml<T>(this T appender, string name = null) where T : IXmlAppender {
            XmlDocument doc = new XmlDocument();
            doc.AppendItem(appender, name ?? typeof(T).Name);
            return doc;
        }

        /// <summary>
        /// The converter turns the value into text, and the default root name adds Value, so an int
        /// gives Int32Value.
        /// </summary>
        public static XmlDocument SerializeXml<T>(this T value, Func<T, string> converter, string name = null) {
            XmlDocument doc = new XmlDocument();
            doc.AppendValue(converter(value), name ?? typeof(T).Name + "Value");
            return doc;
        }

        public static T DeserializeXml<T>(this XmlDocument doc, Func<XmlNode, T> factory) {
            return factory(doc.DocumentElement);
        }

        /// <summary>
        /// The default root name is the item type plus List, for example AppComponentList.
        /// </summary>
        public static XmlDocument SerializeListXml<T>(this IEnumerable<T> items, string name = null) where T : IXmlAppender {
            XmlDocument doc = new XmlDocument();
            doc.AppendList(items, name ?? typeof(T).Name + "List");
            return doc;
        }

        public static XmlDocument SerializeListXml<T>(this IEnumerable<T> items, Func<T, string> converter, string name = null) {
            XmlDocument doc = new XmlDocument();
            doc.AppendList(items.Select(i => converter(i)), name ?? typeof(T).Name + "List");
            return doc;
        }

        /// <summary>
        /// A null document gives an empty list; only the direct Item children of the root are read,
        /// which matches what AppendList writes.
        /// </summary>
        public static List<T> DeserializeListXml<T>(this XmlDocument doc, Func<XmlNode, T> factory) {
            return doc != null
                ? doc.DocumentElement.SelectXpath("Item").Select(n => factory(n)).ToList()
                : new List<T>();
        }

        public static XmlElement AppendElement(this XmlNode node, string name) {
            // A document has no OwnerDocument, so the document itself creates the element.
            XmlDocument doc = node as XmlDocument ?? node.OwnerDocument;
            XmlElement child = doc.CreateElement(name);
            node.AppendChild(child);

            return child;
        }

        public static XmlAttribute AppendAttribute(this XmlNode node, string name) {
            XmlDocument doc = node as XmlDocument ?? node.OwnerDocument;

            // A document node has null Attributes, so this works on elements only.
            return node.Attributes.Append(doc.CreateAttribute(name));
        }

        public static string ReadAttributeString(this XmlNode parent, string name, string defaultValue = "") {
            // Returns defaultValue when the parent or the attribute is missing; an empty attribute
            // gives an empty string.
            return parent?.Attributes[name]?.InnerText ?? defaultValue;
        }

        /// <summary>
        /// Returns the parent rather than the new element, so calls keep chaining on the same
        /// parent.
        /// </summary>
        public static XmlNode AppendItem(this XmlNode node, IXmlAppender item, string name) {
            item.AppendTo(node, name);
            return node;
        }

        public static XmlNode AppendList<T>(this XmlNode node, IEnumerable<T> items, string name) where T : IXmlAppender {
            XmlElement child = node.AppendElement(name);

            // Count() walks the sequence once before the loop, so a lazy sequence is evaluated
            // twice; an empty sequence gives a self-closing element.
            if (items.Count() == 0) {
                child.IsEmpty = true;
            } else {
                foreach (T item in items) {
                    item.AppendTo(child, "Item");
                }
            }

            return node;
        }

        public static XmlNode AppendList(this XmlNode node, IEnumerable<string> items, string name) {
            XmlElement child = node.AppendElement(name);

            if (items.Count() == 0) {
                child.IsEmpty = true;
            } else {
                foreach (string item in items) {
                    child.AppendValue(item, "Item");
                }
            }

            return node;
        }

        /// <summary>
        /// Reads every Item under the named child, for example Components/Item for the name
        /// Components; if that child is missing, the list is empty.
        /// </summary>
        public static List<T> ReadList<T>(this XmlNode parent, string name, Func<XmlNode, T> factory) {
            return parent.SelectNodes(name + "/Item").Cast<XmlNode>().Select(n => factory(n)).ToList();
        }

        /// <summary>
        /// Null and empty both give a self-closing element, which reads back as an empty string,
        /// not null.
        /// </summary>
        public static XmlNode AppendValue(this XmlNode node, string value, string name) {
            if (string.IsNullOrEmpty(value)) {
                XmlElement child = node.AppendElement(name);
                child.IsEmpty = true;
            } else {
                XmlElement child = node.AppendElement(name);
                child.InnerText = value;
            }

            return node;
        }

        public static XmlNode AppendValue(this XmlNode node, DateTimeOffset value, string name) {
            XmlElement child = node.AppendElement(name);
            // Formatted with the de-CH culture: day-first date, 24-hour time and the offset.
            child.InnerText = value.ToString(Constants.SwissGermanCulture);

            return node;
        }

        /// <summary>
        /// Null becomes an empty string and therefore a self-closing element through the string
        /// overload.
        /// </summary>
        public static XmlNode AppendValue(this XmlNode node, DateTimeOffset? value, string name) {
            string valueString = value.HasValue ? value.Value.ToString(Constants.SwissGermanCulture) : string.Empty;
            return node.AppendValue(valueString, name);
        }

        public static XmlNode AppendValue(this XmlNode node, int value, string name) {
            XmlElement child = node.AppendElement(name);
            child.InnerText = value.ToString();

            return node;
        }

        public static XmlNode AppendValue(this XmlNode node, long? value, string name) {
            string valueString = value.HasValue ? value.Value.ToString() : string.Empty;
            return node.AppendValue(valueString, name);
        }

        public static XmlNode AppendDateTime(this XmlNode node, DateTime? date, string name) {
            string value = date.HasValue ? date.Value.ToString(Constants.SwissGermanCulture) : string.Empty;
            return node.AppendValue(value, name);
        }

        public static XmlNode AppendValue(this XmlNode node, TimeSpan? timespan, string name) {
            // Stored as total seconds in de-CH number format, so a minute and a half is written as
            // 90; ReadTimespan parses it with the same culture.
            string value = timespan.HasValue ? timespan.Value.TotalSeconds.ToString(Constants.SwissGermanCulture) : string.Empty;
            return node.AppendValue(value, name);
        }

        public static XmlNode AppendValue(this XmlNode node, bool value, string name) {
            // bool.ToString writes True or False.
            return node.AppendValue(value.ToString(), name);
        }

        public static XmlNode AppendValue(this XmlNode node, byte[] binary, string name) {
            // Null, and also an empty array, become an empty element, which ReadBinary reads back
            // as null.
            string data = binary == null ? string.Empty : Convert.ToBase64String(binary);
            return node.AppendValue(data, name);
        }

        public static string ReadString(this XmlNode parent, string name, string defaultValue = "") {
            // The indexer returns the first child element with that name; a missing element or
            // null parent gives defaultValue, while an empty element gives an empty string.
            return parent?[name]?.InnerText ?? defaultValue;
        }

        public static DateTimeOffset ReadDateTimeOffset(this XmlNode parent, string name, DateTimeOffset defaultValue = default) {
            return parent?[name]?.InnerText.ConvertToDateTimeOffset(defaultValue) ?? defaultValue;
        }

        public static DateTimeOffset? ReadNullableDateTimeOffset(this XmlNode parent, string name, DateTimeOffset? defaultValue = default) {
            return parent?[name]?.InnerText.ConvertToNullableDateTimeOffset() ?? defaultValue;
        }

        public static int ReadInt(this XmlNode parent, string name, int defaultValue = 0) {
            return parent?[name]?.InnerText.ConvertToInt(defaultValue) ?? defaultValue;
        }

        public static long? ReadNullableLong(this XmlNode parent, string name) {
            string value = parent?[name]?.InnerText;
            // Empty or whitespace text reads as null, which matches how a null value is written.
            return string.IsNullOrWhiteSpace(value) ? (long?)null : value.ConvertToLong();
        }

        public static DateTime? ReadDateTime(this XmlNode parent, string name) {
            string value = parent?[name]?.InnerText;
            return string.IsNullOrWhiteSpace(value) ? (DateTime?)null : value.ConvertToDateTime();
        }

        public static TimeSpan? ReadTimespan(this XmlNode parent, string name) {
            string value = parent?[name]?.InnerText;
            // Parsed as seconds with de-CH rules; malformed text throws FormatException instead of
            // falling back to null.
            return string.IsNullOrWhiteSpace(value) ? (TimeSpan?)null : TimeSpan.FromSeconds(double.Parse(value, Constants.SwissGermanCulture));
        }

        public static bool ReadBool(this XmlNode parent, string name, bool defaultValue = false) {
            return parent?[name]?.InnerText.ConvertToBool(defaultValue) ?? defaultValue;
        }

        public static byte[] ReadBinary(this XmlNode parent, string name) {
            string value = parent?[name]?.InnerText;
            // Malformed Base64 throws FormatException.
            return string.IsNullOrWhiteSpace(value) ? null : Convert.FromBase64String(value);
        }
    }

}
