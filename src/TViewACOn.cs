/*
 * Event record for AC power coming on, with a fixed Int16 alarm code and shown as its time plus a
 * label.
 */
using System;
using Ionic.Zip;

namespace TView
{
    public class TViewACOn : TViewAsynchronousEvent
    {
        public static readonly Int16 Alarm = -32759;
        
        public TViewACOn(System.DateTime time) : base(time) { }

        public override string ToString()
        {
            return Time.ToString() + ": AC Power On";
        }
    }
}
