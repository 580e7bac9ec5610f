using Sellania.UncLib.LinProp.Misc;

namespace Sellania.UncLib.LinProp.Misc
{
    /// <summary>
    /// Global settings affecting LinProp
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// Counts chain-rule calls across the whole process; nothing here resets it.
        /// </summary>
        static int _chainrulecounter = 0;
        /// <summary>
        /// Read on every chain-rule call. Changing it affects only dependency arrays built
        /// afterwards.
        /// </summary>
        static bool _removezeroelementsfromjacobi = true;

        /// <summary>
        /// The number of chain rule evaluations
        /// </summary>
        /// <remarks>
        /// This value gives a very good indication
        /// of how "fast" LinProp is running
        /// </remarks>
        public static int ChainRuleCounter { get { return _chainrulecounter; } }

        internal static void IncChainRuleCounter()
        {
            _chainrulecounter++;
        }
        /// <summary>
        /// Enables and disables removing of zero elements from facobi
        /// </summary>
        /// <remarks>
        /// Removing zero elements from jacobi itself can save some
        /// computational effort.
        ///
        /// Unfortunately this often leads to partial jacobi vectors
        /// while usually one has the same jacobi components for all
        /// (vector) values, which allows compact encoding.
        ///
        /// Disable this feature (value=false) can increase speed, if
        /// your algorithm is matrix based.
        /// </remarks>
        public static bool RemoveZeroElementsFromJacobi
        {
            get { return _removezeroelementsfromjacobi; }
            set { _removezeroelementsfromjacobi = value; }
        }
    }
}
