using System.Xml;

namespace Nordaria.Core.Data;

/// <summary>
/// An XML appender whose Initialize also receives the owning trackable entry.
/// </summary>
public interface ITrackableAppender : IXmlAppender
{
    void Initialize(ITrackable parent, XmlNode node);
}
