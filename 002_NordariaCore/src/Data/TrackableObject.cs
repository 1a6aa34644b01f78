/*
 * Base for tracked objects: it keeps creator and revision stamps, writes them as XML attributes
 * and reads them back. Subclasses extend AppendTo and Initialize(parent, node) for their own
 * content, and a revision set on any object propagates up the Parent chain.
 */
using System;
using System.Xml;

using Nordaria.Core.Common;

namespace Nordaria.Core.Data;

public class TrackableObject : ITrackableAppender, ITrackable
{
    public ITrackable? Parent { get; protected set; }

    public virtual string DefaultNodeName => "TrackableObject";

    public DateTimeOffset CrtDate { get; private set; }
    public string CrtUser { get; private set; }
    public DateTimeOffset RevDate { get; private set; }
    public string RevUser { get; private set; }

    /// <summary>
    /// Needed by the new() constraint in the XML readers, which then call Initialize(parent, node).
    /// </summary>
    public TrackableObject() { }

    public TrackableObject(ITrackable parent, DateTimeOffset crtDate)
    {
        Parent = parent;
        string hardwareId = ServiceLocator.Resolve<IHardware>().HardwareId;
        SetCreator(hardwareId, crtDate);
        SetRevision(hardwareId, crtDate);
    }

    /// <summary>
    /// Throws so that no instance is loaded without a parent; callers use the overload that takes
    /// an ITrackable.
    /// </summary>
    public void Initialize(XmlNode node)
    {
        throw new ApplicationException("TrackableObjects must be initialized with ITrackable parent");
    }

    public virtual void Initialize(ITrackable parent, XmlNode node)
    {
        Parent = parent;
        CrtUser = node.ReadAttributeString("CrtUser", "");
        CrtDate = node.ReadAttributeDateTimeOffset("CrtDate");
        RevUser = node.ReadAttributeString("RevUser", "");
        RevDate = node.ReadAttributeDateTimeOffset("RevDate");
    }

    /// <summary>
    /// Returns the new element so subclasses can add their content to it.
    /// </summary>
    public virtual XmlNode AppendTo(XmlNode parent, string name)
    {
        var node = parent.CreateElement(name);
        node.AppendAttributeString(CrtUser, "CrtUser");
        node.AppendAttributeDateTimeOffset(CrtDate, "CrtDate");
        node.AppendAttributeString(RevUser, "RevUser");
        node.AppendAttributeDateTimeOffset(RevDate, "RevDate");
        return node;
    }

    public virtual void SetCreator(string user, DateTimeOffset date)
    {
        CrtUser = user;
        CrtDate = date;
    }

    /// <summary>
    /// The parent is stamped first, so each call reaches the root of the Parent chain.
    /// </summary>
    public void SetRevision(string user, DateTimeOffset date)
    {
        Parent?.SetRevision(user, date);
        RevUser = user;
        RevDate = date;
    }

    protected void SetPrevailingRevision(TrackableObject other)
    {
        // Adopts the other object's revision only when it is strictly newer; the parent is not
        // stamped.
        if (other.RevDate > RevDate)
        {
            RevUser = other.RevUser;
            RevDate = other.RevDate;
        }
    }

    public bool IsSynchronized(ITrackable other)
    {
        return RevUser == other.RevUser && RevDate == other.RevDate;
    }
}
