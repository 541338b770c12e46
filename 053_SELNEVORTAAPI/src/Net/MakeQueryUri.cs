/*
 * Builds the client's request addresses as QueryUri objects rooted at one base URI plus an initial
 * path, by default rta/v2/. Public methods choose a sub-path and send session-scoped ones through
 * FromSessionPath so the identity is URL-encoded. They then append query pairs such as folder,
 * prop, sort, paging and time range. The root is fixed in the constructor, and each call returns a
 * new QueryUri that the caller may extend.
 */
using SELNEVO.RTA.Model.Data;
using SELNEVO.RTA.Model.Index;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;

namespace SELNEVO.RTA.API.Net
{
	public class MakeQueryUri
	{
		public static MakeQueryUri From(Uri baseUri)
		{
			if (baseUri == null)
			{
				throw new ArgumentNullException(nameof(baseUri));
			}
			return new MakeQueryUri(baseUri, DefaultInitialPath);
		}
		protected static readonly string DefaultInitialPath = "rta/v2/";

		private readonly Uri rtaUri;

		/// <summary>
		/// Strips one leading slash from initialPath and ensures it ends in one, so "/x" becomes
		/// "x/", which can be appended to the base path with later sub-paths following it directly.
		/// </summary>
		protected MakeQueryUri(Uri baseUri, string initialPath)
		{
			if (baseUri == null)
			{
				throw new ArgumentNullException(nameof(baseUri));
			}
			if (initialPath == null)
			{
				throw new ArgumentNullException(nameof(initialPath));
			}
			if (initialPath.StartsWith("/"))
			{
				initialPath = initialPath.Substring(1);
			}
			if (!initialPath.EndsWith("/"))
			{
				initialPath = initialPath + "/";
			}

			// The initial path is concatenated to the base URI's existing path instead of
			// replacing it, so any path already in baseUri stays as a prefix.
			var builder = new UriBuilder(baseUri);
			builder.Path = builder.Path + initialPath;
			rtaUri = builder.Uri;
		}

		protected virtual QueryUri FromPath(string subPath)
		{
			if (subPath == null)
			{
				throw new ArgumentNullException(nameof(subPath));
			}
			return new QueryUri(rtaUri, subPath);
		}

		/// <summary>
		/// Session-scoped paths take the form sessions/{encoded identity}/{subPath}, and the
		/// default empty subPath addresses the session itself with a trailing slash.
		/// </summary>
		protected virtual QueryUri FromSessionPath(string sessionIdentity, string subPath = "")
		{
			if (sessionIdentity == null)
			{
				throw new ArgumentNullException(nameof(sessionIdentity));
			}
			if (subPath == null)
			{
				throw new ArgumentNullException(nameof(subPath));
			}
			// UrlEncode keeps characters such as / in an identity from splitting the path, and an
			// identity of "a b" becomes a+b.
			var path = "sessions/" + WebUtility.UrlEncode(sessionIdentity) + "/" + subPath;
			return new QueryUri(rtaUri, path);
		}

		/// <summary>
		/// Example: identity s1, dataType row, a channel set and start 100 give
		/// sessions/s1/data/row/{encoded channels} with start=100. With null channels, as for
		/// events, the channel segment is left out.
		/// </summary>
		protected virtual QueryUri SessionData(string sessionIdentity, string dataType, ChannelRangeSet channels, long? startTime = null, long? endTime = null)
		{
			var path = "data/" + dataType;
			if (channels != null)
			{
				path = path + "/" + WebUtility.UrlEncode(channels.ToString());
			}
			var uri = FromSessionPath(sessionIdentity, path);
			AddTimeRange(uri, startTime, endTime);
			return uri;
		}

