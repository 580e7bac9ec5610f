/*
 * Holds no capability data of its own: its only field points back at the object, equality treats
 * every instance as equal, and cloning makes a shallow copy.
 */
using System;
using System.Text;

namespace Agilent.SAPhysics.HWCapability
{
	/// <summary>
	/// Summary description for HW Capability Parameters.
	/// </summary>
	[Serializable]
	public class HWCapabilityParameters : Agilent.Physics.IHWCapabilityParams
	{
		#region Local Members
			protected Agilent.Physics.IHWCapabilityParams m_HWCapabilityParams;
		#endregion

		#region Constructors

			public HWCapabilityParameters()
			{
				m_HWCapabilityParams = this;
			}

		#endregion

		#region Public Properties

			public Agilent.Physics.IHWCapabilityParams HWCapabilityParams
			{
				get { return this.m_HWCapabilityParams; }
			}

			#region Equality Support
				public static bool operator == (HWCapabilityParameters obj1,
					HWCapabilityParameters obj2)
				{
					return Equals( obj1,  obj2 );
				}

				public static bool operator != (HWCapabilityParameters obj1,
					HWCapabilityParameters obj2)
				{
					return !( obj1 == obj2 );
				}

				/// <summary>
				/// Hides object.Equals(object, object), so operator == lands here; null equals only
				/// null, and two instances of this class compare equal through the instance Equals.
				/// </summary>
				public static bool Equals(object o, object o2)
				{
					if(o == null) { return o2 == null; }
					if (o is HWCapabilityParameters && o2 is HWCapabilityParameters)
						return ((HWCapabilityParameters )o).Equals((HWCapabilityParameters)o2);					
					return o.Equals(o2);
				}

				/// <summary>
				/// Returns true for any non-null HWCapabilityParameters, since no field is
				/// compared; GetHashCode returns 0, which is consistent with that.
				/// </summary>
				public override bool Equals(object obj)
				{
					if (obj == null)
						return(false);
					if (! (obj is HWCapabilityParameters) )
						return(false);

					return true;
				}

				public override int GetHashCode()
				{
					return 0;
				}

			#endregion

			public void ParsePropertyFromString(string name, string val)
			{
						
			}
			public override string ToString()
			{
				StringBuilder str = new StringBuilder();
			
			
				return str.ToString();
			}

			/// <summary>
			/// MemberwiseClone copies fields as they are, so the clone's HWCapabilityParams still
			/// points at the original object, not at the clone.
			/// </summary>
			public object Clone()
			{
				return MemberwiseClone() as HWCapabilityParameters;
			}

		#endregion
	}

	
}
