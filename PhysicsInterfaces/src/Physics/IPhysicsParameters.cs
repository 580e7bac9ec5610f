/*
 * A cloneable contract holding two identifiers for each parameter set.
 */
using System;

namespace Agilent.Physics
{
    public interface IPhysicsParameters : System.ICloneable
    {
        Guid Guid { get; set; }
        Guid RequestID { get; set; }
    };
}
