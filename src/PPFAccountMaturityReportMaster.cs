/*
 * Public data-access entry for the PPF account maturity report, implementing
 * IPPFAccountMaturityReportDAL. Each of its three calls creates a fresh PPFAccountMaturityReport
 * with the constructor's DataLib and returns that object's result, rethrowing any exception
 * unchanged.
 */
using System.Data;
using System.Data.SqlClient;
using Bralerio.Shared.VMGold.Common;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;
using Bralerio.Shared;
namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class PPFAccountMaturityReportMaster : IPPFAccountMaturityReportDAL
    {
        #region class members
        /// <summary>
        /// Handed to every worker this class creates, so all report queries go through the same
        /// data access object.
        /// </summary>
        private DataLib dataLib = null;
        #endregion class members

        public PPFAccountMaturityReportMaster(Bralerio.Shared.DataAccess.DataLib dataLibrary)
        {
            dataLib = dataLibrary;
        } 

        /// <summary>
        /// This method is used to get the report data
        /// </summary>
        /// <param name="parameters">Paging, filter, sort and join parameters</param>
        /// <returns>The report rows</returns>
        public DataTable GetPPFAccountMaturityReportDetails(DBParameters parameters)
        {
            PPFAccountMaturityReport objPPFAcctMatDAL = null;
            try
            {
                objPPFAcctMatDAL = new PPFAccountMaturityReport(dataLib);
                return objPPFAcctMatDAL.GetPPFAccountMaturityReportDetails(parameters);
            }
            catch
            {
                throw;
            }
        }


        public DataTable GetPPFAccountMaturityDetails(DBParameters parameters)
        {
            PPFAccountMaturityReport objPPFAcctMatDAL = null;
            try
            {
                objPPFAcctMatDAL = new PPFAccountMaturityReport(dataLib);
                return objPPFAcctMatDAL.GetPPFAccountMaturityDetails(parameters);
            }
            catch
            {
                throw;
            }
        }

        public int GetPPFAccountMaturityRecordCount(DBParameters parameters)
        {
            PPFAccountMaturityReport objPPFAcctMatDAL = null;
            try
            {
                objPPFAcctMatDAL = new PPFAccountMaturityReport(dataLib);
                return objPPFAcctMatDAL.GetPPFAccountMaturityRecordCount(parameters);
            }
            catch
            {
                throw;
            }
        }
    }
}
