/*
 * Event record for a door closing, with a fixed Int16 alarm code, written out as its time followed
 * by a fixed label.
 */
using System;
using Ionic.Zip;

namespace TView
{
    public class TViewDoorClosed : TViewAsynchronousEvent
    {
        public static readonly Int16 Alarm = -32757;
        
        public TViewDoorClosed(System.DateTime time) : base(time) { }

        public override string ToString()
        {
            return Time.ToString() + ": Door Closed";
        }
    }
}
