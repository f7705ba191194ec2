/*
 * Loads the PPF passbook report into a DataSet with one table named PPFPassBook. ProcessReportData
 * has CreateTemporaryTables fill #TempMember from the selected customers and keep the connection
 * and CommonLib in fields. It then copies the session's CommonFilterDataSet tables into
 * Temp-prefixed temporary tables on that connection. Last, it calls the spREPPFPassbook stored
 * procedure with a date range and a group flag. ProcessReportData is internal, so it is only
 * reached from inside the assembly.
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
    public class PPFPassbookReport
    {
        private DataLib dataLibrary = null;
        private IDbConnection conn = null;
        private CommonLib commonLibSQLDAL = null;
        private string dbName = "";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataLib">Data library used for database access</param>
        public PPFPassbookReport(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        /// <summary>
        /// This method helps get the data for PPFPassbook
        /// </summary>
        /// <param name="processParameters">Report parameters</param>
        /// <returns>Data set holding the passbook table</returns>
        internal DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataSet dsIntt = new DataSet("PPFPassBookDataSet");
            DataTable dtIntt = null;
            IDbDataParameter[] parameters = null;
            string spName = "";
            string accountJoinClause = "";
            DataTable dt = null;
            DataView tempCustomers = new DataView();

            try
            {
                //to create temporary Tables
                CreateTemporaryTables(processParameters, ref accountJoinClause);
                try
                {
                    // Each session table is dropped and rebuilt as Temp plus its table name, keyed
                    // on ID, on the connection stored by CreateTemporaryTables; the empty catch
                    // ignores any failure, such as a missing HttpContext, and the report still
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


                // Three parameters in a fixed order: @fromDate and @toDate as DateTime from the
                // fromDate and toDate items, then @IsGroup as Int32.
                parameters = new IDbDataParameter[3];
                parameters[0] = dataLibrary.CreateParameter("@fromDate", DbType.DateTime, processParameters.Item("fromDate").Value);
                parameters[1] = dataLibrary.CreateParameter("@toDate", DbType.DateTime, processParameters.Item("toDate").Value);
                // When ProcessParameters has no IsGroupWise item, @IsGroup is sent as "0", so the
                // procedure always receives a value.
                if (processParameters.Item("IsGroupWise") != null)
                {
                     parameters[2] = dataLibrary.CreateParameter("@IsGroup", DbType.Int32, processParameters.Item("IsGroupWise").Value);
                }
                else
                {
                    parameters[2] = dataLibrary.CreateParameter("@IsGroup", DbType.Int32, "0");
                }

                // Unlike the challan query, this one runs as a stored procedure with named
                // parameters instead of as command text.
                spName = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spREPPFPassbook";

                dtIntt = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, spName, parameters).Tables[0];
                dtIntt.TableName = "PPFPassBook";
                // Copied because the returned table already belongs to the DataSet from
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
        /// This method helps create temporary tables
        /// </summary>
        /// <param name="processParameters">Report parameters holding the selected customers</param>
        /// <param name="accountJoinClause">Receives the join clause for the temporary table</param>
        private void CreateTemporaryTables(ProcessParameters processParameters, ref string accountJoinClause)
        {
            string newDBName = "";
            DataView tempCustomers = null;
            try
            {
                // Sets the conn, commonLibSQLDAL and dbName fields that ProcessReportData reuses
                // for the session filter tables, so this method must run first.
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
            {
            }
        }
    }
}
