/*
 * Adapts IProcessReportData to FixedTermInvestmentReport: each call builds a new report worker
 * over the stored DataLib and returns its single-table DataSet, passing exceptions through
 * unchanged.
 */
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class FixedTermInvestmentReportMaster : IProcessReportData
    {
        #region Variables
        DataLib dataLibrary = null;
        #endregion Variables

        #region Constructor
        public FixedTermInvestmentReportMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        #endregion Constructor

        #region IProcessReportData Members
        public System.Data.DataSet ProcessReportData(ProcessParameters processParameters)
        {
            try
            {
                // The worker's connection and temp-table fields start fresh on every call.
                FixedTermInvestmentReport FTInvestment = new FixedTermInvestmentReport(dataLibrary);
                return FTInvestment.ProcessReportData(processParameters);
            }
            catch
            {
                throw;
            }
        }
        #endregion  IProcessReportData Members
    }
}
