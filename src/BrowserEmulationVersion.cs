/*
 * Browser emulation levels as integer codes; Default is zero and each other member has its own
 * distinct value.
 */
namespace lorreBex;

public enum BrowserEmulationVersion
{
	Default,
	Version7 = 7000,
	Version8 = 8000,
	Version8Standards = 8888,
	Version9 = 9000,
	Version9Standards = 9999,
	Version10 = 10000,
	Version10Standards = 10001,
	Version11 = 11000,
	Version11Edge = 11001,
}
