using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.Schema;
using System.Diagnostics;
using System.Text;
using System.Resources;
using Agilent.Physics;

namespace Agilent.SAPhysics.HWCapability
{
    /// <summary>
    /// This class implements the event shim that is used to transfer the outputs over the Process boundary.
    /// </summary>
    public class EventShim1 : PhysicsResultShim1
    {
        /// <summary>
        /// Base class is PhysicsResultShim1, whose behaviour lives outside this type.
        /// </summary>
        private CompleteEventHandler m_CompleteEvent;

        /// <summary>
        /// Constructor for the shim object.
        /// </summary>
        /// <param name="completeEvent">Delegate to be called from the shim handler.</param>
        private EventShim1(CompleteEventHandler completeEvent)
        {
            // Private so only Create builds shims; the field starts null, so += stores just the
            // given delegate.
            m_CompleteEvent += completeEvent;
        }

        /// <summary>
        /// This is the shimmed event handler that passes the outputs on to the target delegate.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="outputs"></param>
        public void CompleteEventShim(Object sender, Object outputs)
        {
            // Throws NullReferenceException if created with a null target.
            m_CompleteEvent(sender, outputs);
        }

        /// <summary>
        /// Creates a shim handler that forwards to the given target.
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static CompleteEventHandler Create(CompleteEventHandler target)
        {
            // The returned delegate points at the shim instance, not at the target, so the shim
            // stays alive as long as the delegate does.
            EventShim1 completeEventShim = new EventShim1(target);
            return new CompleteEventHandler(completeEventShim.CompleteEventShim);
        }
    };

    /// <summary>
    /// Event shim class.
    /// </summary>
    public class EventShim : PhysicsResultShim
    {
        /// <summary>
        /// Creates a shim handler that forwards to the given target.
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static CompleteEventHandler Create(CompleteEventHandler target)
        {
            // Delegates to EventShim1, so both classes yield the same kind of shim handler.
            return EventShim1.Create(target);
        }

    };

    /// <summary>
    /// Physics layer request class for HWCapability
    /// </summary>
    public class HWCapabilityRequest : PhysicsRequest, IHWCapabilityRequest, IPhysicsRequest, IHWCapabilityParams, IHWCapabilityEvents
    {
        /// <summary>
        /// Public and never read in this class.
        /// </summary>
        public bool notifyFlag;

        public HWCapabilityRequest()
        {
        }

        // ==================================
        // Methods required by IPhysicsRequest.
        // ==================================
        public override void Process()
        {
            // Same as Process(false).
            Process(false);
        }

        public override void Process(bool ASAP)
        {
            // Runs synchronously on the caller's thread and ignores ASAP; with no subscribers
            // nothing is computed.
            CompleteEventHandler handler = completeEvent;
            if (handler != null)
                handler(this, CalcCompleteEventArgs());
        }


        public override CompleteEventArgs PreviewSettings()
        {
            // Builds the same result Process would send, without raising Complete.
            return CalcCompleteEventArgs();
        }

        private object m_eventLock = new Object();

        private CompleteEventArgs CalcCompleteEventArgs()
        {
            CompleteEventArgs result = new CompleteEventArgs();
            result.SetModelNumber("Not Supported");
            // Always one wide-band container reporting only the "IQPairs" acquisition request.
            DifCapabilitiesContainer dataContainer = CreateDifCapabilitiesContainer("IxbeTro", Agilent.Physics.IFTypes.WideBandIF, "IQPairs");
            result.SetDIFCapability(new Hashtable[] { dataContainer.hashTable });
            return result;
        }

        /// <summary>
        /// Only name, IF type and the single request string vary; every other capability value is
        /// fixed here.
        /// </summary>
        protected DifCapabilitiesContainer CreateDifCapabilitiesContainer(string name, Agilent.Physics.IFTypes iftype, string request)
        {
            string[] supportedFilterShapes = { "Gaussian", "Flattop" };
            string[] supportedChannelFilterShapes = { "None", "RaisedCosine", "RootCosine", "ShortNyquist", "RootShortNyquist", "Gaussian", "Custom"};
            string[] supportedAccumulatorModes = { "Off", "PowerAccumulation", "VectorAverage" };
            string[] supportedCaptureBitPacking = { "Pack32Bits", "Pack64Bits", "Auto" };
            string[] supportedAcquisitionRequests = { request };

            DifCapabilitiesContainer container = new DifCapabilitiesContainer();
            container.Name = name;
            container.SupportedAcquisitionRequests = supportedAcquisitionRequests;
            container.SupportedFilterShapes = supportedFilterShapes;
            container.SupportedChannelFilterShapes = supportedChannelFilterShapes;
            container.ADCDitherHighAvailable = false;
            container.CapturePlaybackSupported = true;
            container.DigitalIQOutputBus = "LVDS";
            container.HardwareCorrectionsSupported = true;
            container.MinIFGain = -12.0;
            container.MaxIFGain = 12.0;
            container.IFGainStep = 1.0;
            container.IFType = iftype.ToString();
            // Capture size limits, in points: 100 to 4000000.
            container.MaxIQPoints = 4000000;
            container.MinIQPoints = 100;
            // Sample rate limits: 10 to 100000000, with IF bandwidth capped at 80000000 and an
            // oversample ratio of 1.25 (80000000 × 1.25 = 100000000).
            container.MinSampleRate = 10.0;
            container.OverSampleRatio = 1.25;
            container.SampleRateEnabled = true;
            container.SupportedAccumulatorModes = supportedAccumulatorModes;
            // Zero here while PowerAccumulation is still listed among the accumulator modes.
            container.MaxRamAccumulatorRate = 0e0;
            container.SupportedCaptureBitPacking = supportedCaptureBitPacking;
            container.MaxPwrAccSamples = 16252928;
            container.ExtAmpCorSupportedInHw = true;
            container.HwAccListIQConfigSupported = false;
            container.MaxCaptureSamples = 0;
            container.IFFreq = 225000000E0;
            container.MaxIFBw = 80000000;
            container.MaxSampleRate = 100000000;
            container.SyncSupported = true;
            container.MaxTriggerInterpTimeInSec = .00006;
            container.MaxSyncTriggerTimeInSamples = 3000.0;
            container.UseMaxCaptureForPreTriggerLimit = true;

            return container;
        }

        public event CompleteEventHandler Complete
        {
            // Implment so that multiple clients can connect to this event
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { completeEvent += value; }
            // Synchronized add and remove lock the instance so concurrent subscribers are not
            // lost.
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { completeEvent -= value; }

        }

        // =========================
        // Event instances for this class
        // =========================
        private CompleteEventHandler completeEvent;

        //Implementation of IPhysicsParams
        /// <summary>
        /// ToString() implementation.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Create a stringbuild instance for printing out the parameters.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // Always empty; no parameters are printed.
            return sb.ToString();
        }

        /// <summary>
        /// Parses a property from its name and value.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="val"></param>
        public override void ParsePropertyFromString(string name, string val)
        {
        }
    }
};
