/*
 * Two response outcomes in declared order, so Success is 0 and Failure is 1.
 */
namespace MisaFen
{
	public enum ResponseFlag
	{
		Success,
		Failure
	}
}
