/*
 * Produces data for the stock capital gains report. StockCapitalGainsMaster implements
 * IProcessReportData and dispatches. When an IsInwardData parameter equals 1, it returns
 * GetInwardData's purchase rows for one DemaAccoID. Otherwise it runs
 * StockCapitalGains.ProcessReportData, which fills or drops a TempCustomers temp table on a
 * DataLib connection before calling uspStockCapitalGains with a group-wise flag and a start and
 * end date.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bralerio.Shared;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold.MF.Common;
using Bralerio.Shared.VMGold.DataAccess;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.Common;
using Bralerio.Shared.VMGold.WM.CommonLibrary;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    internal class StockCapitalGains
    {
        private DataLib dataLibrary;

        /// <summary>
        /// Set by GetInwardData. ProcessReportData uses its own local connection instead.
        /// </summary>
        private IDbConnection conn = null;

        #region "Constructors"
        public StockCapitalGains(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        #endregion

        /// <summary>
        /// Builds three typed SqlClient parameters and prepares the TempCustomers table from the
        /// TempCustomers DataView. It then runs uspStockCapitalGains in the application database
        /// and names the first result table StockCapitalGainsTable. Any exception is rethrown to
        /// the caller.
        /// </summary>
        internal DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataSet processData;
            DataView MAData = null;
            CommonLib commonLibSQLDAL=null;
            string tempTableName = "";

            IDbDataParameter[] parameters = null;
            IDbConnection conn=null;

            string packageName = null;
            try
            {
                commonLibSQLDAL = new CommonLib(dataLibrary);
                conn = dataLibrary.GetConnection();

                parameters = new IDbDataParameter[3];

                parameters[0] = new System.Data.SqlClient.SqlParameter("@isGroupWise", System.Data.SqlDbType.Bit);
                parameters[1] = new System.Data.SqlClient.SqlParameter("@financialStartDate", System.Data.SqlDbType.DateTime);
                parameters[2] = new System.Data.SqlClient.SqlParameter("@financialEndDate", System.Data.SqlDbType.DateTime);

                // A callByMail value of 1 sets @isGroupWise to true. Any other number sets it to
                // false, and a non-numeric value throws.
                if (Convert.ToInt32(processParameters.Item("callByMail").Value) == 1)
                {
                    parameters[0].Value = true;
                }
                else
                {
                    parameters[0].Value = false;
                }
                // Both dates are converted and then formatted as day, abbreviated month name and
                // four-digit year strings. The month name follows the current culture.
                parameters[1].Value = Convert.ToDateTime(processParameters.Item("StartDate").Value).ToString("dd-MMM-yyyy");
                parameters[2].Value = Convert.ToDateTime(processParameters.Item("EndDate").Value).ToString("dd-MMM-yyyy");

                // The TempCustomers value must be a DataView or null. Any other type throws
                // InvalidCastException.
                MAData = (DataView)processParameters.Item("TempCustomers").Value;
                if (MAData != null && MAData.Count > 0)
                {
                    // With customers selected, the temp table is filled keyed on LookUpID. With
                    // none, any existing TempCustomers table on the connection is dropped instead,
                    // so an earlier selection does not remain.
                    tempTableName = commonLibSQLDAL.CreateTempTable(conn, "TempCustomers", MAData, "LookUpID");
                }
                else
                {
                    commonLibSQLDAL.DropTempTable(conn, "TempCustomers");
                }


                packageName = Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".uspStockCapitalGains";
                processData = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, packageName, parameters);

                processData.Tables[0].TableName = "StockCapitalGainsTable";
               

            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {

            }
            return processData;
        }


        /// <summary>
        /// Reads purchase rows for one DemaAccoID through uspStockCapitalGainsInward, with the id
        /// converted to an int and written into the query text. Returns them in a DataSet whose
        /// name and single table are both StockPurchaseData.
        /// </summary>
        internal DataSet GetInwardData(ProcessParameters parameters)
        {
            DataSet resultSet = null;
            DataTable dtItem = null;
            
            int DemaAccoID = 0;
            string query= null;
            
            CommonLib commonLibSQLDAL=null;

            try
            {

           
            commonLibSQLDAL = new CommonLib(dataLibrary);
            // The connection is kept in the field and passed to GetDataTable for this query.
            conn = dataLibrary.GetConnection();
                DemaAccoID = Convert.ToInt32(parameters.Item("DemaAccoID").Value);
                query = "EXECUTE " + Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse) + "."
                    + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".uspStockCapitalGainsInward "
                        + DemaAccoID.ToString();

                dtItem = dataLibrary.GetDataTable(conn, query, "StockPurchaseData");

                resultSet = new DataSet("StockPurchaseData");
                resultSet.Tables.Add(dtItem);


            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally{
            
            }
            return resultSet;

        }
    }

    #region "StockCapitalGains Class Master"

    /// <summary>
    /// Provides the data for the stock capital gains report.
    /// </summary>
    public class StockCapitalGainsMaster : IProcessReportData
    {
        private DataLib dataLibrary;   

        /// <summary>
        /// Stores the DataLib for the StockCapitalGains instance created on each call.
        /// </summary>
        public StockCapitalGainsMaster(DataLib dataLib)
        {
            
            dataLibrary = dataLib;
        }     

        #region "IProcessReportData Members"

        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            try
            {
                StockCapitalGains report = new StockCapitalGains(dataLibrary);
                    
                
                // Checking for null first lets callers leave IsInwardData out entirely and still
                // get the full report. A present value must convert to an int.
                if (processParameters.Item("IsInwardData") != null && Convert.ToInt32(processParameters.Item("IsInwardData").Value) == 1)
                {
                   return report.GetInwardData(processParameters);
                }
                else
                {
                    return report.ProcessReportData(processParameters);
                }
            }
            catch
            {
                throw;
            }
        }

        #endregion
    }
    #endregion


}
