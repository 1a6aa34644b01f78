namespace Nordaria.Core.Data;

public interface IMergeable<T>
{
    /// <summary>
    /// Key exposed alongside Merge, so that matching instances can be paired.
    /// </summary>
    string Id { get; }

    /// <summary>
    /// Merges the other instance into this one
    /// </summary>
    /// <param name="other">The other instance</param>
    void Merge(T other);
}
