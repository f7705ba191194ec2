/*
 * Serves the portfolio events report through IProcessReportData, creating a PortfolioEventReport
 * on the stored DataLib for each request and returning its DataSet unchanged.
 */
using System.Data;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class PortfolioEventReportMaster:IProcessReportData
    {
        private DataLib dataLibrary;
        public PortfolioEventReportMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }        

        #region Public Methods

        /// <summary>
        /// Exceptions from the report are rethrown unchanged with a bare throw.
        /// </summary>
        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            try
            {
                PortfolioEventReport portfolioEventReport = new PortfolioEventReport(this.dataLibrary);
                return (portfolioEventReport.ProcessReportData(processParameters));
            }
            catch
            {
                throw;
            }
        }
        #endregion

    }
}
