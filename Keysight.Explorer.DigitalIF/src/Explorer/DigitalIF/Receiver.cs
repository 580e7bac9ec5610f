using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO;

using Keysight.IxbeTro.DigitalIF.FftWindows;

namespace Keysight.Explorer.DigitalIF
{
   /// <summary>
   /// Receiver is responsible for implementing the Digital IF portion of the Explorer app.
   /// 
   /// It configures the receiver firmware in the DigitalIF FPGA through the Port object:
   /// - ADC input transform, decimation and resampling
   /// - measurement and trigger registers (video, external, periodic, auto trigger)
   /// - the RTSA DSP path (FFT window, FFT, logger, detectors and traces)
   /// - the RTSA plotter path (density with persistence and color mapping)
   /// - the programmable FIR filter coefficients
   /// 
   /// It also sends the commands to start, stop, trigger and arm a capture, handles receiver events
   /// and reads the captured data from the DDR memory.
   /// </summary>
   public class Receiver : ReceiverSettings
   {
      #region Constructors

      public Receiver(IPort port)
      {
         m_Port = port;
         m_RxFpga = new RxFpga(m_Port);
         m_AppliedSettings = new ReceiverSettings();

         // The creation of each delegate instance is a separate object with references
         // that can't be garbage collected.  Here we create one delegate for all 
         // instances of this class to use.
         m_PortEventDelegate = new PortEventDelegate(PortEventHandler);
      }

      #endregion

      #region Events

      /// <summary>
      /// Reformats event registers from the port (flag names) into Port enumerated events (enum names)
      /// </summary>
      /// <param name="eventReg"></param>
      /// <returns></returns>
      private ReceiverEvents EventRegToReceiverEvents(int eventReg)
      {
         return (ReceiverEvents)eventReg;
      }

      private int ReceiverEventsToEventReg(ReceiverEvents events)
      {
         return (int)events;
      }

      /// <summary>
      /// Subscribe to receiver events.
      /// Clear is used to clear the event (and any other events that may have been cleared at the same
      /// time) that have occurred before this subscription is honored.
      /// Clear can be specified when the driver is actively waiting for these events which may be
      /// faster.  This does not cause the events to be missed if they occur after the driver
      /// is actively waiting.
      /// </summary>
      /// <param name="handler">Method which is called when event occurs.  Form Subscribe.
      /// There should be one of these per handler, and it should not be garbage collected.
      /// Copy references to this delegate; make them static; or otherwise preventt it from being collected by the garbage collector</param>
      /// <param name="eventMask">Mask of the events to subscribe to. From Port.ReceiverEvents.</param>
      /// <param name="clear">If true, clear the causes of the events that were enabled by the
      /// events mask when EventSubscribe was called.  False just enables the events.</param>
      public void EventSubscribe(ReceiverEventDelegate handler, ReceiverEvents eventMask, bool clear)
      {
         int eventReg = this.ReceiverEventsToEventReg(eventMask);
         m_Port.EventSubscribe(m_PortEventDelegate, eventReg, clear, handler);
      }

      /// <summary>
      /// Undoes the EventSubscribe call for a specific delegate, even if multiple events are being watched
      /// </summary>
      /// <param name="handler"></param>
      public void EventUnsubscribe(ReceiverEventDelegate handler)
      {
         m_Port.EventUnsubscribe(m_PortEventDelegate, handler);
      }

      // This is the function which is called for all event handling
      private void PortEventHandler(object sender, PortEventArgs args)
      {
         // SubscriberInfo carries the receiver handler passed at subscribe time. One shared port
         // delegate serves all subscriptions, and each handler is told apart by this value.
         ReceiverEventDelegate handler = (ReceiverEventDelegate)args.SubscriberInfo;
         ReceiverEvents receiverEvents = this.EventRegToReceiverEvents(args.EventFlags);
         // Call the instance handler routine
         handler(this, new ReceiverEventArgs(receiverEvents));
      }

      /// <summary>
      /// Waits until an event occurs.
      /// </summary>
      /// <param name="eventMask">A mask of Port.ReceiverEvents.</param>
      /// <returns>Event Cause register copied from register when the
      /// event occured. One or more of port.ReceiverEvents.</returns>
      public ReceiverEvents WaitForEvent(ReceiverEvents eventMask)
      {
         // This overload waits with no timeout and no abort handle, so it returns only when a
         // masked event occurs.
         return (ReceiverEvents)this.ActivePort.WaitForEvent((int)eventMask, Timeout.Infinite, null);
      }

      /// <summary>
      /// Waits until an event occurs or a timeout occurs.
      /// </summary>
      /// <param name="eventMask">A mask of Port.ReceiverEvents.</param>
      /// <param name="msTimeout">Time to wait in millisec.</param>
      /// <param name="abortEvent">Event Handle check for abort.</param>
      /// <returns>Event Cause register copied from register when the
      /// event occured. One or more of port.ReceiverEvents.</returns>
      public ReceiverEvents WaitForEvent(ReceiverEvents eventMask, int msTimeout, WaitHandle abortEvent)
      {
         return (ReceiverEvents)m_Port.WaitForEvent((int)eventMask, msTimeout, abortEvent);
      }

      /// <summary>
      /// Clears receiver events which are specified by an events mask
      /// </summary>
      /// <param name="eventMask"></param>
      public void ClearEvents(ReceiverEvents eventMask)
      {
         this.ActivePort.ClearEvents((int)eventMask);
      }

      #endregion

      #region Public Properties

      public IPort ActivePort { get { return m_Port; } }

      public RxFpga RxFpga { get { return m_RxFpga; } }

      /// <summary>
      /// Memory-mapped stream allowing read/write acess to external DDR memory
      /// </summary>
      public Stream CaptureMemoryStream { get { return this.ActivePort.CaptureMemoryStream; } }

      /// <summary>
      /// Memory-mapped stream allowing read/write acess to external DDR memory for creating simulated video,
      /// before it goes to the FPGA for processing.  Setup using the SimulatedIQStreamBytes property
      /// </summary>
      public Stream SimulatedIQStream { get { return this.ActivePort.SimulatedIQStream; } }

      /// <summary>
      /// Memory-mapped stream allowing read/write acess to external DDR memory for creating simulated ADC U8 unsigned bytes,
      /// before it goes to the FPGA for processing.  Setup using the SimulatedIQStreamBytes property
      /// </summary>
      public Stream SimulatedADCStream { get { return this.ActivePort.SimulatedADCStream; } }

      /// <summary>
      /// Memory-mapped stream allowing read/write access to external DDR memory for creating simulated video (density, traces).
      /// Setup using the SimulatedRTSAStreamBytes property
      /// </summary>
      public Stream SimulatedRTSAStream { get { return this.ActivePort.SimulatedRTSAStream; } }

      #endregion

      #region Public Functions

