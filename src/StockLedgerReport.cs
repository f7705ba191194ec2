/*
 * Builds the stock ledger report and the detail data behind it. ProcessReportData first prepares
 * temporary tables on a connection held in instance fields, then runs spREStockLedger with the
 * price and transaction cut-off dates and returns its rows as the table "StocksLedgerTable".
 * ProcessData then walks those rows in place, filling a per-scrip XIRR and, for each group and
 * member, an XIRR and an absolute return. Group and member figures are computed when the ID
 * changes from the previous row and carried over to the rows that follow. XIRR figures come from
 * transactions fetched by the XIRR class and are solved by CalculateXIRR, which adds a closing
 * market-value flow. The remaining methods run detail procedures for one member and scrip, and
 * GetSTLedgerDetailsData pairs the ledger details with that scrip's row from STPortfolioValuation.
 */
using System;
using System.Data;
using System.Linq;

using Bralerio.AppServices.DataAccess.IDAL.VMGold;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Bralerio.Shared;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.MF.Common;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold.Common;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.DEMaster;
using Bralerio.Shared.Report;



namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class StockLedgerReport
    {
        DataLib dataLibrary;
        /// <summary>
        /// Set by CreateTemporaryTables and then used by ProcessReportData to build the session
        /// filter tables on the same connection, so CreateTemporaryTables must run first.
        /// </summary>
        IDbConnection conn = null;
        CommonLib commonLibSQLDAL = null;
        string dbName = "";

        #region Constructor
        public StockLedgerReport(Bralerio.Shared.DataAccess.DataLib dataLib)
        {
            dataLibrary = dataLib;
        }
        #endregion

        #region ProcessData
        /// <summary>
        /// Returns the dataset from ProcessReportData with XIRR and absolute-return columns filled
        /// row by row. Per-group and per-member figures are cached across consecutive rows with the
        /// same ID.
        /// </summary>
        internal System.Data.DataSet ProcessData(ProcessParameters processParameters)
        {
            System.Data.DataSet dataSet = null;
            bool doCalculateXIRRVal = true;
            DataTable summaryData = null;
            DataRowCollection rows = null;
            double MemberMarketValue = 0;
            DateTime tillDate, lastwithdrawlDate;
            // Last group and member IDs seen. Because they start at 0, a first row whose ID is 0
            // takes the carry-over branch and gets the starting zero values.
            int groupid = 0;
            int memberID = 0;
            double grpMarketValue = 0;
            double memMarketValue = 0;
            double memSoldAmt = 0;
            double memBroughtAmt = 0;
            double memValueHeld = 0;
            double grpValueHeld = 0;
            double grpSoldAmt = 0;
            double grpBroughtAmt = 0;
            // XIRR of the first row of the current group or member, copied onto that group's or
            // member's following rows.
            double strtMemXirrVal = 0;
            double strtGrpXirrVal = 0; 

          
            try
            {                
                // Runs the procedure and builds the temporary tables; everything below only edits
                // the returned rows.
                dataSet = ProcessReportData(processParameters);

                // Both dates are turned into strings and parsed back, so parsing follows the
                // current culture. tillDate is passed on to fetch XIRR transactions, and
                // lastwithdrawlDate becomes the date of the closing cash flow.
                tillDate = Convert.ToDateTime(processParameters.Item("priceUptoDate").Value.ToString());
                lastwithdrawlDate = Convert.ToDateTime(processParameters.Item("transactionUptoDate").Value.ToString());
                // When the flag is absent, XIRR is calculated; when it is false, the rows are
                // returned as the procedure produced them.
                if (processParameters.Item("CalculateXIRR") != null)
                {
                    doCalculateXIRRVal = Convert.ToBoolean(processParameters.Item("CalculateXIRR").Value.ToString());
                }
                // A missing or empty ledger table leaves the dataset unchanged.
                if (dataSet.Tables["StocksLedgerTable"] != null && dataSet.Tables["StocksLedgerTable"].Rows.Count > 0)
                {
                    rows = dataSet.Tables["StocksLedgerTable"].Rows;
                    //Assign the as on date last withdrawal date
                    DateTime XIRRLasstwithdrawl = Convert.ToDateTime(processParameters.Item("transactionUptoDate").Value);
                    foreach (DataRow dr in rows)
                    {

                        MemberMarketValue = dataSet.Tables["StocksLedgerTable"].Compute("Sum(MarketValue)", "Membid=" + dr["MembID"]?.ToString()) == DBNull.Value ? 0 : Convert.ToDouble(dataSet.Tables["StocksLedgerTable"].Compute("Sum(MarketValue)", "Membid=" + dr["MembID"]?.ToString()));

                        if (doCalculateXIRRVal)
                        {
                            // The per-scrip XIRR needs a market value for its closing flow, so
                            // rows without one are skipped.
                            if (dr["MarketValue"] != null && dr["MarketValue"] != DBNull.Value)
                            {
                                // Only rows that carry a ScriID get a per-scrip XIRR.
                                if (dr["ScriID"] == null || Convert.ToString(dr["ScriID"]) == "")
                                {
                                }
                                else
                                {
                                    // The per-scrip XIRR is scoped to the demat account and scrip,
                                    // with this row's MarketValue as the closing flow.
                                    dr["Xirr"] = GetXIRRFund(true, Convert.ToInt32(dr["DemaAccoID"]), Convert.ToInt32(dr["ScriID"]), Convert.ToDouble(dr["MarketValue"]), tillDate, lastwithdrawlDate);
                                }
                            }
                            // Recomputed only when GrouID differs from the previous row, so rows
                            // ordered by group are computed once per group. A group split across
                            // non-adjacent rows is simply recomputed.
                            if (groupid != Convert.ToInt32(dr["GrouID"]))
                            {
                                // SUM ignores nulls and yields DBNull when no row has a value,
                                // which is mapped to 0. For example, two group rows worth 500 and
                                // 700 give 1200.
                                grpMarketValue = dataSet.Tables["StocksLedgerTable"].Compute("SUM(MarketValue)", "GrouID=" + Convert.ToInt32(dr["GrouID"]).ToString()) == DBNull.Value ? 0 : Convert.ToDouble(dataSet.Tables["StocksLedgerTable"].Compute("SUM(MarketValue)", "GrouID=" + Convert.ToInt32(dr["GrouID"]).ToString()));
                                groupid = Convert.ToInt32(dr["GrouID"]);
                                dr["GroupXirr"] = GetXIRRGroup(true, Convert.ToInt32(dr["GrouID"]), grpMarketValue, Bralerio.Shared.VMGold.MF.XIRRType.IsGroupWise, tillDate, lastwithdrawlDate);
                                strtGrpXirrVal = Convert.ToDouble(dr["GroupXirr"]);
                                grpValueHeld = grpMarketValue;
                                // Sold and bought totals are summed over the whole group, not only
                                // the current row.
                                grpSoldAmt = Convert.ToDouble(dataSet.Tables["StocksLedgerTable"].Compute("SUM(SoldAmount)", "GrouID=" + Convert.ToInt32(dr["GrouID"]).ToString()));
                                grpBroughtAmt = Convert.ToDouble(dataSet.Tables["StocksLedgerTable"].Compute("SUM(BoughtAmount)", "GrouID=" + Convert.ToInt32(dr["GrouID"]).ToString()));
                                // Absolute return uses the group's summed market value as the
                                // value held.
                                dr["GrpAbsRet"] = GetAbsoluteReturns(grpValueHeld, grpSoldAmt, grpBroughtAmt);
                            }
                            else
                            {
                                // Later rows of the same group reuse the XIRR and absolute
                                // return from that group's first row.
                                dr["GroupXirr"] = strtGrpXirrVal;
                                dr["GrpAbsRet"] = GetAbsoluteReturns(grpValueHeld, grpSoldAmt, grpBroughtAmt);
                            }
                            // Same caching as for groups, keyed on MembID and using member-wise
                            // XIRR.
                            if (memberID != Convert.ToInt32(dr["MembID"]))
                            {
                                memMarketValue = dataSet.Tables["StocksLedgerTable"].Compute("SUM(MarketValue)", "MembID=" + Convert.ToInt32(dr["MembID"]).ToString()) == DBNull.Value ? 0 : Convert.ToDouble(dataSet.Tables["StocksLedgerTable"].Compute("SUM(MarketValue)", "MembID=" + Convert.ToInt32(dr["MembID"]).ToString()));
                                memberID = Convert.ToInt32(dr["MembID"]);
                                dr["MembXirr"] = GetXIRRGroup(true, Convert.ToInt32(dr["MembID"]), memMarketValue, Bralerio.Shared.VMGold.MF.XIRRType.IsMemberWise, tillDate, lastwithdrawlDate);
                                strtMemXirrVal = Convert.ToDouble(dr["MembXirr"]);

                                // The member's summed market value, used as the value held.
                                memValueHeld = memMarketValue;
                                memSoldAmt = Convert.ToDouble(dataSet.Tables["StocksLedgerTable"].Compute("SUM(SoldAmount)", "MembID=" + Convert.ToInt32(dr["MembID"]).ToString()));
                                memBroughtAmt = Convert.ToDouble(dataSet.Tables["StocksLedgerTable"].Compute("SUM(BoughtAmount)", "MembID=" + Convert.ToInt32(dr["MembID"]).ToString()));
                                dr["MembAbsRet"] = GetAbsoluteReturns(memValueHeld, memSoldAmt, memBroughtAmt);
                            }
                            else
                            {
                                // Reuses the member XIRR and totals computed on that member's
                                // first row.
                                dr["MembXirr"] = strtMemXirrVal;
                                dr["MembAbsRet"] = GetAbsoluteReturns(memValueHeld, memSoldAmt, memBroughtAmt);
                            }
                        }
                    }

                    summaryData = dataSet.Tables["StocksLedgerTable"];
                }
                else
                {
                    if (dataSet.Tables["StocksLedgerTable"] != null && dataSet.Tables["StocksLedgerTable"].Rows.Count == 0)
                        summaryData = dataSet.Tables["StocksLedgerTable"];
                }
                return dataSet;
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                throw ex;
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region Process Report Data
        /// <summary>
        /// Prepares the temporary tables, runs spREStockLedger and returns a new dataset named
        /// "StocksLedgerDataSet" holding one table, "StocksLedgerTable".
        /// </summary>
        internal DataSet ProcessReportData(ProcessParameters processParameters)
        {

            System.Data.DataSet dataSet = null;
            DataTable dtStocksLedgerTable = null;
            IDbDataParameter[] parameters = null;
            string procedureName = "";
            string accountJoinClause = "";
            string scripJoinClause = "";
            DataTable stocksLedgerTable = null;
            try
            {                
                // Must come first: it opens conn and creates commonLibSQLDAL, which the session
                // block below relies on.
                CreateTemporaryTables(processParameters, ref accountJoinClause, ref scripJoinClause);
                try
                {
                    // Each table in the session's "CommonFilterDataSet" is rebuilt as a temporary
                    // table on conn, keyed on its ID column.
                    if (System.Web.HttpContext.Current.Session["CommonFilterDataSet"] != null && (DataSet)System.Web.HttpContext.Current.Session["CommonFilterDataSet"] != null)
                    {
                        System.Data.DataSet commonFilterDataSet = (System.Data.DataSet)System.Web.HttpContext.Current.Session["CommonFilterDataSet"];
                        if (commonFilterDataSet != null)
                        {
                            string TableName = "";
                            foreach (DataTable dt in commonFilterDataSet.Tables)
                            {
                                // A table named Filter becomes TempFilter.
                                TableName = "Temp" + dt.TableName;
                                // Dropping before creating lets a table left by an earlier run be
                                // rebuilt with the current session data.
                                commonLibSQLDAL.DropTempTable(conn, TableName);
                                commonLibSQLDAL.CreateTempTable(conn, TableName, dt.AsDataView(), "ID");
                            }
                        }
                    }
                }
                catch
                {

                }
                // Exactly three parameters are always sent.
                parameters = new IDbDataParameter[3];

                parameters[0] = dataLibrary.CreateParameter("@priceUptoDate", DbType.DateTime, processParameters.Item("priceUptoDate").Value);
                parameters[1] = dataLibrary.CreateParameter("@transactionUptoDate", DbType.DateTime, processParameters.Item("transactionUptoDate").Value);

                // @IsInveWise defaults to 1 when the caller gives no value.
                if (processParameters.Item("IsInveWise") != null)
                {
                    parameters[2] = dataLibrary.CreateParameter("@IsInveWise", DbType.Int16, processParameters.Item("IsInveWise").Value);
                }
                else
                {
                    parameters[2] = dataLibrary.CreateParameter("@IsInveWise", DbType.Int16, 1);
                }

                // The procedure name is qualified with the common database name and object owner
                // of the database in use.
                procedureName = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spREStockLedger";
                dtStocksLedgerTable = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, procedureName, parameters).Tables[0];
                dtStocksLedgerTable.TableName = "StocksLedgerTable";

                // A copy is taken because a DataTable can belong to only one DataSet, and the
                // original still belongs to the set returned by ExecuteDataset.
                stocksLedgerTable = dtStocksLedgerTable.Copy();

                dataSet = new DataSet("StocksLedgerDataSet");
                dataSet.Tables.Add(stocksLedgerTable);

                return dataSet;
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                throw ex;
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region CreateTemporaryTables
        /// <summary>
        /// Opens the connection used for the temporary tables and picks the CommonLib and database
        /// name. It also creates TempAccountTable from the tempCustomer view when that view has
        /// rows.
        /// </summary>
        private void CreateTemporaryTables(ProcessParameters processParameters, ref string accountJoinClause, ref string scripJoinClause)
        {
            DataView tempCustomer = null;
            string newDBName = "";
            try
            {
                conn = dataLibrary.GetConnection();
                // The tempCustomer value must be a DataView or null; any other type makes this
                // cast throw.
                tempCustomer = (DataView)processParameters.Item("tempCustomer").Value;

                // newDBName is always empty here, so the application database is always used.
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

                // With no customers, no account table is created and accountJoinClause keeps its
                // incoming value.
                if (tempCustomer != null && tempCustomer.Count > 0)
                {
                    // The customer view is loaded keyed on its LookUpID column, and the join
                    // clause it returns is handed back through the ref argument.
                    accountJoinClause = commonLibSQLDAL.CreateTempTable(conn, "TempAccountTable", tempCustomer, "LookUpID");
                }
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                throw ex;
            }
            catch
            {
                throw;
            }
        }
        #endregion


        #region GetStockTransactionView
        /// <summary>
        /// Runs spStockTransView for one member and returns its first result table.
        /// </summary>
        internal DataTable GetStockTransaction(DBParameters parameters)
        {
            string procedureName = "";
            IDbDataParameter[] dbParameters = null;
            DataTable StockTrasactionData = null;
            

            try
            {
                dbParameters = new IDbDataParameter[1];
                // Here the tempCustomer parameter carries a member ID, not a DataView, and its
                // value goes straight into @Membid.
                dbParameters[0] = dataLibrary.CreateParameter("@Membid", DbType.Int32, parameters.Item("tempCustomer").Value);

                procedureName = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spStockTransView";
                StockTrasactionData = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, procedureName, dbParameters).Tables[0];

                return StockTrasactionData;
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                throw ex;
            }
            catch
            {
                throw;
            }

        }

        #endregion

        #region GetStockDetailTrans
        /// <summary>
        /// Runs spStockTranReportView for one member and scrip, read from the keys "membid" and
        /// "ScriptID", and returns the first result table.
        /// </summary>
        internal DataTable GetStockDetailTrans(DBParameters parameters)
        {
            string procedureName = "";
            IDbDataParameter[] dbParameters = null;
            DataTable StockTrasactionData = null;


            try
            {
                dbParameters = new IDbDataParameter[2];
                dbParameters[0] = dataLibrary.CreateParameter("@Membid", DbType.Int32, parameters.Item("membid").Value);
                dbParameters[1] = dataLibrary.CreateParameter("@ScripID", DbType.Int32, parameters.Item("ScriptID").Value);

                procedureName = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spStockTranReportView";
                StockTrasactionData = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, procedureName, dbParameters).Tables[0];

                return StockTrasactionData;
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                throw ex;
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region GetStockLedgerDetailsData
        /// <summary>
        /// Returns a dataset with two tables: the "StockLedger" details for one member and scrip,
        /// then that scrip's valuation rows as "StockTable".
        /// </summary>
        internal DataSet GetSTLedgerDetailsData(ProcessParameters parameters)
        {
            string procName = "";
            IDbDataParameter[] dbParameters = null;
            DataTable StockTrasactionData = null;
            DataTable mfScripStock = null;
            DataSet mfStock = null;
            DataView tempMembID = null;
            DataRow drow = null;
            DataRow[] rows = null;
            DataSet detailsDS = null;
            STPortfolioValuation PortValuation = null;
            try
            {
                mfScripStock = new DataTable();
                PortValuation = new STPortfolioValuation(dataLibrary);
                detailsDS = new DataSet();
                tempMembID = new DataView();
                mfStock = new DataSet();
                dbParameters = new IDbDataParameter[2];

                dbParameters[0] = dataLibrary.CreateParameter("@MembID", DbType.Int32, parameters.Item("MembID").Value);
                dbParameters[1] = dataLibrary.CreateParameter("@ScripID", DbType.Int32, parameters.Item("ScripID").Value);
                //Get all Stock Ledger Detail
                procName = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTLedgerDetailsGet";
                StockTrasactionData = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, procName, dbParameters).Tables[0];
                StockTrasactionData.TableName = "StockLedger";
                
                // Builds a one-row lookup table shaped like the tempCustomer view that the
                // valuation expects.
                tempMembID.Table = new DataTable("tempCustomer");
                tempMembID.Table.Columns.Add("LookUpID", typeof(Int32));
                drow = tempMembID.Table.NewRow();
                // The group ID is used only when IsGroupWise is 1 and a GroupID is supplied;
                // otherwise the member ID is used.
                if(parameters.Item("IsGroupWise") != null && Convert.ToInt16(parameters.Item("IsGroupWise").Value) == 1 && parameters.Item("GroupID") != null)
                    drow["LookUpID"] = parameters.Item("GroupID").Value;
                else
                    drow["LookUpID"] = parameters.Item("MembID").Value;

                tempMembID.Table.Rows.Add(drow);
                // This adds tempCustomer to the caller's own parameter collection, which the
                // valuation then reads.
                parameters.Add(new ProcessParameter("tempCustomer", tempMembID.Table.DefaultView));

                detailsDS = PortValuation.ProcessData(parameters);
                if (detailsDS.Tables.Count > 0)
                {
                    // Keeps only the requested scrip, so a ScripID of 42 gives the filter
                    // "ScriID=42".
                    rows = detailsDS.Tables[0].Select("ScriID=" + Convert.ToInt64(parameters.Item("ScripID").Value).ToString());

                    if (rows != null && rows.Length > 0)
                    {
                        if (rows.Length > 0)
                        {
                            mfScripStock =rows.CopyToDataTable();
                        }
                    }
                    // With no matching rows, the table stays the empty, column-less one created at
                    // the start, but it still gets this name.
                    mfScripStock.TableName = "StockTable";
                }
                // The ledger table is copied because it still belongs to the dataset returned by
                // ExecuteDataset.
                mfStock.Tables.Add(StockTrasactionData.Copy());

                 mfStock.Tables.Add(mfScripStock.Copy());

                return mfStock;
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                throw ex;
            }
            catch
            {
                throw;
            }
        }
        #endregion


        /// <summary>
        /// XIRR for one scrip in one demat account: XIRR.GetXIRR supplies the transactions up to
        /// tillDate, and CalculateXIRR adds marketValue as the closing flow on lastwithdrawlDate.
        /// </summary>
        internal double GetXIRRFund(bool isConsiderRecentTransactions, int DematAccoID, int ScriID, double marketValue, DateTime tillDate, DateTime lastwithdrawlDate)
        {
            double xirrVal = 0;
            DataTable dtXIRRTransactions = null;
            XIRR memberXIRR = null;
            try
            {
                memberXIRR = new XIRR("", dataLibrary);

                dtXIRRTransactions = memberXIRR.GetXIRR(isConsiderRecentTransactions, DematAccoID, ScriID, marketValue, tillDate);
                xirrVal = this.CalculateXIRR(dtXIRRTransactions, marketValue, lastwithdrawlDate);
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                throw ex;
            }
            catch
            {
                throw;
            }
            finally
            {
                memberXIRR = null;
            }
            return xirrVal;
        }
        /// <summary>
        /// Same as GetXIRRFund, but the transactions come from a group or a member, as chosen by
        /// isGroupMemberXIRR, with groupMemberID as the ID.
        /// </summary>
        internal double GetXIRRGroup(bool isConsiderRecentTransactions, int groupMemberID, double marketValue, Bralerio.Shared.VMGold.MF.XIRRType isGroupMemberXIRR, DateTime tillDate, DateTime lastwithdrawlDate)
        {
            DataTable dtXIRRTransactions = null;
            XIRR memberXIRR = null;
            double xirrVal = 0;
            try
            {
                memberXIRR = new XIRR("", dataLibrary);
                dtXIRRTransactions = memberXIRR.GetXIRR(isConsiderRecentTransactions, groupMemberID, marketValue, isGroupMemberXIRR, tillDate);
                xirrVal = this.CalculateXIRR(dtXIRRTransactions, marketValue, lastwithdrawlDate);
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                throw ex;
            }
            catch
            {
                throw;
            }
            return xirrVal;
        }
        /// <summary>
        /// Percentage gain of held value plus sales over purchases. For example, 1200 held, 300
        /// sold and 1000 bought give (1500 − 1000) / 1000 × 100 = 50. A boughtAmount of 0 gives
        /// Infinity or NaN under double arithmetic, not an exception.
        /// </summary>
        internal double GetAbsoluteReturns(double valueHeld, double soldAmount, double boughtAmount)
        {
            double absoluteRetVal = 0;
            try
            {
                absoluteRetVal = ((valueHeld + soldAmount) - boughtAmount) / boughtAmount * 100;

            }
            catch
            {
                throw;
            }
            return absoluteRetVal;
        }

        /// <summary>
        /// Turns the transaction rows into dated cash flows, adds the closing value, and returns
        /// the XIRR solved by Financial.XIRR.
        /// </summary>
        internal double CalculateXIRR(DataTable xIRRData, double marketValue, DateTime lastWithdrawalDate)
        {
            double tmpXirrVal = 0;
            double xirrVal = 0;
            XIRRValues xirrValues = null;
            Bralerio.Shared.Financial financial = new Bralerio.Shared.Financial();

            try
            {
                xirrValues = new XIRRValues();

                if (xIRRData.Rows.Count != 0)
                {
                    foreach (DataRow row in xIRRData.Rows)
                    {
                        // Type 1 rows become outflows: an Amount of 1000 is added as −1000. All
                        // other types stay positive.
                        if (Convert.ToByte(row["TranTypeID"]) == 1)
                        {
                            tmpXirrVal = Convert.ToDouble(row["Amount"]) * -1;
                        }
                        else
                        {
                            tmpXirrVal = Convert.ToDouble(row["Amount"]);
                        }
                        xirrValues.Add(new Bralerio.Shared.XIRRValue(Convert.ToDateTime(row["TranDate"].ToString()), tmpXirrVal));
                    }
                }
                // The closing flow is always added, even when there are no transaction rows. For
                // example, −1000 invested followed by 1100 here yields a positive rate.
                xirrValues.Add(new Bralerio.Shared.XIRRValue(lastWithdrawalDate, marketValue));
                xirrVal = financial.XIRR(xirrValues);
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                throw ex;
            }
            catch
            {
                throw;
            }
            return xirrVal;
        }
    
    }
}
