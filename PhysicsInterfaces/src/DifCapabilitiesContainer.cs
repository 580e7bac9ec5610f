/*
 * Holds a DIF object's capabilities as entries of one Hashtable, keyed by fixed strings, behind
 * typed properties. Every property setter stores through SetValue, and every getter reads through
 * a typed Get...Value helper. That helper returns 0, false, an empty string or null when the key
 * is absent or holds a value of another type. The constructor creates the table first and then
 * writes defaults through the setters, so capabilities it does not set read back as those
 * fallbacks. MaxCaptureSamples and IFGainMultiplier each touch a second key, and Copy replaces the
 * whole table with a clone of another container's.
 */
using System;
using System.Collections;

//! Class used to define capabilities of a given DIF object.
/*!
    The only way to modify a DIF object capabilities is to use this
    container class. When the DIF object is created, this class is
    built into that code in the constructor. 

    The DifCapabilities class can query the DIF interface (through
    the IPhysicsCapabilities interface get PhysicsCapabilities property)
    to retrieve the capabilities of the DIF object.
*/
public class DifCapabilitiesContainer
{
    /// <summary>
    /// Capabilities are store in the hashtable. This method allows direct access
    /// to the hashtable, but it should be used through methods like SetValue and GetValue
    /// to keep the Capabilities class generic
    /// </summary>
    protected Hashtable m_HashTable;
    /// <summary>
    /// Returns the live table, not a copy, so entries written here skip the typed setters. A value
    /// of the wrong boxed type then makes the matching getter fall back: a long stored under
    /// "MaxIQPoints" reads back as 0, because unboxing it to int throws and GetIntValue catches
    /// that.
    /// </summary>
    public Hashtable hashTable
    {
        get { return m_HashTable; }
    }

    //! Class constructor.
    /*!
        This constructor defines every capabilities of the DIF interface.
        For example it defines the DIF interface name.
    */
    public DifCapabilitiesContainer()
    {
        //init strings
        string[] SUPPORTED_ACQ_REQS = new string[]{"SweptBuckets", "IQPairs"};
        // These arrays are stored by reference, and the getters hand back that same reference, so
        // changing an element of an array read from a property changes the stored capability.
        string[] SUPPORTED_IF_FILT_SHAPES = new string[]{"None"};
        string[] SUPPORTED_CHANNEL_FILT_SHAPES = new string[]{"None"};
        string[] SUPPORTED_ACCUMULATOR_MODES = new string[]{"Off"};
        string[] SUPPORTED_CAPTURE_BIT_PACKING = new string[]{"None"};
        
        // The table must exist before the setters below run, because each one goes through
        // SetValue, which reads hashTable; assigning a default before this line would throw a
        // NullReferenceException.
        m_HashTable = new Hashtable();

        // Define DIF specific capabilities in this constructor
        Name = "unknown";
        // Keys this constructor does not assign, such as MaxSampleRate, MinCenterFrequency, the IF
        // gain keys, IFType, IFFreqList, MaxIFBw and MaxStoredSlices, stay absent and read back as
        // 0, an empty string or null until something sets them.
        MaxIQPoints = 1000;
        MinIQPoints = 2;
        MaxCapturePlaybackSamples = 5000000;
        SampleRateEnabled = false;
        SupportedAcquisitionRequests = SUPPORTED_ACQ_REQS;
        CapturePlaybackSupported = false;
        // This goes through the ulong setter, so both the "MaxCaptureSamples" and
        // "MaxCaptureSamples64" keys receive 1000.
        MaxCaptureSamples = 1000;
        MinCaptureSamples = 1;
        IFWideMax = false;
        SupportedFilterShapes = SUPPORTED_IF_FILT_SHAPES;
        SupportedChannelFilterShapes = SUPPORTED_CHANNEL_FILT_SHAPES;
        HardwareCorrectionsSupported = false;
        DigitalIQOutputBus = "None";
        OverSampleRatio = 1.0;
        ADCDitherHighAvailable = false;
        SupportedCaptureBitPacking = SUPPORTED_CAPTURE_BIT_PACKING;
        IFFreq = 322.5e6;
        FastCaptureSize = 2048;
        SupportedAccumulatorModes = SUPPORTED_ACCUMULATOR_MODES;
        MaxPwrAccSamples = 0;
        ExtAmpCorSupportedInHw = false;
        ExtendIfFlatness = false;
        SyncSupported = false;
        HardwareDBFS = false;
        // The int literal 0 becomes a double through the property type, so a boxed double is
        // stored and GetDoubleValue can unbox it; the same holds for MaxSyncTriggerTimeInSamples
        // below.
        MaxTriggerInterpTimeInSec = 0;
        MaxSyncTriggerTimeInSamples = 0;
        HardbopControlEnabled = false;
        UseMaxCaptureForPreTriggerLimit = false;
        SyncPXIeSupported = false;
        HwAccListIQConfigSupported = false;
    }

