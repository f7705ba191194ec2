using System.Data;
using System.Data.SqlClient;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Bralerio.Shared;
using Bralerio.Shared.Report.DataAccess;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.Report.RWData;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    /// <summary>
    /// Report entry point for private equity valuation; hands work to
    /// PrivateEquityPortfolioValuationReport.
    /// </summary>
    public class PrivateEquityPortfolioValuationReportMaster : IProcessReportData
    {
        private DataLib dataLibrary;
        /// <summary>
        /// Initializes the report master with the data library.</summary>
        /// <param name="dataLib">this is type of DataLib contains user defined data which ll have 
        /// connection string and also other data used by the report</param>
        public PrivateEquityPortfolioValuationReportMaster(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }

        /// <summary>
        /// This function is used to create dataset for the private equity portfolio valuation report. 
        /// </summary>
        /// <param name="processParameters">processParameters  object passed from the Consumer side which contains
        /// the data to be used to generate Dataset</param>
        /// <returns>DataSet</returns>
        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            try
            {
                

                // A new worker per call, so no state carries over between report runs.
                PrivateEquityPortfolioValuationReport reports = new PrivateEquityPortfolioValuationReport(this.dataLibrary);
                return reports.ProcessData(processParameters);
            }
            catch
            {
                throw;
            }
        }
    }
}
