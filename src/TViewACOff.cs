/*
 * Event record for AC power going off, with a fixed Int16 alarm code and shown as its time plus a
 * label.
 */
using System;
using Ionic.Zip;

namespace TView
{
    public class TViewACOff : TViewAsynchronousEvent
    {
        public static readonly Int16 Alarm = -32760;

        public TViewACOff(System.DateTime time) : base(time) { }

        public override string ToString()
        {
            return Time.ToString() + ": AC Power Off";
        }
    }
}
