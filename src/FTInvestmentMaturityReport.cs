/*
 * Runs the fixed-term investment maturity stored procedure in the common database for a date range
 * and returns its result set unchanged. FTInvestmentMaturityReportMaster creates this class with
 * the caller's DataLib and forwards report requests to it.
 */
using System;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using System.Data;
using System.Data.SqlClient;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class FTInvestmentMaturityReport
    {

        private DataLib dataLibrary;
        # region constructor

        public FTInvestmentMaturityReport(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        # endregion constructor


        internal DataSet ProcessReportData(ProcessParameters processParameters)
        {
            string newSpName = "";                        
            IDbDataParameter[] parms = null;
            DataSet ds = null;

            try
            {
                ds = new DataSet();
                // Both bounds are read without a null check, so the fromDate and toDate entries
                // must be present before the procedure runs.
                parms = new IDbDataParameter[2];
                
                parms[0] = dataLibrary.CreateParameter("@fromDate", DbType.DateTime, processParameters.Item("fromDate").Value);
                parms[1] = dataLibrary.CreateParameter("@toDate", DbType.DateTime, processParameters.Item("toDate").Value);

                // The procedure name is qualified as database.owner.procedure, with the database
                // chosen by DBSettings from the DataLib's DBInUse.
                newSpName = Bralerio.Shared.VMGold.DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spREFixedTermInvestmentMaturity";

                ds = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, newSpName, parms);
                return ds;

            }
            catch (SqlException err)
            {
                throw err;
            }
            catch
            {
                throw;
            }


        }

    }
}
