/*
 * Pairs an Id and a one-byte protocol value with either fixed text or a duration in milliseconds,
 * and turns that into the display text used in option lists and in the string lookups.
 */
using System;
using Dallenor.Strings;

namespace Dallenor.Models
{
    public class TimeDelay
    {
        string timeStr;
        public int timeMs;

        public int Id { get; private set; }
        public byte ProtocolValue { get; private set; }
        public String Translation { get; private set; }

        public TimeDelay(int id, byte protocolValue, String translation)
        {
            this.Id = id;
            this.ProtocolValue = protocolValue;
            this.Translation = translation;
        }

        public TimeDelay(int id, byte protocolValue, int timeMs)
        {
            this.Id = id;
            this.ProtocolValue = protocolValue;
            this.timeMs = timeMs;
        }

        /// <summary>
        /// Text is returned first when present; otherwise the time string is built once and then
        /// cached, e.g. 30000 ms gives the seconds format with 30, by integer division, and 150000
        /// ms gives the minutes format with 2.5.
        /// </summary>
        public override String ToString()
        {
            if (Translation != null)
                return Translation;
            
            if (timeStr == null)  
            {
                if (timeMs < 10 * 1000) // 5=> "5 s"
                    timeStr = String.Format(Localization.TimeDelayFormatSecondsBelow10, timeMs / 1000);
                else if (timeMs < 60 * 1000)  // 30 => "30 s"
                    timeStr = String.Format(Localization.TimeDelayFormatSeconds, timeMs / 1000);
                else // over 60 s
                    timeStr = String.Format(Localization.TimeDelayFormatMinutes, (timeMs / 1000.0) / 60.0);
            }
            return timeStr;
        }
    }
}
