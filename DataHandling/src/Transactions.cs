namespace DataHandling
{
	/// <summary>
	/// Model for one transaction of a run request; nothing reads its members yet.
	/// </summary>
	internal class Transactions
	{
	}
}
