using System.Collections.Generic;
using EllaLio.Core.Report;

namespace AASW15.Models
{
    /// <summary>
    /// An analysis read from the QR code an analyzer prints: the raw text as scanned, and its values
    /// as the QR report manager reads them, one item per value (a group gives a title item with no
    /// value).
    /// </summary>
    public class QrReport
    {
        public QrReport(string rawContent)
        {
            RawContent = rawContent;
            Items = new List<QrReportItem>();

            using (var manager = new QrReportManager(null))
            {
                var data = manager.GetReportData("", "", "", "", "", "", "", "", "", "", "", "", "", rawContent)?.DataMatrix;
                for (int r = 0; r < (data?.GetLength(0) ?? 0); r++)
                    Items.Add(new QrReportItem(data[r, 0], data[r, 1], data[r, 2]));
            }
        }

        public string RawContent { get; }

        public List<QrReportItem> Items { get; }

        public class QrReportItem
        {
            public QrReportItem(string name, string value, string unit)
            {
                Name = name;
                Value = value;
                Unit = unit;
            }

            public string Name { get; }
            public string Value { get; }
            public string Unit { get; }
        }
    }
}
