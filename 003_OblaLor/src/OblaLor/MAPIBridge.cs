/*
 * Offers a SendMail(address, subject, body) call on an Entity subclass; as written it performs no
 * work.
 */
using System.Security.Cryptography;

namespace OblaLor
{
	internal class MAPIBridge : Entity
	{
		public MAPIBridge()
		{
		}

		public void SendMail(string address, string subject, string body)
		{
		}
	}
}
