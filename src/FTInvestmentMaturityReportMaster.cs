/*
 * Adapts the IProcessReportData entry point to FTInvestmentMaturityReport: each call builds a new
 * worker over the stored DataLib, returns its DataSet and lets any exception pass through
 * unchanged.
 */
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;


namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class FTInvestmentMaturityReportMaster : IProcessReportData
    {

    #region Variables
        DataLib dataLibrary = null;
        # endregion Variables

        # region constructor
        public FTInvestmentMaturityReportMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        # endregion constructor

        # region IProcessReportData Members

        public System.Data.DataSet ProcessReportData(ProcessParameters processParameters)
        {
            try
            {
                // No state is kept between calls; the DataLib is the only thing shared.
                FTInvestmentMaturityReport fixedInvestment = new FTInvestmentMaturityReport(dataLibrary);
                return fixedInvestment.ProcessReportData(processParameters);
            }
            catch
            {
                throw;
            }
        }

        # endregion IProcessReportData Members

    }
}
