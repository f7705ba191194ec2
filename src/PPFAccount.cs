/*
 * Reads, validates, saves and deletes PPF account records and their attached documents through
 * stored procedures in the common database for the data library's DBInUse. GetMasterRow and
 * GetDetailData load the account row and its document list, and IsAccountPresent and
 * IsAccountNoDup answer the two validation questions. SaveMasterDetail writes the account, then
 * walks the document rows, saving or removing each one along with its mapping to the account,
 * while CopyTempFiles copies or deletes the files in a per-member, per-account folder. The
 * validation methods share a procedure name and parameter array held in instance fields.
 */
using System;
using System.Linq;
using System.Data;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.Common;
using System.Data.SqlClient;
using System.IO;
using System.Configuration;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class PPFAccount
    {
        private DataLib dataLibrary;
        private String DBObjectOwner = string.Empty;
        /// <summary>
        /// Procedure name and parameters used by IsAccountPresent and IsAccountNoDup; each call
        /// rebuilds both before use.
        /// </summary>
        private string spName = string.Empty;
        private IDbDataParameter[] iDbParameters = null;

        /// <summary>
        /// Leaves dataLibrary unset; the data methods need an instance made with the DataLib
        /// constructor.
        /// </summary>
        public PPFAccount()
        {
        }
        public PPFAccount(DataLib dataLibrary)
        {
            this.dataLibrary = dataLibrary;

        }

        /// <summary>
        /// Returns the account row for a key, or for a null key a blank detached row with the same
        /// columns, for a new account.
        /// </summary>
        internal DataRow GetMasterRow(object primaryKeyValue)
        {
            string sql = "";
            DataTable dataTable = null;
            DataRow dataRow = null;

            try
            {
                sql = "EXECUTE " + DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "." +
                             DBSettings.DBObjectOwner +
                             ". spPPFMastGet ";
                // For a null key the procedure runs with 0 and only its schema is used; NewRow is
                // not added to the table, so the caller gets an empty row to fill.
                if (primaryKeyValue == null)
                {
                    sql = sql + "0";
                    dataTable = this.dataLibrary.GetDataTable(sql);
                    dataRow = dataTable.NewRow();
                }
                else
                {
                    // Any other key is sent as a quoted string with each single quote doubled, so
                    // key 42 gives spPPFMastGet '42' and a'b gives 'a''b'. When no row comes back,
                    // Rows[0] throws.
                    sql = sql + (primaryKeyValue == null ? null : "'" + primaryKeyValue.ToString().Replace("'", "''") + "'");
                    dataTable = this.dataLibrary.GetDataTable(sql);
                    dataRow = dataTable.Rows[0];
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
            return dataRow;
        }

        internal bool IsAccountPresent(DataRow masterRow)
        {
            DataTable masterData = null;
            bool status = false;
            try
            {

                iDbParameters = new IDbDataParameter[1];


                iDbParameters[0] = this.dataLibrary.CreateParameter("@membID", DbType.Int32, masterRow["AccoID"]);
                spName = DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFAccoValidate";
                masterData = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, spName, this.iDbParameters).Tables[0];

                if (masterData.Rows.Count > 0)
                {
                    status = true;
                }
                return status;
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

        internal bool IsAccountNoDup(DataRow masterRow)
        {
            bool status = true;
            int retVal = 0;
            try
            {

                iDbParameters = new IDbDataParameter[3];


                iDbParameters[0] = this.dataLibrary.CreateParameter("@ppfId", DbType.Int32, masterRow["PPFID"]);
                iDbParameters[1] = this.dataLibrary.CreateParameter("@accoNumb", DbType.String, masterRow["AccoNumb"]);
                // @status goes in as 0 and is read back after the call, which needs the
                // InputOutput direction.
                iDbParameters[2] = this.dataLibrary.CreateParameter("@status", DbType.Int32, retVal);
                iDbParameters[2].Direction = ParameterDirection.InputOutput;

                spName = DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFAccoNumbDuplCheck";

                this.dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, spName, iDbParameters);
                // Compared as text, so a DBNull result, whose string is empty, counts as no
                // duplicate.
                if (iDbParameters[2].Value.ToString() == "1")
                {
                    status = false;
                }
                return status;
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
        /// Runs spPPFMastDelete for the key and returns true; a failure is thrown rather than
        /// returned as false.
        /// </summary>
        public bool DeleteMasterDetail(object primaryKey)
        {
            IDbDataParameter[] dbParameters = null;
            string procName = "";

            try
            {
                dbParameters = new IDbDataParameter[1];
                procName = DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFMastDelete";

                dbParameters[0] = this.dataLibrary.CreateParameter("@PPFID", DbType.Int64, primaryKey);

                this.dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, procName, dbParameters);
            }
            catch (SqlException exp)
            {
                throw exp;
            }
            catch (Exception exp)
            {
                throw exp;
            }
            return true;
        }

        /// <summary>
        /// primaryKey is expected to be a DBParameters whose first item holds the PPF ID; a null
        /// key sends 0, and any other type fails the cast.
        /// </summary>
        public DataSet GetDetailData(object primaryKey)
        {
            DataSet dataSet = null;
            DataTable DocumentData = null;
            string procName = "";
            int ppfID = 0;
            DBParameters dbParameter = null;
            IDbDataParameter[] dbParameters = null;


            try
            {
                dataSet = new DataSet();
                dbParameters = new IDbDataParameter[1];

                // Casting null yields null without error, which is why the null check can come
                // after the cast.
                dbParameter = (DBParameters)primaryKey;
                if (primaryKey != null)
                {
                    ppfID = Convert.ToInt32(dbParameter.Item(0).Value);
                }
                dbParameters[0] = this.dataLibrary.CreateParameter("@PPFID", DbType.Int32, ppfID);


                procName = DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFAccoDocuDetaGet";

                // Only the first result table is kept, renamed DocumentTable and copied because
                // the original still belongs to the DataSet ExecuteDataset returned.
                DocumentData = this.dataLibrary.ExecuteDataset(CommandType.StoredProcedure, procName, dbParameters).Tables[0];
                DocumentData.TableName = "DocumentTable";
                DataTable tempdataTable = DocumentData.Copy();
                dataSet.Tables.Add(tempdataTable);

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
        /// Saves the account through spPPFMastSave, then applies each document row in
        /// detailData.Tables[0]; it returns true when every call succeeds and throws otherwise. A
        /// DBNull PPFID marks a new account, whose ID is taken from the output parameter and
        /// written back into masterRow before the documents, which need it, are processed.
        /// </summary>
        public bool SaveMasterDetail(DataRow masterRow, DataSet detailData)
        {
            IDbDataParameter[] dbParameters = null;
            string procName = "";
            bool isNew = false;
            int membID = 0;
            string ppfID = string.Empty;
            int DocuID = 0;
            int ppfIDNumber = 0;

            try
            {
                procName = DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFMastSave";

                // There are 24 parameters, the last being @ppfID, which is InputOutput so the
                // procedure can return the new ID.
                dbParameters = new IDbDataParameter[24];

                if (masterRow["PPFID"] == System.DBNull.Value)
                {
                    isNew = true;
                }

                dbParameters[0] = dataLibrary.CreateParameter("@accoID", DbType.Int32, masterRow["AccoID"]);
                dbParameters[1] = dataLibrary.CreateParameter("@inveDesc", DbType.String, masterRow["InveDesc"]);
                dbParameters[2] = dataLibrary.CreateParameter("@addr1", DbType.String, masterRow["Addr1"]);
                dbParameters[3] = dataLibrary.CreateParameter("@addr2", DbType.String, masterRow["Addr2"]);
                dbParameters[4] = dataLibrary.CreateParameter("@addr3", DbType.String, masterRow["Addr3"]);
                dbParameters[5] = dataLibrary.CreateParameter("@addr4", DbType.String, masterRow["Addr4"]);
                dbParameters[6] = dataLibrary.CreateParameter("@teleNumb", DbType.String, masterRow["TeleNumb"]);
                dbParameters[7] = dataLibrary.CreateParameter("@contName", DbType.String, masterRow["ContName"]);
                dbParameters[8] = dataLibrary.CreateParameter("@contMobi", DbType.String, masterRow["ContMobi"]);
                dbParameters[9] = dataLibrary.CreateParameter("@emaiID", DbType.String, masterRow["EmaiID"]);
                dbParameters[10] = dataLibrary.CreateParameter("@brokName", DbType.String, masterRow["BrokName"]);
                dbParameters[11] = dataLibrary.CreateParameter("@accoOpenDate", DbType.DateTime, masterRow["AccoOpenDate"]);
                dbParameters[12] = dataLibrary.CreateParameter("@accoNumb", DbType.String, masterRow["AccoNumb"]);
                dbParameters[13] = dataLibrary.CreateParameter("@nominee", DbType.String, masterRow["Nominee"]);
                dbParameters[14] = dataLibrary.CreateParameter("@guardian", DbType.String, masterRow["Guardian"]);
                dbParameters[15] = dataLibrary.CreateParameter("@matuDate", DbType.DateTime, masterRow["MatuDate"]);
                dbParameters[16] = dataLibrary.CreateParameter("@openBalaDate", DbType.DateTime, masterRow["OpenBalaDate"]);
                dbParameters[17] = dataLibrary.CreateParameter("@openBalaAmou", DbType.Double, masterRow["OpenBalaAmou"]);
                dbParameters[18] = dataLibrary.CreateParameter("@closBalaDate", DbType.DateTime, masterRow["ClosBalaDate"]);
                dbParameters[19] = dataLibrary.CreateParameter("@closBalaAmou", DbType.Double, masterRow["ClosBalaAmou"]);
                dbParameters[20] = dataLibrary.CreateParameter("@inveStat", DbType.String, masterRow["InveStat"]);
                dbParameters[21] = dataLibrary.CreateParameter("@shorRema", DbType.String, masterRow["ShorRema"]);
                dbParameters[22] = dataLibrary.CreateParameter("@modiBy", DbType.Int16, masterRow["ModiBy"]);
                dbParameters[23] = dataLibrary.CreateParameter("@ppfID", DbType.Int64, masterRow["PPFID"]);
                dbParameters[23].Direction = ParameterDirection.InputOutput;
                dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, procName, dbParameters);
                // Only new records get the returned ID; an existing PPFID is left as sent.
                if (isNew)
                {
                    masterRow["PPFID"] = dbParameters[23].Value;
                }

                //Save/delete Detail data.
                DataTable tableDetailData = detailData.Tables[0];
                string newFileName = string.Empty;
                // PPFID is needed both as text for the document folder and as a number for the
                // mapping procedure; AccoID becomes the member ID in folder names and document
                // records.
                ppfID = masterRow["PPFID"].ToString();
                ppfIDNumber = Convert.ToInt32(masterRow["PPFID"]);
                membID = Convert.ToInt32(masterRow["AccoID"]);

                foreach (DataRow documentRow in tableDetailData.Rows)
                {
                    // RowStatus 3 marks a removed document; every other status is saved.
                    if (Convert.ToInt16(documentRow["RowStatus"]) != 3)
                    {
                        // The file at TempDocuPath is copied into the account folder first, and
                        // the stored DocuPath is the relative path CopyTempFiles returns, which is
                        // empty when no file exists at that path.
                        newFileName = CopyTempFiles(Convert.ToString(documentRow["TempDocuPath"]), membID, ppfID, false);


                        isNew = false;
                        // A DBNull or zero DocuID means the document has no record yet.
                        if ((documentRow["DocuID"] == System.DBNull.Value) || (Convert.ToInt32(documentRow["DocuID"]) == 0))
                        {
                            isNew = true;
                        }

                        procName = DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFAccoDocuMastSave";

                        dbParameters = new IDbDataParameter[11];
                        dbParameters[0] = dataLibrary.CreateParameter("@DocuDate", DbType.DateTime, documentRow["DocuDate"]);
                        dbParameters[1] = dataLibrary.CreateParameter("@RefeNumb", DbType.String, documentRow["RefeNumb"]);
                        dbParameters[2] = dataLibrary.CreateParameter("@DocuDesc", DbType.String, documentRow["DocuDesc"]);
                        dbParameters[3] = dataLibrary.CreateParameter("@Document", DbType.String, documentRow["Document"]);
                        dbParameters[4] = dataLibrary.CreateParameter("@DocuPath", DbType.String, newFileName);
                        dbParameters[5] = dataLibrary.CreateParameter("@MainFolderID", DbType.String, documentRow["MainFolderID"]);
                        dbParameters[6] = dataLibrary.CreateParameter("@ParentFolderID", DbType.String, documentRow["ParentFolderID"]);
                        dbParameters[7] = dataLibrary.CreateParameter("@FileID", DbType.String, documentRow["FileID"]);
                        dbParameters[8] = dataLibrary.CreateParameter("@ModiBy", DbType.Int16, documentRow["ModiBy"]);
                        dbParameters[9] = dataLibrary.CreateParameter("@MembID", DbType.Int32, membID);
                        dbParameters[10] = dataLibrary.CreateParameter("@DocuID", DbType.Int32, documentRow["DocuID"]);
                        dbParameters[10].Direction = ParameterDirection.InputOutput;
                        dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, procName, dbParameters);

                        // Read back after the save so that a new document's ID is available for
                        // the mapping below.
                        DocuID = Convert.ToInt32(dbParameters[10].Value);

                        // Saving PPFAccoDocuMapp 
                        if (isNew)
                        {

                            // Only new documents get a mapping row linking DocuID to ppfIDNumber;
                            // saving an existing document adds none.
                            procName = DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFAccoDocuMappSave";

                            dbParameters = new IDbDataParameter[3];
                            dbParameters[0] = dataLibrary.CreateParameter("@DocuID", DbType.Int32, DocuID);
                            dbParameters[1] = dataLibrary.CreateParameter("@PPFID", DbType.Int32, ppfIDNumber);
                            dbParameters[2] = dataLibrary.CreateParameter("@PPFAccoDocuMappID", DbType.Int32, DBNull.Value);
                            dbParameters[2].Direction = ParameterDirection.InputOutput;
                            dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, procName, dbParameters);

                        }
                    }
                    else
                    {
                        //Delete file physically from server
                        if (Convert.ToInt16(documentRow["RowStatus"]) == 3
                            && !(documentRow["DocuID"] == System.DBNull.Value))
                        {
                            // A removed row that has a DocuID deletes its file from the account
                            // folder, then its document record, then its mapping; removed rows
                            // without a DocuID do nothing. The file is found by the name in
                            // TempDocuPath, and only when that path still exists.
                            CopyTempFiles(Convert.ToString(documentRow["TempDocuPath"]), membID, ppfID, true);

                            procName = DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFAccoDocuMastDelete";

                            dbParameters = new IDbDataParameter[1];
                            dbParameters[0] = dataLibrary.CreateParameter("@DocuID", DbType.Int32, documentRow["DocuID"]);

                            dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, procName, dbParameters);

                            // Delete PPFAccoDocuMapp 

                            procName = DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPPFAccoDocuMappDelete";

                            dbParameters = new IDbDataParameter[1];
                            dbParameters[0] = dataLibrary.CreateParameter("@DocuID", DbType.Int32, documentRow["DocuID"]);
                            dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, procName, dbParameters);
                        }
                    }
                }
                return true;
            }
            catch (SqlException exp)
            {
                throw exp;
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dbParameters = null;
            }
        }

        /// <summary>
        /// Copies or deletes one document file in the folder Documents\Customer Docs\ under
        /// ApplicationFolder, then a subfolder of the common database name joined to membID, then
        /// pPFID, creating the folder when missing. It returns that file's path relative to the
        /// application folder. When no file exists at path, nothing happens and an empty string
        /// comes back, in the delete case too.
        /// </summary>
        private string CopyTempFiles(string path, int membID, string pPFID, bool isDelete)
        {
            string SourceFilePath = string.Empty;
            string DestTemplateFilePath = string.Empty;
            string strFileName = string.Empty;
            string FilePath = string.Empty;
            DirectoryInfo targetDir = null;

            try
            {
                if (File.Exists(path))
                {

                    SourceFilePath = ConfigurationManager.AppSettings["ApplicationFolder"] + @"\Documents\Customer Docs\" + Convert.ToString(DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "_" + membID.ToString()) + @"\" + pPFID + @"\";

                    targetDir = new DirectoryInfo(SourceFilePath);

                    if (!(targetDir.Exists))
                    {
                        targetDir.Create();
                    }

                    // Refresh updates the cached Exists flag after Create, so the copy check below
                    // sees the new folder.
                    targetDir.Refresh();


                    DestTemplateFilePath = targetDir.FullName;
                    strFileName = Path.GetFileName(path);
                    DestTemplateFilePath = Path.Combine(DestTemplateFilePath, strFileName);


                    // With membID 15, pPFID "7" and a source path ending in a.pdf, the result is
                    // \Documents\Customer Docs\, the common database name, then _15\7\a.pdf.
                    FilePath = @"\Documents\Customer Docs\" + Convert.ToString(DBSettings.CommonDBName(this.dataLibrary.DBInUse)) + "_" + membID.ToString() + @"\" + pPFID + @"\" + strFileName;

                    if (isDelete)
                    {
                        if (File.Exists(DestTemplateFilePath))
                        {
                            // Only the copy in the account folder is removed; the file at path is
                            // left in place.
                            File.Delete(DestTemplateFilePath);
                        }
                    }
                    else
                    {
                        if (targetDir.Exists)
                        {
                            // Overwrite is true, so saving a document again with the same file
                            // name replaces the earlier copy.
                            File.Copy(path, DestTemplateFilePath, true);
                        }
                    }
                }

            }
            catch
            {
                throw;
            }

            return FilePath;
        }
    }
}
