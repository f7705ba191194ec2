/*
 * Builds the renewal list report by reading the filter, paging and date values from
 * ProcessParameters, running spNLRenewalListGet in the common database and returning its first
 * result table inside a DataSet named REGeneralInsuranceDataSet. When FilterType is non-zero it
 * first calls CreateTemporaryTables, which loads the selected customers into a TempMember
 * temporary table through CommonLib on a connection from DataLib. The connection, CommonLib
 * instance and database name that step uses are kept in instance fields.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bralerio.Shared.Report;
using System.Data.OleDb;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    class NLPolicyReport
    {

        private DataLib dataLibrary = null;
        /// <summary>
        /// Connection on which the TempMember table is created; CreateTemporaryTables sets it.
        /// </summary>
        private IDbConnection conn = null;
        private CommonLib commonLibSQLDAL = null;
        private String dbName = "";

        public NLPolicyReport(DataLib dataLib)
        {
            this.dataLibrary = dataLib;
        }

        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            DataSet dataSet = new DataSet("REGeneralInsuranceDataSet");
            DataTable regeneralInsuranceTable = null;
            IDbDataParameter[] dbParameters = null;
            string procName = "";
            String accountJoinClause = "";
            DataTable tableNew = null;
            DataView customerView = new DataView();
            int filterType = 0;

            try
            {
                // A null FilterType value converts to 0, which skips the temporary-table step; a
                // DBNull value makes Convert throw instead.
                filterType = Convert.ToInt32(processParameters.Item("FilterType").Value);

                if (filterType != 0)
                {
                    CreateTemporaryTables(processParameters, ref accountJoinClause);
                }




                // The Int16 parameters hold FilterType, PolicyType, PageNumber and PageSize, so
                // each value must fit in -32768 to 32767.
                dbParameters = new IDbDataParameter[6];

                dbParameters[0] = this.dataLibrary.CreateParameter("@FromDate", DbType.DateTime, processParameters.Item("FromDate").Value);
                dbParameters[1] = this.dataLibrary.CreateParameter("@ToDate", DbType.DateTime, processParameters.Item("ToDate").Value);
                dbParameters[2] = this.dataLibrary.CreateParameter("@FilterType", DbType.Int16, processParameters.Item("FilterType").Value);
                dbParameters[3] = this.dataLibrary.CreateParameter("@PolicyType", DbType.Int16, processParameters.Item("PolicyType").Value);
                dbParameters[4] = this.dataLibrary.CreateParameter("@PageNumber", DbType.Int16, processParameters.Item("PageNumber").Value);
                dbParameters[5] = this.dataLibrary.CreateParameter("@PageSize", DbType.Int16, processParameters.Item("PageSize").Value);
               
                int policyType = Convert.ToInt16(processParameters.Item("PolicyType").Value);
                // Three-part name built from the common database for DBInUse and the configured
                // object owner.
                procName = DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNLRenewalListGet";
                regeneralInsuranceTable = this.dataLibrary.ExecuteDataset(CommandType.StoredProcedure, procName, dbParameters).Tables[0];
                regeneralInsuranceTable.TableName = "REGeneralInsuranceTable";
                // A DataTable can belong to one DataSet only, and this one already belongs to the
                // set ExecuteDataset returned, so a copy is added instead.
                tableNew = regeneralInsuranceTable.Copy();
                dataSet.Tables.Add(tableNew);
                return dataSet;
            }
            catch (SqlException exp)
            {
                throw exp;
            }
            catch
            {
                throw;
            }            
        }

        /// <summary>
        /// Reads the TempCustomer DataView. When it has at least one row, CommonLib creates the
        /// TempMember table from its LookUpID column and returns the join clause through
        /// accountJoinClause, which otherwise keeps its incoming value.
        /// </summary>
        private void CreateTemporaryTables(ProcessParameters processParameters, ref string accountJoinClause)
        {

            String newDBName = "";
            DataView customerView = null;

            try
            {
                conn = dataLibrary.GetConnection();
                customerView = (DataView)processParameters.Item("TempCustomer").Value;

                // newDBName starts empty, so this branch picks the application database for
                // DBInUse and a CommonLib built from the data library alone.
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

                if ((customerView != null) && (customerView.Count > 0))
                {
                    accountJoinClause = commonLibSQLDAL.CreateTempTable(conn, "TempMember", customerView, "LookUpID");
                }
            }
            catch (SqlException exp)
            {
                throw exp;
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
