/*
 * Turns each diagnostics CSV into a wide .ncsv table with one line per timestamp group and five
 * statistic columns per method. Process groups rows by timestamp, gathers method headers from all
 * groups, then writes a header line and one line per group. GetElementData and GetColumnName turn
 * failed lookups into empty strings, so missing fields become empty cells.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PRIDETIX.SqlRace.Common.Diagnostics
{
    internal class DiagnosticsPostProcessor
    {
        /// <summary>
        /// Zero-based field positions in each comma-split input row.
        /// </summary>
        private const int IdxColumnTimeStamp = 0; 
        private const int IdxColumnMethodName = 1; 
        private const int IdxColumnAverage = 2; 
        private const int IdxColumnMax = 3; 
        private const int IdxColumnMin = 4; 
        private const int IdxColumnCount = 5; 
        private const int IdxColumnSamplesRequested = 6; 

        public void Process()
        {
            // The log folder is both where the *.csv inputs are found and where the .ncsv outputs
            // are written.
            var logFolder = SqlRaceEnvironmentInfoProvider.Instance.LogFolder;
            Process(Directory.GetFiles(logFolder, "*.csv"), logFolder);
        }

        /// <summary>
        /// outputFilePath is a folder, and X.csv produces X.ncsv there, overwriting any existing
        /// file. A failure on one file does not stop the others.
        /// </summary>
        public void Process(IEnumerable<string> inputFiles, string outputFilePath)
        {
            foreach (var inputFile in inputFiles)
            {
                try
                {
                    if (!File.Exists(inputFile)) 
                    {
                        continue;
                    }

                    // Groups use the full timestamp, but each key keeps only the text before its
                    // first colon. If 10:01 and 10:02 both reduce to 10, ToDictionary throws on
                    // the duplicate key and the file is skipped with a warning.
                    Dictionary<string, List<string[]>> groupedData = GetInputFileData(inputFile)
                        .GroupBy(s => this.GetElementData(s, IdxColumnTimeStamp))
                        .ToDictionary(x => this.GetColumnName(x.Key), x => x.ToList());

                    var columnHeaders = GetColumnHeaders(groupedData);
                    var outputFileData = new List<string>() { CreateColumnHeaderLine(columnHeaders) };
                    outputFileData.AddRange(GetData(columnHeaders, groupedData));
                    File.WriteAllLines(Path.Combine(outputFilePath, string.Format("{0}.ncsv", Path.GetFileNameWithoutExtension(inputFile))), outputFileData.ToArray());
                }
                catch (Exception exception)
                {
                    Log.Warn(exception.Message);
                }
            }
        }

        private IEnumerable<string[]> GetInputFileData(string inputFilename)
        {
            // Skips the header line and drops empty fields when splitting on commas.
            return File.ReadAllLines(inputFilename).Skip(1).Select(x => x.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        }

        private IEnumerable<string> GetData(IEnumerable<string> columnHeaders, Dictionary<string, List<string[]>> groupedData)
        {
            // For each group, starts from its key and appends, for each distinct header, the five
            // statistics of the first matching row or five empty fields. Example: key 12, row
            // 12:00:01,Ns.Cls.Read,5,9,1,3,10 and headers Read and Write give 12,5,9,1,3,10,,,,,.
            return groupedData
                .Select(dataItem => new { dataItem, dataItem.Key })
                .Select(d => new { dataItem = d, item = d.dataItem })
                .Select(
                    d =>
                    columnHeaders.Distinct().Select(column => d.item.Value.FirstOrDefault(x => (GetElementData(x, IdxColumnMethodName).Contains(".") ? GetElementData(GetElementData(x, IdxColumnMethodName).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries), 2) : GetElementData(x, IdxColumnMethodName)) == column))
                                 .Aggregate(
                                     d.item.Key,
                                     (current, data) =>
                                     current + (data != null ? string.Format(",{0},{1},{2},{3},{4}", this.GetElementData(data, IdxColumnAverage), this.GetElementData(data, IdxColumnMax), this.GetElementData(data, IdxColumnMin), this.GetElementData(data, IdxColumnCount), this.GetElementData(data, IdxColumnSamplesRequested)) : ",,,,,")));
        }

        private List<string> GetColumnHeaders(Dictionary<string, List<string[]>> groupedData)
        {
            var headers = new List<string>();

            foreach (var item in groupedData)
            {
                // A dotted name reduces to its third segment, so Ns.Cls.Read gives Read and
                // Cls.Read gives an empty string. An undotted name is kept whole. Distinct works
                // only within one group, so repeats across groups are removed later.
                headers.AddRange(item.Value.Select(d => this.GetElementData(d, IdxColumnMethodName).Contains(".") ? this.GetElementData(this.GetElementData(d, IdxColumnMethodName).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries), 2) : d[IdxColumnMethodName]).Distinct());
            }

            return headers;
        }

        private string CreateColumnHeaderLine(IEnumerable<string> columnHeaders)
        {
            // A header such as Read expands to
            // Read.Average,Read.Max,Read.Min,Read.Count,Read.SamplesRequested.
            return string.Format("TimeStamp,{0}", string.Join(",", columnHeaders.Distinct().Select(x => string.Format("{0}.Average,{0}.Max,{0}.Min,{0}.Count,{0}.SamplesRequested", this.GetColumnName(x))).ToArray()));
        }

        private string GetElementData(string[] data, int columnIndex)
        {
            string elementData = string.Empty;

            try
            {
                // A short row yields an empty string. A null row fails inside the try, is reported
                // on the console, and also yields an empty string.
                if (data.Length > columnIndex)
                {
                    elementData = data[columnIndex];
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return elementData;
        }

        private string GetColumnName(string column)
        {
            string columnName = string.Empty;

            try
            {
                // 12:00:01 gives 12. Because empty entries are dropped, :x gives x, while a lone
                // colon or a null input fails and yields an empty string.
                if (column.Contains(":"))
                {
                    columnName = column.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries)[0];
                }
                else
                {
                    columnName = column;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return columnName;
        }
    }
}