      /// <summary>
      /// Starts the signal receiver firmware
      /// </summary>
      public void Start()
      {
         IPort port = this.ActivePort;
         
         // lock all other calls into the port 
         port.Mutex.WaitOne();

         try
         {
            // Command values 1, 2, 4, 8, 16, 64, 128 and 256 each trigger a single firmware action
            // in this class: start, arm, trigger, stop, reset, resend density, bump phase and
            // restart traces.
            m_RxFpga.Command.Write(port, (int)RxFpga.CommandRegister.Bits.Start);

            // Capture reads start at the beginning of the capture memory after each start.
            if (this.CaptureMemoryStream != null)
               this.CaptureMemoryStream.Position = 0;
         }
         finally
         {
            port.Mutex.ReleaseMutex();
         }
      }

      /// <summary>
      /// Stops the signal receiver firmware
      /// </summary>
      public void Stop()
      {
         IPort port = this.ActivePort;

         // lock all other calls into the port 
         port.Mutex.WaitOne();

         try
         {
            m_RxFpga.Command.Write(this.ActivePort, (int)RxFpga.CommandRegister.Bits.ForceIdle);
         }
         finally
         {
            port.Mutex.ReleaseMutex();
         }

         // It's important that whatever caller has stopped the receiver no longer has the FFT engine paused.
         // Paused causes so much trouble that we'll just go ahead and unpause
         // I don't want the caller to have to remember this if he's going to stop the receiver
         this.UnpauseFftEngine();
      }

      /// <summary>
      /// Resends the density data
      /// </summary>
      public void ResendDensityBitmap()
      {
         IPort port = this.ActivePort;

         // lock all other calls into the port 
         port.Mutex.WaitOne();

         try
         {
            m_RxFpga.Command.Write(port, (int)RxFpga.CommandRegister.Bits.ResendDensityBitmapStrobe);
         }
         finally
         {
            port.Mutex.ReleaseMutex();
         }
      }

      /// <summary>
      /// Causes the PTT calculation to adjust it's time gain (or time loss) up one additional cycle
      /// </summary>
      public void BumpPeriodicTriggerPhase()
      {
         IPort port = this.ActivePort;

         // lock all other calls into the port 
         port.Mutex.WaitOne();

         try
         {
            m_RxFpga.Command.Write(port, (int)RxFpga.CommandRegister.Bits.PeriodicTrigTimeBumpStrobe);
         }
         finally
         {
            port.Mutex.ReleaseMutex();
         }
      }

      /// <summary>
      /// Restart the RTSA traces
      /// </summary>
      public void RestartTraces()
      {
         IPort port = this.ActivePort;

         // lock all other calls into the port 
         port.Mutex.WaitOne();

         try
         {
            m_RxFpga.Command.Write(port, (int)RxFpga.CommandRegister.Bits.RestartTraces);
         }
         finally
         {
            port.Mutex.ReleaseMutex();
         }
      }

      #region FFT Pausing

      /// <summary>
      /// Causes the Receiver FFT engine to pause while the RTSA app has taken control
      /// over the Plotter so it can be zoomed, panned, deconsted etc.
      /// </summary>
      public void PauseFftEngine()
      {
         PauseFftEngine(true);
      }

      /// <summary>
      /// Causes the Receiver FFT engine to spring back to life after the FFT has been paused
      /// for Plotter maintenance tasks
      /// </summary>
      public void UnpauseFftEngine()
      {
         PauseFftEngine(false);
      }

      /// <summary>
      /// Causes the Receiver FFT engine to pause while the RTSA app has taken control
      /// over the Plotter so it can be zoomed, panned, deconsted etc.
      /// </summary>
      private void PauseFftEngine(bool pauseFlow)
      {
         IPort port = this.ActivePort;

         // lock all other calls into the port 
         port.Mutex.WaitOne();

         try
         {
            this.RxFpga.RtsaDspControl.PauseRtsaDspPath = pauseFlow ? 1 : 0;
            this.RxFpga.RtsaDspControl.Apply(true);
         }
         finally
         {
            port.Mutex.ReleaseMutex();
         }
      }

      #endregion

      /// <summary>
      /// Causes the receiver firmware to execute a trigger of any kind (video, periodic, external) manually.  Trigger Source
      /// settings should be '...Free Run'
      /// </summary>
      public void Trigger()
      {
         IPort port = this.ActivePort;

         // lock all other calls into the port 
         port.Mutex.WaitOne();

         try
         {
            m_RxFpga.Command.Write(port, (int)RxFpga.CommandRegister.Bits.SoftwareTrigger);
         }
         finally
         {
            port.Mutex.ReleaseMutex();
         }
      }

      /// <summary>
      /// Arms the next trigger.  Used by Free Run Once modes to cause a new
      /// capture
      /// </summary>
      public void TriggerArm()
      {
         IPort port = this.ActivePort;

         // lock all other calls into the port 
         port.Mutex.WaitOne();

         try
         {
            m_RxFpga.Command.Write(port, (int)RxFpga.CommandRegister.Bits.MeasTrigArm);
         }
         finally
         {
            port.Mutex.ReleaseMutex();
         }
      }

      
      /// <summary>
      /// Arms the next trigger threshold.  
      /// </summary>
      public void ArmSamplesReadyEvent(int samplesReadyThreshold)
      {
         // Stale SamplesReady events are cleared before the new threshold is written, so a wait
         // only sees an event for this threshold.
         this.ClearEvents(ReceiverEvents.SamplesReady);
         m_RxFpga.SamplesReadyThreshold.Write(samplesReadyThreshold);
      }


      /// <summary>
      /// Reads the number of samples ready
      /// </summary>
      public int GetNumSamplesReady()
      {
         return m_RxFpga.SamplesReadyCount.Read();
      }

      /// <summary>
      /// Resets the Receiver FPGA to put it in its zeroed state
      /// </summary>
      public void ResetFpga()
      {
         IPort port = this.ActivePort;

         // lock all other calls into the port 
         port.Mutex.WaitOne();

         try
         {
            // Registers 12 and 8 are read before the reset command and written back after it,
            // because the reset returns them to zero. All settings are then marked as needing
            // Apply.
            int hardwareVersion = ActivePort.ReadRegister(12u);

            // switchStatus is not sticky... No need to save and restore it
            int switchStatus = ActivePort.ReadRegister(8u);

            m_RxFpga.Command.Write(port, (int)RxFpga.CommandRegister.Bits.Reset);

            ActivePort.WriteRegister(12u, hardwareVersion);
            ActivePort.WriteRegister(8u, switchStatus);

            // Every apply mask is set after a reset, because the hardware no longer holds the
            // applied values.
            m_NeedApply = ApplyMasks.ApplyAll;
         }
         finally
         {
            port.Mutex.ReleaseMutex();
         }
      }

      public void Apply()
      {
         Apply(this, false);
      }

      public void Apply(bool force)
      {
         Apply(this, force);
      }

