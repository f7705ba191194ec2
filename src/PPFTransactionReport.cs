/*
 * Builds PPF report data from stored procedures: a member's transactions, the detail transactions
 * for a member and script, and a passbook for a date range. For the passbook,
 * CreateTemporaryTables first loads the customer view into a TempMember temp table on a connection
 * from the DataLib. The passbook procedure then runs, and its table is copied into a DataSet named
 * PPFPassBookDataSet. The connection, helper library and database name live in fields that
 * CreateTemporaryTables sets.
 */
using System;
using System.Data;
using System.Web;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    internal class PPFTransactionReport
    {
        private DataLib dataLibrary;
        /// <summary>
        /// Set by CreateTemporaryTables from the DataLib and passed to the temp-table creation.
        /// </summary>
        IDbConnection conn = null;
        MF.CommonLib commonLibSQLDAL = null;
        /// <summary>
        /// Filled by CreateTemporaryTables with the application database name.
        /// </summary>
        string dbName = "";

        public PPFTransactionReport(DataLib dataLibrary)
        {
            this.dataLibrary = dataLibrary;
        }

        internal DataTable GetPPFTransaction(Shared.DBParameters parameters)
        {
            string StoredProc = "";
            IDbDataParameter[] commandParameters = null;
            DataTable dtppftrans = null;
            try
            {
                commandParameters = new IDbDataParameter[1];
                // The member id is taken from the tempCustomer item.
                commandParameters[0] = dataLibrary.CreateParameter("@Membid", DbType.Int32, parameters.Item("tempCustomer").Value);
                StoredProc = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFReportView";
                dtppftrans = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, StoredProc, commandParameters).Tables[0];
                return dtppftrans;
            }
            catch (System.Data.SqlClient.SqlException sqlExp)
            {
                throw sqlExp;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The detail transactions of one member's account.
        /// </summary>
        internal DataTable GetPPFDetailTrans(Shared.DBParameters parameters)
        {
            IDbDataParameter[] commandParameters = null;
            string storedProc = "";
            DataTable dtppfDetailTrans = null;
            try
            {
                commandParameters = new IDbDataParameter[2];
                commandParameters[0] = dataLibrary.CreateParameter("@Membid", DbType.Int32, parameters.Item("membid").Value);
                // The ScriptID item is sent as @ScripID.
                commandParameters[1] = dataLibrary.CreateParameter("@ScripID", DbType.Int32, parameters.Item("ScriptID").Value);
                storedProc = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFTranReportView";
                dtppfDetailTrans = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, storedProc, commandParameters).Tables[0];
                return dtppfDetailTrans;
            }
            catch (System.Data.SqlClient.SqlException sqlExp)
            {
                throw sqlExp;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns only the PPFPassBook table from ProcessReportData; the surrounding DataSet is
        /// discarded.
        /// </summary>
        internal DataTable ProcessData(Shared.DBParameters parameters)
        {
            DataTable dtFinal = null;
            DataSet dsFinal = null;
            try
            {
                dsFinal = ProcessReportData(parameters);
                dtFinal = dsFinal.Tables["PPFPassBook"];
                return dtFinal;
            }
            catch (System.Data.SqlClient.SqlException sqlExp)
            {
                throw sqlExp;
            }
            catch
            {
                throw;
            }
        }

        internal DataSet ProcessReportData(Shared.DBParameters parameters)
        {
            DataSet dsPassBook = new DataSet("PPFPassBookDataSet");
            DataTable PPFPassBook = null;
            IDbDataParameter[] commandParameters = null;
            string storedProc = "";
            string TempMemberTable = "";
            DataTable dtPassBook = null;
            DataView dv = new DataView();

            try
            {
                // Runs first, so that the TempMember table is in place before the passbook
                // procedure is called.
                CreateTemporaryTables(parameters, ref TempMemberTable);
                commandParameters = new IDbDataParameter[2];
                commandParameters[0] = dataLibrary.CreateParameter("@fromDate", DbType.DateTime, parameters.Item("fromDate").Value);
                commandParameters[1] = dataLibrary.CreateParameter("@toDate", DbType.DateTime, parameters.Item("toDate").Value);

                storedProc = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFPassbookRPTView";
                PPFPassBook = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, storedProc, commandParameters).Tables[0];

                PPFPassBook.TableName = "PPFPassBook";
                // A copy is added because the fetched table already belongs to the DataSet
                // returned by ExecuteDataset.
                dtPassBook = PPFPassBook.Copy();

                dsPassBook.Tables.Add(dtPassBook);

                return dsPassBook;
            }
            catch (System.Data.SqlClient.SqlException sqlExp)
            {
                throw sqlExp;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// newDBName starts empty, so the branch using the application database name always runs.
        /// The temp table is keyed on LookUpID from the customer view.
        /// </summary>
        private void CreateTemporaryTables(Shared.DBParameters parameters, ref string accountJoinClause)
        {
            string newDBName = "";
            DataView dvCustomer = null;
            try
            {
                conn = dataLibrary.GetConnection();
                // The tempCustomer item must hold a DataView. A null value leads to no temp table
                // being created.
                dvCustomer = (DataView)parameters.Item("tempCustomer").Value;

                if (newDBName == null || newDBName == "")
                {
                    commonLibSQLDAL = new MF.CommonLib(dataLibrary);
                    dbName = DBSettings.AppDBName(dataLibrary.DBInUse);
                }
                else
                {
                    dbName = newDBName;
                    commonLibSQLDAL = new MF.CommonLib(dbName, dataLibrary);

                    conn = dataLibrary.GetConnection();
                }
                // The view's LookUpID column supplies the key. When the view is empty, no table is
                // created and accountJoinClause keeps its value.
                if (dvCustomer != null && dvCustomer.Count > 0)
                    accountJoinClause = commonLibSQLDAL.CreateTempTable(conn, "TempMember", dvCustomer, "LookUpID");
            }
            catch (System.Data.SqlClient.SqlException sqlExp)
            {
                throw sqlExp;
            }
            catch
            {
                throw;
            }
        }
    }
}
