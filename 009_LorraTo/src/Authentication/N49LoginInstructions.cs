
/*
 * Holds the value that marks a failed authentication and the instruction record naming a table
 * with its login, email and default-password column names.
 */
namespace LorraTo.Authentication
{
	public enum N49LoginStatus
	{
		Ignore,
		Failed = -1
	}

	public class N49LoginInstruction
	{
		public string Type { get; set; }
		public string TableName { get; set; }
		public string Login1ColumnName { get; set; }
		public string Login2ColumnName { get; set; }
		public string Login3ColumnName { get; set; }
		public string Login4ColumnName { get; set; }
		public string EmailColumnName { get; set; }
		public string DefaultPasswordColumnName { get; set; }
		public string OptionalConnectionString { get; set; }
	}
}