    public string Name {
        get {
            return GetStringValue ("Name");
        }
        set {
            SetValue ("Name", value);
        }
    }

    public int MaxIQPoints {
        get {
            return GetIntValue ("MaxIQPoints");
        }
        set {
            SetValue ("MaxIQPoints", value);
        }
    }

    public int MinIQPoints {
        get {
            return GetIntValue ("MinIQPoints");
        }
        set {
            SetValue ("MinIQPoints", value);
        }
    }

    public int MaxCapturePlaybackSamples {
        get {
            return GetIntValue ("MaxCapturePlaybackSamples");
        }
        set {
            SetValue ("MaxCapturePlaybackSamples", value);
        }
    }

    public double MaxSampleRate {
        get { 
            return GetDoubleValue("MaxSampleRate");
        }
        set {
            SetValue("MaxSampleRate", value);
        }
    }

    public double MinSampleRate {
        get {
            return GetDoubleValue("MinSampleRate");
        }
        set {
            SetValue("MinSampleRate", value);
        }
    }

    public bool SampleRateEnabled {
        get {
            return GetBoolValue("SampleRateEnabled");
        }
        set {
            SetValue("SampleRateEnabled", value);
        }
    }

    public double MinCenterFrequency {
        get {
            return GetDoubleValue("MinCenterFrequency");
        }
        set {
            SetValue("MinCenterFrequency", value);
        }
    }

    public double MaxCenterFrequency {
        get {
            return GetDoubleValue("MaxCenterFrequency");
        }
        set {
            SetValue("MaxCenterFrequency", value);
        }
    }

    public double MinIFGain {
        get {
            return GetDoubleValue("MinIFGain");
        }
        set {
            SetValue("MinIFGain", value);
        }
    }

    public double MaxIFGain {
        get {
            return GetDoubleValue("MaxIFGain");
        }
        set {
            SetValue("MaxIFGain", value);
        }
    }

    public double IFGainStep {
        get {
            return GetDoubleValue("IFGainStep");
        }
        set {
            SetValue("IFGainStep", value);
        }
    }

    public double IFGainMultiplier
    {
        get
        {
            return GetDoubleValue("IFGainMultiplier");
        }
        set
        {
            // Setting the multiplier deletes any stored step, so IFGainStep then reads 0. Setting
            // IFGainStep afterwards does not remove the multiplier, so which of the two keys exist
            // depends on the order of the assignments.
            if (hashTable.Contains("IFGainStep"))
            {
                hashTable.Remove("IFGainStep");
            }
            SetValue("IFGainMultiplier", value);
        }
    }

    public string[] SupportedAcquisitionRequests {
        get {
            return GetStringArrayValue("SupportedAcquisitionRequests");
        }
        set {
            SetValue("SupportedAcquisitionRequests", value);
        }
    }

