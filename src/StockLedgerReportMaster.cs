/*
 * Exposes the stock ledger report through IProcessReportData and INLDAL. Each call is handed to a
 * new StockLedgerReport built on the same DataLib: ProcessReportData goes to ProcessData, and
 * GetDetailsData goes to GetSTLedgerDetailsData.
 */
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared;
using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class StockLedgerReportMaster : IProcessReportData, INLDAL
    {
        DataLib dataLibrary;
        #region Constructor
        public StockLedgerReportMaster(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        #endregion
        #region ProcessReportData
        public DataSet ProcessReportData(ProcessParameters parameters)
        {
            StockLedgerReport stockLedger = null;
            try
            {
                // A fresh instance per call keeps its connection and temp-table fields from being
                // shared between calls.
                stockLedger = new StockLedgerReport(dataLibrary);
                return stockLedger.ProcessData(parameters);
            }
            catch
            {
                throw;
            }
        }
        #endregion
        public DataSet GetDetailsData(Bralerio.Shared.Report.ProcessParameters parameters)
        {
            StockLedgerReport stockLedger = null;
            try
            {
                stockLedger = new StockLedgerReport(dataLibrary);
                return stockLedger.GetSTLedgerDetailsData(parameters);
            }
            catch
            {
                throw;
            }
        }

    }
}
