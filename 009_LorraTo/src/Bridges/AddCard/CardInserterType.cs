/*
 * Internal card inserter kinds, numbered from zero in declaration order.
 */
namespace LorraTo.Bridges.AddCard
{
	internal enum CardInserterType
	{
		Paytelligence, SageExchange, Paytrace
	}
}
