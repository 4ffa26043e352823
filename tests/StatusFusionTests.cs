/*
 * Checks how StatusFusion merges live readings with alarms and tests read from the download. A
 * small subclass turns minute offsets from a fixed base time into live readings and downloaded
 * alarm or test records, and the tests then count and inspect what GetEvents returns. They cover
 * matching a downloaded alarm to a live one, keeping unmatched ones separate, closing tests by
 * port, bringing back a removed open alarm when it ends, and sorting by start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace TView.Tests
{
    [Collection("DeviceDatabase")]
    public class StatusFusionTests
    {
        private static readonly DateTime T0 = new DateTime(2026, 1, 1, 10, 0, 0);
        /// <summary>
        /// Filters GetEvents down to alarm events.
        /// </summary>
        private static readonly List<StatusFusion.EventType> Alarms = new List<StatusFusion.EventType> { StatusFusion.EventType.ALARM };

        private class Fusion : StatusFusion
        {
            public Fusion() : base(-1, null, new TViewEventLog(-1)) { }

            public void Reading(int minutes, AlarmLimit alarm)
            {
                // Each reading has a known clock and one port with one known value, so only its
                // alarm state changes from one reading to the next.
                var current = new DeviceCurrent { Clock = T0.AddMinutes(minutes), ClockKnown = true };
                current.Values.Add(new List<DeviceCurrentValue> { new DeviceCurrentValue { Value = 1, ValueKnown = true, Alarm = alarm } });
                AddNewCurrent(current);
            }

            public void Logged(int port, double from_minute, double to_minute, bool is_start)
            {
                // Both times are the bounds of a window: from_minute and to_minute bracket when
                // the start or end happened, and is_start says which.
                AddDownloadAlarm(T0.AddMinutes(from_minute), T0.AddMinutes(to_minute), port, 0, AlarmLimit.HIGH, is_start);
            }

            public void Tested(int port, double from_minute, double to_minute, bool is_start)
            {
                AddDownloadTest(T0.AddMinutes(from_minute), T0.AddMinutes(to_minute), port, is_start);
            }
        }

        [Fact]
        public void ADownloadAlarmIsMatchedToTheLiveAlarmItLogged()
        {
            var fusion = new Fusion();
            fusion.Reading(0, AlarmLimit.NEITHER);
            fusion.Reading(1, AlarmLimit.HIGH);
            fusion.Reading(3, AlarmLimit.NEITHER);
            // The live alarm begins at minute 1 and ends at minute 3; the start window 0 to 1.5
            // holds minute 1 and the end window 2.5 to 3 holds minute 3, so both merge into the
            // one live event.
            fusion.Logged(0, 0, 1.5, true);
            fusion.Logged(0, 2.5, 3, false);
            StatusFusion.CommonEvent live = Assert.Single(fusion.GetEvents(Alarms));
            Assert.True(live.StartKnown && live.IsEnded);

            // one the live readings never saw stands on its own
            fusion.Logged(1, 5, 6, true);
            Assert.Equal(2, fusion.GetEvents(Alarms).Count);
        }

        [Fact]
        public void ADownloadAlarmThatEndedAtAnotherTimeThanTheLiveAlarmStandsOnItsOwn()
        {
            var fusion = new Fusion();
            fusion.Reading(0, AlarmLimit.NEITHER);
            fusion.Reading(1, AlarmLimit.HIGH);
            fusion.Reading(3, AlarmLimit.NEITHER);
            fusion.Reading(10, AlarmLimit.NEITHER);
            fusion.Logged(0, 0, 1.5, true);
            // The live alarm ended at minute 3, outside the end window 5 to 6, so that logged end
            // stays a separate event and two events come back.
            fusion.Logged(0, 5, 6, false);
            Assert.Equal(2, fusion.GetEvents(Alarms).Count);
        }

        [Fact]
        public void ATestsEndClosesTheTestOnItsOwnPort()
        {
            var fusion = new Fusion();
            fusion.Tested(0, 0, 1, true);
            fusion.Tested(1, 2, 3, true);
            // The end at minutes 5 to 6 is on port 0, so it closes the test that started there and
            // leaves port 1's test open, even though port 1's test started later.
            fusion.Tested(0, 5, 6, false);
            List<StatusFusion.CommonEvent> tests = fusion.GetEvents(new List<StatusFusion.EventType> { StatusFusion.EventType.TEST });
            Assert.Equal(2, tests.Count);
            // EventString numbers sensors from 1, so port 0 appears as "sensor 1".
            Assert.True(tests.Single(t => t.EventString().StartsWith("Test on sensor 1,")).IsEnded);
            Assert.False(tests.Single(t => t.EventString().StartsWith("Test on sensor 2,")).IsEnded);
        }

        [Fact]
        public void ARemovedOpenAlarmComesBackWhenItEnds()
        {
            var fusion = new Fusion();
            fusion.Reading(0, AlarmLimit.NEITHER);
            fusion.Reading(1, AlarmLimit.HIGH);
            // The alarm is still open when removed, since no reading has ended it yet.
            fusion.RemoveEvent(Assert.Single(fusion.GetEvents(Alarms)));
            Assert.Empty(fusion.GetEvents(Alarms));
            fusion.Reading(2, AlarmLimit.NEITHER);
            // The reading at minute 2 ends the alarm, and the ended alarm shows up again.
            Assert.True(Assert.Single(fusion.GetEvents(Alarms)).IsEnded);
        }

        [Fact]
        public void AlarmsAreKeptInTheOrderOfTheirStart()
        {
            var fusion = new Fusion();
            fusion.Logged(0, 50, 51, true);
            // The starts are added out of order (50, 20, 30), so passing needs GetEvents to return
            // them ordered by start.
            fusion.Logged(1, 20, 21, true);
            fusion.Logged(2, 30, 31, true);
            List<DateTime> starts = fusion.GetEvents(Alarms).Select(e => e.StartForSorting()).ToList();
            Assert.Equal(starts.OrderBy(t => t), starts);
        }
    }
}