      public void Apply(ReceiverSettings setup, bool force)
      {
         string reason;

         // Settings that are not validated are checked here, and a validation failure throws with
         // the reason before any register is touched.
         if (!setup.Validated && !setup.Validate(out reason, this))
            throw new System.ApplicationException(reason);

         // The registers are programmed from this receiver's channel, so other settings are
         // copied into it first.
         if (setup != this)
            ReceiverChannel.Copy(setup.Channel, m_Channel);

         IPort port = this.ActivePort;

         // lock all other calls into the port 
         port.Mutex.WaitOne();

         try
         {
            // Settings specific to FIT RTSA app
            SetFftWindow();

            // ADC related
            SetAdcRegisters();

            // Measurement and Trigger registers
            SetMeasRegisters();
            SetTriggerRegisters();
            SetResamplingAndDecimationRegisters();

            // Apply RTSA-specific settings
            SetProgrammableFilterControl();
            SetRtsaDspPathRegisters();
            SetRtsaPlotterPathRegisters();

            m_RxFpga.Apply(port, force || m_NeedApply == ApplyMasks.ApplyAll);

            // Clear the masks so the unneeded commands are not executed in the future
            m_NeedApply = 0;
            ReceiverSettings.Copy(setup, m_AppliedSettings);
         }
         finally
         {
            port.Mutex.ReleaseMutex();
         }

      }

      #endregion

      #region Setting FPGA Control Registers

      private void SetProgrammableFilterControl()
      {
         ReceiverChannel chan = m_Channel;

         m_RxFpga.ProgrammableFilterControl.Enable = chan.EnableProgrammableFilter ? 1 : 0;
      }

      /// <summary>
      /// Calculates the FFT window
      /// </summary>
      private void SetFftWindow()
      {
         ReceiverChannel chan = m_Channel;

         double actualResolutionBandwidth_bins;
         double resolutionBandwidth_bins = chan.ResolutionBandwidth_bins;
         int fftLength = 1 << chan.FftSizeLog2;

         IFftWindow fftWindow = FftWindows.GetWindow(fftLength, resolutionBandwidth_bins, out actualResolutionBandwidth_bins);
         double fftWindowFilterGain = fftWindow.Gain;
         // Log10 of the gain here is not multiplied by 20 and is not used. The window gain in dB
         // that is used comes from CalcFftWindowGain_dB.
         double fftWindowFilterGain_dB = Math.Log10(fftWindowFilterGain);

         m_RxFpga.ApplyFftWindow(fftWindow.Taps);
      }

      private void SetAdcRegisters()
      {
         ReceiverChannel chan = m_Channel;
         
         // Enable the chip select
         this.RxFpga.SerialPortControl.SpiSystemEnable = 1;
         this.RxFpga.SerialPortControl.Master = 1;
         this.RxFpga.SerialPortSlaveSelect.DeselectAllSlaves();
         this.RxFpga.SerialPortSlaveSelect.AdcChipSelect = 0;
         this.RxFpga.SerialPortTransmit.AdcTransmit = 1027;

         // Every capture type except raw ADC runs the Hilbert transform.
         bool enableHilbert = (Channel.CaptureDataType != CaptureDataTypes.RawAdc);
         this.RxFpga.AdcTransform.HilbertTransform = enableHilbert ? 1 : 0;

         // The secondary ADC we're using has a variety of relationships when we're
         // collecting ADC data.  It's a simple as passing through the sample data.
         // No derandomizing etc needed
         if (this.Channel.InputDataSource == InputDataSources.AdcData)
         {
            switch (this.RxFpga.HardwareType)
            {
               case HardwareTypes.ZSOM:
                  this.RxFpga.AdcTransform.Derandomize = 0;
                  break;

               case HardwareTypes.ZC702:
               default:
                  this.RxFpga.AdcTransform.Derandomize = 1;
                  break;
            }
         }
         else
         {
            // For a source other than ADC data, derandomizing and alternate bit polarity are both
            // off. The ADC-data path leaves alternate bit polarity as last written.
            this.RxFpga.AdcTransform.Derandomize = 0;
            this.RxFpga.AdcTransform.AlternateBitPolarity = 0;
         }
         this.RxFpga.AdcTransform.OffsetBinary = 0;

         this.RxFpga.AdcDataDelayTaps.Value = 27;

         // This allows the input spectrum to be inverted or not
         m_RxFpga.AdcTransform.InvertSpectrum = chan.InvertSpectrum ? 1 : 0;

      }

      private void SetMeasRegisters()
      {
         ReceiverChannel chan = m_Channel;
         RxFpga.MeasRegisters meas = m_RxFpga.Meas;

         double triggerDelay = 0.0;

         if (chan.CaptureDataType == CaptureDataTypes.ComplexIq ||
             chan.CaptureDataType == CaptureDataTypes.ComplexIqFloat ||
             chan.CaptureDataType == CaptureDataTypes.RawAdc)
         {
            triggerDelay = chan.TriggerDelay;
         }

         // Negative trigger delays become a data delay instead, clamped to 0..1022 samples. The
         // trigger delay is then raised by the same amount. For example, -0.5 us at 100 MHz gives
         // -50, so dataDelay is 50 and trigDelay is 0. At -20 us, trigDelay -2000 gives dataDelay
         // 1022 and trigDelay -978.
         int trigDelay = (int)Math.Round(triggerDelay * chan.SampleRate);
         int dataDelay = Math.Min(RxFpga.DataDelayMaximum,Math.Max(0,-trigDelay));

         // Density and detector modes never delay the data path; only the IQ and raw ADC types
         // carry a trigger delay here, and any other type gets 0.
         if (chan.CaptureDataType == CaptureDataTypes.DensityFftMagnitude || chan.CaptureDataType == CaptureDataTypes.DetectorData)
            dataDelay = 0;

         trigDelay += dataDelay;

         meas.DataDelay = dataDelay;
         meas.TrigDelay = trigDelay;
         meas.ArmReq = chan.ArmRequired ? 1 : 0;
         meas.TrigArmReq = chan.TriggerArmRequired ? 1 : 0;
         meas.BlockSize = chan.BlockSize;
         meas.BlocksPerCapture = chan.BlocksPerCapture;
         meas.Continuous = chan.ContinuousMode ? 1 : 0;
      }

