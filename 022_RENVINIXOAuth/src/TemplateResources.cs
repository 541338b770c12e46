namespace RENVINIX.OAuth
{
	/// <summary>
	/// The HTML pages that the redirect listener returns to the browser. Placeholders in double
	/// braces are replaced by <see cref="OAuthPkceClient"/>.
	/// </summary>
	internal static class TemplateResources
	{
		/// <summary>
		/// Placeholders are title, heading, markup, logout_visibility (a CSS visibility value) and
		/// logout_uri. Some markup texts below carry {{error_description}}, which only appears once
		/// markup is inserted, so it must be replaced after markup.
		/// </summary>
		internal static string CallbackPageTemplate =>
			"<!DOCTYPE html>\n" +
			"<html>\n" +
			"<head>\n" +
			"<meta charset=\"utf-8\">\n" +
			"<title>{{title}}</title>\n" +
			"</head>\n" +
			"<body>\n" +
			"<h1>{{heading}}</h1>\n" +
			"<div>{{markup}}</div>\n" +
			"<p style=\"visibility: {{logout_visibility}}\"><a href=\"{{logout_uri}}\">Sign out</a></p>\n" +
			"</body>\n" +
			"</html>\n";

		internal static string DefaultPostLoginTitle => "Signed in";

		internal static string DefaultPostLoginMarkup => "<p>You are signed in. You can close this page and return to the application.</p>";

		internal static string DefaultCallbackErrorTitle => "Sign-in could not be completed";

		/// <summary>
		/// This markup contains its own placeholder, replaced after it is inserted into the page.
		/// </summary>
		internal static string DefaultCallbackErrorMarkup => "<p>The application could not complete the sign-in: {{error_description}}</p>";

		internal static string GenericErrorTitle => "Sign-in failed";

		internal static string GenericErrorMarkup => "<p>Sign-in failed: {{error_description}}</p>";

		internal static string NoPendingTitle => "No sign-in in progress";

		internal static string NoPendingMarkup => "<p>The application is not waiting for a sign-in. Start the sign-in again from the application.</p>";

		internal static string LogoutTitle => "Signed out";

		internal static string LogoutMarkup => "<p>You are signed out. You can close this page.</p>";
	}
}
