/*
 * Holds one calibration pair: a Measured value and its Actual value.
 */
namespace TView
{
    public class DeviceSensorCalibrationPoint
    {
        public double Measured { get; set; }
        public double Actual { get; set; }
    }
}