      private void SetTriggerRegisters()
      {
         ReceiverChannel chan = m_Channel;

         m_RxFpga.Trigger.TriggerSource = (int)chan.TriggerSource;
         m_RxFpga.Trigger.ExternalTrigSelect = (int)chan.ExternalTriggerSelect;
         m_RxFpga.Trigger.TriggerSlope = (int)chan.TriggerSlope;
         m_RxFpga.Trigger.DelayArmingUntilHardwareReady = chan.DelayArmingUntilHardwareIsReady ? 1 : 0;
         // We need to enable the use of the density FFT magnitude
         m_RxFpga.Trigger.EnablePreFftTrigger = (chan.CaptureDataType == CaptureDataTypes.DensityFftMagnitude) ||
            (chan.CaptureDataType == CaptureDataTypes.DetectorData) ? 1 : 0;

         if (chan.TriggerSource == TriggerSources.Video)
         {
            // TriggerLevel is scaled by int.MaxValue and clamped to 0..int.MaxValue. A level of
            // 0.5 gives 1073741824, and negative levels become 0. The level register is written
            // only for the Video source, so other sources leave it as last written.
            double videoTrigLevel = Math.Round(chan.TriggerLevel * int.MaxValue);
            if (videoTrigLevel < 0.0)
               videoTrigLevel = 0;
            else if (videoTrigLevel > int.MaxValue)
               videoTrigLevel = int.MaxValue;
            m_RxFpga.VideoTrigLevel.Value = (int)videoTrigLevel;
         }

         m_RxFpga.Mux.ToMeasMux = (int)chan.InputDataSource;

         // Setup the auto trigger time
         if (chan.CaptureDataType == CaptureDataTypes.DensityFftMagnitude || chan.CaptureDataType == CaptureDataTypes.DetectorData)
         {
            // Time is in msec
            double captureSampleRate = chan.SampleRate;
            // AutoTriggerTime is in ms and counted in capture samples. For example, 10 ms at 1 MHz
            // gives 10000. A positive time that rounds to 0 samples is forced to 1, so a tiny
            // auto-trigger time still triggers instead of reading as 0.
            double autoTrigCtr = chan.AutoTriggerTime / 1000.0 * captureSampleRate;
            uint autoTrigSampleCt = (uint)Math.Round(autoTrigCtr);
            
            if (chan.AutoTriggerTime > 0 && autoTrigSampleCt == 0)
               autoTrigSampleCt = 1;

            m_RxFpga.AutoTriggerTime.Value = (int)autoTrigSampleCt;
         
         }
         else
         {
            // Outside the density and detector modes the count uses a fixed 1.75e8 Hz clock. For
            // example, 1 ms gives 175000. Values over about 12.27 s exceed the int register range.
            double autoTrigCtr = chan.AutoTriggerTime / 1000.0 * 1.75e8;
            m_RxFpga.AutoTriggerTime.Value = (int)Math.Round(autoTrigCtr);
         }

         double captureSampleRate_Hz = chan.SampleRate;
         // TriggerHoldOff is multiplied directly by the sample rate, so it is taken in seconds.
         // For example, 1e-3 s at 1 MHz gives 1000 samples.
         double trigHoldOffSamples = chan.TriggerHoldOff * captureSampleRate_Hz;
         uint trigHoldOff = (uint)Math.Round(trigHoldOffSamples);
         m_RxFpga.TrigHoldOff.Value = (int)trigHoldOff;

         int adcTrigDelay = 0;
         int adcDataDelay = 0;
         bool delayDavsUntilFirstTrigger = false;
         if (chan.CaptureDataType == CaptureDataTypes.ComplexIq ||
             chan.CaptureDataType == CaptureDataTypes.ComplexIqFloat ||
             chan.CaptureDataType == CaptureDataTypes.RawAdc)
         {
            // Calibration data from testing this technique
            double adcClkCycles_per_stage = 90;
            double adcClkCycles_overhead = 100;

            // The ideal delay is 90 ADC clocks per capture sample plus 100 of overhead. At a 10:1
            // ADC-to-capture ratio that is 1000 clocks. Above a ratio of about 44.4 the 4094 limit
            // is exceeded, and the fixed delays stay 0.
            double adcClkCycles_per_capture_sample = chan.InputAdcSampleRate / chan.SampleRate;
            double idealAdcClkCycle_trig_delay = adcClkCycles_per_stage * adcClkCycles_per_capture_sample
                                                          + adcClkCycles_overhead;

            // Only a non-negative delay on an external trigger with a single block uses the
            // maximum ADC clock delay of 4094 for both trigger and data. In that case data-valid
            // strobes are also held until the first trigger.
            if (chan.TriggerDelay >= 0 &&
                chan.TriggerSource == TriggerSources.External &&
                chan.BlocksPerCapture == 1 &&
                4094 > idealAdcClkCycle_trig_delay)
            {
               delayDavsUntilFirstTrigger = true;

               // Use the maximum ADC clock delay for both the trigger and the data
               adcDataDelay = adcTrigDelay = 4094;

            }
         }
         m_RxFpga.AdcClkTrigDelays.AdcTrigDelay = adcTrigDelay;
         m_RxFpga.AdcClkTrigDelays.AdcDataDelay = adcDataDelay;
         m_RxFpga.AdcClkTrigDelays.DelayDavsUntilFirstTrigger = delayDavsUntilFirstTrigger ? 1 : 0;


         double preFftTriggerDelay = 0.0;
         if (chan.CaptureDataType == CaptureDataTypes.DensityFftMagnitude || chan.CaptureDataType == CaptureDataTypes.DetectorData)
         {
            if (chan.TriggerDelay > 0.0)
               preFftTriggerDelay = chan.TriggerDelay;
         }
         // Only a positive trigger delay in the density or detector modes is turned into a pre-FFT
         // delay in samples. Every other case writes 0.
         uint preFftTrigDelay = (uint)Math.Round(preFftTriggerDelay * chan.SampleRate);

         m_RxFpga.PreFftTrigDelay.Value = (int)preFftTrigDelay;

         // Periodic Trigger registers
         if (chan.TriggerSource == TriggerSources.Periodic)
         {
            uint coarseStep, coarseModulus, fineStep, fineModulus;
            CalcPeriodicTrigParameters(chan.PeriodicTriggerPeriod_s, chan.InputAdcSampleRate, out coarseStep, out coarseModulus, out fineStep, out fineModulus);
            
            // Time Gain (or Time Loss) is applied using the 'fineStep'
            m_RxFpga.PeriodicTrigFineTimeStep.Value = (int)fineStep;
            m_RxFpga.PeriodicTrigFineModulus.Value = (int)fineModulus;

            m_RxFpga.PeriodicTrigCoarseTimeStep.Value = (int)coarseStep;
            m_RxFpga.PeriodicTrigCoarseModulus.Value = (int)coarseModulus;

            int coarseTimeBump, fineTimeBump;
            double timeBumpRequest = chan.PeriodicTriggerTimeBump_s;
            CalcPeriodicTrigTimeBump(timeBumpRequest, out coarseTimeBump, out fineTimeBump);
            m_RxFpga.PeriodicTrigCoarseTimeBump.Value = coarseTimeBump;
            m_RxFpga.PeriodicTrigFineTimeBump.Value = fineTimeBump;
         }
      }

