namespace RENVINIX.OAuth
{
	/// <summary>
	/// What the browser shows after a login: a status, a title and the HTML markup of the body.
	/// </summary>
	public class PostLoginPrompt
	{
		/// <summary>
		/// The kind of outcome shown.
		/// </summary>
		public PostLoginStatus Status { get; set; }

		/// <summary>
		/// The page title and heading; null takes the default title.
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// The HTML markup of the page body; null takes the default markup.
		/// </summary>
		public string Markup { get; set; }
	}
}