    public ulong MaxCaptureSamples {
        get {
            // Reads only the 64-bit key; the int copy under "MaxCaptureSamples" is written by the
            // setter but not read anywhere in this class.
            return GetUInt64Value("MaxCaptureSamples64");
        }
        set {
            // The int key holds the value clamped to Int32.MaxValue, while the 64-bit key holds it
            // unchanged. Setting 3000000000 stores 2147483647 under "MaxCaptureSamples" and
            // 3000000000 under "MaxCaptureSamples64"; setting 1000 stores 1000 under both.
            int maxIntValue = (int)value;
            if( value > Int32.MaxValue )
                maxIntValue = Int32.MaxValue;                
            SetValue("MaxCaptureSamples", maxIntValue );
            SetValue("MaxCaptureSamples64", value );
        }
    }

    public int MinCaptureSamples
    {
        get
        {
            return GetIntValue("MinCaptureSamples");
        }
        set
        {
            SetValue("MinCaptureSamples", value);
        }
    }

    public bool CapturePlaybackSupported 
    {
        get {
            return GetBoolValue("CapturePlaybackSupported");
        }
        set {
            SetValue("CapturePlaybackSupported", value);
        }
    }

    public string IFType {
        get {
            return GetStringValue("IFType");
        }
        set {
            SetValue("IFType", value);
        }
    }

    public double IFFreq {
        get {
            return GetDoubleValue("IFFreq");
        }
        set {
            SetValue("IFFreq", value);
        }
    }

    public double[] IFFreqList {
        get {
            return GetDoubleArrayValue("IFFreqList");
        }
        set {
            SetValue("IFFreqList", value);
        }
    }

    public bool IFWideMax {
        get {
            return GetBoolValue("IFWideMax");
        }
        set {
            SetValue("IFWideMax", value);
        }
    }


    public double MaxIFBw {
        get {
            return GetDoubleValue("MaxIFBw");
        }	
        set {
            SetValue("MaxIFBw", value);
        }
    }

    public bool ExtendIfFlatness
    {
        get
        {
            return GetBoolValue("ExtendIfFlatness");
        }
        set
        {
            SetValue("ExtendIfFlatness", value);
        }
    }

    public string[] SupportedFilterShapes {
        get {
            return GetStringArrayValue("SupportedFilterShapes");
        }
        set {
            SetValue("SupportedFilterShapes", value);
        }
    }

    public string[] SupportedChannelFilterShapes {
        get {
            return GetStringArrayValue("SupportedChannelFilterShapes");
        }
        set {
            SetValue("SupportedChannelFilterShapes", value);
        }
    }

    public bool HardwareCorrectionsSupported {
        get {
            return GetBoolValue("HardwareCorrectionsSupported");
        }
        set {
            SetValue("HardwareCorrectionsSupported", value);
        }
    }

    public string DigitalIQOutputBus {
        get {
            return GetStringValue("DigitalIQOutputBus");
        }
        set {
            SetValue("DigitalIQOutputBus", value);
        }
    }

    public double OverSampleRatio {
        get {
            return GetDoubleValue("OverSampleRatio");
        }
        set {
            SetValue("OverSampleRatio", value);
        }
    }

    public bool ADCDitherHighAvailable {
        get {
            return GetBoolValue("ADCDitherHighAvailable");
        }
        set {
            SetValue("ADCDitherHighAvailable", value);
        }
    }

    public int FastCaptureSize {
        get {
            return GetIntValue("FastCaptureSize");
        }
        set {
            SetValue("FastCaptureSize", value);
        }
    }

    public string[] SupportedAccumulatorModes {
        get {
            return GetStringArrayValue("SupportedAccumulatorModes");
        }
        set {
            SetValue("SupportedAccumulatorModes", value);
        }
    }

    public double MaxRamAccumulatorRate {
        get {
            return GetDoubleValue("MaxRamAccumulatorRate");
        }
        set {
            SetValue("MaxRamAccumulatorRate", value);
        }
    }

    public string[] SupportedCaptureBitPacking {
        get {
            return GetStringArrayValue("SupportedCaptureBitPacking");
        }
        set {
            SetValue("SupportedCaptureBitPacking", value);
        }
    }

