/*
 * A List<T> that also carries creator and revision stamps and, through Parent, passes revisions up
 * a tree of tracked objects. Only AddItem, RemoveItem and SetValues stamp a revision; the
 * inherited List<T> methods change contents without one.
 */
using System;
using System.Collections.Generic;

using Nordaria.Core.Common;

namespace Nordaria.Core.Data;

public class TrackableList<T> : List<T>, ITrackable
{
    public ITrackable? Parent { get; private set; }

    public string CrtUser { get; private set; }
    public DateTimeOffset CrtDate { get; private set; }
    public string RevUser { get; private set; }
    public DateTimeOffset RevDate { get; private set; }

    public TrackableList(ITrackable parent, DateTimeOffset crtDate)
    {
        Parent = parent;
        // The creator and first revision are this device's id and crtDate, and the two-argument
        // SetRevision also passes that revision on to the parent.
        SetCreator(ServiceLocator.Resolve<IHardware>().HardwareId, crtDate);
        SetRevision(CrtUser, CrtDate);
    }

    public TrackableList(ITrackable parent, IEnumerable<T> items)
    {
        Parent = parent;
        AddRange(items);
    }

    public virtual void SetCreator(string user, DateTimeOffset date)
    {
        CrtUser = user;
        CrtDate = date;
    }

    public void SetRevision(string user, DateTimeOffset date)
    {
        SetRevision(user, date, true);
    }

    /// <summary>
    /// With propagateUpstream true the parent is stamped before this list, so every ancestor up the
    /// Parent chain gets the same user and date.
    /// </summary>
    public void SetRevision(string user, DateTimeOffset date, bool propagateUpstream)
    {
        if (propagateUpstream)
        {
            Parent?.SetRevision(user, date);
        }

        RevUser = user;
        RevDate = date;
    }

    public virtual void AddItem(T item)
    {
        Add(item);
        SetRevision(ServiceLocator.Resolve<IHardware>().HardwareId, DateTimeOffset.UtcNow);
    }

    public virtual void RemoveItem(T item)
    {
        Remove(item);
        SetRevision(ServiceLocator.Resolve<IHardware>().HardwareId, DateTimeOffset.UtcNow);
    }

    public virtual void SetValues(IEnumerable<T> items)
    {
        Clear();
        AddRange(items);
        SetRevision(ServiceLocator.Resolve<IHardware>().HardwareId, DateTimeOffset.UtcNow);
    }

    public void Merge(TrackableList<T> other)
    {
        // Last writer wins: the other list's contents and revision replace these only when
        // strictly newer, and on equal dates this list is kept. The creator stays the same and the
        // parent is not stamped.
        if (other.RevDate > RevDate)
        {
            Clear();
            AddRange(other);
            RevUser = other.RevUser;
            RevDate = other.RevDate;
        }
    }

    public bool IsSynchronized(ITrackable other)
    {
        // Compares revision stamps only, not contents.
        return RevUser == other.RevUser && RevDate == other.RevDate;
    }
}
