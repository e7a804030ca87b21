/*
 * Base command channel that the device interfaces extend, with write, read, query and wait
 * operations.
 */
namespace AppFramworkComponents
{
	public interface IGenericIO
	{
		[RunScriptAttribute(true)]
		bool WriteCmd(string command);
		[RunScriptAttribute(true)]
		bool ReadCmd(ref string response);
		[RunScriptAttribute(true)]
		string Query(string strQuery);
		[RunScriptAttribute(true)]
		bool Wait();
	}
}
