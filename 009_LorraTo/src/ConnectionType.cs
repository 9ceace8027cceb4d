/*
 * Enumerates request kinds, giving explicit numbers to the payment, query, authentication and
 * settings groups.
 */
namespace LorraTo
{
	public enum ConnectionType
	{
		AccpacView, Database, InsertAccpacView, InsertDatabase, Serializer, DeleteDatabase,

		CreateARReceipt = 98,
		AddCardPaytelligence = 99,
		AddCardSageExchange = 100,
		CardInserter = 101,
		OrderCreator = 102,
		PriceQuery = 110,
		AuthenticationChangePassword = 201,
		/// <summary>
		/// Follows 201, so this is 202 and the next is 203. AuthenticationLogin is then set back to
		/// 200 without a clash.
		/// </summary>
		AuthenticationRequestResetPassword,
		AuthenticationResetPasswordChange,
		AuthenticationLogin = 200,

		UpdateSettings = 120,
		TestSettings,
		RetrieveSettings
	}
}
