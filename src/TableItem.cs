using System;

namespace ElteVex
{
    /// <summary>
    /// Status picks the row's colours in TableSource. Selected only matters for BROWSE rows.
    /// </summary>
    public class TableItem //ie a row in the ListView
    {
        public string Heading { get; set; }
        public string SubHeading { get; set; }
        public string ImageName { get; set; }
        public string LinkData { get; set; }
        public string LinkData2 { get; set; }
        public string LinkData3 { get; set; }
        public string status { get; set; }
        public DateTime dte { get; set; }
        public int recommend_val { get; set; }
        public bool selected { get; set; }

        public TableItem()
        {
        }
        /// <summary>
        /// Browse rows link to their own heading, and TableSource draws them in its BROWSE case.
        /// </summary>
        public TableItem(string heading, Boolean browse = false)
        {
            Heading = heading; SubHeading = "";
            if (browse) { LinkData = heading; status = "BROWSE"; }
        }
        /// <summary>
        /// SubHeading is set to "" so the row only counts as a spacer when the heading is also "".
        /// </summary>
        public TableItem(string heading, string status)
        {
            Heading = heading; SubHeading = ""; this.status = status;
        }
    }
}
