using System.Xml;

namespace Nordaria.Core.Data
{
    /// <summary>
    /// Reads an object from an XML node and writes it back as a named child element.
    /// </summary>
    public interface IXmlAppender
    {
        string DefaultNodeName { get; }
        void Initialize(XmlNode node);

        XmlNode AppendTo(XmlNode parent, string name);
    }
}
