/*
 * Holds a URI with an appended path plus an ordered list of query pairs in which keys may repeat.
 * It renders them either as a GET URI with the pairs in the query string or as the bare URI with
 * the pairs as a form body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;

namespace SELNEVO.RTA.API.Net
{
	public sealed class QueryUri
	{
		private readonly Uri uri;
		private readonly List<KeyValuePair<string, string>> query = new List<KeyValuePair<string, string>>();

		public QueryUri(Uri uri)
		{
			if (uri == null)
			{
				throw new ArgumentNullException(nameof(uri));
			}
			this.uri = uri ?? throw new ArgumentNullException(nameof(uri));
		}

		/// <summary>
		/// MakeQueryUri passes a base ending in a slash, so the appended path forms new segments.
		/// </summary>
		public QueryUri(Uri uri, string path)
		{
			if (uri == null)
			{
				throw new ArgumentNullException(nameof(uri));
			}
			if (path == null)
			{
				throw new ArgumentNullException(nameof(path));
			}
			var builder = new UriBuilder(uri);
			builder.Path = builder.Path + path;
			this.uri = builder.Uri;
		}

		public void Add(string key, string value)
		{
			if (key == null)
			{
				throw new ArgumentNullException(nameof(key));
			}
			if (value == null)
			{
				throw new ArgumentNullException(nameof(value));
			}
			query.Add(new KeyValuePair<string, string>(key, value));
		}

		public Uri ToGetRequestUri()
		{
			if (query.Count == 0)
			{
				return uri;
			}
			// Only values are URL-encoded and keys are written as given; for example, pairs (prop,
			// a b) and (prop, c) give ?prop=a+b&prop=c.
			var queryString = string.Join("&", query.Select(kv => kv.Key + "=" + WebUtility.UrlEncode(kv.Value)));
			var builder = new UriBuilder(uri);
			builder.Query = queryString;
			return builder.Uri;
		}

		/// <summary>
		/// For POST the pairs go into the form body, and the returned URI carries no query string.
		/// </summary>
		public Uri ToPostFormUri(out FormUrlEncodedContent form)
		{
			form = new FormUrlEncodedContent(query);
			return uri;
		}
	}
}
