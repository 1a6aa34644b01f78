namespace Nordaria.Core.Common
{
    /// <summary>
    /// Provides information about the hardware / device
    /// </summary>
    public interface IHardware
    {
        /// <summary>
        /// Returns a unique identifier of the device (Cross platform)
        /// </summary>
        string HardwareId { get; }

        /// <summary>
        /// Returns the hardware name of the device
        /// </summary>
        string DeviceModel { get; }
    }
}