      /// <summary>
      /// Calculates the periodic trigger counter parameters.  Time is counted in 0.1 ns ticks; each ADC clock
      /// adds the coarse step plus a fractional fine step.
      /// </summary>
      private static void CalcPeriodicTrigParameters(double periodicTriggerPeriod_s, double inputAdcSampleRate_Hz, out uint coarseStep, out uint coarseModulus, out uint fineStep, out uint fineModulus)
      {
         // Time is counted in 0.1 ns ticks, 10000 per microsecond. For example, at 175 MHz there
         // are 175 ADC clocks per microsecond. That gives a coarse step of 57 ticks, a fine step
         // of 25 (10000 - 57*175) and a fine modulus of 174. A rate under 0.5 MHz rounds to 0
         // clocks and divides by zero.
         uint adcClocksPerMicrosecond = (uint)Math.Round(inputAdcSampleRate_Hz / 1e6);
         uint ticksPerMicrosecond = (uint)Math.Round(10000.0);

         coarseStep = ticksPerMicrosecond / adcClocksPerMicrosecond;
         fineStep = ticksPerMicrosecond - coarseStep * adcClocksPerMicrosecond;
         fineModulus = adcClocksPerMicrosecond - 1;

         // The modulus is the period in ticks minus one. For example, 1 ms is 10,000,000 ticks,
         // giving 9999999. Periods above about 0.43 s do not fit the uint register.
         long periodTicks = (long)Math.Round(periodicTriggerPeriod_s / 1e-10) - 1;
         coarseModulus = (uint)periodTicks;
      }

      /// <summary>
      /// Converts the requested periodic trigger time bump into 0.1 ns ticks
      /// </summary>
      private static void CalcPeriodicTrigTimeBump(double timeBump_s, out int coarseBump, out int fineBump)
      {
         // The whole bump goes to the coarse counter in 0.1 ns ticks, and the fine bump is always
         // 0. For example, 1 ns gives 10.
         double bumpTicks = timeBump_s / 1e-10;
         long roundedBumpTicks = (long)Math.Round(bumpTicks);
         coarseBump = (int)roundedBumpTicks;
         fineBump = 0;
      }
      
      private void SetResamplingAndDecimationRegisters()
      {
         ReceiverChannel chan = m_Channel;
         if (chan.CaptureDataType == CaptureDataTypes.RawAdc)
         {
            // Raw ADC capture bypasses both decimation and resampling.
            m_RxFpga.Decimator.OctavesOfDecimation = 0;
            m_RxFpga.CoarseTimeStep.Value = 0;
            m_RxFpga.Decimator.EnableResampler = 0;
            return;
         }

         // Decimation is split into power-of-two octaves plus a resampler ratio in 1..2. For
         // example, ratio 10 gives ceil(log2 10)-1 = 3 octaves and resampling 10/8 = 1.25. The
         // coarse step is then round(2^22 * 0.25) = 1048576. Octaves are clamped to 0..23, so
         // ratios under 1 or above 2^24 are clipped.
         double decimationRatio = chan.InputAdcSampleRate / chan.SampleRate;
         int octavesOfDecimation = (int)Math.Ceiling(Math.Log(decimationRatio) / Math.Log(2)) - 1;
         octavesOfDecimation = Math.Max(0, octavesOfDecimation);
         octavesOfDecimation = Math.Min(23, octavesOfDecimation);
         m_RxFpga.Decimator.OctavesOfDecimation = octavesOfDecimation;

         double resamplingRatio = decimationRatio / (1 << octavesOfDecimation);
         resamplingRatio = Math.Max(1.0, resamplingRatio);
         resamplingRatio = Math.Min(2.0, resamplingRatio);
         // 4194304 is 2^22, so the ratio range 1..2 maps to 0..2^22.
         int coarseTimeStep = (int)Math.Round(4194304.0 * (resamplingRatio - 1));
         m_RxFpga.CoarseTimeStep.Value = coarseTimeStep;

         m_RxFpga.Decimator.EnableResampler = 1;
      }

