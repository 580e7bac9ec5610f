namespace Agilent.SA.SynedorDsp
{
    // The codes DspVector passes to the native dsp library as int; stubs/dsp/dsp.h holds the same values.

    // Inplace_FFT, Inplace_DFT
    public enum DirectionType
    {
        Forward = 0,
        Inverse = 1
    }

    // Window shapes (the parametrised shapes have their own Inplace_Window* methods)
    public enum WindowType
    {
        Uniform = 0,
        Hann = 1,
        FlatTop = 2,
        Gaussian = 3
    }

    // Window scaling: None leaves the shape with peak 1, Amplitude scales it to mean 1 (a tone keeps its
    // amplitude), Power scales it to mean square 1 (noise keeps its power)
    public enum WindowCorrType
    {
        None = 0,
        Amplitude = 1,
        Power = 2
    }

    // Misc_WindowMetric: mean of the window, mean of its square, equivalent noise bandwidth in bins
    public enum WindowMetricType
    {
        CoherentGain = 0,
        PowerGain = 1,
        Enbw = 2
    }

    // Create_Fir: cutoff f0; for the band shapes f0 is the centre and extra the width
    public enum FirFilterType
    {
        LowPass = 0,
        HighPass = 1,
        BandPass = 2,
        BandStop = 3
    }

    // Create_Fir2: fixed filters whose only parameter is the length
    public enum Fir2FilterType
    {
        HalfBand = 0,
        Hilbert = 1
    }

    // Resampling filter kernels (Create_Resample, DigFilter_Resample2)
    public enum ResampleType
    {
        Linear = 0,
        Cubic = 1,
        Sinc = 2
    }

    // How a tabulated resampling filter is read between its entries
    public enum ResampleLookupType
    {
        TableNearest = 0,
        TableLinear = 1
    }

    // DspResampleCoef.Setup: the kernel of the resampling stage (same codes as ResampleType)
    public enum ResamplingType
    {
        Linear = 0,
        Cubic = 1,
        Sinc = 2
    }

    // Inplace_ZeroPad2, Inplace_UnZeroPad: zeros added at (removed from) the end, or around the centre
    public enum ZeroPadType
    {
        End = 0,
        Center = 1
    }

    // Binary_CubicSpline2D end conditions: the end value gives the second derivative (0 = natural
    // spline) or the first derivative (clamped)
    public enum CubicSplineType
    {
        Natural = 0,
        Clamped = 1
    }

    // Create_Random: uniform in [0, 1), or normal with mean 0 and deviation 1
    public enum RandType
    {
        Uniform = 0,
        Gaussian = 1
    }

    // Stat_Peak: the highest point, or the nearest local maximum right or left of loc
    public enum PeakType
    {
        Highest = 0,
        NextRight = 1,
        NextLeft = 2
    }

    // Misc_Interpolate
    public enum InterpType
    {
        Linear = 0,
        CubicSpline = 1
    }

    // DigFilter_HwFilter: decimate by 2 through a half-band low pass, or through a 3-stage CIC
    public enum HwFilterType
    {
        HalfBand = 0,
        Cic = 1
    }

    // Inplace_Edge: crossings of the level
    public enum EdgeType
    {
        Rising = 0,
        Falling = 1,
        Both = 2
    }

    // HighLevel_FFT result: complex spectrum, magnitude or power
    public enum DftControlType
    {
        Complex = 0,
        Magnitude = 1,
        Power = 2
    }

    // Inplace_DCT: DCT-II and its inverse
    public enum DctType
    {
        Forward = 0,
        Inverse = 1
    }

    // HighLevel_Average: running mean, exponential (weight), max hold, min hold
    public enum AverageType
    {
        Linear = 0,
        Exponential = 1,
        MaxHold = 2,
        MinHold = 3
    }

    // Inplace_AddCosine: adds amp*cos(2 pi freq t + phase), or the complex exponential with that real part
    public enum AddCosType
    {
        Cosine = 0,
        Exponential = 1
    }
}
