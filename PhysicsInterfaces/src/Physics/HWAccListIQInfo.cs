namespace Agilent.Physics
{
	/// <summary>
	/// Summary description for HWAccListIQInfo.
	/// </summary>
	public class HWAccListIQInfo
	{
		/// <summary>
		/// Has no state; construction does nothing.
		/// </summary>
		public HWAccListIQInfo()
		{
		}
	}
}