      /// <summary>
      /// Sets up the registers controlling the Real-time Spectrum Analyzer DSP path (everything from after the
      /// decimator, up to the input to the plotter from DDR memory)
      /// </summary>
      private void SetRtsaDspPathRegisters()
      {
         ReceiverChannel chan = m_Channel;

         //*************** RTSA DSP PATH registers ***************

         // FftPrescale is hard-coded right now.  It's the left-shift we use to prepare the input magnitude from the FFT
         // for the logger.
         m_RxFpga.RtsaDspControl.FftPrescale = 15;
         m_RxFpga.RtsaDspControl.OverlapFactor = chan.FftOverlapFactor;
         m_RxFpga.RtsaFftsPerFrame.Value = chan.NumFftsPerFrame;

         // In the IQ modes the DSP path is bypassed; only ComplexIqFloat applies a floating point scale factor

         if (chan.CaptureDataType == CaptureDataTypes.ComplexIq ||
             chan.CaptureDataType == CaptureDataTypes.ComplexIqFloat ||
             chan.CaptureDataType == CaptureDataTypes.RawAdc)
         {
            m_RxFpga.RtsaDspControl.EnableOverlapMemory = 0;
            m_RxFpga.RtsaDspControl.EnableFftWindow = 0;
            m_RxFpga.RtsaDspControl.EnableFft = 0;
            m_RxFpga.RtsaDspControl.EnableComplexMagnitude = 0;
            m_RxFpga.RtsaDspControl.EnableScale16BitsTo8Bits = 0;
            m_RxFpga.RtsaDspControl.EnableLogger = 0;
            m_RxFpga.RtsaDspControl.OnlyKeepMiddleFftBins = 0;
            m_RxFpga.RtsaDspControl.EnableDetectors = 0;
            m_RxFpga.RtsaDspControl.DetectorType = 0;
            m_RxFpga.RtsaDspControl.EnableTraces = 0;
            m_RxFpga.RtsaDspControl.PackSize = 0;
            m_RxFpga.RtsaLoggerOffset.Value = 0;
            m_RxFpga.RtsaLoggerScale.Value = 0;
            m_RxFpga.FftSizeLog2.Value = 0;

            if (chan.CaptureDataType == CaptureDataTypes.ComplexIqFloat)
            {
               m_RxFpga.RtsaDspControl.EnableComplexScaleFloat = 1;
               int scaleFactor = BitConverter.ToInt32(BitConverter.GetBytes((float)chan.ScaleFactor),0);
                m_RxFpga.ScaleFactorI.Value = scaleFactor;
               m_RxFpga.ScaleFactorQ.Value = scaleFactor;
            }
            else
               m_RxFpga.RtsaDspControl.EnableComplexScaleFloat = 0;
         }

         // Set up FPGA for density with computed FFT
         if (chan.CaptureDataType == CaptureDataTypes.DensityFftMagnitude ||
             chan.CaptureDataType == CaptureDataTypes.DetectorData)
         {
            m_RxFpga.RtsaDspControl.EnableOverlapMemory = 1;
            m_RxFpga.RtsaDspControl.EnableFftWindow = 1;
            m_RxFpga.RtsaDspControl.EnableFft = 1;
            m_RxFpga.RtsaDspControl.EnableComplexMagnitude = 1;
            m_RxFpga.RtsaDspControl.EnableLogger = 1;
            m_RxFpga.RtsaDspControl.EnableDetectors = 1;
            m_RxFpga.RtsaDspControl.EnableComplexScaleFloat = 0;
            m_RxFpga.RtsaDspControl.EnableTraces = 0;

            // The detector offset removes the window gain and adds back the CORDIC compensation.
            // It is stored in 0.0025 dB steps, so 1 dB equals 400 counts.
            double fftWindowFilterGain_dB = FftWindows.CalcFftWindowGain_dB(chan.ResolutionBandwidth_bins, 1 << chan.FftSizeLog2);
            double detectorOffset_dB = ComplexMagnitudeCordicScalingFactor_dB - fftWindowFilterGain_dB;
            int detectorOffsetFactors = (int)Math.Round(detectorOffset_dB / 0.0025);
            m_RxFpga.DetectorOffset.Value = detectorOffsetFactors;

            if (chan.CaptureDataType == CaptureDataTypes.DensityFftMagnitude)
            {
               m_RxFpga.RtsaDspControl.EnableScale16BitsTo8Bits = 1;
               m_RxFpga.RtsaDspControl.OnlyKeepMiddleFftBins = 1;
               m_RxFpga.RtsaDspControl.EnablePacker = 0;
               m_RxFpga.RtsaDspControl.DetectorType = 0;
               m_RxFpga.RtsaDspControl.EnableTraces = 0;

               // 1 LSB in the RTSA logger is 1 pixel on the display, and there are 160 pixels to 10 divisions
               double scalePerPixel_dB = chan.ScalePerDiv_dB * 10.0 / 160.0;
               double loggerOffset_dB = chan.ReferenceLevelOffset_dB
                                      + ComplexMagnitudeCordicScalingFactor_dB
                                      - fftWindowFilterGain_dB
                                      + scalePerPixel_dB / 2.0;
               int loggerOffsetFactors = (int)Math.Round(loggerOffset_dB / 0.0025);

               m_RxFpga.RtsaLoggerOffset.Value = loggerOffsetFactors;
               int loggerScaleFactors = (int)Math.Round(20971.52 / scalePerPixel_dB);
               m_RxFpga.RtsaLoggerScale.Value = loggerScaleFactors;

               // Density mode always programs an FFT size field of 10, whatever the channel
               // FftSizeLog2 is.
               m_RxFpga.FftSizeLog2.Value = 10;
            }
            // Or, setup the FPGA for detector traces
            else if (chan.CaptureDataType == CaptureDataTypes.DetectorData)
            {
               m_RxFpga.RtsaDspControl.EnableScale16BitsTo8Bits = 0;
               m_RxFpga.RtsaDspControl.OnlyKeepMiddleFftBins = 0;
               m_RxFpga.RtsaDspControl.EnablePacker = 1;
               m_RxFpga.RtsaDspControl.DetectorType = 1;
               m_RxFpga.RtsaDspControl.EnableTraces = 1;
               m_RxFpga.RtsaDspControl.PackSize = 0;
               m_RxFpga.RtsaLoggerOffset.Value = 0;
               // This is 2^23.  It sets the spacing between the trace levels. Higher than nominal causes overflow which causes
               // looping above the top of the screen.
               m_RxFpga.RtsaLoggerScale.Value = 1 << 23;

               m_RxFpga.FftSizeLog2.Value = chan.FftSizeLog2;

               // Exactly four traces are configured, so TraceDetectors and TraceStates must each
               // hold at least four entries.
               m_RxFpga.TraceConfig.Trace0Detector = (int)chan.TraceDetectors[0];
               m_RxFpga.TraceConfig.Trace0State = (int)chan.TraceStates[0];
               m_RxFpga.TraceConfig.Trace1Detector = (int)chan.TraceDetectors[1];
               m_RxFpga.TraceConfig.Trace1State = (int)chan.TraceStates[1];
               m_RxFpga.TraceConfig.Trace2Detector = (int)chan.TraceDetectors[2];
               m_RxFpga.TraceConfig.Trace2State = (int)chan.TraceStates[2];
               m_RxFpga.TraceConfig.Trace3Detector = (int)chan.TraceDetectors[3];
               m_RxFpga.TraceConfig.Trace3State = (int)chan.TraceStates[3];

               m_RxFpga.TraceAverageCount.Value = chan.TraceAverageCount;
            }

         }
      }         

      private void SetRtsaPlotterPathRegisters()
      {
         ReceiverChannel chan = m_Channel;

         // We always use two video buffers for the FPGA plotter which is all there are on IxbeTro
         m_RxFpga.RtsaPlotterControl.NumVideoBuffers = 2;

         // Just for the density mode are we actually going to enable the plotter, even if it is inside the FPGA
         if (chan.CaptureDataType == CaptureDataTypes.DensityFftMagnitude)
         {
            m_RxFpga.RtsaPlotterControl.Persistence = chan.DensityPersistence;

            m_RxFpga.RtsaPlotterControl.EnablePlotterSimulator = 0;
            m_RxFpga.RtsaPlotterControl.EnablePlotterReadAddressGenerator = (chan.ShowDensity) ? 1 : 0;
            m_RxFpga.RtsaPlotterControl.EnableAutoFrameReadyStrobe = 1;
            m_RxFpga.RtsaPlotterControl.EnableBurstMapping = 1;
            m_RxFpga.RtsaPlotterControl.EnablePlotterRamToStream = 1;
            m_RxFpga.RtsaPlotterControl.EnableHistogramStateMachine = 1;
            m_RxFpga.RtsaPlotterControl.EnableHistogramColumn = 1;
            m_RxFpga.RtsaPlotterControl.EnableHistogramRatio = 1;
            m_RxFpga.RtsaPlotterControl.EnablePlotterLogger = 1;
            m_RxFpga.RtsaPlotterControl.EnablePersistenceMemory = 1;
            m_RxFpga.RtsaPlotterControl.EnableColorMapper = 1;
            m_RxFpga.RtsaPlotterControl.EnablePlotterPacker = 1;
            m_RxFpga.RtsaPlotterControl.EnablePlotterWriteAddressGenerator = 1;
            m_RxFpga.RtsaPlotterControl.EnablePlotterStreamToRam = 1;
            m_RxFpga.RtsaPlotterControl.ShouldClearVideoMemOnStart = chan.ShowDensity ? 0 : 1;
            m_RxFpga.RtsaPlotterControl.EnableScatterGather = 1;
         }
         else
         {
            m_RxFpga.RtsaPlotterControl.Persistence = 0;
            m_RxFpga.RtsaPlotterControl.EnablePlotterSimulator = 0;
            m_RxFpga.RtsaPlotterControl.EnablePlotterReadAddressGenerator = 0;
            m_RxFpga.RtsaPlotterControl.EnableAutoFrameReadyStrobe = 0;
            m_RxFpga.RtsaPlotterControl.EnableBurstMapping = 0;
            m_RxFpga.RtsaPlotterControl.EnablePlotterRamToStream = 0;
            m_RxFpga.RtsaPlotterControl.EnableHistogramStateMachine = 0;
            m_RxFpga.RtsaPlotterControl.EnableHistogramColumn = 0;
            m_RxFpga.RtsaPlotterControl.EnableHistogramRatio = 0;
            m_RxFpga.RtsaPlotterControl.EnablePlotterLogger = 0;
            m_RxFpga.RtsaPlotterControl.EnablePersistenceMemory = 0;
            m_RxFpga.RtsaPlotterControl.EnableColorMapper = 0;
            m_RxFpga.RtsaPlotterControl.EnablePlotterPacker = 0;
            m_RxFpga.RtsaPlotterControl.EnablePlotterWriteAddressGenerator = 0;
            m_RxFpga.RtsaPlotterControl.EnablePlotterStreamToRam = 0;
            m_RxFpga.RtsaPlotterControl.ShouldClearVideoMemOnStart = 0;
            m_RxFpga.RtsaPlotterControl.EnableScatterGather = 0;
         }
      }

