/*
 * Pairs a time with temperature readings; IPhysicsAlignmentAlgorithm.AlignmentRequired takes one
 * as input.
 */
using System;

namespace  Agilent.Physics
{
    public interface ITimeTemperatureStamp
    {
        DateTime Time
        {
            get;
            set;
        }
        double[] Temperature
        {
            get;
            set;
        }
    };
}
