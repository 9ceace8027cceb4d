/*
 * Sort direction; Ascending is zero and so the default value.
 */
namespace LorraTo
{
	public enum Sort
	{
		Ascending, Descending
	}
}
