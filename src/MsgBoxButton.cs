/*
 * Button choices for a message box style value; ANDing the style with MASK isolates them, so 0x24
 * yields 4, MB_YESNO.
 */
namespace lorreBex;

public enum MsgBoxButton
{
	MASK = 0xF,
	MB_OK = 0x0,
	MB_OKCANCEL = 0x1,
	MB_ABORTRETRYIGNORE = 0x2,
	MB_YESNOCANCEL = 0x3,
	MB_YESNO = 0x4,
	MB_RETRYCANCEL = 0x5
}
