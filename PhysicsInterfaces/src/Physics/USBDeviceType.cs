/*
 * Three device kinds; ExternalMixer is 0 and the default.
 */
namespace Agilent.Physics
{
	public enum USBDeviceType
	{
		ExternalMixer,
		ExternalSwitchBox,
		ExternalUsbPreamp
	}
}
