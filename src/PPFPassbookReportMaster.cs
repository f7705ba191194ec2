using System.Data  ;
using System.Data.SqlClient ;
using Bralerio.Shared.VMGold.Common ;
using Bralerio.Shared.DataAccess ;
using Bralerio.Shared.Report;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;


namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    /// <summary>
    /// Report entry point for the PPF passbook. Each call makes a new PPFPassbookReport, so the
    /// connection and CommonLib fields it sets are never shared between calls.
    /// </summary>
    public class PPFPassbookReportMaster : IProcessReportData
    {
        #region class members
        private DataLib dataLibrary = null;
        #endregion class members
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataLib">Data library used for database access</param>
        public PPFPassbookReportMaster( DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        /// <summary>
        /// this method helps get data
        /// </summary>
        /// <param name="processParameters">Report parameters</param>
        /// <returns>Data set holding the passbook table</returns>
        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            PPFPassbookReport objPPFPassbookDAL = null;

            try
            {
                objPPFPassbookDAL = new PPFPassbookReport (dataLibrary);
                return objPPFPassbookDAL.ProcessReportData(processParameters);
            }
            catch
            {
                throw;
            }
        }
    }

}
