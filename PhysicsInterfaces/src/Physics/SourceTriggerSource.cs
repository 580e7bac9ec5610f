/*
 * Bus is 0 and the default; Ext1 is 1 and Ext2 is 2.
 */
namespace Agilent.Physics
{
	public enum SourceTriggerSource
	{
		Bus,
		Ext1,
		Ext2
	}
}
