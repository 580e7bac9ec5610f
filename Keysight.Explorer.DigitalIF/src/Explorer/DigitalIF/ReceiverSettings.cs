using System;

namespace Keysight.Explorer.DigitalIF
{
    /// <summary>
    /// The settings a Receiver applies: one channel, and the masks of what still needs applying.
    /// </summary>
    public class ReceiverSettings
    {
        protected ReceiverChannel m_Channel;
        internal Receiver.ApplyMasks m_NeedApply;

        public ReceiverSettings()
        {
            m_Channel = new ReceiverChannel();
            m_NeedApply = Receiver.ApplyMasks.ApplyAll;
        }

        public ReceiverChannel Channel
        {
            get { return m_Channel; }
        }

        /// <summary>
        /// True when no channel setting has changed since the last successful Validate.
        /// </summary>
        public bool Validated
        {
            get { return (m_Channel.m_NeedApply & Receiver.ApplyMasks.NotValidated) == 0; }
        }

        /// <summary>
        /// Refuses, with a reason, the settings that Apply cannot program.
        /// </summary>
        public bool Validate(out string reason, Receiver rx)
        {
            ReceiverChannel chan = m_Channel;
            reason = null;
            if (chan.SampleRate <= 0 || chan.SampleRate > chan.InputAdcSampleRate)
                reason = string.Format("SampleRate {0} must be above 0 and at most the ADC sample rate {1}", chan.SampleRate, chan.InputAdcSampleRate);
            else if (chan.TriggerSource == TriggerSources.Periodic && Math.Round(chan.InputAdcSampleRate / 1e6) < 1)
                reason = string.Format("InputAdcSampleRate {0} is below the 0.5 MHz the periodic trigger needs", chan.InputAdcSampleRate);
            else if (chan.TriggerSource == TriggerSources.Periodic && Math.Round(chan.PeriodicTriggerPeriod_s / 1e-10) - 1 > uint.MaxValue)
                reason = string.Format("PeriodicTriggerPeriod_s {0} is longer than the trigger counters hold", chan.PeriodicTriggerPeriod_s);

            if (reason != null)
                return false;
            chan.m_NeedApply &= ~Receiver.ApplyMasks.NotValidated;
            return true;
        }

        public static void Copy(ReceiverSettings src, ReceiverSettings dst)
        {
            ReceiverChannel.Copy(src.m_Channel, dst.m_Channel);
            dst.m_NeedApply = src.m_NeedApply;
        }
    }
}
