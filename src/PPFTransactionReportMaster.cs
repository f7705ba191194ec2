/*
 * Public entry point for PPF reports. Each method creates a PPFTransactionReport on the stored
 * DataLib and returns its table unchanged, which lets callers outside the assembly reach the
 * internal report class through this one.
 */
using System.Data;
using Bralerio.Shared.DataAccess;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Bralerio.Shared.VMGold;


namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class PPFTransactionReportMaster : IDAL.VMGold.WM.IPPFTransactionReportDAL
    {
        /// <summary>
        /// Passed to each PPFTransactionReport, so every report query uses the same data library.
        /// </summary>
        private DataLib dataLibrary;

        public PPFTransactionReportMaster(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }
        #region IPPFTransactionReportDAL Members

        public DataTable GetPPFTransaction(Shared.DBParameters parameters)
        {
            try
            {
                PPFTransactionReport ppfTransactionReport = new PPFTransactionReport(dataLibrary);
                return ppfTransactionReport.GetPPFTransaction(parameters);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The detail transactions of one member's account.
        /// </summary>
        public DataTable GetPPFDetailTrans(Shared.DBParameters parameters)
        {
            try
            {
                PPFTransactionReport ppfTransactionReport = new PPFTransactionReport(dataLibrary);
                return ppfTransactionReport.GetPPFDetailTrans(parameters);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Returns the passbook table built from the fromDate and toDate items and the customer
        /// view held in tempCustomer.
        /// </summary>
        public DataTable ProcessData(Shared.DBParameters parameters)
        {
            try
            {
                PPFTransactionReport ppfTransactionReport = new PPFTransactionReport(dataLibrary);
                return ppfTransactionReport.ProcessData(parameters);
            }
            catch
            {
                throw;
            }
        }
    }
}
