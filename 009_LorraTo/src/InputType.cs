/*
 * Distinguishes query input from command input, numbered 0 and 1.
 */
namespace LorraTo
{
	public enum InputType
	{
		Query, Command
	}
}
