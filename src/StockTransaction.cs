/*
 * Saves, deletes and checks stock transactions for a demat account, scrip and exchange by calling
 * stored procedures through a shared DataLib, and keeps the document files attached to them.
 * GetMasterRow and GetDetailData read data. SaveMaster and SaveMasterDetail both write the
 * transaction, call UpdateSTTTran, and copy a newly issued TranID back into the caller's row. The
 * deletes first load the stored row, mark it deleted and pass it to ValidateMaster. ValidateMaster
 * replays every transaction of that account, scrip and exchange in date order and rejects any
 * change that drives the running quantity below zero. SaveMasterDetail also copies or removes
 * attachment files under the configured application folder through CopyTempFiles and records them
 * in document and mapping tables.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using System.IO.IsolatedStorage;
using System.IO;


namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    /// <summary>
    /// Holds no state besides the DataLib passed in. Every stored procedure call, parameter
    /// creation and database-name lookup goes through that object.
    /// </summary>
    public class StockTransaction
    {
        #region PRIVATE VARIABLE

        /// <summary>
        /// Stays null after the parameterless constructor. The data methods dereference it without
        /// a check, so such an instance throws NullReferenceException on first use.
        /// </summary>
        private DataLib dataLibrary = null;
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Parameter less default CONSTRUCTOR for the StockTransaction class
        /// </summary>
        public StockTransaction()
        {
        }

        /// <summary>
        /// Use this constructor for any working instance. The DataLib runs every stored procedure,
        /// creates the parameters, and supplies the DBInUse value that picks the common database
        /// name.
        /// </summary>
        public StockTransaction(DataLib dataLibrary)
        {
            this.dataLibrary = dataLibrary;
        }
        #endregion

        #region METHODS FOR MASTER TABLE

        #region internal methods

        /// <summary>
        /// Loads one transaction row, or returns an empty detached row when nothing matches, so
        /// callers can use the result for both editing and creating.
        /// </summary>
        internal DataRow GetMasterRow(object primaryKey)
        {
            IDbDataParameter[] sqlParams = null;
            string lstrDBName = string.Empty;
            DBParameters primaryKeys = null;
            DataTable loMasterTempTable = null;
            DataRow loMasterRow = null;
            try
            {
                // The key must be a DBParameters; any other type throws InvalidCastException here.
                // A null key passes the cast but fails at Count.
                primaryKeys = (DBParameters)primaryKey;
                // More than one key item switches from lookup by transaction ID to lookup by
                // TranTypeID, MembID and DematAccoID. These are read by name, so a composite key
                // must carry all three names.
                if (primaryKeys.Count > 1)
                {
                    sqlParams = new IDbDataParameter[3];
                    sqlParams[0] = dataLibrary.CreateParameter("@trantypeID", DbType.Int32, primaryKeys.Item("TranTypeID").Value);
                    sqlParams[1] = dataLibrary.CreateParameter("@MembID", DbType.Int32, primaryKeys.Item("MembID").Value);
                    sqlParams[2] = dataLibrary.CreateParameter("@DematAccoID", DbType.Int32, primaryKeys.Item("DematAccoID").Value);
                    // Procedure names are three-part (common database for the DataLib's DBInUse,
                    // object owner, procedure), so the same code targets whichever database the
                    // DataLib is set to.
                    lstrDBName = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTTransactionType";
                    loMasterTempTable = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, lstrDBName, sqlParams).Tables[0];

                    // With no match, NewRow gives a detached row with the result's columns and
                    // default values, for the caller to fill as a new transaction. With several
                    // matches, the first row wins.
                    if (!(loMasterTempTable.Rows.Count > 0))
                        loMasterRow = loMasterTempTable.NewRow();
                    else
                        loMasterRow = loMasterTempTable.Rows[0];
                }
                else
                {
                    sqlParams = new IDbDataParameter[1];
                    // Single-key path: only the first key item is used and it is unboxed straight
                    // to int, so its value must be a boxed Int32, not a long or a string.
                    sqlParams[0] = dataLibrary.CreateParameter("@tranID", DbType.Int32, (int)primaryKeys.Item(0).Value);
                    lstrDBName = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTTransactionGet";
                    loMasterTempTable = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, lstrDBName, sqlParams).Tables[0];

                    if (!(loMasterTempTable.Rows.Count > 0))
                        loMasterRow = loMasterTempTable.NewRow();
                    else
                        loMasterRow = loMasterTempTable.Rows[0];
                }
                return loMasterRow;
            }
            catch (SqlException sqlexc)
            {
                throw sqlexc;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Inserts or updates one transaction from masterRow. Returns true on success; failures
        /// surface as exceptions, never as false.
        /// </summary>
        internal Boolean SaveMaster(DataRow masterRow)
        {
            IDbDataParameter[] sqlParams = null;
            Boolean lblnIsNew = false;
            string lstrCmdText = "";
            int iTranID = 0;
            try
            {
                // A DBNull or 0 TranID marks an insert: 0 is sent to the procedure and the issued
                // ID is copied back afterwards. Any other value updates that transaction.
                if (masterRow["TranID"] == DBNull.Value || Convert.ToInt32(masterRow["TranID"]) == 0)
                {
                    iTranID = 0;
                    lblnIsNew = true;
                }
                else
                    iTranID = Convert.ToInt32(masterRow["TranID"]);


                // Parameter names and types must match spSTTransactionSave. The row must contain
                // every column read below, or indexing throws ArgumentException.
                sqlParams = new IDbDataParameter[18];
                lstrCmdText = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTTransactionSave";
                sqlParams[0] = dataLibrary.CreateParameter("@demaAccoID", DbType.Int32, masterRow["DemaAccoID"]);
                sqlParams[1] = dataLibrary.CreateParameter("@brokID", DbType.Int32, masterRow["BrokID"]);
                sqlParams[2] = dataLibrary.CreateParameter("@scriID", DbType.Int32, masterRow["ScriID"]);
                sqlParams[3] = dataLibrary.CreateParameter("@exchID", DbType.Int32, masterRow["ExchID"]);
                sqlParams[4] = dataLibrary.CreateParameter("@tranDate", DbType.DateTime, masterRow["TranDate"]);
                sqlParams[5] = dataLibrary.CreateParameter("@tranTypeID", DbType.Int32, masterRow["TranTypeID"]);
                sqlParams[6] = dataLibrary.CreateParameter("@qty", DbType.Int32, masterRow["Qty"]);
                sqlParams[7] = dataLibrary.CreateParameter("@closBalaQty", DbType.Int32, masterRow["ClosBalaQty"]);
                sqlParams[8] = dataLibrary.CreateParameter("@price", DbType.Double, masterRow["Price"]);
                sqlParams[9] = dataLibrary.CreateParameter("@amount", DbType.Double, masterRow["Amount"]);
                // STT and Brokerage are the only fields given a default: DBNull becomes 0. Other
                // DBNull values pass through to the procedure as they are.
                sqlParams[10] = dataLibrary.CreateParameter("@sTT", DbType.Decimal, (masterRow["STT"] == DBNull.Value) ? 0 : masterRow["STT"]);
                sqlParams[11] = dataLibrary.CreateParameter("@brokerage", DbType.Double, (masterRow["Brokerage"] == DBNull.Value) ? 0 : masterRow["Brokerage"]);
                sqlParams[12] = dataLibrary.CreateParameter("@nettAmount", DbType.Double, masterRow["NettAmount"]);
                sqlParams[13] = dataLibrary.CreateParameter("@shorRema", DbType.String, masterRow["ShorRema"]);
                sqlParams[14] = dataLibrary.CreateParameter("@modiBy", DbType.Int32, masterRow["ModiBy"]);
                sqlParams[15] = dataLibrary.CreateParameter("@bankAccoID", DbType.Int32, masterRow["BankAccoID"]);
                sqlParams[16] = dataLibrary.CreateParameter("@BrokerName", DbType.String, masterRow["BrokerName"]);
                sqlParams[17] = dataLibrary.CreateParameter("@tranID", DbType.Int32, iTranID);
                // InputOutput lets the procedure return the new TranID in the same parameter that
                // carried the 0.
                sqlParams[17].Direction = ParameterDirection.InputOutput;
                dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, lstrCmdText, sqlParams);
                // Runs after the save, so the closing-balance procedure sees the stored
                // transaction. It keys only on account, scrip and exchange, so it does not need
                // the new TranID yet.
                UpdateSTTTran(masterRow);
                if (lblnIsNew)
                {
                        // Only new rows are updated, so a later save of the same row becomes an
                        // update instead of a second insert. Example: 0 is sent, the procedure
                        // returns 57, and masterRow's TranID becomes 57.
                        masterRow["TranID"] = Convert.ToInt32(sqlParams[17].Value);
                }
                return true;
            }
            catch (SqlException sqlexc)
            {
                throw sqlexc;
            }
            catch
            {
                throw;
            }
            finally
            {
                sqlParams = null;
            }
        }



        /// <summary>
        /// Deletes a transaction only if the quantity history stays valid without it. Returns false
        /// and issues no delete when ValidateMaster rejects.
        /// </summary>
        internal Boolean DeleteMaster(object primaryKey)
        {
            IDbDataParameter[] sqlParams = null;
            string strCmdText = "";
            DBParameters primaryKeys = null;
            DataTable loMasterTempTable = null;
            DataRow loMasterRow = null;

            try
            {
                primaryKeys = (DBParameters)primaryKey;
                sqlParams = new IDbDataParameter[1];
                // Only the first key item is read, and it must be a boxed Int32 TranID. The same
                // parameter array is reused for the delete call below.
                sqlParams[0] = dataLibrary.CreateParameter("@tranID", DbType.Int32, (int)primaryKeys.Item(0).Value);
                strCmdText = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTGetTransRow";
                loMasterTempTable = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, strCmdText, sqlParams).Tables[0];
                // Rows[0] throws IndexOutOfRangeException when spSTGetTransRow finds no
                // transaction, so a missing ID surfaces as an exception rather than false.
                loMasterRow = loMasterTempTable.Rows[0];
                // ValidateMaster picks its path from RowStatus, so the fetched row is tagged with
                // the Deleted status before it is checked.
                loMasterRow["RowStatus"] = (int)RowStatus.Deleted;

                if (ValidateMaster(loMasterRow))
                {
                    strCmdText = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTTransactionDelete";
                    // Reuses the fetch parameters, so the delete runs with the same @tranID value.
                    dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, strCmdText, sqlParams);
                    // Runs after the delete with the fetched row's account, scrip and exchange, so
                    // spSTClosingBalanceUpdate covers the position that lost the transaction.
                    UpdateSTTTran(loMasterRow);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (SqlException sqlexc)
            {
                throw sqlexc;
            }
            catch
            {
                throw;
            }
            finally
            {
                sqlParams = null;
            }
        }


        /// <summary>
        /// Decides whether a transaction change keeps the quantity history consistent. RowStatus,
        /// TranTypeID and TranID are compared as strings, so their values must format as plain
        /// digits.
        /// </summary>
        internal bool ValidateMaster(DataRow masterRow)
        {
            IDbDataParameter[] sqlParams = null;
            DataTable loTempTable = null;
            int lintTempTotQty = 0;
            string lstrCmdText = "";
            DataView loView;
            bool lblnIfSucc = true;
            try
            {
                // A brand-new transaction with RowStatus 1, TranTypeID 1 and TranID empty or 0 is
                // accepted without any query. The replay below subtracts only for type 2, so this
                // type can only add quantity.
                if (masterRow["RowStatus"].ToString() == "1" && masterRow["TranTypeID"].ToString() == "1" && (masterRow["TranID"].ToString() == "" || masterRow["TranID"].ToString() == "0"))
                {
                    return lblnIfSucc = true;
                }

                else if (masterRow["RowStatus"].ToString() == "1" && masterRow["TranTypeID"].ToString() == "3")
                {
                    // New rows of TranTypeID 3 are checked only by date through ValidateTransDate,
                    // which may also set ValidStatus on the row. The running-balance replay is
                    // skipped for them.
                    if (!ValidateTransDate(masterRow)) lblnIfSucc = false;
                }
                else
                {
                    // All other cases load every stored transaction of the same account, scrip and
                    // exchange. They replay them with the candidate change applied in memory only;
                    // nothing here writes to the database.
                    sqlParams = new IDbDataParameter[3];
                    sqlParams[0] = dataLibrary.CreateParameter("@demaAccoId", DbType.Int32, masterRow["DemaAccoID"]);
                    sqlParams[1] = dataLibrary.CreateParameter("@scriID", DbType.Int32, masterRow["ScriID"]);
                    sqlParams[2] = dataLibrary.CreateParameter("@exchID", DbType.Int32, masterRow["ExchID"]);
                    lstrCmdText = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTGetAllTran";
                    loTempTable = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, lstrCmdText, sqlParams).Tables[0];
                    lintTempTotQty = 0;

                    if (masterRow["TranID"].ToString() != "0" && masterRow["RowStatus"].ToString() == "2")
                    {
                        // An edit finds the stored version by TranID and overwrites its type,
                        // quantity and date in memory. AcceptChanges commits those values to the
                        // in-memory row.
                        DataRow[] row = loTempTable.Select("TranID= " + Convert.ToInt32(masterRow["TranID"]).ToString() + " ");
                        foreach (DataRow rw in row)
                        {
                            rw["TranTypeID"] = masterRow["TranTypeID"];
                            rw["Qty"] = masterRow["Qty"];
                            rw["TranDate"] = masterRow["TranDate"];
                            rw.AcceptChanges();
                        }
                    }
                    else if (masterRow["RowStatus"].ToString() == "3")
                    {
                        // Deleted rows drop out of the DataView below, because its default
                        // row-state filter shows current rows only. The replay then runs as if the
                        // transaction did not exist.
                        DataRow[] delRows = loTempTable.Select("TranID= " + Convert.ToInt32(masterRow["TranID"]).ToString() + " ");
                        foreach (DataRow delRow in delRows)
                        {
                            delRow.Delete();
                        }
                    }
                    else
                    {
                        // Any other case is treated as an insert. The candidate gets the last
                        // returned row's TranID plus one (41 becomes 42), or 1 when no rows exist.
                        // The TranID tiebreak then places it after same-date rows when that last
                        // row holds the highest ID.
                        int lintMaxTranID = loTempTable.Rows.Count != 0 ? Convert.ToInt32(loTempTable.Rows[loTempTable.Rows.Count - 1]["TranID"]) : 0;
                        DataRow tmpRow = loTempTable.NewRow();
                        tmpRow["TranID"] = lintMaxTranID + 1;
                        tmpRow["TranTypeID"] = masterRow["TranTypeID"];
                        tmpRow["Qty"] = masterRow["Qty"];
                        tmpRow["TranDate"] = masterRow["TranDate"];
                        loTempTable.Rows.Add(tmpRow);
                    }

                    loView = loTempTable.DefaultView;
                    // Sorting by date, then TranID, fixes the replay order for transactions on the
                    // same day.
                    loView.Sort = "TranDate ASC,TranID ASC";
                    loTempTable = loView.ToTable();
                    // Running total: TranTypeID 2 subtracts Qty and every other type adds it. The
                    // check fails at the first point where the total goes below zero. Example:
                    // +10, -4, -7 gives 10, 6, -1 and returns false, even if a later +5 would
                    // restore it.
                    for (int lintLoop = 0; lintLoop < loView.Count; lintLoop++)
                    {
                        if (loView[lintLoop]["TranTypeID"].ToString() == "2")
                        {
                            lintTempTotQty -= Convert.ToInt32(loView[lintLoop]["Qty"]);
                        }
                        else
                        {
                            lintTempTotQty += Convert.ToInt32(loView[lintLoop]["Qty"]);
                        }
                        lblnIfSucc = lintTempTotQty >= 0;
                        if (!lblnIfSucc)
                        {
                            break;
                        }
                    }
                }
                // Stays true when there are no rows to replay.
                return lblnIfSucc;
            }
            catch (SqlException sqlexc)
            {
                throw sqlexc;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Rejects a transaction dated before the earliest stored transaction for the same account,
        /// scrip and exchange, and also rejects when none exist. On rejection it writes 1 into the
        /// row's ValidStatus column, so the row must have that column.
        /// </summary>
        internal bool ValidateTransDate(DataRow masterRow)
        {
            IDbDataParameter[] sqlParams = null;
            DataView loView;
            DataTable loTempTable = null;
            string lstrCmdText = "";
            bool lblnIfSucc = true;
            try
            {
                sqlParams = new IDbDataParameter[3];
                sqlParams[0] = dataLibrary.CreateParameter("@demaAccoId", DbType.Int32, masterRow["DemaAccoID"]);
                sqlParams[1] = dataLibrary.CreateParameter("@scriID", DbType.Int32, masterRow["ScriID"]);
                sqlParams[2] = dataLibrary.CreateParameter("@exchID", DbType.Int32, masterRow["ExchID"]);
                lstrCmdText = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTGetAllTran";
                loTempTable = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, lstrCmdText, sqlParams).Tables[0];
                if (loTempTable.Rows.Count > 0)
                {
                    loView = loTempTable.DefaultView;
                    loView.Sort = "TranDate ASC,TranID ASC";
                    loTempTable = loView.ToTable();
                    // After sorting, the first row holds the earliest date. Only a strictly
                    // earlier candidate date fails, so a date equal to it is accepted.
                    DateTime lldtTransDate = Convert.ToDateTime(loTempTable.Rows[0]["TranDate"].ToString());
                    if (Convert.ToDateTime(masterRow["TranDate"].ToString()) < lldtTransDate)
                    {
                        masterRow["ValidStatus"] = 1;
                        lblnIfSucc = false;
                    }
                }
                else
                {
                    // With no stored transactions there is nothing to date against, so the check
                    // fails.
                    masterRow["ValidStatus"] = 1;
                    lblnIfSucc = false;
                }
            }
            catch (SqlException sqlexc)
            {
                throw sqlexc;
            }
            catch
            {
                throw;
            }
            return lblnIfSucc;

        }

        /// <summary>
        /// Calls spSTClosingBalanceUpdate with the row's DemaAccoID, ScriID and ExchID, after each
        /// save or delete in this class.
        /// </summary>
        internal void UpdateSTTTran(DataRow masterRow)
        {
            IDbDataParameter[] sqlParams = null;
            string lstrCmdText = "";
            int iTranID = 0;
            try
            {
                if (masterRow["TranID"] == DBNull.Value || Convert.ToInt32(masterRow["TranID"]) == 0)
                {
                    iTranID = 0;
                }
                else
                    iTranID = Convert.ToInt32(masterRow["TranID"]);

                sqlParams = new IDbDataParameter[3];
                sqlParams[0] = dataLibrary.CreateParameter("@demaAccoID", DbType.Int32, masterRow["DemaAccoID"]);
                sqlParams[1] = dataLibrary.CreateParameter("@scriID", DbType.Int32, masterRow["ScriID"]);
                sqlParams[2] = dataLibrary.CreateParameter("@exchID", DbType.Int32, masterRow["ExchID"]);
                lstrCmdText = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTClosingBalanceUpdate";
                dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, lstrCmdText, sqlParams);
            }
            catch (SqlException sqlexc)
            {
                throw sqlexc;
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #endregion


        #region METHODS FOR MASTER DETAIL TABLE

        #region internal methods

        /// <summary>
        /// Follows the same sequence as DeleteMaster: fetch, tag as deleted, validate, delete,
        /// update balance. Attached document rows and files are not touched here.
        /// </summary>
        internal Boolean DeleteMasterDetail(object primaryKey)
        {
            IDbDataParameter[] sqlParams = null;
            string strCmdText = "";
            DBParameters primaryKeys = null;
            DataTable loMasterDetaTempTable = null;
            DataRow loMasterDetaRow = null;

            try
            {
                primaryKeys = (DBParameters)primaryKey;
                sqlParams = new IDbDataParameter[1];
                sqlParams[0] = dataLibrary.CreateParameter("@tranID", DbType.Int32, (int)primaryKeys.Item(0).Value);
                strCmdText = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTGetTransRow";
                loMasterDetaTempTable = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, strCmdText, sqlParams).Tables[0];
                // Throws IndexOutOfRangeException when no stored transaction has this ID.
                loMasterDetaRow = loMasterDetaTempTable.Rows[0];
                loMasterDetaRow["RowStatus"] = (int)RowStatus.Deleted;

                if (ValidateMaster(loMasterDetaRow))
                {
                    strCmdText = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTTransactionDelete";
                    dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, strCmdText, sqlParams);
                    UpdateSTTTran(loMasterDetaRow);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (SqlException sqlexc)
            {
                throw sqlexc;
            }
            catch
            {
                throw;
            }
            finally
            {
                sqlParams = null;
            }
        }


        /// <summary>
        /// Returns a new DataSet holding one table named DocumentTable with the document rows of a
        /// transaction.
        /// </summary>
        internal System.Data.DataSet GetDetailData(object primaryKey)
        {
            DataSet loDataSet = null;
            DataTable loDetailTempTable = null;
            string cmdText = "";
            int iPolicyID = 0;
            DBParameters primaryKeys = null;
            IDbDataParameter[] sqlParams = null;
            try
            {
                loDataSet = new DataSet();
                
                sqlParams = new IDbDataParameter[1];
                // A null key casts to null without error and leaves the ID at 0, so the procedure
                // is still called, with @tranID 0.
                primaryKeys = (DBParameters)primaryKey;
                if (primaryKey != null)
                    iPolicyID = Convert.ToInt32(primaryKeys.Item(0).Value);

                sqlParams[0] = dataLibrary.CreateParameter("@tranID", DbType.Int32, iPolicyID);
                cmdText = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTTranDocuDetaGet";
                loDetailTempTable = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, cmdText, sqlParams).Tables[0];
                loDetailTempTable.TableName = "DocumentTable";
                // A DataTable can belong to only one DataSet, and the fetched table already
                // belongs to the one from ExecuteDataset, so a copy is added instead.
                DataTable ldt = loDetailTempTable.Copy();
                loDataSet.Tables.Add(ldt);
                return loDataSet;
            }
            catch (SqlException sqlexc)
            {
                throw sqlexc;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Saves the transaction exactly as SaveMaster does, then applies the attachment changes
        /// listed in the first table of detailData. Returns true or throws.
        /// </summary>
        internal bool SaveMasterDetail(DataRow masterRow, DataSet detailData)
        {
            IDbDataParameter[] sqlParams = null;
            Boolean lblnIsNew = false;
            string lstrCmdText = "";
            int iTranID = 0;
            int lintMembID = 0;
            string strTranID = string.Empty;

            int lintDocuID = 0;
            DataTable loDetailTable = null;
            try
            {

                // Membid must not be DBNull; that throws InvalidCastException before anything is
                // saved. The member ID picks the document folder and is stored with each document.
                lintMembID = Convert.ToInt32(masterRow["Membid"]);
                strTranID = Convert.ToString(masterRow["TranID"]);


                if (masterRow["TranID"] == DBNull.Value || Convert.ToInt32(masterRow["TranID"]) == 0)
                {
                    iTranID = 0;
                    lblnIsNew = true;
                }
                else
                    iTranID = Convert.ToInt32(masterRow["TranID"]);


                sqlParams = new IDbDataParameter[18];
                lstrCmdText = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTTransactionSave";
                sqlParams[0] = dataLibrary.CreateParameter("@demaAccoID", DbType.Int32, masterRow["DemaAccoID"]);
                sqlParams[1] = dataLibrary.CreateParameter("@brokID", DbType.Int32, masterRow["BrokID"]);
                sqlParams[2] = dataLibrary.CreateParameter("@scriID", DbType.Int32, masterRow["ScriID"]);
                sqlParams[3] = dataLibrary.CreateParameter("@exchID", DbType.Int32, masterRow["ExchID"]);
                sqlParams[4] = dataLibrary.CreateParameter("@tranDate", DbType.DateTime, masterRow["TranDate"]);
                sqlParams[5] = dataLibrary.CreateParameter("@tranTypeID", DbType.Int32, masterRow["TranTypeID"]);
                sqlParams[6] = dataLibrary.CreateParameter("@qty", DbType.Int32, masterRow["Qty"]);
                sqlParams[7] = dataLibrary.CreateParameter("@closBalaQty", DbType.Int32, masterRow["ClosBalaQty"]);
                sqlParams[8] = dataLibrary.CreateParameter("@price", DbType.Double, masterRow["Price"]);
                sqlParams[9] = dataLibrary.CreateParameter("@amount", DbType.Double, masterRow["Amount"]);
                sqlParams[10] = dataLibrary.CreateParameter("@sTT", DbType.Decimal, (masterRow["STT"] == DBNull.Value) ? 0 : masterRow["STT"]);
                sqlParams[11] = dataLibrary.CreateParameter("@brokerage", DbType.Double, (masterRow["Brokerage"] == DBNull.Value) ? 0 : masterRow["Brokerage"]);
                sqlParams[12] = dataLibrary.CreateParameter("@nettAmount", DbType.Double, masterRow["NettAmount"]);
                sqlParams[13] = dataLibrary.CreateParameter("@shorRema", DbType.String, masterRow["ShorRema"]);
                sqlParams[14] = dataLibrary.CreateParameter("@modiBy", DbType.Int32, masterRow["ModiBy"]);
                sqlParams[15] = dataLibrary.CreateParameter("@bankAccoID", DbType.Int32, masterRow["BankAccoID"]);
                sqlParams[16] = dataLibrary.CreateParameter("@BrokerName", DbType.String, masterRow["BrokerName"]);
                sqlParams[17] = dataLibrary.CreateParameter("@tranID", DbType.Int32, iTranID);
                sqlParams[17].Direction = ParameterDirection.InputOutput;
                dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, lstrCmdText, sqlParams);
                UpdateSTTTran(masterRow);
                if (lblnIsNew)
                {
                        masterRow["TranID"] = Convert.ToInt32(sqlParams[17].Value);
                }
                // Only the first table is read. A DataSet with no tables saves the transaction
                // alone.
                if (detailData.Tables.Count > 0)
                {
                    loDetailTable = detailData.Tables[0];
                    string strFileName = string.Empty;
                    // Re-read after the write-back, so a new transaction's files go into a folder
                    // named after its issued TranID instead of 0.
                    strTranID = masterRow["TranID"].ToString();
                    iTranID = Convert.ToInt32(masterRow["TranID"]);
                    foreach (DataRow dtRow in loDetailTable.Rows)
                    {
                        // Rows whose RowStatus is not 3 are saved. The temporary file is copied
                        // first and its relative path becomes DocuPath; if the temporary file is
                        // missing, DocuPath is saved as an empty string.
                        if (!(Convert.ToInt16(dtRow["RowStatus"]) == 3))
                        {
                            strFileName = CopyTempFiles(Convert.ToString(dtRow["TempDocuPath"]), lintMembID, strTranID, false);
                            // Reset for every row, because it still holds the transaction's
                            // new-or-existing state from above.
                            lblnIsNew = false;
                            if (dtRow["DocuID"] == DBNull.Value || Convert.ToInt32(dtRow["DocuID"]) == 0)
                            {
                                lblnIsNew = true;
                            }

                            lstrCmdText = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTTranDocuMastSave";

                            sqlParams = new IDbDataParameter[11];
                            sqlParams[0] = dataLibrary.CreateParameter("@DocuDate", DbType.DateTime, dtRow["DocuDate"]);
                            sqlParams[1] = dataLibrary.CreateParameter("@RefeNumb", DbType.String, dtRow["RefeNumb"]);
                            sqlParams[2] = dataLibrary.CreateParameter("@DocuDesc", DbType.String, dtRow["DocuDesc"]);
                            sqlParams[3] = dataLibrary.CreateParameter("@Document", DbType.String, dtRow["Document"]);
                            sqlParams[4] = dataLibrary.CreateParameter("@DocuPath", DbType.String, strFileName);
                            sqlParams[5] = dataLibrary.CreateParameter("@MainFolderID", DbType.String, dtRow["MainFolderID"]);
                            sqlParams[6] = dataLibrary.CreateParameter("@ParentFolderID", DbType.String, dtRow["ParentFolderID"]);
                            sqlParams[7] = dataLibrary.CreateParameter("@FileID", DbType.String, dtRow["FileID"]);
                            sqlParams[8] = dataLibrary.CreateParameter("@ModiBy", DbType.Int16, dtRow["ModiBy"]);
                            sqlParams[9] = dataLibrary.CreateParameter("@MembID", DbType.Int32, lintMembID);
                            // DocuID goes in as given (DBNull or 0 for a new document) and comes
                            // back as the ID used for the mapping.
                            sqlParams[10] = dataLibrary.CreateParameter("@DocuID", DbType.Int32, dtRow["DocuID"]);
                            sqlParams[10].Direction = ParameterDirection.InputOutput;
                            dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, lstrCmdText, sqlParams);
                            lintDocuID = Convert.ToInt32(sqlParams[10].Value);

                            // Only new documents get a mapping row linking DocuID to the
                            // transaction; existing documents keep the mapping they have.
                            if (lblnIsNew)
                            {
                                lstrCmdText = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTTranDocuMappSave";

                                sqlParams = new IDbDataParameter[3];
                                sqlParams[0] = dataLibrary.CreateParameter("@DocuID", DbType.Int32, lintDocuID);
                                sqlParams[1] = dataLibrary.CreateParameter("@STTranID", DbType.Int32, iTranID);
                                // The mapping ID is sent as DBNull and returned through
                                // InputOutput, but its value is not read back.
                                sqlParams[2] = dataLibrary.CreateParameter("@STTranDocuMappID", DbType.Int32, DBNull.Value);
                                sqlParams[2].Direction = ParameterDirection.InputOutput;
                                dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, lstrCmdText, sqlParams);
                            }
                        }
                        else if (Convert.ToInt16(dtRow["RowStatus"]) == 3 && !(dtRow["DocuID"] == DBNull.Value))
                        {
                            // Rows with RowStatus 3 and a DocuID remove the stored file, then the
                            // document record, then its mapping. Rows marked 3 without a DocuID
                            // were never saved and are skipped. The file is removed only if the
                            // TempDocuPath file still exists, since CopyTempFiles checks the
                            // source path first.
                            CopyTempFiles(Convert.ToString(dtRow["TempDocuPath"]), lintMembID, strTranID, true);

                            lstrCmdText = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTTranDocuMastDelete";

                            sqlParams = new IDbDataParameter[1];
                            sqlParams[0] = dataLibrary.CreateParameter("@DocuID", DbType.Int32, dtRow["DocuID"]);
                            dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, lstrCmdText, sqlParams);

                            lstrCmdText = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTTranDocuMappDelete";

                            sqlParams = new IDbDataParameter[1];
                            sqlParams[0] = dataLibrary.CreateParameter("@DocuID", DbType.Int32, dtRow["DocuID"]);
                            dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, lstrCmdText, sqlParams);
                        }
                    }
                }
                return true;
            }
            catch (SqlException sqlexc)
            {
                throw sqlexc;
            }
            catch
            {
                throw;
            }
            finally
            {
                sqlParams = null;
            }
        }


        /// <summary>
        /// Applies the same rules as ValidateMaster to masterDetail. New type-1 rows are accepted
        /// at once, and new type-3 rows get only the date check. All other changes get an in-memory
        /// replay of every transaction for the account, scrip and exchange, which fails once the
        /// running quantity goes negative.
        /// </summary>
        internal bool ValidateMasterDetail(DataRow masterDetail)
        {
            IDbDataParameter[] sqlParams = null;
            DataTable loTempTable = null;
            int lintTempTotQty = 0;
            string lstrCmdText = "";
            DataView loView;
            bool lblnIfSucc = true;
            try
            {
                if (masterDetail["RowStatus"].ToString() == "1" && masterDetail["TranTypeID"].ToString() == "1" && (masterDetail["TranID"].ToString() == "" || masterDetail["TranID"].ToString() == "0"))
                {
                    return lblnIfSucc = true;
                }

                else if (masterDetail["RowStatus"].ToString() == "1" && masterDetail["TranTypeID"].ToString() == "3")
                {
                    if (!ValidateTransDate(masterDetail)) lblnIfSucc = false;
                }
                else
                {
                    sqlParams = new IDbDataParameter[3];
                    sqlParams[0] = dataLibrary.CreateParameter("@demaAccoId", DbType.Int32, masterDetail["DemaAccoID"]);
                    sqlParams[1] = dataLibrary.CreateParameter("@scriID", DbType.Int32, masterDetail["ScriID"]);
                    sqlParams[2] = dataLibrary.CreateParameter("@exchID", DbType.Int32, masterDetail["ExchID"]);
                    lstrCmdText = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTGetAllTran";
                    loTempTable = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, lstrCmdText, sqlParams).Tables[0];
                    lintTempTotQty = 0;

                    if (masterDetail["TranID"].ToString() != "0" && masterDetail["RowStatus"].ToString() == "2")
                    {
                        DataRow[] row = loTempTable.Select("TranID= " + Convert.ToInt32(masterDetail["TranID"]).ToString() + " ");
                        foreach (DataRow rw in row)
                        {
                            rw["TranTypeID"] = masterDetail["TranTypeID"];
                            rw["Qty"] = masterDetail["Qty"];
                            rw["TranDate"] = masterDetail["TranDate"];
                            rw.AcceptChanges();
                        }
                    }

                    else if (masterDetail["RowStatus"].ToString() == "3")
                    {
                        DataRow[] row = loTempTable.Select("TranID= " + Convert.ToInt32(masterDetail["TranID"]).ToString() + " ");
                        foreach (DataRow rw in row)
                        {
                            rw.Delete();
                        }
                    }
                    else
                    {
                        // Insert case: the candidate's TranID is the last returned row's ID plus
                        // one, so it sorts after same-date rows when that row holds the highest
                        // ID.
                        int lintMaxTranID = loTempTable.Rows.Count != 0 ? Convert.ToInt32(loTempTable.Rows[loTempTable.Rows.Count - 1]["TranID"]) : 0;
                        DataRow tmpRow = loTempTable.NewRow();
                        tmpRow["TranID"] = lintMaxTranID + 1;
                        tmpRow["TranTypeID"] = masterDetail["TranTypeID"];
                        tmpRow["Qty"] = masterDetail["Qty"];
                        tmpRow["TranDate"] = masterDetail["TranDate"];
                        loTempTable.Rows.Add(tmpRow);
                    }
                    loView = loTempTable.DefaultView;
                    loView.Sort = "TranDate ASC,TranID ASC";
                    loTempTable = loView.ToTable();
                    // Example: stored +20 and -5 with a later candidate of -16 gives 20, 15, -1,
                    // so the change is refused.
                    for (int lintLoop = 0; lintLoop < loView.Count; lintLoop++)
                    {
                        if (loView[lintLoop]["TranTypeID"].ToString() == "2")
                        {
                            lintTempTotQty -= Convert.ToInt32(loView[lintLoop]["Qty"]);
                        }
                        else
                        {
                            lintTempTotQty += Convert.ToInt32(loView[lintLoop]["Qty"]);
                        }
                        lblnIfSucc = lintTempTotQty >= 0;
                        if (!lblnIfSucc)
                        {
                            break;
                        }
                    }
                }
                return lblnIfSucc;
            }

            catch (SqlException sqlexc)
            {
                throw sqlexc;
            }
            catch
            {
                throw;
            }
        }
        #endregion
        #endregion

        #region Support methods


        /// <summary>
        /// Copies a temporary file into the member's document folder, or deletes the copy there,
        /// and returns the path relative to ApplicationFolder. Does nothing and returns an empty
        /// string when the source file does not exist.
        /// </summary>
        private string CopyTempFiles(string path, int membID, string poliNumb, bool isDelete)
        {
            string destinationPath = string.Empty;
            string subPath = string.Empty;
            string fileName = string.Empty;
            string strFilePath = string.Empty;
            DirectoryInfo di = null;
            try
            {
                if ((System.IO.File.Exists(path)))
                {
                    // Folder layout is ApplicationFolder, then Documents\Customer Docs, then the
                    // common database name joined to the member ID by an underscore, then
                    // poliNumb. For membID 7 and poliNumb "42", it ends in _7\42\.
                    destinationPath = ConfigurationManager.AppSettings["ApplicationFolder"] + "\\Documents\\Customer Docs\\" + Convert.ToString(DBSettings.CommonDBName(dataLibrary.DBInUse) + "_" + membID.ToString()) + "\\" + poliNumb + "\\";

                    di = new DirectoryInfo(destinationPath);
                    // The folder is created even when deleting, so a delete call can leave an
                    // empty folder behind.
                    if (!di.Exists)
                    {
                        di.Create();
                    }
                    // Refresh updates the cached Exists value after Create, which the copy branch
                    // checks.
                    di.Refresh();
                    subPath = di.FullName;
                    fileName = Path.GetFileName(path);
                    subPath = Path.Combine(subPath, fileName);
                    // Same layout without the ApplicationFolder prefix. SaveMasterDetail stores
                    // this relative path as DocuPath; for file a.pdf, membID 7 and poliNumb "42",
                    // it ends in _7\42\a.pdf.
                    strFilePath = "\\Documents\\Customer Docs\\" + Convert.ToString(DBSettings.CommonDBName(dataLibrary.DBInUse)) + "_" + membID.ToString() + "\\" + poliNumb + "\\" + fileName;

                    if (isDelete)
                    {
                        if (System.IO.File.Exists(subPath))
                        {
                            System.IO.File.Delete(subPath);
                        }
                    }
                    else
                    {

                        if (di.Exists)
                        {
                            // Passing true overwrites a file of the same name, so saving a
                            // document again replaces its copy.
                            System.IO.File.Copy(path, subPath, true);
                        }
                    }

                }
            }
            catch
            {
                throw;
            }
            // Also returned on delete, where SaveMasterDetail ignores the value.
            return strFilePath;
        }

        #endregion
    }
}
