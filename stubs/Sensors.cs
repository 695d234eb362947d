// Stand-in for Windows Phone 7 Microsoft.Devices.Sensors: an accelerometer whose readings the
// host (a test) feeds with Accelerometer.Feed.
using System;
using System.Collections.Generic;

namespace Microsoft.Devices.Sensors
{
    public class AccelerometerReadingEventArgs : EventArgs
    {
        public double X { get; internal set; }
        public double Y { get; internal set; }
        public double Z { get; internal set; }
    }

    public class AccelerometerFailedException : Exception { }

    public class Accelerometer
    {
        static List<Accelerometer> started = new List<Accelerometer>();

        public event EventHandler<AccelerometerReadingEventArgs> ReadingChanged;

        public void Start() { lock (started) if (!started.Contains(this)) started.Add(this); }
        public void Stop() { lock (started) started.Remove(this); }

        // Raises ReadingChanged on every started accelerometer, as the sensor would.
        public static void Feed(double x, double y, double z)
        {
            Accelerometer[] now;
            lock (started) now = started.ToArray();
            foreach (Accelerometer a in now)
                if (a.ReadingChanged != null) a.ReadingChanged(a, new AccelerometerReadingEventArgs { X = x, Y = y, Z = z });
        }
    }
}
