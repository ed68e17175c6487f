/*
 * Lists six named view choices, stored as byte values zero through five.
 */
namespace InSimClient
{
	public enum ViewEnum : byte
	{
		Follow=0,
		Heli=1,
		Cam=2,
		Driver=3,
		Custom=4,
		Another=5
	}
}
