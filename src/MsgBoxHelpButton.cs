/*
 * Help-button flag for a message box style; MASK equals the single MB_HELP bit.
 */
namespace lorreBex;

public enum MsgBoxHelpButton
{
	MASK = 0x4000,
	MB_HELP = 0x4000
}
