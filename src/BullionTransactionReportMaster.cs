/*
 * Exposes the bullion transaction report through the report processing interface by creating a
 * BullionTransactionReport on the stored DataLib for each call and returning its DataSet.
 */
#region NAMESPACES
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;
#endregion NAMESPACES

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class BullionTransactionReportMaster : IProcessReportData
    {
        #region Private Variables
        private DataLib dataLibrary;
        #endregion Private Variables

        #region Constructors
        public BullionTransactionReportMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        #endregion Constructors
        #region Methods
        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            try
            {
               // A new instance per call means the connection and CommonLib helper fields it sets
               // are not shared between report runs.
               BullionTransactionReport bullionTransactionReport = new BullionTransactionReport(dataLibrary);
               return bullionTransactionReport.ProcessReportData(processParameters);
            }
            catch
            {
                throw;
            }
        }
        #endregion Methods
    }
}
