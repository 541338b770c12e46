/*
 * Encodes a WPF BitmapImage as JPEG bytes in memory, logging any failure and returning null
 * instead of throwing.
 */
using ZenteRix.Api.Core.Diagnostics;
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace ZenteRix.Plugins.WebBrowser.Common
{
	internal static class ExtensionMethods
	{
		public static byte[] ConvertImageToByteArray(this BitmapImage imageSource, ILogger logger)
		{
			// Stays null if encoding or saving throws, so callers must check for null.
			byte[] imageInBytes = null;

			try
			{
				var encoder = new JpegBitmapEncoder();
				encoder.Frames.Add(BitmapFrame.Create(imageSource));

				using (MemoryStream ms = new MemoryStream())
				{
					encoder.Save(ms);
					imageInBytes = ms.ToArray();
				}
			}
			catch (Exception tEx)
			{
				logger.Error("Web Browser Helper: Error converting favourite icon, exception : " + tEx.Message);
			}

			return imageInBytes;
		}
	}
} // end namespace
