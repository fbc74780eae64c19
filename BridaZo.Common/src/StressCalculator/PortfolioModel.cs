/*
 * Holds one position's size, instrument type, duration, convexity and currency, and IsValid
 * filters positions by instrument type and by whether PfiMark is set.
 */
using System;
using BridaZo.Common.TimingGroup;

namespace BridaZo.Common.StressCalculator
{
    public class PortfolioModel
    {
        public double Position { get; set; }

        public string PfiMark { get; set; }

        public string InstrumentType { get; set; }

        public double Duration { get; set; }

        public double Convexity { get; set; }

        public string Currency { get; set; }

        public bool IsValid(string type, bool pfiMark)
        {
            if (InstrumentType != type)
            {
                return false;
            }

            // && binds tighter than ||, so with pfiMark true the PfiMark must not be IsNone, and
            // with false it must be; a position of the matching type passes under exactly one flag
            // value.
            if (pfiMark && PfiMark.IsNone() || !pfiMark && !PfiMark.IsNone())
            {
                return false;
            }

            return true;
        }
    }
}
