using System.Globalization;
using System.Linq;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Host.Properties;

namespace ZenteRix.Host.Controllers;

internal sealed partial class WorkbookController
{
    /// <summary>
    /// Registers a File menu item for each recent workbook, newest first from the menu base index on,
    /// named by its path shortened to MaxRecentWorkbookItemLength characters; choosing it loads that
    /// workbook. An item already in the menu is replaced, so the menu can be rebuilt after every add.
    /// </summary>
    public void BuildRecentWorkbooks()
    {
        var order = int.Parse(Resources.RecentWorkbookMenuBaseIndex, CultureInfo.InvariantCulture);
        var maxLength = int.Parse(Resources.MaxRecentWorkbookItemLength, CultureInfo.InvariantCulture);

        // InitialiseRecentWorkbooks lists them from oldest to newest.
        foreach (var recentWorkbook in recentWorkbookController.InitialiseRecentWorkbooks().Reverse())
        {
            var filePath = recentWorkbook.FilePath;
            menuRegistry.Unregister(recentWorkbook.Identifier);
            menuRegistry.Register(recentWorkbook.Identifier,
                new DelegateCommand(() => LoadWorkbook(filePath)),
                order++,
                Resources.MenuFile,
                CompactPath(filePath, maxLength));
        }
    }
}
