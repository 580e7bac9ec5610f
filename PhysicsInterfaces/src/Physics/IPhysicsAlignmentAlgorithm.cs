namespace Agilent.Physics
{
    /// <summary>
    /// Priority order: IsAlignAllNow first, then IsPowerUpAlign with IsScheduledAlignment, then the
    /// alignment type and enable checks.
    /// </summary>
    public interface IPhysicsAlignmentAlgorithm
    {
        //============================================
        // Properties
        //============================================

        // Returns the algorithm's associated alignment group name.
        string AlignmentGroup();

        // Returns the algorithm's alignment name.
        string AlignmentName();

        // Method: IsAlignAllNow
        // If AlignAllNow is set in capabilities, the algorithm is required 
        // on all current supported Alignment mode's as well as any scheduled
        // alignments. This method always takes top priority and the GetAlignmentType()
        // and GetSelfAlignmentEnable() methods are bypassed.
        bool IsAlignAllNow();

        // Method: IsPowerUpAlign
        // If PowerUpAlign is set in capabilities, the algorithm will always be
        // required as scheduled alignment if the instrument lose power.
        // This method is used together with IsAlignAllNow and IsScheduledAlignment to
        // determine if specials has to do the alignmbent
        bool IsPowerUpAlign();

        // Method: IsScheduledAlignment
        // Motivated by the scheduled alignment feature. The scheduled alignment
        // method always takes the second highest priority and is bypassed only if
        // the IsAllAlignAlgos() and IsPowerUpAlign() method returns true. 
        // The remaining GetAlignmentType() and GetSelfAlignmentEnable() methods are 
        // bypassed if true.
        bool IsScheduledAlignment();

        // This method is used to determine if an algorithm is required given
        // a timestamp containing time and temperature stamps.
        bool AlignmentRequired(ITimeTemperatureStamp stamp);

        // Method: CoupledAlignments
        // This property returns a comma delimited list of alignment members
        // if it's coupled with one or many other alignment members.
        string CoupledAlignments();

    };

}
