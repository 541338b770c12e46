using System;
using System.Collections.Generic;
using ZenteRix.Api;
using static ZenteRix.Plugins.NumericDisplay.Models.StructHelper;

namespace ZenteRix.Plugins.NumericDisplay.Helpers
{
  /// <summary>
  /// Contract for exporting display items either to a data file or as clipboard text, optionally
  /// limited to selected items.
  /// </summary>
  internal interface ISnapshotHelper
  {
    void GenerateSnapshotToDataFile(string displayName, Dictionary<Guid, ParameterDisplayItem> displayItems);
    string GetTextToCopyToClipboard(bool selectedItems, Dictionary<Guid, ParameterDisplayItem> displayItems);
  }
}
