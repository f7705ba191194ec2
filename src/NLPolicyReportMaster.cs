/*
 * Serves the renewal list report through IProcessReportData by creating an NLPolicyReport on the
 * stored DataLib for each request and returning its DataSet unchanged; exceptions are rethrown as
 * they arrive.
 */
using System.Data;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class NLPolicyReportMaster:IProcessReportData
    {
        private DataLib dataLibrary = null;
        /// <summary>
        /// Keeps the data library for later report requests.
        /// </summary>
        public NLPolicyReportMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }        

        #region Public Methods

        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            NLPolicyReport nlPolicyReport = null;
            try
            {
                nlPolicyReport = new NLPolicyReport(dataLibrary);
                return (nlPolicyReport.ProcessReportData(processParameters));
            }
            catch
            {
                throw;
            }
        }
        #endregion

    }
}
