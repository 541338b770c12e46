using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.WebBrowser.Common;

namespace ZenteRix.Tests.P081
{
    /// <summary>
    /// Merges .url shortcuts into the cached favourites and round-trips that cache through its XML
    /// file.
    /// </summary>
    public class FavouritesProcessorTests
    {
        // The processor reads the user's Favorites folder (none on Linux) and keeps its cache under My Documents:
        // the test hands the merge its shortcut files and the cache a temporary file.
        private static object Call(FavouritesProcessor processor, string method, params object[] arguments) =>
            typeof(FavouritesProcessor).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(processor, arguments);

        [Fact]
        public void ShortcutsMergeIntoTheCacheByUrlWithTruncatedNamesAndTheCacheRoundTrips()
        {
            string folder = Path.Combine(Path.GetTempPath(), "p081-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string longName = new string('n', 120);
                File.WriteAllLines(Path.Combine(folder, "Team Site.url"), new[] { "[InternetShortcut]", "URL=http://127.0.0.1/team", "IconFile=http://127.0.0.1/favicon.ico" });
                File.WriteAllLines(Path.Combine(folder, longName + ".url"), new[] { "[InternetShortcut]", "URL=http://127.0.0.1/long" });
                // A shortcut with no URL line adds nothing: 2 cached + 1 new long entry = 3.
                File.WriteAllLines(Path.Combine(folder, "Empty.url"), new[] { "[InternetShortcut]" });

                var processor = new FavouritesProcessor(new Logger("test"));
                var cached = new List<FavoriteItem>
                {
                    new FavoriteItem { Name = "Old Name", Url = "http://127.0.0.1/team" },
                    new FavoriteItem { Name = "Kept", Url = "http://127.0.0.1/kept" }
                };
                // The private cache is seeded so the merge has an entry to update and one to keep.
                typeof(FavouritesProcessor).GetField("cachedFavourites", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(processor, cached);

                Call(processor, "ProcessUserFavouritesCollection", (IEnumerable<string>)Directory.GetFiles(folder, "*.url"));

                List<FavoriteItem> favourites = processor.GetCachedFavourites();
                Assert.Equal(3, favourites.Count);
                // The cached-only entry ends up first, ahead of the entry updated from the file.
                Assert.Equal("Kept", favourites[0].Name);
                FavoriteItem team = favourites.Find(f => f.Url == "http://127.0.0.1/team");
                // The shortcut's file name without ".url" replaces the cached "Old Name" for the
                // same URL.
                Assert.Equal("Team Site", team.Name);
                Assert.Equal("team site", team.SearchNameLowerCase);
                Assert.Equal("http://127.0.0.1/favicon.ico", team.IconPath);
                FavoriteItem longItem = favourites.Find(f => f.Url == "http://127.0.0.1/long");
                // The 120-character name is cut to 100 characters plus "...", 103 in all.
                Assert.Equal(new string('n', 100) + "...", longItem.NameTruncated);
                Assert.Equal(103, longItem.NameTruncatedLength);

                string cacheFile = Path.Combine(folder, "Favourites.xml");
                Call(processor, "SaveCachedFavourites", cacheFile);
                var read = (List<FavoriteItem>)Call(new FavouritesProcessor(new Logger("test")), "ReadCachedFavourites", cacheFile);
                // Compares URL and name pairs in order, so the saved file must keep the list's
                // order.
                Assert.Equal(favourites.ConvertAll(f => f.Url + "|" + f.Name), read.ConvertAll(f => f.Url + "|" + f.Name));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
