/*
 * Event record for a new sensor, with a fixed Int16 alarm code, written out as its time followed
 * by a fixed label.
 */
using System;
using Ionic.Zip;

namespace TView
{
    public class TViewSensorChange : TViewAsynchronousEvent
    {
        public static readonly Int16 Alarm = -32762;

        public TViewSensorChange(System.DateTime time) : base(time) { }

        public override string ToString()
        {
            return Time.ToString() + ": New sensor";
        }
    }
}
