/*
 * Default-button bits for a message box style; MASK 0xF00 isolates them, and zero means the first
 * button.
 */
namespace lorreBex;

public enum MsgBoxDefButton
{
	MASK = 0xF00,
	MB_DEFBUTTON1 = 0x0,
	MB_DEFBUTTON2 = 0x100,
	MB_DEFBUTTON3 = 0x200
}