    public int MaxPwrAccSamples
    {
        get
        {
            return GetIntValue("MaxPwrAccSamples");
        }
        set
        {
            SetValue("MaxPwrAccSamples", value);
        }
    }

    public bool ExtAmpCorSupportedInHw
    {
        get
        {
            return GetBoolValue("ExtAmpCorSupportedInHw");
        }
        set
        {
            SetValue("ExtAmpCorSupportedInHw", value);
        }
    }

    public bool SyncSupported
    {
        get
        {
            return GetBoolValue("SyncSupported");
        }
        set
        {
            SetValue("SyncSupported", value);
        }
    }

    public double MaxTriggerInterpTimeInSec
    {
        get
        {
            return GetDoubleValue("MaxTriggerInterpTimeInSec");
        }
        set
        {
            SetValue("MaxTriggerInterpTimeInSec", value);
        }
    }

    public double MaxSyncTriggerTimeInSamples
    {
        get
        {
            return GetDoubleValue("MaxSyncTriggerTimeInSamples");
        }
        set
        {
            SetValue("MaxSyncTriggerTimeInSamples", value);
        }
    }

    public bool HardwareDBFS
    {
        get
        {
            return GetBoolValue("HardwareDBFS");
        }
        set
        {
            SetValue("HardwareDBFS", value);
        }
    }

    public double MaxRealTimeIFBw
    {
        get
        {
            return GetDoubleValue("MaxRealTimeIFBw");
        }
        set
        {
            SetValue("MaxRealTimeIFBw", value);
        }
    }

    public ulong MaxStoredSlices
    {
        get
        {
            return GetUInt64Value("MaxStoredSlices");
        }
        set
        {
            SetValue("MaxStoredSlices", value);
        }
    }

    public double MinRealTimeAmplitudeScale
    {
        get
        {
            return GetDoubleValue("MinRealTimeAmplitudeScale");
        }
        set
        {
            SetValue("MinRealTimeAmplitudeScale", value);
        }
    }

    public double MaxRTSARBW
    {
        get
        {
            return GetDoubleValue("MaxRTSARBW");
        }
        set
        {
            SetValue("MaxRTSARBW", value);
        }
    }

    public ArrayList MinRTSAAcquisitionTimes
    {
        get
        {
            return GetArrayListValue("MinRTSAAcquisitionTimes");
        }
        set
        {
            SetValue("MinRTSAAcquisitionTimes", value);
        }
    }

    public bool HardbopControlEnabled
    {
        get
        {
            return GetBoolValue("HardbopControlEnabled");
        }
        set
        {
            SetValue("HardbopControlEnabled", value);
        }
    }

    public bool UseMaxCaptureForPreTriggerLimit
    {
        get
        {
            return GetBoolValue("UseMaxCaptureForPreTriggerLimit");
        }
        set
        {
            SetValue("UseMaxCaptureForPreTriggerLimit", value);
        }
    }

    public bool SyncPXIeSupported
    {
        get
        {
            return GetBoolValue("SyncPXIeSupported");
        }
        set
        {
            SetValue("SyncPXIeSupported", value);
        }
    }

    public bool HwAccListIQConfigSupported
    {
        get
        {
            return GetBoolValue("HwAccListIQConfigSupported");
        }
        set
        {
            SetValue("HwAccListIQConfigSupported", value);
        }
    }
    public void Copy(DifCapabilitiesContainer copyFrom)
    {
        // Hashtable.Clone is shallow, so stored arrays and ArrayList values are shared with
        // copyFrom, and changing their elements affects both. Keys this container had that
        // copyFrom lacks are dropped, because the table is replaced rather than merged.
        m_HashTable = copyFrom.hashTable.Clone() as Hashtable;
    }

    public void SetRequiredVersion(string version)
    {
        
    }

