namespace Agilent.Physics
{
    /// <summary>
    /// Interface for object to contain the AgilentAC version number. The version number
    /// is typically of the format:
    ///
    /// Major.Minor.Build.Revision
    /// </summary>
    public interface IVersion
    {
        // ----------------------------------------  
        // Properties
        // ----------------------------------------  

        // Major component of a version number.
        int Major
        {
            // Four parts are compared in the order Major, Minor, Build, Revision.
            get;
        }
        // Minor component of a version number.
        int Minor
        {
            get;
        }
        // Build component of a version number.
        int Build
        {
            get;
        }
        // Revision component of a version number.
        int Revision
        {
            get;
        }
    };
}
