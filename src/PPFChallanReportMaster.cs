using System.Data  ;
using System.Data.SqlClient ;
using Bralerio.Shared.VMGold.Common ;
using Bralerio.Shared.DataAccess ;
using Bralerio.Shared.Report;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;


namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
   /// <summary>
   /// Report entry point for the PPF challan. Each call makes a new PPFChallanReport, and that
   /// object holds the connection and CommonLib in its own fields, so separate calls do not share
   /// them.
   /// </summary>
   public class PPFChallanReportMaster:IProcessReportData
    {
       #region class members
       private DataLib dataLibrary = null;
       #endregion class members
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataLib">Data library used for database access</param>
       public PPFChallanReportMaster(DataLib dataLib)
       {
           dataLibrary = dataLib;
       }

       /// <summary>
       /// This method helps get data for PPFChallan
       /// </summary>
       /// <param name="processParameters">Report parameters</param>
       /// <returns>Data set holding the challan table</returns>
        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            PPFChallanReport objPPFChallanDAL = null;

            try
            {
                objPPFChallanDAL = new PPFChallanReport(dataLibrary);
                return objPPFChallanDAL.ProcessReportData(processParameters);
            }
            catch
            {
                throw;
            }
       }
    }

}
