/*
 * Loads the PPF challan report into a DataSet holding one table named PPFChallan.
 * ProcessReportData first has CreateTemporaryTables put the selected customers into #TempMember
 * and store the connection and CommonLib in fields. It then copies each table of the session's
 * CommonFilterDataSet into its own temporary table on that connection. Finally it runs
 * spREPPFChallan with the filter type and returns a copy of the first result table.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.Common;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using System.Web;
using Bralerio.Shared.VMGold.MF.Common;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    internal class PPFChallanReport
    {
        private DataLib dataLibrary = null;
        private IDbConnection conn = null;
        private CommonLib commonLibSQLDAL = null;
        private string dbName = "";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataLib">Data library used for database access</param>
        public PPFChallanReport(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        /// <summary>
        /// This method helps get the data for PPFChallan from SQL Database
        /// </summary>
        /// <param name="processParameters">Report parameters</param>
        /// <returns>Data set holding the challan table</returns>
        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataSet dsIntt = new DataSet("PPFChallanDataSet");
            DataTable dtIntt = null;
            IDbDataParameter[] parameters = null;
            string spName = "";
            string accountJoinClause = "";
            DataTable dt = null;
            DataView tempCustomers = new DataView();

            int FilterType; 
            try
            {
                //to create temporary Tables
                CreateTemporaryTables(processParameters, ref accountJoinClause);
                try
                {
                    // Each session table becomes a temporary table named Temp plus its table name,
                    // such as TempAccounts for a table Accounts, keyed on ID; dropping it first
                    // lets a repeated run replace it. The empty catch ignores any failure here,
                    // including a missing HttpContext outside a web request, so the report still
                    // runs.
                    if (System.Web.HttpContext.Current.Session["CommonFilterDataSet"] != null)
                    {
                        System.Data.DataSet commonFilterDataSet = (System.Data.DataSet)System.Web.HttpContext.Current.Session["CommonFilterDataSet"];
                        if (commonFilterDataSet != null)
                        {
                            string tableName = "";
                            foreach (DataTable dtTemp in commonFilterDataSet.Tables)
                            {
                                tableName = "Temp" + dtTemp.TableName;
                                commonLibSQLDAL.DropTempTable(conn, tableName);
                                commonLibSQLDAL.CreateTempTable(conn, tableName, dtTemp.AsDataView(), "ID");
                            }
                        }
                    }
                }
                catch
                {
                }
                // The value must be a boxed int: the (int) cast throws InvalidCastException for
                // any other type, such as a short or a string.
                FilterType = Convert.ToInt32((int)processParameters.Item("FilterType").Value);

                // The filter type is written straight into the command text after the procedure
                // name, e.g. FilterType 2 gives "...spREPPFChallan 2", so it runs as
                // CommandType.Text with no parameters.
                spName = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings .DBObjectOwner +  ".spREPPFChallan " +  FilterType.ToString() + "";

                dtIntt = dataLibrary.ExecuteDataset(CommandType.Text, spName, parameters).Tables[0];
                dtIntt.TableName = "PPFChallan";
                // A copy is added because the returned table already belongs to the DataSet from
                // ExecuteDataset, and a DataTable can belong to only one DataSet.
                dt = dtIntt.Copy();
                dsIntt.Tables.Add(dt);
                
                return dsIntt;
            }
            catch (SqlException sqlEx)
            {
                throw sqlEx;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// This method helps create temporary table
        /// </summary>
        /// <param name="processParameters">Report parameters holding the selected customers</param>
        /// <param name="accountJoinClause">Receives the join clause for the temporary table</param>
        private void CreateTemporaryTables(ProcessParameters processParameters, ref string accountJoinClause)
        {
            string newDBName = "";
            DataView tempCustomers = null;
            try
            {
                // Sets the conn, commonLibSQLDAL and dbName fields that ProcessReportData uses
                // afterwards, so this method must run before the session filter tables are built.
                conn = dataLibrary.GetConnection();
                tempCustomers = (DataView)processParameters.Item("tempCustomer").Value;
                if ((newDBName == null) || (newDBName == ""))
                {
                    commonLibSQLDAL = new CommonLib(dataLibrary);
                    dbName = DBSettings.AppDBName(dataLibrary.DBInUse);
                }
                else
                {
                    dbName = newDBName;
                    commonLibSQLDAL = new CommonLib(dbName, dataLibrary);
                    conn = dataLibrary.GetConnection();
                }
                // Only a non-null view with at least one row leads to #TempMember, built with
                // LookUpID as the column name.
                if ((tempCustomers != null) && (tempCustomers.Count > 0))
                {
                    accountJoinClause = commonLibSQLDAL.CreateTempTable(conn, "TempMember", tempCustomers, "LookUpID");
                }

            }
            catch (SqlException sqlEx)
            {
                throw sqlEx;
            }
            catch
            {
                throw;
            }
            finally
            {}
        }
    }
}
