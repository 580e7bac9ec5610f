/*
 * Describes one wanted digital IF capability set and tests containers against it. Both
 * constructors call Build, which fixes the three fields that Matches compares.
 */
using System;

public class DifCapabilitiesSpecifier
{
	private Agilent.Physics.IFTypes m_IfType;
	private System.Type m_ContainerType;
	private bool m_ExtendIfFlatness;
	
	public DifCapabilitiesSpecifier( Agilent.Physics.IFTypes type )
	{
		Build(type, false);
	}

	public DifCapabilitiesSpecifier( Agilent.Physics.IFTypes type, bool extendIfFlatness )
	{
		Build(type, extendIfFlatness);
	}
	
    public bool Matches( DifCapabilitiesContainer dif )
    {
        // The IF type is compared by enum name. An instance of a subclass of
        // DifCapabilitiesContainer never matches, because the runtime type must be exactly that
        // class.
        if ((dif.IFType == m_IfType.ToString()) &&
            (dif.GetType() == m_ContainerType) &&
            (dif.ExtendIfFlatness == m_ExtendIfFlatness))
        {
            return true;
        }
        return false;
    }

    private void Build(Agilent.Physics.IFTypes type, bool extendIfFlatness)
    {
        // AutoIF is stored as NarrowBandIF, so such a specifier matches only containers whose
        // IFType is "NarrowBandIF".
        if (type == Agilent.Physics.IFTypes.AutoIF)
        {
            type = Agilent.Physics.IFTypes.NarrowBandIF;
        }
        m_IfType = type;
        m_ContainerType = typeof(DifCapabilitiesContainer);
        m_ExtendIfFlatness = extendIfFlatness;
    }

}
