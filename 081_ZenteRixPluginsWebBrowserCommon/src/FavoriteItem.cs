/*
 * A plain record of auto-properties with no logic; each member defaults to null, false or zero
 * until a caller sets it.
 */
namespace ZenteRix.Plugins.WebBrowser.Common
{
	public class FavoriteItem
	{
		public byte[] IconData
		{
			get;
			set;
		}
		public bool IconDownloadAttempted
		{
			get;
			set;
		}
		public string IconPath
		{
			get;
			set;
		}
		public string Name
		{
			get;
			set;
		}
		public string NameTruncated
		{
			get;
			set;
		}
		public int NameTruncatedLength
		{
			get;
			set;
		}
		public string SearchNameLowerCase
		{
			get;
			set;
		}
		public string Url
		{
			get;
			set;
		}
		public string UrlTruncated
		{
			get;
			set;
		}
	}
} // end namespace
