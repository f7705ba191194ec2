/*
 * Builds the bullion transaction report. It first creates temporary tables for selected customers
 * and for any filter tables stored in the web session, then runs spREBullionTransaction with the
 * filter type and returns the first result table as bullionTransTable inside a DataSet of the same
 * name. CreateTemporaryTables must run before the filter step, because it sets the connection and
 * CommonLib helper that the filter step uses. The connection, helper and database name are fields
 * that only that method sets.
 */
#region NAMESPACES
using System;
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.Report;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using System.Data.SqlClient;
#endregion NAMESPACES

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    internal class BullionTransactionReport
    {
        #region Private Variables
        private DataLib dataLibrary;
        /// <summary>
        /// Connection obtained from DataLib in CreateTemporaryTables; temp tables are created on
        /// it.
        /// </summary>
        IDbConnection conn = null;
        private CommonLib commonLibSQLDAL = null;
        /// <summary>
        /// Set to the application database name in CreateTemporaryTables.
        /// </summary>
        private string dbName = "";
        #endregion Private Variables
        public BullionTransactionReport(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #region Report Methods
        internal DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataTable dt = null;
            DataSet ds = new DataSet("bullionTransTable");
            DataTable masterTable = null;
            string procName = "";
            string accountJoinClause = "";
            int filterType = 0;

            try
            {
                // Create Temporary tables
                CreateTemporaryTables(processParameters, ref accountJoinClause);

                #region Get Data

                try
                {
                    // Every failure in this block is swallowed, including HttpContext.Current
                    // being null outside a web request, so the report then runs without these
                    // filter tables.
                    if (System.Web.HttpContext.Current.Session["CommonFilterDataSet"] != null)
                    {
                        DataSet commonFilterDataSet = (DataSet)System.Web.HttpContext.Current.Session["CommonFilterDataSet"];
                        if (commonFilterDataSet != null)
                        {
                            String tblName = "";
                            foreach (DataTable dtn in commonFilterDataSet.Tables)
                            {
                                // Each filter table is created as Temp plus its name, so Region
                                // becomes TempRegion. It is dropped first so that repeated runs
                                // replace it, and it is keyed on its ID column.
                                tblName = "Temp" + dtn.TableName;
                                commonLibSQLDAL.DropTempTable(conn, tblName);
                                commonLibSQLDAL.CreateTempTable(conn, tblName, dtn.AsDataView(), "ID");
                            }
                        }
                    }
                }
                catch
                { }

                // FilterType must hold a boxed Int32, or the cast throws InvalidCastException.
                filterType = (int)processParameters.Item("FilterType").Value;

                // The filter type is appended to the command text as the procedure's argument, so
                // 2 gives "<common db>.<owner>.spREBullionTransaction 2", run as a text command
                // without parameters.
                procName = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spREBullionTransaction " + filterType.ToString();

                dt = dataLibrary.ExecuteDataset(CommandType.Text, procName).Tables[0];
                dt.TableName = "bullionTransTable";

                // Copied because the table already belongs to the DataSet returned by
                // ExecuteDataset.
                masterTable = dt.Copy();
                ds.Tables.Add(masterTable);

                return ds;

                #endregion Get Data
            }
            catch (SqlException sqlErr)
            {
                throw sqlErr;
            }
            catch
            {
                throw;
            }
        }
        #endregion Report Methods


        #region Private Methods
       
        #region CreateTemporaryTables
        /// <summary>
        /// Creates the temporary customer table used by the report
        /// </summary>
        /// <param name="processParameters"></param>
        /// <param name="accountJoinClause"></param>
        private void CreateTemporaryTables(ProcessParameters processParameters, ref string accountJoinClause)
        {
            // newDBName starts empty and is not changed before the test below, so the first branch
            // runs: CommonLib is built on DataLib and dbName becomes the application database
            // name.
            string newDBName = "";
            DataView dvTempTable = null;
            try
            {
                conn = dataLibrary.GetConnection();

                // TempCustomers must be a DataView or null; another type throws
                // InvalidCastException.
                dvTempTable = (DataView)(processParameters.Item("TempCustomers").Value);

                // Create the Temporary tables for customers
                if (newDBName == null || newDBName == "")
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

                // The TempMember table is only created when customers are supplied; otherwise
                // accountJoinClause keeps the value the caller passed.
                if (dvTempTable != null && dvTempTable.Count > 0)
                {
                    accountJoinClause = commonLibSQLDAL.CreateTempTable(conn, "TempMember", dvTempTable, "LookUpID");
                }
            }
            catch (SqlException sqlErr)
            {
                throw sqlErr;
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }

        #endregion CreateTemporaryTables
        
        #endregion Private Methods
    }
}