      #endregion

      #region Private/Protected Attributes and Properties

      private RxFpga m_RxFpga;
      private IPort m_Port;
      private ReceiverSettings m_AppliedSettings;
      private PortEventDelegate m_PortEventDelegate;

      /// <summary>
      /// This routine calculates the expected gain of the complex magnitude CORDIC using the number of stages used
      /// </summary>
      private static double ComplexMagnitudeCordicScalingFactor_dB
      {
         get
         {
            if (double.IsNaN(sm_ComplexMagnitudeCordicScalingFactor_dB) == true)
            {
               double compensationFactor = 1.0;
               // The product over 18 CORDIC stages of sqrt(1 + 2^-2k) is the CORDIC gain, close to
               // 1.6468. The factor 2/gain is close to 1.2145, about +1.69 dB. NaN marks the value
               // as not yet computed, and it is computed on first use.
               for (int stage = 0; stage < 18; stage++)
                  compensationFactor *= Math.Sqrt(1 + Math.Pow(2, -2 * stage));
               compensationFactor = 2 / compensationFactor;
               double compensationFactor_dB = 20 * Math.Log10(compensationFactor);
               sm_ComplexMagnitudeCordicScalingFactor_dB = compensationFactor_dB;
            }
            return sm_ComplexMagnitudeCordicScalingFactor_dB;
         }
      }
      static private double sm_ComplexMagnitudeCordicScalingFactor_dB = double.NaN;




      /// <summary>
      /// Returns the base address for direct access to the capture memory.
      /// </summary>
      /// <returns></returns>
      public IntPtr GetRawData()
      {
         return m_Port.GetCaptureMemoryPointer();
      }

      /// <summary>
      /// Copies the raw capture data from the start of the capture memory into an array
      /// </summary>
      /// <param name="rawData"></param>
      /// <param name="msTimeout"></param>
      /// <param name="abortEvent"></param>
      public void GetRawData(int[] rawData, int msTimeout, WaitHandle abortEvent)
      {
         // The capture memory is read from offset 0 until the whole int array is filled. A short
         // stream throws EndOfStreamException instead of returning partial data. The bytes are
         // copied in the platform byte order.
         this.CaptureMemoryStream.Position = 0;
         byte[] buf = new byte[rawData.Length * sizeof(int)];
         int bufOffset = 0;
         int bufLen = buf.Length;
         while (bufLen > 0)
         {
            int numBytesRead = this.CaptureMemoryStream.Read(buf, bufOffset, bufLen);
            if (numBytesRead <= 0)
               throw new EndOfStreamException(string.Format("End of stream reached with {0} bytes left to read", bufLen));
            bufLen -= numBytesRead;
            bufOffset += numBytesRead;
         }
         System.Buffer.BlockCopy(buf, 0, rawData, 0, buf.Length);
      }

      /// <summary>
      /// Sets up the 64-tap complex programmable FIR filter.
      /// 
      /// The real and imaginary coefficients and their sum are scaled to integers and loaded into the FPGA.
      /// If any of them is larger in magnitude than 0.999, all of them are scaled down so the largest is 0.999.
      /// </summary>
      /// <param name="realCoefficients">64 real coefficients, -1 <= x <= 1</param>
      /// <param name="imagCoefficients">64 imaginary coefficients, -1 <= x <= 1</param>
      /// <returns>The scaling applied to the coefficients</returns>
      public double SetProgrammableFilterCoefficients(double[] realCoefficients, double[] imagCoefficients)
      {
         // Both arrays must hold exactly 64 taps, which is checked below after the work arrays are
         // allocated.
         int NUM_PROGRAMMABLE_FILTER_TAPS = RxFpga.ProgrammableFilterNumTaps;
         // Transform -1 <= x <= 1 to the FPGA's integer coefficient range
         double floatScaling = 65536.0;
         int[] intReal = new int[NUM_PROGRAMMABLE_FILTER_TAPS];
         int[] intImag = new int[NUM_PROGRAMMABLE_FILTER_TAPS];
         int[] intSum = new int[NUM_PROGRAMMABLE_FILTER_TAPS];

         if (realCoefficients.Length != NUM_PROGRAMMABLE_FILTER_TAPS || imagCoefficients.Length != NUM_PROGRAMMABLE_FILTER_TAPS)
            throw new System.ArgumentException(string.Format("Coefficient arrays must have exactly {0} elements", NUM_PROGRAMMABLE_FILTER_TAPS));

         // The sum taps take part in the peak search, so the scaling keeps real, imaginary and
         // real+imag all within 0.999. For example, real 0.8 with imag 0.6 gives a sum of 1.4, so
         // the scaling is 0.999/1.4, about 0.7136.
         double[] sumDbl = Enumerable.Range(0, NUM_PROGRAMMABLE_FILTER_TAPS).Select(i => realCoefficients[i] + imagCoefficients[i]).ToArray();
         double maxAbsCoeff = Enumerable.Concat(realCoefficients, imagCoefficients).Concat(sumDbl).Select(x => Math.Abs(x)).Max();
         double coefficientScaling = 1;
         double maxPermittedMaxCoeffValue = 0.999;
         if (maxAbsCoeff > maxPermittedMaxCoeffValue)
            coefficientScaling = maxPermittedMaxCoeffValue / maxAbsCoeff;

         for (int ffIndex = 0; ffIndex < NUM_PROGRAMMABLE_FILTER_TAPS; ffIndex++)
         {
            // With the full 0.999 peak, 0.999 * 65536 rounds to 65470, which stays inside the
            // loader's -65536..65535 check. A coefficient of exactly -1 is only possible when
            // nothing exceeds 0.999, which it does by itself, so it is always scaled.
            intReal[ffIndex] = (int)Math.Round(realCoefficients[ffIndex] * floatScaling * coefficientScaling);
            intImag[ffIndex] = (int)Math.Round(imagCoefficients[ffIndex] * floatScaling * coefficientScaling);
            intSum[ffIndex] = (int)Math.Round(sumDbl[ffIndex] * floatScaling * coefficientScaling);
         }

         SetRawProgrammableFilterCoefficients(intReal, intImag, intSum);
         return coefficientScaling;
      }

