namespace RENVINIX.OAuth
{
	/// <summary>
	/// The outcome shown on the page after a login.
	/// </summary>
	public enum PostLoginStatus
	{
		Info,
		Error
	}
}
