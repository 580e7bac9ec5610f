/*
 * Carries hardware capability values as a single serializable event-args object. Each value lives
 * in a private field with a read-only property and a separate Set method that assigns it as given,
 * with no checks or conversion. The object is therefore filled by calling setters after
 * construction and read back through the properties. The class implements ICompleteEventArgs9, and
 * the constructor points all nine versioned interface fields at this same object, so every
 * CompleteEventArgsN property returns the instance itself.
 */
using System;
using System.Collections;

namespace Agilent.SAPhysics.HWCapability
{
	/// <summary>Used for knowing when Data is fully collected.</summary>	
	[Serializable]
	public class CompleteEventArgs : PhysicsResultEventArgs,
									 Agilent.Physics.ICompleteEventArgs9
	{
	#region Local Members

		/// <summary>
		/// Each of these nine fields holds this object, typed as a different interface version;
		/// they are set only in the constructor and have no setters.
		/// </summary>
		private Agilent.Physics.ICompleteEventArgs	  m_CompleteEventArgs01;
		private Agilent.Physics.ICompleteEventArgs2	  m_CompleteEventArgs2;
		private Agilent.Physics.ICompleteEventArgs3	  m_CompleteEventArgs3;
		private Agilent.Physics.ICompleteEventArgs4	  m_CompleteEventArgs4;
		private Agilent.Physics.ICompleteEventArgs5	  m_CompleteEventArgs5;
		private Agilent.Physics.ICompleteEventArgs6	  m_CompleteEventArgs6;
		private Agilent.Physics.ICompleteEventArgs7	  m_CompleteEventArgs7;
		private Agilent.Physics.ICompleteEventArgs8	  m_CompleteEventArgs8;
		private Agilent.Physics.ICompleteEventArgs9	  m_CompleteEventArgs9;

		/// <summary>
		/// A field left unset keeps its default: 0 for numbers, false for flags, and null for
		/// arrays and tables. A reader therefore cannot tell an unset value from a real zero or
		/// false.
		/// </summary>
		private Hashtable m_Query;
		private String m_SWRevision;	
		private String m_ModelNumber;
		/// <summary>
		/// Frequency limits are stored as separate min, max and step values; nothing here checks
		/// that min is below max or that step is positive.
		/// </summary>
		private double m_MinFreq;
		private double m_MaxFreq;
		private double m_FreqStep;
		private double m_MinExtRefFreq;
		private double m_MaxExtRefFreq;
		private bool m_ExtRefAutoSense;
		/// <summary>
		/// An array field holds whatever reference its setter received; the array is not copied, so
		/// a later change by either the caller or a reader shows up in both places.
		/// </summary>
		private Agilent.Physics.FrequencyReferenceType[] m_RefFreqSource;
		private double m_MinMechAtten;
		private double m_MaxMechAtten;
		private double m_MechAttenStep;
		/// <summary>
		/// Level limits are plain doubles with no unit conversion in this class; a reader gets back
		/// exactly the number the setter stored.
		/// </summary>
		private double m_MaxRFInputLevel;
		private double m_MaxRFPreampLevel;
		private double m_MinElecAtten;
		private double m_MaxElecAtten;
		private double m_ElecAttenStep;
		private bool   m_RFPreampPresent;
		private double m_MinRFPreampGain;
		private double m_MaxRFPreampGain;
		private double m_RFPreampGainStep;
		private bool   m_UWPreampPresent;
		private double m_MinUWPreampGain;
		private double m_MaxUWPreampGain;
		private double m_UWPreampGainStep;
		/// <summary>
		/// Bypass and present flags all default to false, and a reader sees false until the
		/// matching setter runs.
		/// </summary>
		private bool   m_PreSelectorBypass;
		private double m_MinRbw;
		private double m_MaxRbw;
		private double m_MinIFBWGaussian;
		private double m_MinIFBWFlat;
		private double m_MaxIFBWGaussian;
		private double m_MaxIFBWFlat;
		private double m_MinVbw;
		private double m_MaxVbw;
		private double m_MinIFGain;
		private double m_MaxIFGain;
		private double m_IFGainStep;
		private bool   m_AcqPlayback;
		/// <summary>
		/// Only these counts and the internal TG attenuation and DAC limits are int; all the other
		/// numeric limits are double.
		/// </summary>
		private int    m_MaxIQPoints;
		private double m_MaxSampleRate;
		private bool   m_SampleRateEnabled;
		private int	   m_MaxCaptureSamples;
		private String[] m_Options;
		private Agilent.Physics.SignalInput [] m_SignalInputList;
		private double[] m_RFInputImpedance;
		private bool m_RFInputCoupling;
		/// <summary>
		/// Lists of enum values are held as arrays of Agilent.Physics enums; an empty array and
		/// null stay distinct, because the setter stores whichever one it is given.
		/// </summary>
		private Agilent.Physics.DetectorMode[] m_DetectorModeList;
		private Agilent.Physics.VBWAverageType[] m_VBWAverageTypeList;
		private Agilent.Physics.TriggerSource [] m_TriggerSourceList;
		/// <summary>
		/// Hashtable fields hold untyped key and value pairs; which keys they carry depends on
		/// whoever calls the setter, since nothing in this class reads them.
		/// </summary>
		private Hashtable m_TriggerProperties;
		private bool m_TGPresent;
		private Hashtable m_RBWNoiseBW;
		private double m_MaxRFPreampFreq;
		private double m_MaxUWPreampFreq;
		private bool m_ElecAttenPresent;
		private double m_MaxElecAttenFreq;
		private Hashtable m_BBIQQuery;
		/// <summary>
		/// Hashtable arrays, here and in m_USBDevicesInfo, hold one table per entry; the setter
		/// shares both the array and each table rather than copying them.
		/// </summary>
		private Hashtable[] m_DIFCapability;
		private double[] m_TOIData;
		private bool m_LowBandSwitchBypass;
		private bool m_MechanicalAttenuatorBypass;
		/// <summary>
		/// The internal TG fields below each have their own min and max range; each is stored and
		/// returned independently of the others.
		/// </summary>
		private bool m_InternalTGState;
		private bool m_InternalTGRFOn;
		private double m_MinInternalTGOutputLevel;
		private double m_MaxInternalTGOutputLevel;
		private int m_MinInternalTGAtten;
		private int m_MaxInternalTGAtten;
		private double m_MinInternalTGFreq;
		private double m_MaxInternalTGFreq;
		private double m_MinInternalTGSweepTime;
		private double m_MaxInternalTGSweepTime;
		private int m_MinInternalTGDACValue;
		private int m_MaxInternalTGDACValue;
		private bool m_RFPreselectorHWPresent;
		private double m_TGCutOffPoint;
		/// <summary>
		/// This is a single stored value; no relation to MaxFreq or the other frequency fields is
		/// checked or derived.
		/// </summary>
		private double m_LOOverSweptLimitFreq;
		private Hashtable[] m_USBDevicesInfo;
		private Hashtable m_FrequencyRefCapability;
		private String[] m_RFPreselFilterFreqRange;

	#endregion

	#region Public Properties

		/// <summary>
		/// Returns this object itself, set in the constructor, typed as the first interface
		/// version; the other numbered properties follow the same pattern.
		/// </summary>
		public Agilent.Physics.ICompleteEventArgs CompleteEventArgs01
		{
			get { return this.m_CompleteEventArgs01; }
		}

		public Agilent.Physics.ICompleteEventArgs2 CompleteEventArgs2
		{
			get { return this.m_CompleteEventArgs2; }
		}

		public Agilent.Physics.ICompleteEventArgs3 CompleteEventArgs3
		{
			get { return this.m_CompleteEventArgs3; }
		}

		public Agilent.Physics.ICompleteEventArgs4 CompleteEventArgs4
		{
			get { return this.m_CompleteEventArgs4; }
		}

		public Agilent.Physics.ICompleteEventArgs5 CompleteEventArgs5
		{
			get { return this.m_CompleteEventArgs5; }
		}

		public Agilent.Physics.ICompleteEventArgs6 CompleteEventArgs6
		{
			get { return this.m_CompleteEventArgs6; }
		}

		public Agilent.Physics.ICompleteEventArgs7 CompleteEventArgs7
		{
			get { return this.m_CompleteEventArgs7; }
		}

		public Agilent.Physics.ICompleteEventArgs8 CompleteEventArgs8
		{
			get { return this.m_CompleteEventArgs8; }
		}

		public Agilent.Physics.ICompleteEventArgs9 CompleteEventArgs9
		{
			get { return this.m_CompleteEventArgs9; }
		}

		/// <summary>
		/// Query has a getter and a separate SetQuery method instead of a property setter, which is
		/// the pattern used for every value below.
		/// </summary>
		public Hashtable Query { get { return m_Query; }	}

		/// <summary>
		/// Replaces the stored table reference, including with null; nothing is merged with a table
		/// set earlier.
		/// </summary>
		public void SetQuery(Hashtable arg)
		{
			m_Query = arg;
		}

		public String SWRevision {
			get { return m_SWRevision; }
		}

		public void SetSWRevision(String arg) {
			m_SWRevision = arg;
		}

		public String ModelNumber {
			get { return m_ModelNumber; }
		}

		public void SetModelNumber(String arg) {
			m_ModelNumber = arg;
		}
		
		/// <summary>
		/// The getter returns the field directly with no computation, so MinFreq reads 0 until
		/// SetMinFreq is called.
		/// </summary>
		public double MinFreq {
			get { return m_MinFreq; }
		}

		public void SetMinFreq(double arg) {
			m_MinFreq = arg;
		}
		
		public double MaxFreq {
			get { return m_MaxFreq; }
		}

		public void SetMaxFreq(double arg) {
			m_MaxFreq = arg;
		}
		
		public double FreqStep {
			get { return m_FreqStep; }
		}

		public void SetFreqStep(double arg) {
			m_FreqStep = arg;
		}
		
		public double MinExtRefFreq {
			get { return m_MinExtRefFreq; }
		}

		public void SetMinExtRefFreq(double arg) {
			m_MinExtRefFreq = arg;
		}
		
		public double MaxExtRefFreq {
			get { return m_MaxExtRefFreq; }
		}

		public void SetMaxExtRefFreq(double arg) {
			m_MaxExtRefFreq = arg;
		}
		
		public bool ExtRefAutoSense {
			get { return m_ExtRefAutoSense; }
		}

		public void SetExtRefAutoSense(bool arg) {
			m_ExtRefAutoSense = arg;
		}
		
		/// <summary>
		/// Returns the same array instance that SetRefFreqSource stored, so editing the returned
		/// array changes what later readers see.
		/// </summary>
		public Agilent.Physics.FrequencyReferenceType[] RefFreqSource {
			get { return m_RefFreqSource; }
		}

		public void SetRefFreqSource(Agilent.Physics.FrequencyReferenceType[] arg) {
			m_RefFreqSource = arg;
		}
		
		public double MinMechAtten {
			get { return m_MinMechAtten; }
		}

		public void SetMinMechAtten(double arg) {
			m_MinMechAtten = arg;
		}
		
		public double MaxMechAtten {
			get { return m_MaxMechAtten; }
		}

		public void SetMaxMechAtten(double arg) {
			m_MaxMechAtten = arg;
		}
		
		public double MechAttenStep {
			get { return m_MechAttenStep; }
		}

		public void SetMechAttenStep(double arg) {
			m_MechAttenStep = arg;
		}
		
		public double MaxRFInputLevel {
			get { return m_MaxRFInputLevel; }
		}

		public void SetMaxRFInputLevel(double arg) {
			m_MaxRFInputLevel = arg;
		}
		
		public double MaxRFPreampLevel {
			get { return m_MaxRFPreampLevel; }
		}

		public void SetMaxRFPreampLevel(double arg) {
			m_MaxRFPreampLevel = arg;
		}
		
		public double MinElecAtten {
			get { return m_MinElecAtten; }
		}

		public void SetMinElecAtten(double arg) {
			m_MinElecAtten = arg;
		}
		
		public double MaxElecAtten {
			get { return m_MaxElecAtten; }
		}

		public void SetMaxElecAtten(double arg) {
			m_MaxElecAtten = arg;
		}
		
		public double ElecAttenStep {
			get { return m_ElecAttenStep; }
		}

		public void SetElecAttenStep(double arg) {
			m_ElecAttenStep = arg;
		}
		
		/// <summary>
		/// Presence flags such as this one are stored independently of the related gain limits;
		/// setting false here leaves MinRFPreampGain and the others unchanged.
		/// </summary>
		public bool RFPreampPresent {
			get { return m_RFPreampPresent; }
		}

		public void SetRFPreampPresent(bool arg) {
			m_RFPreampPresent = arg;
		}
		
		public double MinRFPreampGain {
			get { return m_MinRFPreampGain; }
		}

		public void SetMinRFPreampGain(double arg) {
			m_MinRFPreampGain = arg;
		}
		
		public double MaxRFPreampGain {
			get { return m_MaxRFPreampGain; }
		}

		public void SetMaxRFPreampGain(double arg) {
			m_MaxRFPreampGain = arg;
		}
		
		public double RFPreampGainStep {
			get { return m_RFPreampGainStep; }
		}

		public void SetRFPreampGainStep(double arg) {
			m_RFPreampGainStep = arg;
		}
		
		public bool UWPreampPresent {
			get { return m_UWPreampPresent; }
		}

		public void SetUWPreampPresent(bool arg) {
			m_UWPreampPresent = arg;
		}
		
		public double MinUWPreampGain {
			get { return m_MinUWPreampGain; }
		}

		public void SetMinUWPreampGain(double arg) {
			m_MinUWPreampGain = arg;
		}
		
		public double MaxUWPreampGain {
			get { return m_MaxUWPreampGain; }
		}

		public void SetMaxUWPreampGain(double arg) {
			m_MaxUWPreampGain = arg;
		}
		
		public double UWPreampGainStep {
			get { return m_UWPreampGainStep; }
		}

		public void SetUWPreampGainStep(double arg) {
			m_UWPreampGainStep = arg;
		}
		
		public bool PreSelectorBypass {
			get { return m_PreSelectorBypass; }
		}

		public void SetPreSelectorBypass(bool arg) {
			m_PreSelectorBypass = arg;
		}
		
		/// <summary>
		/// Each min and max pair is set by two separate calls, so it can be read while only one of
		/// the two has been set.
		/// </summary>
		public double MinRbw {
			get { return m_MinRbw; }
		}

		public void SetMinRbw(double arg) {
			m_MinRbw = arg;
		}
		
		public double MaxRbw {
			get { return m_MaxRbw; }
		}

		public void SetMaxRbw(double arg) {
			m_MaxRbw = arg;
		}
		
		public double MinIFBWGaussian {
			get { return m_MinIFBWGaussian; }
		}

		public void SetMinIFBWGaussian(double arg) {
			m_MinIFBWGaussian = arg;
		}
		
		public double MinIFBWFlat {
			get { return m_MinIFBWFlat; }
		}

		public void SetMinIFBWFlat(double arg) {
			m_MinIFBWFlat = arg;
		}
		
		public double MaxIFBWGaussian {
			get { return m_MaxIFBWGaussian; }
		}

		public void SetMaxIFBWGaussian(double arg) {
			m_MaxIFBWGaussian = arg;
		}
		
		public double MaxIFBWFlat {
			get { return m_MaxIFBWFlat; }
		}

		public void SetMaxIFBWFlat(double arg) {
			m_MaxIFBWFlat = arg;
		}
		
		public double MinVbw {
			get { return m_MinVbw; }
		}

		public void SetMinVbw(double arg) {
			m_MinVbw = arg;
		}
		
		public double MaxVbw {
			get { return m_MaxVbw; }
		}

		public void SetMaxVbw(double arg) {
			m_MaxVbw = arg;
		}
		
		public double MinIFGain {
			get { return m_MinIFGain; }
		}

		public void SetMinIFGain(double arg) {
			m_MinIFGain = arg;
		}
		
		public double MaxIFGain {
			get { return m_MaxIFGain; }
		}

		public void SetMaxIFGain(double arg) {
			m_MaxIFGain = arg;
		}
		
		public double IFGainStep {
			get { return m_IFGainStep; }
		}

		public void SetIFGainStep(double arg) {
			m_IFGainStep = arg;
		}
		
		public bool AcqPlayback {
			get { return m_AcqPlayback; }
		}

		public void SetAcqPlayback(bool arg) {
			m_AcqPlayback = arg;
		}
		
		/// <summary>
		/// int values are stored as given, negative numbers included; no range is enforced.
		/// </summary>
		public int MaxIQPoints {
			get { return m_MaxIQPoints; }
		}

		public void SetMaxIQPoints(int arg) {
			m_MaxIQPoints = arg;
		}
		
		public double MaxSampleRate {
			get { return m_MaxSampleRate; }
		}

		public void SetMaxSampleRate(double arg) {
			m_MaxSampleRate = arg;
		}
		
		public bool SampleRateEnabled {
			get { return m_SampleRateEnabled; }
		}

		public void SetSampleRateEnabled(bool arg) {
			m_SampleRateEnabled = arg;
		}
		
		public int MaxCaptureSamples {
			get { return m_MaxCaptureSamples; }
		}

		public void SetMaxCaptureSamples(int arg) {
			m_MaxCaptureSamples = arg;
		}

		/// <summary>
		/// Returns the stored string array itself, or null if SetOptions has not been called.
		/// </summary>
		public String[] Options
		{
			get { return m_Options; }
		}

		public void SetOptions(String[] arg)
		{
			m_Options = arg;
		}

		public Agilent.Physics.SignalInput[] SignalInputList
		{
			get { return m_SignalInputList; }
		}

		public void SetSignalInputList(Agilent.Physics.SignalInput[] arg)
		{
			m_SignalInputList = arg;
		}

		/// <summary>
		/// The impedance is an array of doubles, so it can report more than one value; the setter
		/// keeps the caller's array rather than a copy.
		/// </summary>
		public double[] RFInputImpedance
		{
			get { return m_RFInputImpedance; }
		}

		public void SetRFInputImpedance(double[] arg)
		{
			m_RFInputImpedance = arg;
		}

		public bool RFInputCoupling {
			get { return m_RFInputCoupling; }
		}

		public void SetRFInputCoupling(bool arg) {
			m_RFInputCoupling = arg;
		}

		/// <summary>
		/// Returns the stored array of detector modes, with duplicates and order kept as the setter
		/// received them.
		/// </summary>
		public Agilent.Physics.DetectorMode[] DetectorModeList {
			get { return m_DetectorModeList; }
		}

		public void SetDetectorModeList(Agilent.Physics.DetectorMode[] arg) {
			m_DetectorModeList = arg;
		}

		public Agilent.Physics.VBWAverageType[] VBWAverageTypeList {
			get { return m_VBWAverageTypeList; }
		}

		public void SetVBWAverageTypeList(Agilent.Physics.VBWAverageType[] arg) {
			m_VBWAverageTypeList = arg;
		}

		public Agilent.Physics.TriggerSource[] TriggerSourceList {
			get { return m_TriggerSourceList; }
		}

		public void SetTriggerSourceList(Agilent.Physics.TriggerSource[] arg) {
			m_TriggerSourceList = arg;
		}


		/// <summary>
		/// The table is exposed directly, so callers can add or remove entries through this getter
		/// without calling SetTriggerProperties.
		/// </summary>
		public Hashtable TriggerProperties
		{
			get { return m_TriggerProperties; }
		}

		public void SetTriggerProperties(Hashtable arg)
		{
			m_TriggerProperties = arg;
		}

		public bool TGPresent
		{
			get { return m_TGPresent; }
		}

		public void SetTGPresent(bool arg)
		{
			m_TGPresent = arg;
		}

		/// <summary>
		/// The same shared-table rule applies: RBWNoiseBW returns the very table stored by
		/// SetRBWNoiseBW.
		/// </summary>
		public Hashtable RBWNoiseBW {
			get { return m_RBWNoiseBW; }
		}

		public void SetRBWNoiseBW(Hashtable arg) {
			m_RBWNoiseBW = arg;
		}

		public double MaxRFPreampFreq {
			get { return m_MaxRFPreampFreq; }
		}

		public void SetMaxRFPreampFreq(double arg) {
			m_MaxRFPreampFreq = arg;
		}

		public double MaxUWPreampFreq {
			get { return m_MaxUWPreampFreq; }
		}

		public void SetMaxUWPreampFreq(double arg) {
			m_MaxUWPreampFreq = arg;
		}

		public bool ElecAttenPresent {
			get { return m_ElecAttenPresent; }
		}

		public void SetElecAttenPresent(bool arg) {
			m_ElecAttenPresent = arg;
		}

		public double MaxElecAttenFreq {
			get { return m_MaxElecAttenFreq; }
		}

		public void SetMaxElecAttenFreq(double arg) {
			m_MaxElecAttenFreq = arg;
		}

		public Hashtable BBIQQuery {
			get { return m_BBIQQuery; }
		}

		public void SetBBIQQuery(Hashtable arg) {
			m_BBIQQuery = arg;
		}

		/// <summary>
		/// Returns the array given to SetDIFCapability; a null element inside it is kept as is.
		/// </summary>
		public Hashtable[] DIFCapability {
			get { return m_DIFCapability; }
		}

		public void SetDIFCapability(Hashtable[] arg) {
			m_DIFCapability = arg;
		}

		public double[] TOIData {
			get { return m_TOIData; }
		}

		public void SetTOIData(double[] arg) {
			m_TOIData = arg;
		}

		public bool LowBandSwitchBypass {
			get { return m_LowBandSwitchBypass;	}
		}

		public void SetLowBandSwitchBypass(bool arg) {
			m_LowBandSwitchBypass = arg;
		}
		
		public bool MechanicalAttenuatorBypass {
			get { return m_MechanicalAttenuatorBypass;	}
		}

		public void SetMechanicalAttenuatorBypass(bool arg) {
			m_MechanicalAttenuatorBypass = arg;
		}

		public bool InternalTGState {
			get { return m_InternalTGState;	}
		}

		public void SetInternalTGState(bool arg) {
			m_InternalTGState = arg;
		}

		public bool InternalTGRFOn {
			get { return m_InternalTGRFOn; }
		}

		public void SetInternalTGRFOn(bool arg) {
			m_InternalTGRFOn = arg;
		}

		public double MinInternalTGOutputLevel {
			get { return m_MinInternalTGOutputLevel; }
		}

		public void SetMinInternalTGOutputLevel(double arg) {
			m_MinInternalTGOutputLevel = arg;
		}

		public double MaxInternalTGOutputLevel {
			get { return m_MaxInternalTGOutputLevel; }
		}

		public void SetMaxInternalTGOutputLevel(double arg) {
			m_MaxInternalTGOutputLevel = arg;
		}

		public int MinInternalTGAtten {
			get { return m_MinInternalTGAtten; }
		}

		public void SetMinInternalTGAtten(int arg) {
			m_MinInternalTGAtten = arg;
		}

		public int MaxInternalTGAtten {
			get { return m_MaxInternalTGAtten; }
		}

		public void SetMaxInternalTGAtten(int arg) {
			m_MaxInternalTGAtten = arg;
		}

		public double MinInternalTGFreq {
			get { return m_MinInternalTGFreq; }
		}

		public void SetMinInternalTGFreq(double arg) {
			m_MinInternalTGFreq = arg;
		}

		/// <summary>
		/// Like every getter here, it returns the last value set; when a setter is called more than
		/// once, the last call wins.
		/// </summary>
		public double MaxInternalTGFreq {
			get { return m_MaxInternalTGFreq;	}
		}

		public void SetMaxInternalTGFreq(double arg) {
			m_MaxInternalTGFreq = arg;
		}

		public double MinInternalTGSweepTime {
			get { return m_MinInternalTGSweepTime; }
		}

		public void SetMinInternalTGSweepTime(double arg) {
			m_MinInternalTGSweepTime = arg;
		}

		public double MaxInternalTGSweepTime {
			get { return m_MaxInternalTGSweepTime; }
		}

		public void SetMaxInternalTGSweepTime(double arg) {
			m_MaxInternalTGSweepTime = arg;
		}

		public int MinInternalTGDACValue {
			get { return m_MinInternalTGDACValue; }
		}

		public void SetMinInternalTGDACValue(int arg) {
			m_MinInternalTGDACValue = arg;
		}

		public int MaxInternalTGDACValue {
			get { return m_MaxInternalTGDACValue; }
		}

		public void SetMaxInternalTGDACValue(int arg) {
			m_MaxInternalTGDACValue = arg;
		}

		public bool RFPreselectorHWPresent {
			get { return m_RFPreselectorHWPresent; }
		}

		public void SetRFPreselectorHWPresent(bool arg) {
			m_RFPreselectorHWPresent = arg;
		}

		/// <summary>
		/// Double values such as this one are stored exactly as passed, including NaN or infinity.
		/// </summary>
		public double TGCutOffPoint {
			get { return m_TGCutOffPoint; }
		}

		public void SetTGCutOffPoint(double arg) {
			m_TGCutOffPoint = arg;
		}

		public double LOOverSweptLimitFreq {
			get { return m_LOOverSweptLimitFreq; }
		}

		public void SetLOOverSweptLimitFreq(double arg) {
			m_LOOverSweptLimitFreq = arg;
		}

		/// <summary>
		/// Returns the Hashtable array set by SetUSBDevicesInfo, still shared with whoever set it.
		/// </summary>
		public Hashtable[] USBDevicesInfo {
			get { return m_USBDevicesInfo; }
		}

		public void SetUSBDevicesInfo(Hashtable[] arg) {
			m_USBDevicesInfo = arg;
		}

		public Hashtable FrequencyRefCapability {
			get { return m_FrequencyRefCapability; }
		}

		/// <summary>
		/// Stores the table reference directly; a later call replaces it wholesale.
		/// </summary>
		public void SetFrequencyRefCapability(Hashtable arg) {
			m_FrequencyRefCapability = arg;
		}

		/// <summary>
		/// This range is held as strings, not numbers, so any parsing is left to the reader.
		/// </summary>
		public String[] RFPreselFilterFreqRange {
			get { return m_RFPreselFilterFreqRange; }
		}

		public void SetRFPreselFilterFreqRange(String[] arg) {
			m_RFPreselFilterFreqRange = arg;
		}

	#endregion
	
	#region Constructors

		/// <summary>
		/// Calls the PhysicsResultEventArgs constructor first and then aims every versioned
		/// interface field at this object. As a result, any of the nine properties, and any cast
		/// between those interfaces, yields the same instance.
		/// </summary>
		public CompleteEventArgs()
			: base()
		{
			// Because these fields point back at this object, serialization keeps them as
			// self-references rather than producing nine separate copies.
			m_CompleteEventArgs01 = this;
			m_CompleteEventArgs2 = this;
			m_CompleteEventArgs3 = this;
			m_CompleteEventArgs4 = this;
			m_CompleteEventArgs5 = this;
			m_CompleteEventArgs6 = this;
			m_CompleteEventArgs7 = this;
			m_CompleteEventArgs8 = this;
			m_CompleteEventArgs9 = this;
		}

	#endregion
	}
}
