/*
 * Sets and reads an ISI value; unlike its sibling device interfaces, it does not extend
 * IGenericIO.
 */
using AppFrameWork;

namespace AppFramworkComponents
{
	public interface IISIGenerator
	{
		[RunScriptAttribute(true)]
		void SetISI(double dISI);
		[RunScriptAttribute(true)]
		double GetISI();

	}
}
