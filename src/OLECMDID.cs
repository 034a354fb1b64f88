/*
 * OLE command identifiers; only the numeric values matter, so the members are not kept in numeric
 * order.
 */
namespace lorreBex;

public enum OLECMDID
{
	OLECMDID_PAGESETUP = 8,
	OLECMDID_PRINT = 6,
	OLECMDID_PRINTPREVIEW = 7,
	OLECMDID_PROPERTIES = 10,
	OLECMDID_SAVEAS = 4
}
