/*
 * Sweeps the receiver's ADC data delay through 32 tap settings and captures a small raw ADC block
 * at each one. Each capture is used to classify seven data lines per tap as in phase, out of
 * phase, or invalid. AlignADCDelay picks whichever phase appears more often across all lines and
 * taps, averages each line's midpoint of its first run of that phase, and rounds the result to a
 * tap index. The index is returned only if it and its neighbours show the chosen phase on every
 * line; otherwise an exception is thrown.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Keysight.Explorer.DigitalIF
{
    public class AdcDelayAlignment
    {
        private class DataLine
        {
            /// <summary>
            /// Entries start as Invalid, the enum's zero value, until SweepDelayTaps fills each
            /// tap.
            /// </summary>
            public TapStatus[] taps = new TapStatus[NUM_TAPS];
        }

        /// <summary>
        /// The values double as indices into the stats tally and the "X", "A", "B" debug symbols,
        /// so their order matters.
        /// </summary>
        enum TapStatus
        {
            Invalid,
            InPhase,
            OutOfPhase
        };

        private const int NUM_TAPS = 32;

        public static void AlignADCDelay(Receiver receiver, out bool outOfPhase, out int tapIndex)
        {
            var dataLines = SweepDelayTaps(receiver);

            // One counter per TapStatus value, indexed by the enum's integer value.
            var stats = new int[3];
            foreach (var line in dataLines)
            {
                foreach (var tap in line.taps)
                {
                    ++stats[(int)tap];
                }
            }
            // Ties go to InPhase because the comparison is strict.
            outOfPhase = stats[(int) TapStatus.OutOfPhase] > stats[(int) TapStatus.InPhase];

            var desiredTapStatus = outOfPhase ? TapStatus.OutOfPhase : TapStatus.InPhase;
            // If any line has no tap with the desired phase, CalculateIdealTapPosition throws and
            // the exception propagates out of Average.
            var approxIdealTapPosition = dataLines.Average(line =>
            {
                return CalculateIdealTapPosition(line.taps, desiredTapStatus);
            });

            // Math.Round uses banker's rounding by default, so line midpoints of 10 and 11 average
            // to 10.5 and become tap 10.
            var potentialTapIndex = (int)Math.Round(approxIdealTapPosition);

            for (var index = 0; index < dataLines.Length; index++)
            {
                // Prints one row per data line, with one symbol per tap, to the debug output.
                var statusCodes = new[] { "X", "A", "B" };
                var statusString = string.Join("", dataLines[index].taps.Select(s => statusCodes[(int)s]).ToArray());
                Debug.WriteLine(statusString);
            }

            // Choose the tap index that is latched in at the correct phase for all data lines
            if (!dataLines.All(line => VerifyTapIndex(line, potentialTapIndex, desiredTapStatus)))
            {
                throw new Exception("Unable to find tap delay that is valid for all data lines");
            }
            tapIndex = potentialTapIndex;
        }

        /// <summary>
        /// A tap passes only if it and each existing neighbour carry the desired status, which
        /// leaves one tap of margin on either side; at index 0 or 31 only the inner neighbour is
        /// checked.
        /// </summary>
        private static bool VerifyTapIndex(DataLine dataLine, int proposedTapIndex, TapStatus desiredTapStatus)
        {
            var valid = (dataLine.taps[proposedTapIndex] == desiredTapStatus);
            if (proposedTapIndex > 0)
            {
                valid = valid && (dataLine.taps[proposedTapIndex - 1] == desiredTapStatus);
            }
            if (proposedTapIndex < (dataLine.taps.Length - 1))
            {
                valid = valid && (dataLine.taps[proposedTapIndex + 1] == desiredTapStatus);
            }
            return valid;
        }

        /// <summary>
        /// Returns the midpoint of the first contiguous run only, and later runs are ignored; for
        /// example, the desired status at taps 4 through 9 gives (4 + 9) / 2.0 = 6.5.
        /// </summary>
        private static double CalculateIdealTapPosition(TapStatus[] taps, TapStatus desiredTapStatus)
        {
            var startTapIndexForGoodTap = -1;
            var endTapIndexForGoodTap = -1;
            var firstTapFound = false;

            for (var tapIndex = 0; tapIndex < taps.Length; tapIndex++)
            {
                if (firstTapFound)
                {
                    if (taps[tapIndex] != desiredTapStatus)
                    {
                        break;
                    }
                    endTapIndexForGoodTap = tapIndex;
                }
                else if (taps[tapIndex] == desiredTapStatus)
                {
                    startTapIndexForGoodTap = tapIndex;
                    endTapIndexForGoodTap = tapIndex;
                    firstTapFound = true;
                }
            }

            if (startTapIndexForGoodTap == -1)
            {
                throw new Exception("No desired taps found");
            }

            return (startTapIndexForGoodTap + endTapIndexForGoodTap) / 2.0;
        }

        private static TapStatus DeterminePhaseForDataLine(Int32[] rawAdcData, int dataLineIndex)
        {
            var idx = Enumerable.Range(0, rawAdcData.Length);
            var tapSampledWithExpectedPhase = idx.Select(x =>
            {
                var sample = rawAdcData[x];
                var offsetedSample = sample >> (18 + dataLineIndex * 2);
                unchecked
                {
                    return offsetedSample & 3;
                }
            }).ToArray();

            // In phase
            var expectedPatternInPhase = new[] { 0, 3 };
            if (ArrayMatchesRepetitivePattern(tapSampledWithExpectedPhase, expectedPatternInPhase))
            {
                return TapStatus.InPhase;
            }

            // Out of phase
            var expectedPatternOutOfPhase = new[] { 1, 2 };
            if (ArrayMatchesRepetitivePattern(tapSampledWithExpectedPhase, expectedPatternOutOfPhase))
            {
                return TapStatus.OutOfPhase;
            }

            // Invalid pattern
            return TapStatus.Invalid;
        }

        /// <summary>
        /// Tries every rotation of the pattern, so the data may start at any phase of it; for
        /// example, [3, 0, 3, 0] fails offset 0 of {0, 3} but matches offset 1. Empty data matches
        /// trivially.
        /// </summary>
        private static bool ArrayMatchesRepetitivePattern(int[] data, int[] pattern)
        {
            for (var patternOffset = 0; patternOffset < pattern.Length; ++patternOffset)
            {
                if (Enumerable.Range(0, data.Length).All(i => data[i] == pattern[(i + patternOffset) % pattern.Length]))
                {
                    return true;
                }
            }
            return false;
        }

        private static DataLine[] SweepDelayTaps(Receiver receiver)
        {
            // Captured before reconfiguring, so every tap write targets the same port.
            var port = receiver.ActivePort;

            // Stopped first so the channel settings below can be changed and applied.
            receiver.Stop();

            // Small block size needed to capture small amounts of data
            receiver.Channel.BlockSize = 100;

            receiver.Channel.InputDataSource = InputDataSources.AdcData;
            receiver.Channel.CaptureDataType = CaptureDataTypes.RawAdc;

            receiver.Apply();
            receiver.RxFpga.SerialPortTransmit.AdcTransmit = 1092;
            receiver.RxFpga.SerialPortTransmit.Apply(true);

            // Seven data lines, matching the per-tap classification loop below.
            var dataLines = Enumerable.Range(0, 7).Select(i => new DataLine()).ToArray();

            for (var tapNum = 0; tapNum < NUM_TAPS; ++tapNum)
            {
                receiver.RxFpga.AdcDataDelayTaps.Value = tapNum;
                receiver.RxFpga.AdcDataDelayTaps.Apply(port, true);

                // Clearing MeasDone before Start ensures the wait below sees only this tap's
                // capture.
                receiver.ClearEvents(ReceiverEvents.MeasDone);
                receiver.Start();

                var abortEvent = new AutoResetEvent(false);
                var timeout = 1000;
                // The wait's result is not checked; a timeout throws TimeoutException.
                receiver.WaitForEvent(ReceiverEvents.MeasDone, timeout, abortEvent);
                // Sized at twice the block size, which gives 200 ints for the block size of 100
                // set above.
                var data = new int[receiver.Channel.BlockSize * 2];
                receiver.GetRawData(data, timeout, null);

                for (var i = (UInt32)0; i < 7; ++i)
                {
                    dataLines[i].taps[tapNum] = DeterminePhaseForDataLine(data, (int)i);
                }
            }
            return dataLines;
        }
    }
}
