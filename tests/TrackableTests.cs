/*
 * Tests the trackable objects, which record who created and last revised them and when. Note, a
 * trackable object with a string value and a tag list, is used to check that a change stamps the
 * object and its parents, that a merge keeps the newer revision, that an XML round trip keeps
 * revisions, and that values read back under another culture. A TestHardware is registered for
 * every test because the revising user comes from the hardware id.
 */
using System.Globalization;
using System.Xml;
using Nordaria.Core.Apps;
using Nordaria.Core.Common;
using Nordaria.Core.Data;

namespace Nordaria.Tests;

/// <summary>
/// A trackable object with a value and a list of tags written under the item name "Tag".
/// </summary>
public class Note : TrackableObject
{
    public TrackableString Text { get; private set; }
    public TrackableList<string> Tags { get; private set; }

    /// <summary>
    /// Used when reading from XML; Text and Tags stay null until Initialize fills them.
    /// </summary>
    public Note() { }

    public Note(ITrackable parent, DateTimeOffset crtDate) : base(parent, crtDate)
    {
        Text = new TrackableString(this, crtDate, "");
        Tags = new TrackableList<string>(this, crtDate);
    }

    public override void Initialize(ITrackable parent, XmlNode node)
    {
        base.Initialize(parent, node);
        Text = node.ReadTrackableItem<TrackableString>(this, "Text");
        Tags = node.ReadTrackableList(this, n => n.InnerText, "Tags");
    }

    public override XmlNode AppendTo(XmlNode parent, string name)
    {
        var node = base.AppendTo(parent, name);
        // Text can be null after reading XML that has no Text element, so it is written only when
        // present.
        Text?.AppendTo(node, "Text");
        return node.AppendTrackableList(Tags, t => t, "Tags", "Tag");
    }
}

public class TrackableTests
{
    private static readonly DateTimeOffset Created = new(2026, 1, 1, 8, 0, 0, TimeSpan.Zero);

    /// <summary>
    /// xUnit builds a new class instance for each test, so every test runs with the hardware
    /// registered.
    /// </summary>
    public TrackableTests() => ServiceLocator.AddSingleton<IHardware>(new TestHardware());

    [Fact]
    public void AValueChangeStampsTheObjectAndItsParents()
    {
        var root = new Note(null, Created);
        var child = new Note(root, Created);

        // Setting the value moves the revision past Created and stamps the root as well, with the
        // hardware id as the revising user.
        child.Text.Value = "changed";
        Assert.True(child.Text.RevDate > Created);
        Assert.Equal("device-1", root.RevUser);
        Assert.True(root.IsSynchronized(child.Text) && child.IsSynchronized(child.Text));

        var revision = child.Text.RevDate;
        // Setting an equal value leaves the revision unchanged.
        child.Text.Value = "changed";
        Assert.Equal(revision, root.RevDate);
    }

    [Fact]
    public void MergesKeepTheNewerRevision()
    {
        var local = new Note(null, Created);
        var remote = new Note(null, Created);
        remote.Text.Value = "remote";
        local.Text.Merge(remote.Text);
        Assert.Equal("remote", local.Text.Value);
        Assert.True(local.IsSynchronized(remote.Text));

        local.Text.Value = "local";
        var tie = local.Text.DeepCloneTrackableItem(null);
        tie.Value = "tie";
        // The tie copy gets the same revision user and date as the local value, and the merge then
        // keeps the local value.
        tie.SetRevision(local.Text.RevUser, local.Text.RevDate);
        local.Text.Merge(tie);
        Assert.Equal("local", local.Text.Value);

        remote.Tags.AddItem("new");
        local.Tags.Merge(remote.Tags);
        Assert.Equal(["new"], local.Tags);
        // Merging a list whose revision is the older Created date leaves the local items
        // unchanged.
        local.Tags.Merge(new TrackableList<string>(null, Created));
        Assert.Equal(["new"], local.Tags);
    }