		/// <summary>
		/// Times are written as invariant-culture integers, and each bound is added only when
		/// given, so an open range omits that parameter.
		/// </summary>
		protected static void AddTimeRange(QueryUri uri, long? startTime, long? endTime)
		{
			if (startTime.HasValue)
			{
				uri.Add("start", startTime.Value.ToString(CultureInfo.InvariantCulture));
			}
			if (endTime.HasValue)
			{
				uri.Add("end", endTime.Value.ToString(CultureInfo.InvariantCulture));
			}
		}

		public virtual QueryUri ServiceInformation()
		{
			return FromPath("info");
		}

		public virtual QueryUri SessionFolders(string parent)
		{
			return FromPath("session-folders/" + WebUtility.UrlEncode(parent));
		}

		/// <summary>
		/// Each requested property becomes its own prop pair, so repeated prop keys are expected in
		/// the query.
		/// </summary>
		public virtual QueryUri SessionMetamodel(string folderSubtree, SessionOptions options)
		{
			var uri = FromPath("session-metamodel/");

			if (folderSubtree != null)
			{
				uri.Add("folder", folderSubtree);
			}
			if (options?.Properties != null)
			{
				foreach (var prop in options.Properties)
				{
					uri.Add("prop", prop);
				}
			}
			return uri;
		}

		public virtual QueryUri MetamodelQuery(string query, string folderSubtree)
		{
			var uri = FromPath("session-metamodel/properties/");

			if (!string.IsNullOrEmpty(query))
			{
				uri.Add("query", query);
			}
			if (folderSubtree != null)
			{
				uri.Add("folder", folderSubtree);
			}
			return uri;
		}

		QueryUri Sessions()
		{
			return FromPath("sessions/");
		}

		public virtual QueryUri Session(string identity, SessionOptions options)
		{
			var uri = FromSessionPath(identity);
			if (options?.Properties != null)
			{
				foreach (var prop in options.Properties)
				{
					uri.Add("prop", prop);
				}
			}
			return uri;
		}

		public virtual QueryUri Sessions(string query, string folderSubtree, IList<PropertySort> sort, int pageIndex, int pageSize, SessionOptions options)
		{
			var uri = Sessions();
			if (!string.IsNullOrEmpty(query))
			{
				uri.Add("query", query);
			}
			if (folderSubtree != null)
			{
				uri.Add("folder", folderSubtree);
			}
			if (sort != null)
			{
				foreach (var sortProp in sort)
				{
					string encoded = sortProp.ToString();
					uri.Add("sort", encoded);
				}
			}
			// Paging is always sent, even at the default zeros, unlike the optional filters around
			// it.
			uri.Add("pageIndex", pageIndex.ToString(CultureInfo.InvariantCulture));
			uri.Add("pageSize", pageSize.ToString(CultureInfo.InvariantCulture));
			if (options?.Properties != null)
			{
				foreach (var prop in options.Properties)
				{
					uri.Add("prop", prop);
				}
			}
			return uri;
		}

		public QueryUri SessionStream(string identity)
		{
			return FromSessionPath(identity, "stream");
		}

		public virtual QueryUri Events(string identity, long? startTime, long? endTime)
		{
			return SessionData(identity, "events", null, startTime, endTime);
		}

		public virtual QueryUri RowData(string identity, ChannelRangeSet channels, long? startTime = null, long? endTime = null)
		{
			return SessionData(identity, "row", channels, startTime, endTime);
		}

		public virtual QueryUri PeriodicData(string identity, ChannelRangeSet channels, long? startTime = null, long? endTime = null)
		{
			return SessionData(identity, "periodic", channels, startTime, endTime);
		}

		public virtual QueryUri TimestampedData(string identity, ChannelRangeSet channels, long? startTime = null, long? endTime = null)
		{
			return SessionData(identity, "timestamped", channels, startTime, endTime);
		}

		public virtual QueryUri Config(string identifier)
		{
			if (identifier == null)
			{
				throw new ArgumentNullException(nameof(identifier));
			}
			return FromPath("configs/" + WebUtility.UrlEncode(identifier));
		}
	}
}
