namespace Nordaria.Core.Logging
{
    /// <summary>
    /// Receives log entries and exposes a settable LogLevel threshold.
    /// </summary>
    public interface ILogger
    {
        void Append(string entry);

        LogLevel Threshold { get; set; }
    }
}