    [Fact]
    public void AnObjectReadBackFromXmlIsSynchronized()
    {
        var note = new Note(null, Created);
        note.Text.Value = "text";
        note.Tags.AddItem("a");
        note.Tags.AddItem("b");

        // The clone goes through XML, keeps the creation user and date, and stays synchronized
        // with the original.
        var copy = note.DeepCloneTrackableItem(null);

        Assert.Equal("text", copy.Text.Value);
        Assert.Equal(["a", "b"], copy.Tags);
        Assert.True(copy.IsSynchronized(note) && copy.Text.IsSynchronized(note.Text) && copy.Tags.IsSynchronized(note.Tags));
        Assert.Equal((note.CrtUser, note.CrtDate), (copy.CrtUser, copy.CrtDate));
    }

    [Fact]
    public void LoadingAnObjectWithoutItsListKeepsItsRevision()
    {
        var revised = Created.AddDays(1);
        var doc = new XmlDocument();
        // The XML holds only the object's own attributes, with no Text and no Tags element.
        doc.LoadXml($"<Note CrtUser=\"a\" CrtDate=\"{Created:o}\" RevUser=\"b\" RevDate=\"{revised:o}\" />");

        var note = doc.DeserializeTrackableItem<Note>(null);

        Assert.Equal(("b", revised), (note.RevUser, note.RevDate));
        Assert.Empty(note.Tags);
        // The missing list is created with the object's creation date for both its creation and
        // its revision, so reading it does not move the object's revision.
        Assert.Equal(("device-1", Created, Created), (note.Tags.CrtUser, note.Tags.CrtDate, note.Tags.RevDate));
        Assert.Null(note.Text);
    }

    [Fact]
    public void AListOfAppendersKeepsItsNullEntries()
    {
        var owner = new Note(null, Created);
        var list = new TrackableList<AppComponent>(owner, Created);
        list.AddItem(new AppComponent { Id = "a" });
        // The null entry survives the round trip as null in the same position.
        list.AddItem(null);
        var doc = new XmlDocument();
        var node = doc.AppendChild(doc.CreateElement("Owner")).AppendTrackableList(list, "Components", "Component");

        var copy = node.ReadTrackableList<AppComponent>(owner, "Components", "Component");

        Assert.Equal(["a", null], copy.Select(c => c?.Id));
        Assert.True(copy.IsSynchronized(list));
        Assert.Equal(list.RevDate, owner.RevDate);
    }

    [Fact]
    public void TrackableValuesReadBackUnderAnotherCulture()
    {
        var culture = CultureInfo.CurrentCulture;
        // fr-FR uses a comma as the decimal separator and other date formats, so these reads must
        // not depend on the current culture.
        CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
        try
        {
            var parent = new Note(null, DateTimeOffset.UtcNow);
            var date = new DateTime(2026, 3, 4, 5, 6, 7);
            var offset = new DateTimeOffset(date, TimeSpan.FromHours(2));
            T Clone<T>(T item) where T : ITrackableAppender, new() => item.DeepCloneTrackableItem(parent);

            Assert.Equal(1234.5, Clone(new TrackableDouble(parent, date, 1234.5)).Value);
            Assert.Equal(date, Clone(new TrackableDate(parent, date, date)).Value);
            Assert.Equal(offset, Clone(new TrackableDateOffset(parent, date, offset)).Value);
            Assert.Equal(DayOfWeek.Friday, Clone(new TrackableEnum<DayOfWeek>(parent, date, DayOfWeek.Friday)).Value);
            Assert.True(Clone(new TrackableBool(parent, date, true)).Value);
            Assert.Equal(-3, Clone(new TrackableInt(parent, date, -3)).Value);

            var unreadable = new XmlDocument();
            unreadable.LoadXml("<V>n/a</V>");
            // Unreadable text gives the type's default value instead of throwing.
            Assert.Equal(0, unreadable.DeserializeTrackableItem<TrackableDouble>(parent).Value);
            Assert.Equal(default, unreadable.DeserializeTrackableItem<TrackableDateOffset>(parent).Value);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
