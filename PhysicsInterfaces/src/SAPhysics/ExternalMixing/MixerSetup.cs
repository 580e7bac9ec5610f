namespace Agilent.SAPhysics.ExternalMixing
{
    /// <summary>
    /// Physics layer setup class for Secondary Input Direct input
    /// of external mixing data
    /// </summary>
    public class MixerSetup
    {
        /// <summary>
        /// Blank constructor
        /// </summary>
        public MixerSetup()
        {}
    }
}