      /// <summary>
      /// Loads real, imaginary and sum coefficients, in that order, as filter selects 0, 1 and 2.
      /// Each must fit the signed range -65536..65535, or an exception is thrown partway through
      /// loading. Each array must hold at least 64 entries, because indices 0..63 are read.
      /// </summary>
      public void SetRawProgrammableFilterCoefficients(int[] realCoefficients, int[] imagCoefficients, int[] sumCoefficients)
      {
         // Order in which the FIR filter taps are loaded
         int[] FILTER_ARRAY_STRIDE_2 = new int[] {
            60, 61, 62, 63, 64, 65,
            54, 55, 56, 57, 58, 59,
            48, 49, 50, 51, 52, 53,
            42, 43, 44, 45, 46, 47,
            36, 37, 38, 39, 40, 41,
            30, 31, 32, 33, 34, 35,
            24, 25, 26, 27, 28, 29,
            18, 19, 20, 21, 22, 23,

            12, 13, 14, 15, 16, 17,
            6, 7, 8, 9, 10, 11,
            0, 1, 2, 3, 4, 5 };

         // Raising the forced data-valid strobe is applied twice before the coefficients are
         // selected and loaded. It is cleared in the shadow register here, so the next Apply of
         // this control (the FilterSelect write) drops it again.
         m_RxFpga.ProgrammableFilterControl.ForceDavStrobeToFilters = 1;
         m_RxFpga.ProgrammableFilterControl.Apply(true);
         // Applied twice, just in case the first one doesn't register
         m_RxFpga.ProgrammableFilterControl.Apply(true);
         m_RxFpga.ProgrammableFilterControl.ForceDavStrobeToFilters = 0;

         int[][] coefficientArray = new int[][] { realCoefficients, imagCoefficients, sumCoefficients };
         int maxFilterCoeffValue = 1 << 16;
         int minFilterCoeffValue = -maxFilterCoeffValue;
         int maxFilterCoeffValueM1 = maxFilterCoeffValue - 1;

         for (int selectIFaxis = 0; selectIFaxis < coefficientArray.Length; selectIFaxis++)
         {
            m_RxFpga.ProgrammableFilterControl.FilterSelect = selectIFaxis;
            // FilterSelect must be applied before that filter's coefficients are written, so each
            // set of 66 loads lands in the selected filter.
            m_RxFpga.ProgrammableFilterControl.Apply(true);
            for (int ffIndex = 0; ffIndex < FILTER_ARRAY_STRIDE_2.Length; ffIndex++)
            {
               if (FILTER_ARRAY_STRIDE_2[ffIndex] < RxFpga.ProgrammableFilterNumTaps)
               {
                  int currCoefficientValue = coefficientArray[selectIFaxis][FILTER_ARRAY_STRIDE_2[ffIndex]];
                  if (currCoefficientValue < minFilterCoeffValue || currCoefficientValue > maxFilterCoeffValueM1)
                     throw new Exception("ProgrammableFilter: Coefficient is outside allowable range");
                  m_RxFpga.ProgrammableFilterLoadCoefficient.Coefficient = coefficientArray[selectIFaxis][FILTER_ARRAY_STRIDE_2[ffIndex]];
               }
               else // This number has to be a nonexistent filter entry because sizeof(FILTER_ARRAY_STRIDE_2) > NUM_PROGRAMMABLE_FILTER_TAPS
                  m_RxFpga.ProgrammableFilterLoadCoefficient.Coefficient = 0;
               // Only the 66th write of each filter is marked last. Marking it earlier or not at
               // all would leave the filter load incomplete.
               m_RxFpga.ProgrammableFilterLoadCoefficient.IsLastCoefficient = ffIndex == FILTER_ARRAY_STRIDE_2.Length - 1 ? 1 : 0;
               m_RxFpga.ProgrammableFilterLoadCoefficient.Apply(true);
            }
         }
         // Check the FPGA is not reporting any error
         int programmableFilterStatus = this.ActivePort.ReadRegister(RxAddr.ProgrammableFilterDebugFlagsAddr);
         if ((programmableFilterStatus & 0x0F0F0F00) != 0)
         {
            m_RxFpga.ProgrammableFilterControl.ClearDebugFlags = 1;
            m_RxFpga.ProgrammableFilterControl.Apply(true);
            m_RxFpga.ProgrammableFilterControl.ClearDebugFlags = 0;
            throw new Exception(string.Format("ProgrammableFilter: FPGA reported error 0x{0:X8} while loading coefficients", programmableFilterStatus));
         }
      }
      
      /// <summary>
      /// This routine reads the trace data of one detector out of memory when the device was configured for detector traces
      /// </summary>
      /// <param name="detectorType"></param>
      /// <param name="logDetectorData"></param>
      public void GetDetectorData(DetectorTypes detectorType, int[] logDetectorData)
      {
         unchecked
         {
            // Each detector occupies a 0x1000 window starting at 0x8000, read one 32-bit register
            // per bin, 4 bytes apart. For example, Sample data starts at 0xA000. The array must
            // hold 2^FftSizeLog2 entries, and Off or an unknown type throws.
            UInt32 detectorBaseOffset = RxAddr.DetectorRamAddr;
            switch (detectorType)
            {
               case DetectorTypes.PositivePeak:
                  detectorBaseOffset += 0 * 0x00001000u;
                  break;
               case DetectorTypes.NegativePeak:
                  detectorBaseOffset += 1 * 0x00001000u;
                  break;
               case DetectorTypes.Sample:
                  detectorBaseOffset += 2 * 0x00001000u;
                  break;
               case DetectorTypes.Normal:
                  detectorBaseOffset += 3 * 0x00001000u;
                  break;
               case DetectorTypes.RmsAverage:
                  detectorBaseOffset += 4 * 0x00001000u;
                  break;
               case DetectorTypes.Off:
               default:
                  throw new ArgumentOutOfRangeException("Unrecognized detectorType");
            }
            UInt32 memLength = (UInt32)1 << this.m_Channel.FftSizeLog2;
            for( UInt32 axisIndex = 0; axisIndex < memLength; axisIndex++)
            {
               logDetectorData[axisIndex] = m_Port.ReadRegister(detectorBaseOffset + axisIndex * 4);
            }

         }
      }
      #endregion

      #region Apply Masks

      [Flags]
      internal enum ApplyMasks : uint
      {
         NotValidated = 1u,
         ApplyResampler = 4u,
         ApplyChanFilter = 16u,
         ApplyFpga = 32u,
         ApplySampleRate = 64u,
         ApplyTrigger = 544u,
         ApplyMagTrigLevel = 1024u,
         ApplyInputDataSelect = 2048u,
         ApplyRTSA = 8192u,
         ApplyFMT = 32768u,
         ApplyAll = 4294967295u,
      }

      #endregion
   }

}
