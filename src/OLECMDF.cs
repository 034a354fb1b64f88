namespace lorreBex;

/// <summary>
/// OLE command status values, each a single distinct bit, so several states can be combined with
/// OR.
/// </summary>
public enum OLECMDF
{
	OLECMDF_DEFHIDEONCTXTMENU = 0x20,
	OLECMDF_ENABLED = 0x2,
	OLECMDF_INVISIBLE = 0x10,
	OLECMDF_LATCHED = 0x4,
	OLECMDF_NINCHED = 0x8,
	OLECMDF_SUPPORTED = 0x1
}
