namespace lorreBex;

/// <summary>
/// Icon bits for a message box style, isolated by MASK 0xF0.
/// </summary>
public enum MsgBoxIcon
{
	MASK = 0xF0,
	MB_ICONNONE = 0x0,
	MB_ICONHAND = 0x10,
	/// <summary>
	/// Several names share one value, so 0x10 stands for hand, stop and error alike.
	/// </summary>
	MB_ICONSTOP = 0x10,
	MB_ICONERROR = 0x10,
	MB_ICONQUESTION = 0x20,
	MB_ICONEXCLAMATION = 0x30,
	MB_ICONWARNING = 0x30,
	MB_ICONASTERISK = 0x40,
	MB_ICONINFORMATION = 0x40,
	MB_USERICON = 0x80
}