    /// <summary>
    /// Inserts or overwrites, so repeated sets of one key keep a single entry. The stored type is
    /// whatever the caller boxes, and the typed getters rely on it matching their cast exactly.
    /// </summary>
    protected void SetValue(string key, object newValue)
    {
        if (hashTable.ContainsKey(key))
        {
            hashTable[key] = newValue;
        } else
        {
            hashTable.Add(key, newValue);
        }
    }

    protected string GetStringValue(string key)
    {
        string retVal = null;
        // An absent key yields an empty string, while a present key whose value is not a string
        // yields null, since the as operator returns null instead of throwing. Readers of Name,
        // IFType or DigitalIQOutputBus can therefore see either.
        if (hashTable.Contains(key))
        {
            try
            {
                retVal = hashTable[key] as string;
            }
            catch 
            {
                retVal = "";
            }
        }
        else
        {
            retVal = "";
        }
        return retVal;
    }

    protected int GetIntValue(string key)
    {
        int retVal = 0;
        if (hashTable.Contains(key))
        {
            try
            {
                // Unboxing needs the exact boxed type. A stored long, short or double throws
                // InvalidCastException here, and a stored null throws NullReferenceException; the
                // catch turns both into 0.
                retVal = (int)hashTable[key];
            }
            catch 
            {
                retVal = 0;
            }
        }
        else
        {
            retVal = 0;
        }
        return retVal;
    }

    protected UInt64 GetUInt64Value(string key)
    {
        ulong retVal = 0;
        if (hashTable.Contains(key))
        {
            try
            {
                // Same exact-type rule as GetIntValue: a boxed int stored directly under
                // "MaxStoredSlices" or "MaxCaptureSamples64" reads back as 0.
                retVal = (ulong)hashTable[key];
            }
            catch 
            {
                retVal = 0;
            }
        }
        else
        {
            retVal = 0;
        }
        return retVal;
    }

    protected double GetDoubleValue(string key)
    {
        double retVal = 0;
        if (hashTable.Contains(key))
        {
            try
            {
                // A boxed int or float fails this unbox and reads as 0, so double capabilities
                // must be stored as double; the property setters ensure that through their
                // parameter type.
                retVal = (double)hashTable[key];
            }
            catch 
            {
                retVal = 0;
            }
        }
        else
        {
            retVal = 0;
        }
        return retVal;
    }

    protected bool GetBoolValue(string key)
    {
        bool retVal = false;
        if (hashTable.Contains(key))
        {
            try
            {	
                // An absent key, a null value or a non-bool value all read as false, so a missing
                // flag cannot be told apart from one set to false.
                retVal = (bool)hashTable[key];
            }
            catch 
            {
                retVal = false;
            }
        }
        else
        {
            retVal = false;
        }
        return retVal;
    }

    protected string[] GetStringArrayValue(string key)
    {
        string[] retVal = null;
        if (hashTable.Contains(key))
        {
            try
            {
                // Absent and wrong-typed values both give null. The constructor seeds all five
                // string-array keys, so those properties are non-null unless replaced through a
                // setter, the table or Copy.
                retVal = hashTable[key] as string[];
            }
            catch {	
                retVal = null;
            }
        }
        else
        {
            retVal = null;
        }
        return retVal;
    }

    protected double[] GetDoubleArrayValue(string key)
    {
        double[] retVal = null;
        if (hashTable.Contains(key))
        {
            try
            {
                // IFFreqList is not seeded by the constructor, so its getter returns null until a
                // double[] is set.
                retVal = hashTable[key] as double[];
            }
            catch
            {
                retVal = null;
            }
        }
        else
        {
            retVal = null;
        }
        return retVal;
    }

    protected ArrayList GetArrayListValue(string key)
    {
        ArrayList retVal = null;
        if (hashTable.Contains(key))
        {
            try
            {
                // MinRTSAAcquisitionTimes likewise starts absent and reads null. Once set, the
                // returned ArrayList is the stored instance, so adding to it changes the
                // capability in place.
                retVal = hashTable[key] as ArrayList;
            }
            catch
            {
                retVal = null;
            }
        }
        else
        {
            retVal = null;
        }
        return retVal;
    }
}
