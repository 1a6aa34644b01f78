namespace Nordaria.Core.Data;

public interface ITrackable
{
    /// <summary>
    /// The creator and revision values are read-only and change only through SetCreator and
    /// SetRevision.
    /// </summary>
    string CrtUser { get; }
    
    DateTimeOffset CrtDate { get; }
    
    void SetCreator(string user, DateTimeOffset date);
    
    string RevUser { get; }
    
    DateTimeOffset RevDate { get; }
    
    void SetRevision(string user, DateTimeOffset date);

    /// <summary>
    /// Checks if this entry is synchronized to the other one
    /// </summary>
    /// <returns>True, if changes have been made after the other's update</returns>
    bool IsSynchronized(ITrackable other);
}
