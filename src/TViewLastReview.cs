/*
 * Event record for the last review, with a fixed Int16 alarm code, written out as its time
 * followed by a fixed label.
 */
using System;
using Ionic.Zip;

namespace TView
{
    public class TViewLastReview : TViewAsynchronousEvent
    {
        public static readonly Int16 Alarm = -32761;
        
        public TViewLastReview(System.DateTime time):base(time){}

        public override string ToString()
        {
            return Time.ToString() + ": Last Review";
        }
    }
}
