using System.Xml;

namespace Nordaria.Core.Xml;

/// <summary>
/// A separate type from Data.IXmlAppender with the same members. AppInfo implements the Data one.
/// </summary>
public interface IXmlAppender
{
    string DefaultNodeName { get; }

    void Initialize(XmlNode node);

    /// <summary>
    /// Appends the object to the end of the specified node
    /// </summary>
    XmlNode AppendTo(XmlNode parent, string name);
}
