namespace Welririx.Billing
{
    /// <summary>
    /// Carries which bill type to order, which column the order is written to and the page title,
    /// and cannot be changed once it is built.
    /// </summary>
    public class BillTypeOrderMode
    {
        public int BillTypeKey { get; private set; }
        public string ColumnName { get; private set; }
        public string PageTitle { get; private set; }

        /// <summary>
        /// Constructor for the BillTypeOrderMode class. The columnname will either be
        /// PRINTORDER or SORTORDER depending on what the user is looking to order.
        /// </summary>
        /// <param name="billTypeKey">BillTypeKey: SV parameter to pass the key</param>
        /// <param name="columnName">Either PRINTORDER or SORTORDER</param>
        public BillTypeOrderMode(int billTypeKey, string columnName, string title)
        {
            this.BillTypeKey = billTypeKey;		
            this.ColumnName = columnName;			
            this.PageTitle = title;
        }//BillTypeOrderMode
    }//class BillTypeOrderMode
}//namespace Welririx.Billing
