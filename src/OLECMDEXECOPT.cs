/*
 * Execution options for an OLE command, numbered from zero in declared order.
 */
namespace lorreBex;

public enum OLECMDEXECOPT
{
	OLECMDEXECOPT_DODEFAULT,
	OLECMDEXECOPT_PROMPTUSER,
	OLECMDEXECOPT_DONTPROMPTUSER,
	OLECMDEXECOPT_SHOWHELP
}
