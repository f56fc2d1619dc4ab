/*
 * Turns report matrices into XML elements for the report creators. GetNodeData maps one string row
 * to an element named by its tag cell, with a label attribute, an optional mu attribute and the
 * text of one chosen column. AddPlantMeasures uses it to nest each plant-measure matrix under a
 * shared plantMeasures element. A single lazily created instance serves all callers.
 */
using System.Xml;
using MITEVEX.Lang;
using EllaLio.Core.Data;
using System;
using EllaLio.Core.Data.Utils;

namespace EllaLio.Core.Report
{
    public class XMLReport
    {
        private static XMLReport instance = null;

        #region CONSTRUCTORS and SINGLETON
        private XMLReport() { }
        /// <summary>
        /// Created on first read and reused afterwards; the constructor is private, so this is the
        /// only way to get an instance.
        /// </summary>
        public static XMLReport Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new XMLReport();
                }
                return instance;
            }
        }
        #endregion

        /// <summary>
        /// Does nothing unless rd, doc and root are all non-null and PlantMeasures holds at least
        /// one matrix. In each matrix, row 0 becomes the group element and each later row with a
        /// non-empty tag becomes its child, taking its text from the column right after the unit
        /// column.
        /// </summary>
        public void AddPlantMeasures(ReportData rd, XmlDocument doc, XmlNode root)
        {
            if (rd != null && doc != null && root != null)
            {
                if (rd.PlantMeasures != null && rd.PlantMeasures.Count > 0)
                {
                    XmlNode pm = doc.CreateElement("plantMeasures");

                    foreach (string[,] value in rd.PlantMeasures)
                    {
                        if (value.GetLength(0) > 0)
                        {
                            // An exception from any row, such as a tag that is not a valid XML
                            // name, drops that whole matrix group while the other matrices are
                            // still written.
                            try
                            {
                                bool flag_date = false;
                                bool flag_time = false;
                                XmlNode pm1 = GetNodeData(Matrix.GetRow(value, 0), ReportData.MU_COLUMN_INDEX + 1, doc, rd.IsoCodeComplete, flag_date, flag_time);
                                if (value.GetLength(0) > 1)
                                {
                                    for (int i = 1; i < value.GetLength(0); i++)
                                    {
                                        if (!String.IsNullOrEmpty(value[i, ReportData.TAG_COLUMN_INDEX]))
                                        {
                                            flag_date = value[i, ReportData.TAG_COLUMN_INDEX] == ReportStringsManager.TAG_DATE;
                                            flag_time = value[i, ReportData.TAG_COLUMN_INDEX] == ReportStringsManager.TAG_TIME 
                                                || value[i, ReportData.TAG_COLUMN_INDEX] == ReportStringsManager.TAG_TIME_TIGHT_STAB
                                                || value[i, ReportData.TAG_COLUMN_INDEX] == ReportStringsManager.TAG_TIME_TIGHT_TEST;
                                            XmlNode n = GetNodeData(Matrix.GetRow(value, i), ReportData.MU_COLUMN_INDEX + 1, doc, rd.IsoCodeComplete, flag_date, flag_time);
                                            pm1.AppendChild(n);
                                        }
                                    }
                                }
                                pm.AppendChild(pm1);
                            }
                            catch { }
                        }
                        // Runs once per matrix, including matrices with no rows.
                        // XmlNode.AppendChild moves a node already in the tree, so root ends up
                        // with one plantMeasures element as its last child.
                        root.AppendChild(pm);
                    }
                }
            }
        }
        /// <summary>
        /// Builds &lt;tag label="..." mu="..."&gt;text&lt;/tag&gt; from one row. mu is added only
        /// when non-empty, and text only when column is not negative and that cell is non-empty.
        /// CreateElement throws when the tag cell is not a valid XML name, and every caller catches
        /// this.
        /// </summary>
        public XmlNode GetNodeData(string[] data, int column, XmlDocument doc, string isoCodeComplete, bool date, bool time)
        {
            XmlNode root = doc.CreateElement(data[ReportData.TAG_COLUMN_INDEX]);

            XmlAttribute label = doc.CreateAttribute("label");
            label.Value = data[ReportData.LABEL_COLUMN_INDEX];
            root.Attributes.SetNamedItem(label);
            if (!String.IsNullOrEmpty(data[ReportData.MU_COLUMN_INDEX]))
            {
                XmlAttribute mu = doc.CreateAttribute("mu");
                mu.Value = data[ReportData.MU_COLUMN_INDEX];
                root.Attributes.SetNamedItem(mu);
            }
            if (column > -1 && !String.IsNullOrEmpty(data[column]))
            {
                root.AppendChild(doc.CreateTextNode(data[column]));
            }

            return root;
        }
    }
}
