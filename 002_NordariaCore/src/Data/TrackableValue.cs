/*
 * Tracked single values: TrackableValue<T> stores one value, stamps a revision whenever it
 * changes, and writes it as the XML element's inner text next to the tracking attributes. Each
 * subclass supplies only a node name and the text conversion in both directions, and its reading
 * has to accept what its writing produces.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Nordaria.Core.Common;
using Nordaria.Core.Extensions;

namespace Nordaria.Core.Data;

public abstract class TrackableValue<T> : TrackableObject
{
    private T m_Value;

    protected abstract T String2Value(string value);
    protected abstract string Value2String(T value);

    public T Value
    {
        get => m_Value;
        set
        {
            // Assigning an equal value, as judged by EqualityComparer<T>.Default, leaves the
            // revision unchanged. A real change is stamped with this device's id and the current
            // UTC time and passed up to the parent.
            if (!EqualityComparer<T>.Default.Equals(value, m_Value))
            {
                m_Value = value;
                var rev = DateTimeOffset.UtcNow;
                string user = ServiceLocator.Resolve<IHardware>().HardwareId;
                SetRevision(user, rev);
            }
        }
    }

    public TrackableValue() { }

    public TrackableValue(ITrackable? parent, DateTimeOffset crtDate, T value) : base(parent, crtDate)
    {
        // The value is assigned to the field, not through Value, so construction adds no revision
        // beyond the one from the base constructor.
        m_Value = value;
    }

    public override void Initialize(ITrackable parent, XmlNode node)
    {
        base.Initialize(parent, node);
        // The inner text is parsed by the subclass; for example, "42" becomes 42 in TrackableInt.
        m_Value = String2Value(node.InnerText);
    }

    public override XmlNode AppendTo(XmlNode parent, string name)
    {
        var node = base.AppendTo(parent, name);
        node.InnerText = Value2String(m_Value);
        return node;
    }

    public void Merge(TrackableValue<T> other)
    {
        // The other value is adopted only when its revision is strictly newer. The field is set
        // directly, so the revision takes the other's user and date instead of the current time,
        // and that revision is also passed to the parent.
        if (other.RevDate > RevDate)
        {
            m_Value = other.Value;
            SetRevision(other.RevUser, other.RevDate);
        }
    }
}

public class TrackableString : TrackableValue<string>
{
    public override string DefaultNodeName => "TrackableString";

    public TrackableString() { }

    public TrackableString(ITrackable parent, DateTimeOffset crtDate, string value) : base(parent, crtDate, value) { }

    protected override string String2Value(string value) => value;

    protected override string Value2String(string value) => value;
}

public class TrackableInt : TrackableValue<int>
{
    public override string DefaultNodeName => "TrackableInt";

    public TrackableInt() { }

    public TrackableInt(ITrackable parent, DateTimeOffset crtDate, int value) : base(parent, crtDate, value) { }

    /// <summary>
    /// int.Parse throws FormatException on text that is not an integer.
    /// </summary>
    protected override int String2Value(string value) => int.Parse(value);

    protected override string Value2String(int value) => value.ToString();
}

public class TrackableDouble : TrackableValue<double>
{
    public override string DefaultNodeName => "TrackableDouble";

    public TrackableDouble() { }

    public TrackableDouble(ITrackable parent, DateTimeOffset crtDate, double value) : base(parent, crtDate, value) { }

    protected override double String2Value(string value) => value.ConvertToDouble(0);

    /// <summary>
    /// Written with the culture in Constants.SwissGermanCulture, so the text follows that culture's
    /// number format.
    /// </summary>
    protected override string Value2String(double value) => value.ToString(Constants.SwissGermanCulture);
}

public class TrackableBool : TrackableValue<bool>
{
    public override string DefaultNodeName => "TrackableBool";

    public TrackableBool() { }

    public TrackableBool(ITrackable parent, DateTimeOffset crtDate, bool value) : base(parent, crtDate, value) { }

    protected override bool String2Value(string value) => value.ConvertToBool(false);

    /// <summary>
    /// bool.ToString writes "True" or "False".
    /// </summary>
    protected override string Value2String(bool value) => value.ToString();
}

public class TrackableDate : TrackableValue<DateTime>
{
    public override string DefaultNodeName => "TrackableDate";

    public TrackableDate() { }

    public TrackableDate(ITrackable parent, DateTimeOffset crtDate, DateTime value) : base(parent, crtDate, value) { }

    protected override DateTime String2Value(string value) => value.ConvertToDateTime();

    protected override string Value2String(DateTime value) => value.ToString(Constants.SwissGermanCulture);
}

public class TrackableDateOffset : TrackableValue<DateTimeOffset>
{
    public override string DefaultNodeName => "TrackableDateOffset";

    public TrackableDateOffset() { }

    public TrackableDateOffset(ITrackable parent, DateTimeOffset crtDate, DateTimeOffset value) : base(parent, crtDate, value) { }

    protected override DateTimeOffset String2Value(string value) => value.ConvertToDateTimeOffset();

    protected override string Value2String(DateTimeOffset value) => value.ToString(Constants.SwissGermanCulture);
}

public class TrackableEnum<T> : TrackableValue<T> where T : struct, Enum
{
    /// <summary>
    /// All enum types share this node name.
    /// </summary>
    public override string DefaultNodeName => "TrackableEnum";

    public TrackableEnum() { }

    public TrackableEnum(ITrackable parent, DateTimeOffset crtDate, T value) : base(parent, crtDate, value) { }

    protected override T String2Value(string value) => value.ConvertToEnum<T>();

    /// <summary>
    /// Written as the numeric value; for example, a member equal to 2 becomes "2". The unboxing
    /// cast works only for enums whose underlying type is int and throws InvalidCastException
    /// otherwise.
    /// </summary>
    protected override string Value2String(T value) => ((int)(object)value).ToString();
}
