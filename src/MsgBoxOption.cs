/*
 * Extra message box options, all inside MASK 0x3F0000, which does not overlap the button, icon,
 * default-button or help masks.
 */
namespace lorreBex;

public enum MsgBoxOption
{
	MASK = 0x3F0000,
	MB_DEFAULT_DESKTOP_ONLY = 0x20000,
	MB_RIGHT = 0x80000,
	MB_RTLREADING = 0x100000,
	MB_SERVICE_NOTIFICATION1 = 0x200000,
	MB_SERVICE_NOTIFICATION2 = 0x40000
}
