/*
 * Reads a map grid from a text file whose first data line lists the X axis values and whose later
 * lines each start with a Z value followed by one value per X column. Cells are split on commas
 * or, failing that, tabs. The rows, axis lists and ranges are packed into a GridDataSetParams for
 * the interpolator.
 */
namespace ZenteRix.Plugins.SurfaceMapDisplay.Helpers
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using ZenteRix.Api.Core.Diagnostics;

	internal sealed class DataProvider
	{
		private readonly ILogger logger;

		public DataProvider(ILogger logger)
		{
			this.logger = logger;
		}

		public GridDataSetParams GetGridlinesDataSet(string fileName)
		{
			List<double> XAxisValues = new List<double>();
			List<double> ZAxisValues = new List<double>();
			var DataSet = new List<List<double>>();
			var columns = 0;

			var XMin = 0.0;
			var XMax = 0.0;
			var YMin = 0.0;
			var YMax = 0.0;
			var ZMin = 0.0;
			var ZMax = 0.0;

			using (var fileStream = File.OpenRead(fileName))
			using (var steamReader = new StreamReader(fileStream))
			{
				while (!steamReader.EndOfStream)
				{
					var line = steamReader.ReadLine();
					// Blank lines and lines starting with # are skipped before the header line is
					// chosen.
					if (string.IsNullOrWhiteSpace(line) || line.StartsWith("#"))
						continue;

					string[] rowItems;
					// Commas win when a line contains both separators.
					if (line.Contains(","))
					{
						rowItems = line.Split(',');
					}
					else if (line.Contains("\t"))
					{
						rowItems = line.Split('\t');
					}
					else
					{
						logger.Error("Map data file "+ fileName + " contains invalid seperator.");
						// A line with neither separator stops the whole read; rows parsed so far
						// are still returned.
						break;
					}
					var row = new List<double>();

					for (int i = 0; i < rowItems.Length; i++)
					{
						// A cell that fails to parse counts as 0 rather than being skipped, so
						// rows keep their length and line up with the header columns.
						double.TryParse(rowItems[i], NumberStyles.Any, CultureInfo.InvariantCulture, out var number);
						if (i > 0)
						{
							row.Add(number);

							// The header row's values are the X axis, not data, so they stay out of
							// the Y range. Because of the else branch, a value that lowers the minimum
							// is never tested against the maximum; both start at zero, so this holds.
							if (columns == 0)
							{
								XAxisValues.Add(number);
							}
							else if (number < YMin)
							{
								YMin = number;
							}
							else if (number > YMax)
							{
								YMax = number;
							}
						}
						else
						{
							// Only data rows add to the Z axis list, but the header's first cell
							// still feeds the Z range.
							if (columns > 0)
							{
								ZAxisValues.Add(number);
							}

							if (number < ZMin)
							{
								ZMin = number;
							}
							else if (number > ZMax)
							{
								ZMax = number;
							}
						}
					}

					// The first accepted line sets the column count and takes the X extent from
					// its first and last values, which assumes ascending X; it is not stored as a
					// data row.
					if (columns == 0)
					{
						columns = row.Count;

						if (columns > 0)
						{
							XMin = row[0];
							XMax = row[columns-1];
						}
					}
					else
					{
						DataSet.Add(row);
					}
				}
			}

			return new GridDataSetParams
				   {
					   DataSet = DataSet,
					   XMin = XMin,
					   XMax = XMax,
					   ZMin = ZMin,
					   ZMax = ZMax,
					   YMin = YMin,
					   YMax = YMax,
					   XSize = columns,
					   ZSize = DataSet.Count,
					   XAxisValues = XAxisValues,
					   ZAxisValues = ZAxisValues
				   };
		}
	}
}
