/*
 * Implements IFTInvestmentMaturityTableViewDAL by forwarding each call to a new
 * FTInvestmentMaturityTableView built over the stored DataLib. GetTablePageView and
 * GetTableViewPageData both reach the same paged query, so either returns the same page for the
 * same parameters.
 */
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class FTInvestmentMaturityTableViewMaster : IFTInvestmentMaturityTableViewDAL
    {
        private DataLib dataLib = null;

        # region constructor
        public FTInvestmentMaturityTableViewMaster(DataLib dataLib)
        {
            this.dataLib = dataLib; 
        }
        # endregion constructor
        # region IFTInvestmentMaturityTableViewDAL Members

        /// <summary>
        /// Record lookups take the stored-procedure path; exceptions propagate unchanged.
        /// </summary>
        public System.Data.DataTable GetTableViewRecord(Shared.DBParameters parameters)
        {
            try
            {
                FTInvestmentMaturityTableView fixedincomeTableView = new FTInvestmentMaturityTableView(dataLib);
                return fixedincomeTableView.GetTableViewRecord(parameters);
            }
            catch
            {
                throw;
            }
           
        }

        /// <summary>
        /// Routes to the worker's GetTableViewPageData, exactly as the method below does.
        /// </summary>
        public System.Data.DataTable GetTablePageView(Shared.DBParameters parameters)
        {
            try
            {
                FTInvestmentMaturityTableView fixedincomeTableView = new FTInvestmentMaturityTableView(dataLib);
                return fixedincomeTableView.GetTableViewPageData(parameters);
            }
            catch
            {
                throw;
            }
        }

        public System.Data.DataTable GetTableViewPageData(Shared.DBParameters parameters)
        {
            try
            {
                FTInvestmentMaturityTableView fixedincomeTableView = new FTInvestmentMaturityTableView(dataLib);
                return fixedincomeTableView.GetTableViewPageData(parameters);
            }
            catch
            {
                throw;
            }
        }

        #endregion

        
    }
}
