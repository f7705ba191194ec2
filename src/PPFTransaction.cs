/*
 * Reads, saves, validates and deletes PPF account transactions and their attached documents by
 * calling stored procedures through one DataLib, with each procedure name prefixed by the common
 * database name and the object owner. A save writes the transaction, recomputes the account's
 * closing balance with UpdatePPFTran, and then saves, maps or deletes each document row, copying
 * or removing its file under the application folder through CopyTempFiles. A delete first has
 * ValidateMasterDetail replay the account's transactions without the target row, and deletes only
 * when no running balance falls below zero. Errors are not handled here: each catch block
 * rethrows.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Runtime.InteropServices;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;


namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class PPFTransaction
    {
        /// <summary>
        /// Every parameter and procedure call goes through this library; the constructor sets it
        /// once and nothing replaces it afterwards.
        /// </summary>
        private DataLib dataLib = null;

        public PPFTransaction(DataLib dataLibrary)
        {
            dataLib = dataLibrary;
        }

        /// <summary>
        /// Loads one row for the key, which must be a Shared.DBParameters. When its MembID item is
        /// not DBNull the lookup is by member; otherwise it is by the PPFTranID item. When the
        /// result has no rows it returns a new row with the result's columns, so the caller always
        /// gets a row with the expected schema.
        /// </summary>
        public DataRow GetMasterRow(object primaryKey)
        {
            DataTable tblPPFTran = null;
            DataRow drPPFTran = null;
            Shared.DBParameters parameters = null;
            IDbDataParameter[] commandParameters = null;
            string storedProc = "";

            try
            {
                if (primaryKey != null)
                {
                    // Any other key type makes this cast throw InvalidCastException.
                    parameters = (Shared.DBParameters)primaryKey;
                    if (parameters.Item("MembID").Value != DBNull.Value)
                    {
                        commandParameters = new IDbDataParameter[1];
                        commandParameters[0] = dataLib.CreateParameter("@membID", DbType.Int32, parameters.Item("MembID").Value);
                        storedProc = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFIDGet";
                        tblPPFTran = dataLib.ExecuteDataset(CommandType.StoredProcedure, storedProc, commandParameters).Tables[0];
                    }
                    else
                    {
                        commandParameters = new IDbDataParameter[1];
                        commandParameters[0] = dataLib.CreateParameter("@PPFID", DbType.Int32, parameters.Item("PPFTranID").Value);
                        storedProc = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFTranDepositeGet";
                        tblPPFTran = dataLib.ExecuteDataset(CommandType.StoredProcedure, storedProc, commandParameters).Tables[0];
                    }
                }
                if (tblPPFTran.Rows.Count > 0)
                {
                    drPPFTran = tblPPFTran.Rows[0];
                }
                else
                {
                    // NewRow does not add the row to the table. The row only carries the columns,
                    // and its fields start at the columns' default values.
                    drPPFTran = tblPPFTran.NewRow();
                }
                return drPPFTran;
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
        /// Runs the closing-balance update for the account in the row's PPFID, passing the row's
        /// TranDate. It reads only those two columns, so SaveMasterDetail can pass its master row
        /// and DeleteMasterDetail can pass the row it read back.
        /// </summary>
        internal void UpdatePPFTran(DataRow masterRow)
        {
            IDbDataParameter[] commandParameters = null;
            string storedProc = "";

            try
            {
                commandParameters = new IDbDataParameter[2];
                commandParameters[0] = dataLib.CreateParameter("@ppfID", DbType.Int32, masterRow["PPFID"]);
                commandParameters[1] = dataLib.CreateParameter("@tranDate", DbType.DateTime, masterRow["TranDate"]);
                storedProc = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFClosingBalanceUpdate";
                dataLib.ExecuteNonQuery(CommandType.StoredProcedure, storedProc, commandParameters);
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
        /// Fetches the account data with spPPFDataGet. The group and member ids are always sent.
        /// The call-from text and lookup type are added only when the CallFrom item is present, so
        /// the procedure gets either two or four parameters.
        /// </summary>
        public DataSet GetDetailsData(Shared.Report.ProcessParameters parameters)
        {
            string storedProc = "";
            IDbDataParameter[] commandParameters = null;
            DataSet dsPPFDetailsData = null;
            try
            {
                dsPPFDetailsData = new DataSet();
                if (parameters.Item("CallFrom") == null)
                {
                    commandParameters = new IDbDataParameter[2];
                    commandParameters[0] = dataLib.CreateParameter("@GroupID", DbType.Int32, parameters.Item("GroupID").Value);
                    commandParameters[1] = dataLib.CreateParameter("@MembID", DbType.Int32, parameters.Item("MembID").Value);
                }
                else
                {
                    commandParameters = new IDbDataParameter[4];
                    commandParameters[0] = dataLib.CreateParameter("@GroupID", DbType.Int32, parameters.Item("GroupID").Value);
                    commandParameters[1] = dataLib.CreateParameter("@MembID", DbType.Int32, parameters.Item("MembID").Value);
                    commandParameters[2] = dataLib.CreateParameter("@callFrom", DbType.String, parameters.Item("CallFrom").Value);
                    commandParameters[3] = dataLib.CreateParameter("@LookupType", DbType.Int32, parameters.Item("LookupType").Value);
                }
                storedProc = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFDataGet";
                dsPPFDetailsData = dataLib.ExecuteDataset(CommandType.StoredProcedure, storedProc, commandParameters);
                return dsPPFDetailsData;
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
        /// Removes one transaction only after checking balances. The key's first item must hold a
        /// boxed int transaction id, because the cast unboxes and does not convert. Returns false,
        /// and changes nothing, when the replay in ValidateMasterDetail finds a negative balance.
        /// </summary>
        public bool DeleteMasterDetail(object primaryKey)
        {

            IDbDataParameter[] commandparameters = null;
            string storedProc = "";
            Shared.DBParameters PPFParam = null;
            DataTable dtPPF = null;
            DataRow drPPF = null;


            try
            {
                Type primaryKeyType = primaryKey.GetType();
                PPFParam = (Shared.DBParameters)primaryKey;

                commandparameters = new IDbDataParameter[1];
                commandparameters[0] = dataLib.CreateParameter("@ppfTranID", DbType.Int32, (int)PPFParam.Item(0).Value);

                storedProc = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFGetTranRow";

                dtPPF = dataLib.ExecuteDataset(CommandType.StoredProcedure, storedProc, commandparameters).Tables[0];
                // The transaction must exist. With an empty result, Rows[0] throws before any
                // change is made.
                drPPF = dtPPF.Rows[0];
                // ValidateMasterDetail reads RowStatus to decide how this transaction enters its
                // replay, so the row is marked as deleted before the check.
                drPPF["RowStatus"] = (int)RowStatus.Deleted;

                if (ValidateMasterDetail(drPPF))
                {
                    storedProc = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFDeleteTrans";
                    // The same parameter array, which still holds @ppfTranID, is reused for the
                    // delete.
                    dataLib.ExecuteNonQuery(CommandType.StoredProcedure, storedProc, commandparameters);
                    // The closing balance is recomputed after the delete, using the PPFID and
                    // TranDate of the row read before it.
                    UpdatePPFTran(drPPF);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Data.SqlClient.SqlException sqlExp)
            {
                throw sqlExp;
            }
            catch
            {
                throw;
            }
            finally
            {
                commandparameters = null;
            }

        }

        /// <summary>
        /// Returns the documents attached to one transaction as a new DataSet holding a single
        /// table named DocumentTable. A null key is accepted: the id stays 0, and the procedure is
        /// called with 0.
        /// </summary>
        public DataSet GetDetailData(object primaryKey)
        {
            DataSet dsPPFTranDetails = null;
            DataTable dtPPFDocu = null;
            string storedProc = "";
            int PPFTranID = 0;
            Shared.DBParameters detailPrimaryKey = null;
            IDbDataParameter[] commandParameters = null;

            try
            {
                dsPPFTranDetails = new DataSet();
                commandParameters = new IDbDataParameter[1];
                detailPrimaryKey = (Shared.DBParameters)primaryKey;
                if (primaryKey != null)
                {
                    PPFTranID = Convert.ToInt32(detailPrimaryKey.Item(0).Value);
                }

                commandParameters[0] = dataLib.CreateParameter("@pPFTranID", DbType.Int32, PPFTranID);
                storedProc = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFTranDocuDetaGet";
              
                dtPPFDocu = dataLib.ExecuteDataset(CommandType.StoredProcedure, storedProc, commandParameters).Tables[0];
                dtPPFDocu.TableName = "DocumentTable";
                // A copy is added because a DataTable that already belongs to the DataSet built by
                // ExecuteDataset cannot be added to a second DataSet.
                DataTable dtPPFDoc = dtPPFDocu.Copy();
                dsPPFTranDetails.Tables.Add(dtPPFDoc);

                return dsPPFTranDetails;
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
        /// Saves a transaction and then its documents. The master is written first so that a new
        /// transaction's id is known before documents are mapped to it. Detail rows with RowStatus
        /// 3 are removals; any other status is an insert or an update. Returns true whenever no
        /// exception is raised.
        /// </summary>
        public bool SaveMasterDetail(DataRow masterRow, DataSet detailData)
        {
            IDbDataParameter[] commandParameters = null;
            bool isNew = false;
            string storedProc = "";
            int PPFTranID = 0;
            int membID = 0;
            string PPFFolder = string.Empty;
            int DocuID = 0;
            DataTable detailTable = null;
            try
            {
                // A missing or zero PPFTranID marks a new transaction. In that case 0 is sent in
                // the InputOutput id parameter, and the id the procedure returns is read back
                // afterwards.
                if (masterRow["PPFTranID"] == DBNull.Value || Convert.ToInt32(masterRow["PPFTranID"]) == 0)
                {
                    isNew = true;
                    PPFTranID = 0;
                }
                else
                {
                    PPFTranID = Convert.ToInt32(masterRow["PPFTranID"]);
                }

                commandParameters = new IDbDataParameter[12];

                storedProc = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFTranSave";

                commandParameters[0] = dataLib.CreateParameter("@tranType", DbType.String, masterRow["tranType"]);
                commandParameters[1] = dataLib.CreateParameter("@tranDate", DbType.DateTime, masterRow["TranDate"]);
                commandParameters[2] = dataLib.CreateParameter("@amount", DbType.Double, masterRow["Amount"]);
                commandParameters[3] = dataLib.CreateParameter("@tranMode", DbType.Int32, masterRow["TranModeID"]);
                commandParameters[4] = dataLib.CreateParameter("@tranRefeNumb", DbType.String, masterRow["TranRefeNumb"]);
                commandParameters[5] = dataLib.CreateParameter("@bankAccoNo", DbType.String, masterRow["BankAccountNo"]);
                commandParameters[6] = dataLib.CreateParameter("@bankName", DbType.String, masterRow["BankName"]);
                commandParameters[7] = dataLib.CreateParameter("@shorRema", DbType.String, masterRow["ShorRema"]);
                commandParameters[8] = dataLib.CreateParameter("@pPFID", DbType.Int32, masterRow["PPFID"]);
                commandParameters[9] = dataLib.CreateParameter("@ppfAccount", DbType.String, masterRow["PPFAccount"]);
                commandParameters[10] = dataLib.CreateParameter("@closebala", DbType.Double, masterRow["ClosBala"]);
                commandParameters[11] = dataLib.CreateParameter("@pPFTranID", DbType.Int32, PPFTranID);
                // InputOutput lets the procedure hand back the id it assigns to a new transaction.
                commandParameters[11].Direction = ParameterDirection.InputOutput;

                dataLib.ExecuteNonQuery(CommandType.StoredProcedure, storedProc, commandParameters);
                // This runs before the id is copied back, because it needs only PPFID and
                // TranDate.
                UpdatePPFTran(masterRow);
                if (isNew)
                {
                    {
                        // Writes the new id into the caller's row. A later save of the same row is
                        // then an update, and the document steps below use this id.
                        masterRow["PPFTranID"] = Convert.ToInt32(commandParameters[11].Value);
                    }
                }
                #region Detail save

                detailTable = detailData.Tables[0];
                string TempDocuPath = string.Empty;
                membID = Convert.ToInt32(masterRow["MembID"]);
                // The transaction id names the document folder, so all documents of one
                // transaction share a folder under the member's folder.
                PPFFolder = masterRow["PPFTranID"].ToString();
                PPFTranID = Convert.ToInt32(masterRow["PPFTranID"]);

                foreach (DataRow detailRow in detailTable.Rows)
                {
                    // Example: a row with status 1 and DocuID 0 is copied, inserted and then
                    // mapped. A row with status 2 and DocuID 15 is copied and updated but not
                    // mapped again.
                    if (Convert.ToInt16(detailRow["RowStatus"]) != 3)
                    {
                        // The returned server-relative path is what gets stored as DocuPath. It is
                        // empty when no file exists at TempDocuPath.
                        TempDocuPath = CopyTempFiles(Convert.ToString(detailRow["TempDocuPath"]), membID, PPFFolder, false);
                        isNew = false;
                        if (detailRow["DocuID"] == DBNull.Value || Convert.ToInt32(detailRow["DocuID"]) == 0)
                        {
                            isNew = true;
                        }
                        storedProc = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFTranDocuMastSave";
                        commandParameters = new IDbDataParameter[11];

                        commandParameters[0] = dataLib.CreateParameter("@DocuDate", DbType.DateTime, detailRow["DocuDate"]);
                        commandParameters[1] = dataLib.CreateParameter("@RefeNumb", DbType.String, detailRow["RefeNumb"]);
                        commandParameters[2] = dataLib.CreateParameter("@DocuDesc", DbType.String, detailRow["DocuDesc"]);
                        commandParameters[3] = dataLib.CreateParameter("@Document", DbType.String, detailRow["Document"]);
                        commandParameters[4] = dataLib.CreateParameter("@DocuPath", DbType.String, TempDocuPath);
                        commandParameters[5] = dataLib.CreateParameter("@MainFolderID", DbType.String, detailRow["MainFolderID"]);
                        commandParameters[6] = dataLib.CreateParameter("@ParentFolderID", DbType.String, detailRow["ParentFolderID"]);
                        commandParameters[7] = dataLib.CreateParameter("@FileID", DbType.String, detailRow["FileID"]);
                        commandParameters[8] = dataLib.CreateParameter("@ModiBy", DbType.Int16, detailRow["ModiBy"]);
                        commandParameters[9] = dataLib.CreateParameter("@MembID", DbType.Int32, membID);
                        commandParameters[10] = dataLib.CreateParameter("@DocuID", DbType.Int32, detailRow["DocuID"]);
                        // For a new document the procedure returns its id through this parameter,
                        // and the mapping step needs that id.
                        commandParameters[10].Direction = ParameterDirection.InputOutput;

                        dataLib.ExecuteNonQuery(CommandType.StoredProcedure, storedProc, commandParameters);
                        DocuID = Convert.ToInt32(commandParameters[10].Value);

                        // Only newly inserted documents get a mapping row; an existing document
                        // got its mapping on the save that inserted it.
                        if (isNew)
                        {
                            storedProc = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFTranDocuMappSave";
                            commandParameters = new IDbDataParameter[3];

                            commandParameters[0] = dataLib.CreateParameter("@DocuID", DbType.Int32, DocuID);
                            commandParameters[1] = dataLib.CreateParameter("@ppfTranID", DbType.Int32, PPFTranID);
                            commandParameters[2] = dataLib.CreateParameter("@PPFTranDocuMappID", DbType.Int32, System.DBNull.Value);
                            commandParameters[2].Direction = ParameterDirection.InputOutput;

                            dataLib.ExecuteNonQuery(CommandType.StoredProcedure, storedProc, commandParameters);
                        }
                    }
                    else if (Convert.ToInt16(detailRow["RowStatus"]) == 3 && detailRow["DocuID"] != DBNull.Value)
                    {
                        // A deleted row without a DocuID was never stored, so the condition above
                        // skips it. For a stored row the file goes first, then the document
                        // record, then its mapping. The file is removed only when the temp file at
                        // TempDocuPath still exists.
                        CopyTempFiles(Convert.ToString(detailRow["TempDocuPath"]), membID, PPFFolder, true);
                        storedProc = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFTranDocuMastDelete";
                        commandParameters = new IDbDataParameter[1];

                        commandParameters[0] = dataLib.CreateParameter("@DocuID", DbType.Int32, detailRow["DocuID"]);

                        dataLib.ExecuteNonQuery(CommandType.StoredProcedure, storedProc, commandParameters);

                        storedProc = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFTranDocuMappDelete";
                        commandParameters = new IDbDataParameter[1];

                        commandParameters[0] = dataLib.CreateParameter("@DocuID", DbType.Int32, detailRow["DocuID"]);

                        dataLib.ExecuteNonQuery(CommandType.StoredProcedure, storedProc, commandParameters);
                    }
                }
                #endregion
                return true;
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
        /// Copies a temp file into the member's document folder under the ApplicationFolder app
        /// setting, or deletes it from there, and returns the path relative to that setting. The
        /// last folder level comes from poliNumb, which SaveMasterDetail fills with the transaction
        /// id. When no file exists at path, nothing is done and an empty string is returned.
        /// </summary>
        private string CopyTempFiles(string path, int membID, string poliNumb, Boolean isDelete)
        {
            string destinationpath = string.Empty;
            string polifolder = string.Empty;
            string fileName = string.Empty;
            string serverfilePath = string.Empty;
            DirectoryInfo folderPath = null;

            try
            {
                if (File.Exists(path))
                {
                    // Example: membID 42 and poliNumb "17" give ApplicationFolder +
                    // \Documents\Customer Docs\<common db name>_42\17\ .
                    destinationpath = ConfigurationManager.AppSettings["ApplicationFolder"] + "\\Documents\\Customer Docs\\" + Convert.ToString(DBSettings.CommonDBName(dataLib.DBInUse) + "_" + membID.ToString()) + "\\" + poliNumb + "\\";
                    folderPath = new DirectoryInfo(destinationpath);
                    if (!folderPath.Exists)
                    {
                        folderPath.Create();
                    }
                    // DirectoryInfo caches its state. Refresh makes Exists report the folder just
                    // created, so the copy below runs.
                    folderPath.Refresh();

                    polifolder = folderPath.FullName;
                    fileName = Path.GetFileName(path);
                    polifolder = Path.Combine(polifolder, fileName);

                    // This is the same path without the ApplicationFolder prefix, for example
                    // \Documents\Customer Docs\<common db name>_42\17\a.pdf for a.pdf, and it is
                    // what the database stores.
                    serverfilePath = "\\Documents\\Customer Docs\\" + Convert.ToString(DBSettings.CommonDBName(dataLib.DBInUse)) + "_" + membID.ToString() + "\\" + poliNumb + "\\" + fileName;

                    if (isDelete)
                    {
                        //Delete file code
                        if (File.Exists(polifolder))
                        {
                            // Only the file of the same name in the destination folder is removed;
                            // the temp file at path stays. The folder is created even on this
                            // delete path.
                            File.Delete(polifolder);
                        }
                    }
                    else
                    {
                        if (folderPath.Exists)
                        {
                            // Overwrite is on, so saving a document again with the same file name
                            // replaces the stored copy.
                            File.Copy(path, polifolder, true);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            return serverfilePath;
        }

        /// <summary>
        /// Checks that a new, edited or deleted transaction never drives the account's running
        /// balance below zero. It starts from the opening balance and applies the change to the
        /// stored transactions. It then sorts them by date and then id and replays them,
        /// subtracting W amounts and adding every other type. It returns false at the first step
        /// whose rounded balance is negative.
        /// </summary>
        public bool ValidateMasterDetail(DataRow masterDetail)
        {
            IDbDataParameter[] commandParameters = null;
            DataTable ppfTranDetailTable = null;
            object ppfOpenBal = 0;
            double procallOpenBal = 0;
            int ppfID = 0;
            string storedProc = "";
            DataView dvppf;
            bool returnvalue = true;


            try
            {

                if (masterDetail["RowStatus"].ToString() == "1" && (masterDetail["PPFTranID"].ToString() == "" || Convert.ToInt32(masterDetail["PPFTranID"]) == 0) && (masterDetail["tranType"].ToString() == "D" || masterDetail["tranType"].ToString() == "I"))
                {
                    return returnvalue = true;
                }
                ppfID = Convert.ToInt32(masterDetail["PPFID"]);
                commandParameters = new IDbDataParameter[1];
                commandParameters[0] = dataLib.CreateParameter("@ppfID", DbType.Int32, ppfID);
                storedProc = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFGetAllTran";
                ppfTranDetailTable = dataLib.ExecuteDataset(CommandType.StoredProcedure, storedProc, commandParameters).Tables[0];
                storedProc = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFGetMastTran";
                // The same parameter array, which holds @ppfID, serves both procedure calls.
                ppfOpenBal = dataLib.ExecuteScalar(CommandType.StoredProcedure, storedProc, commandParameters);
                // The scalar is the account's opening balance.
                if (Convert.ToDouble(ppfOpenBal) != 0)
                {
                    // A null scalar converts to 0 here, so the replay then starts from zero.
                    procallOpenBal = Convert.ToDouble(ppfOpenBal);
                }

                // An edited row replaces the stored amount, type and date of that transaction, so
                // the replay uses the new values in place of the old ones.
                if (masterDetail["PPFTranID"].ToString() != "0" && masterDetail["RowStatus"].ToString() == "2")
                {
                    // Select matches on the integer id, for example with the filter "PPFTranID= 25
                    // ".
                    DataRow[] drppfTran = ppfTranDetailTable.Select("PPFTranID= " + Convert.ToInt32(masterDetail["PPFTranID"]).ToString() + " ");
                    foreach (DataRow masterrow in drppfTran)
                    {
                        masterrow["Amount"] = masterDetail["Amount"];
                        masterrow["TranType"] = masterDetail["tranType"];
                        masterrow["TranDate"] = masterDetail["TranDate"];
                        masterrow.AcceptChanges();
                    }

                }
                else if (masterDetail["RowStatus"].ToString() == "3")
                {
                    // Deleted rows are left out of DefaultView, whose default filter shows only
                    // current rows, so the replay runs without this transaction.
                    DataRow[] drppfTran = ppfTranDetailTable.Select("PPFTranID= " + Convert.ToInt32(masterDetail["PPFTranID"]).ToString() + " ");
                    foreach (DataRow masterrow in drppfTran)
                    {
                        masterrow.Delete();
                    }
                }
                else if (ppfTranDetailTable.Rows.Count != 0 || Convert.ToDouble(ppfOpenBal) != 0)
                {
                    // The new entry joins the replay with an id one past that of the table's last
                    // row. On a date it shares with that row, the ascending id sort therefore
                    // places it after that row. With no stored rows the id is 1.
                    int PPFTranID = ppfTranDetailTable.Rows.Count != 0 ? Convert.ToInt32(ppfTranDetailTable.Rows[ppfTranDetailTable.Rows.Count - 1]["PPFTranID"]) : 0;
                    DataRow newRow = ppfTranDetailTable.NewRow();
                    newRow["PPFTranID"] = (PPFTranID + 1);
                    newRow["PPFID"] = masterDetail["PPFID"];
                    newRow["TranDate"] = masterDetail["TranDate"];
                    newRow["TranType"] = masterDetail["tranType"];
                    newRow["Amount"] = masterDetail["Amount"];
                    ppfTranDetailTable.Rows.Add(newRow);
                }
                else if (Convert.ToDouble(ppfOpenBal) == 0 && masterDetail["tranType"].ToString() == "W")
                {
                    // With no stored transactions and no opening balance, a withdrawal is refused
                    // at once.
                    return returnvalue = false;
                }
                dvppf = ppfTranDetailTable.DefaultView;
                // Transactions that share a date are ordered by id.
                dvppf.Sort = "TranDate ASC,PPFTranID ASC";
                ppfTranDetailTable = dvppf.ToTable();
                // Example: opening balance 0, stored D 500 then W 200, with the W edited to 600.
                // The replay gives 0+500=500, then 500-600=-100, so false is returned. Left at
                // 200, it ends at 300 and passes.
                for (int procIndex = 0; procIndex < dvppf.Count; procIndex++)
                {
                    if (dvppf[procIndex]["TranType"].ToString() == "W")
                    {
                        procallOpenBal -= Convert.ToDouble(dvppf[procIndex]["Amount"]);
                    }
                    else
                    {
                        procallOpenBal += Convert.ToDouble(dvppf[procIndex]["Amount"]);
                    }
                    // The balance is rounded to paise before the test, so any shortfall fails.
                    // Example: opening 100, deposit 50, withdrawal 150.4 gives -0.4, refused.
                    returnvalue = Math.Round(procallOpenBal, 2) >= 0;
                    if (!returnvalue)
                    {
                        break;
                    }
                }
                // When the replay has no rows, the initial true is returned.
                return returnvalue;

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
