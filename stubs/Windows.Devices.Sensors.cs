// Stands in for the Windows Runtime orientation sensor (Windows.Devices.Sensors.SimpleOrientationSensor),
// which is not served for net48 on these machines. No orientation sensor is reachable here, so
// none is reported.
namespace Windows.Devices.Sensors
{
    public class SimpleOrientationSensor
    {
        /// <summary>
        /// Returns the default orientation sensor, or null when the machine has none.
        /// </summary>
        public static SimpleOrientationSensor GetDefault()
        {
            return null;
        }
    }
}
