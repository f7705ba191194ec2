/*
 * Reads and writes non-life policy records through SQL Server stored procedures, all run through
 * the one DataLib given to the constructor, whose DBInUse supplies the database part of every
 * database.owner.procedure name. Reads either build EXECUTE text with inline arguments or pass
 * typed parameters, and return a DataSet, a DataTable or a single DataRow. The two save methods
 * take a policy master row plus a DataSet whose tables 0, 1 and 2 hold insured members, documents
 * and a note. They run in a fixed order: the note first so its ID lands in the master row, then
 * the master so a PoliID exists, then the member and document rows that are linked to that PoliID.
 * Document rows also copy or remove files in a per-member, per-policy folder under the configured
 * application folder, and store the folder-relative path.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM.OtherAssets;
using System.IO;
using System.Configuration;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.WM.CommonLibrary;
using Bralerio.Shared.VMGold.Common;

using Bralerio.Shared.Report;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    /// <summary>
    /// Holds no state besides the DataLib reference; each method builds its own command text or
    /// parameter array on every call and keeps nothing between calls.
    /// </summary>
    internal class NLPolicy 
    {
        /// <summary>
        /// Set once by the constructor; every method reads dataLib.DBInUse to name the database and
        /// sends every command through this object.
        /// </summary>
        private DataLib dataLib = null;

        /// <summary>
        /// Keeps the caller's DataLib as given; nothing is checked or opened here, so connection
        /// handling stays inside DataLib.
        /// </summary>
        public NLPolicy(DataLib dataLibrary)
        {
            dataLib = dataLibrary;
        }

        /// <summary>
        /// Turns a value into a single-quoted T-SQL string literal by doubling each embedded quote,
        /// so it can sit inline in EXECUTE text; null becomes an empty literal. Example: ab'c gives
        /// 'ab''c', and null gives ''.
        /// </summary>
        private static string ToSqlLiteral(string value)
        {
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }

        /// <summary>
        /// Runs spNLHPoliDetaGet as inline command text and returns the DataSet that
        /// DataLib.ExecuteDataset builds from its results.
        /// </summary>
        internal DataSet GetDetailData(object primaryKey)
        {
            string SPName = "";
            DataSet detailDataSet = null;

            try
            {
                detailDataSet = new DataSet();
                // The command is plain text rather than a stored-procedure call, so the key is
                // appended to the string as the procedure's argument.
                SPName = "EXECUTE " + DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNLHPoliDetaGet ";
                // A null key is sent as the bare number 0, giving EXECUTE
                // db.owner.spNLHPoliDetaGet 0; any other key goes through ToSqlLiteral, so a key
                // of 15 is sent as '15'.
                if (primaryKey == null)
                {
                    SPName = SPName + "0";
                }
                else
                {
                    SPName = SPName + ToSqlLiteral(primaryKey.ToString());
                }
                detailDataSet = dataLib.ExecuteDataset(CommandType.Text, SPName);
            }
            catch (SqlException sqlException)
            {
                throw sqlException;
            }
            catch (Exception exp)
            {
                throw exp;
            }
            return detailDataSet;
        }

        /// <summary>
        /// Returns one policy master row: a blank row shaped like the procedure's result when the
        /// key is null, otherwise the first row the procedure returns for that key.
        /// </summary>
        internal DataRow GetMasterRow(object primaryKeyValue)
        {
            string SPName = "";
            DataTable masterTable = null;
            DataRow masterRow = null;

            try
            {
                SPName = "EXECUTE " + DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNLPolicyGet ";
                // With a null key the procedure still runs, with 0, so the returned table supplies
                // the column schema for the blank row.
                if (primaryKeyValue == null)
                {
                    SPName = SPName + "0";
                    masterTable = dataLib.GetDataTable(SPName);
                    // NewRow builds a row on masterTable's schema without adding it to the table;
                    // a DBNull PoliID in such a row is what the save methods read as a new policy.
                    masterRow = masterTable.NewRow();
                }
                else
                {
                    // The key is sent quoted, as in GetDetailData. If the returned table has no
                    // rows, Rows[0] throws IndexOutOfRangeException instead of returning null.
                    SPName = SPName + ToSqlLiteral(primaryKeyValue.ToString());
                    masterTable = dataLib.GetDataTable(SPName);
                    masterRow = masterTable.Rows[0];
                }
            }
            catch (SqlException sqlException)
            {
                throw sqlException;
            }
            catch (Exception exp)
            {
                throw exp;
            }
            return masterRow;
        }

        /// <summary>
        /// Saves a policy and its children through a chain of separate ExecuteNonQuery calls and
        /// returns true when all of them finish; this method opens no transaction of its own, and
        /// any failure leaves it as an exception. Order: note (table 2), master, members (table 0),
        /// documents (table 1).
        /// </summary>
        internal bool SaveMasterDetail(DataRow masterRow, DataSet detailData)
        {
            IDbDataParameter[] paramsStore = null;
            string SPName = "";
            bool isNew = false;
            DataTable detailTable = null;
            DataTable docuDetailTable = null;
            DataTable noteTable = null;
            int poliMembID = 0;
            int poliID = 0;
            int docuID = 0;
            int noteID = 0;
            int membID = 0;
            string docuNumb = string.Empty;
            string path = string.Empty;

            try
            {
                // membID and docuNumb are read first because the document loop uses them to name
                // the destination folder; a DBNull MembID makes Convert.ToInt32 throw
                // InvalidCastException before any database call.
                membID = Convert.ToInt32(masterRow["MembID"]);
                docuNumb = Convert.ToString(masterRow["PoliNumb"]);
                // A DBNull PoliID marks an insert; the flag decides after the master save whether
                // the PoliID returned by the procedure is copied back into masterRow.
                if (masterRow["PoliID"] == DBNull.Value)
                {
                    isNew = true;
                }
                // Table 2 holds the note. Only its first row is saved, and an empty table skips
                // the note call, leaving noteID at 0.
                noteTable = detailData.Tables[2];
                if (noteTable != null && noteTable.Rows.Count > 0)
                {
                    SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNotesSave";
                    paramsStore = new IDbDataParameter[3];

                    paramsStore[0] = dataLib.CreateParameter("@Notes", DbType.String, noteTable.Rows[0]["Notes"]);
                    paramsStore[1] = dataLib.CreateParameter("@ModiBy", DbType.Int16, noteTable.Rows[0]["ModiBy"]);
                    // NoteID is InputOutput: the row's current ID goes in, and the procedure's
                    // value comes back in the same parameter and is read just after the call.
                    paramsStore[2] = dataLib.CreateParameter("@NoteID", DbType.Int32, noteTable.Rows[0]["NoteID"]);
                    paramsStore[2].Direction = ParameterDirection.InputOutput;

                    dataLib.ExecuteNonQuery(CommandType.StoredProcedure, SPName, paramsStore);
                    noteID = Convert.ToInt32(paramsStore[2].Value);
                }

                // A nonzero note ID overwrites masterRow's NoteID before the master parameters are
                // built, so @NoteID below carries it; with no note row, the master row's own
                // NoteID is sent unchanged.
                if (noteID != 0)
                {
                    masterRow["NoteID"] = noteID;
                }

                SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNLHPolicySave";
                // Twenty-eight parameters; @PoliID is at index 27 and both reads after the call
                // use that index, so any added parameter must keep the index and the array size in
                // step.
                paramsStore = new IDbDataParameter[28];

                paramsStore[0] = dataLib.CreateParameter("@RecoType", DbType.String, masterRow["RecoType"]);
                paramsStore[1] = dataLib.CreateParameter("@PoliNumb", DbType.String, masterRow["PoliNumb"]);
                paramsStore[2] = dataLib.CreateParameter("@PropNumb", DbType.String, masterRow["PropNumb"]);
                paramsStore[3] = dataLib.CreateParameter("@PropDate", DbType.DateTime, masterRow["PropDate"]);
                paramsStore[4] = dataLib.CreateParameter("@MembID", DbType.Int32, masterRow["MembID"]);
                paramsStore[5] = dataLib.CreateParameter("@ProdID", DbType.Int32, masterRow["ProdID"]);
                paramsStore[6] = dataLib.CreateParameter("@PrevPoliID", DbType.Int32, masterRow["PrevPoliID"]);
                paramsStore[7] = dataLib.CreateParameter("@RiskDate", DbType.DateTime, masterRow["RiskDate"]);
                paramsStore[8] = dataLib.CreateParameter("@ExpiDate", DbType.DateTime, masterRow["ExpiDate"]);
                paramsStore[9] = dataLib.CreateParameter("@SumInsu", DbType.Decimal, masterRow["SumInsu"]);
                paramsStore[10] = dataLib.CreateParameter("@Premium", DbType.Decimal, masterRow["Premium"]);
                paramsStore[11] = dataLib.CreateParameter("@Discount", DbType.Decimal, masterRow["Discount"]);
                paramsStore[12] = dataLib.CreateParameter("@Loading", DbType.Decimal, masterRow["Loading"]);
                paramsStore[13] = dataLib.CreateParameter("@ServTax", DbType.Decimal, masterRow["ServTax"]);
                paramsStore[14] = dataLib.CreateParameter("@NettPrem", DbType.Decimal, masterRow["NettPrem"]);
                paramsStore[15] = dataLib.CreateParameter("@ShorRema", DbType.String, masterRow["ShorRema"]);
                paramsStore[16] = dataLib.CreateParameter("@BrokID", DbType.Int32, masterRow["BrokID"]);
                paramsStore[17] = dataLib.CreateParameter("@SubBrokID", DbType.Int32, masterRow["SubBrokID"]);
                paramsStore[18] = dataLib.CreateParameter("@StafID", DbType.Int32, masterRow["StafID"]);
                paramsStore[19] = dataLib.CreateParameter("@ModeOfPaym", DbType.Int16, masterRow["ModeOfPaym"]);
                paramsStore[20] = dataLib.CreateParameter("@PaymDate", DbType.DateTime, masterRow["PaymDate"]);
                paramsStore[21] = dataLib.CreateParameter("@PaymRefeNumb", DbType.String, masterRow["PaymRefeNumb"]);
                paramsStore[22] = dataLib.CreateParameter("@BankName", DbType.String, masterRow["BankName"]);
                paramsStore[23] = dataLib.CreateParameter("@ReceNumb", DbType.String, masterRow["ReceNumb"]);
                paramsStore[24] = dataLib.CreateParameter("@PoliRece", DbType.Byte, masterRow["PoliRece"]);
                paramsStore[25] = dataLib.CreateParameter("@NoteID", DbType.Int32, masterRow["NoteID"]);
                paramsStore[26] = dataLib.CreateParameter("@ModiBy", DbType.Int32, masterRow["ModiBy"]);
                paramsStore[27] = dataLib.CreateParameter("@PoliID", DbType.Int32, masterRow["PoliID"]);
                paramsStore[27].Direction = ParameterDirection.InputOutput;

                dataLib.ExecuteNonQuery(CommandType.StoredProcedure, SPName, paramsStore);
                // Only a new master gets its generated PoliID copied back, so the caller's row
                // holds the key after the call; an existing master already holds it.
                if (isNew)
                {
                    masterRow["PoliID"] = paramsStore[27].Value; //Assign the new Primary Key to the master row
                }


                // poliID is what the new member links and document mappings below receive; it
                // stays 0 if the output value is null.
                if (paramsStore[27].Value != null)
                {
                    poliID = Convert.ToInt32(paramsStore[27].Value);
                }

                if (detailData != null)
                {
                    // Table 0 holds insured members; each row's RowStatus, compared with
                    // RowStatus.DeletedRow, chooses between saving the row and deleting it.
                    detailTable = detailData.Tables[0];
                    isNew = false;
                    foreach (DataRow detailRow in detailTable.Rows)
                    {
                        if (Convert.ToInt16(detailRow["RowStatus"]) != (int)RowStatus.DeletedRow)
                        {
                            isNew = false;
                            // A DBNull PoliMembID marks a member not yet stored. isNew is reset
                            // for every row, so one new row does not mark the next row new.
                            if (detailRow["PoliMembID"] == DBNull.Value)
                            {
                                isNew = true;
                            }

                            SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPoliMembListSave";
                            paramsStore = new IDbDataParameter[8];

                            paramsStore[0] = dataLib.CreateParameter("@Name", DbType.String, detailRow["Name"]);
                            paramsStore[1] = dataLib.CreateParameter("@DOB", DbType.DateTime, detailRow["DOB"]);
                            paramsStore[2] = dataLib.CreateParameter("@Age", DbType.Int16, detailRow["Age"]);
                            paramsStore[3] = dataLib.CreateParameter("@SumInsu", DbType.Decimal, detailRow["SumInsu"]);
                            paramsStore[4] = dataLib.CreateParameter("@Premium", DbType.Decimal, detailRow["Premium"]);
                            paramsStore[5] = dataLib.CreateParameter("@Remarks", DbType.String, detailRow["Remarks"]);
                            paramsStore[6] = dataLib.CreateParameter("@ModiBy", DbType.Int16, detailRow["ModiBy"]);
                            paramsStore[7] = dataLib.CreateParameter("@PoliMembID", DbType.Int32, detailRow["PoliMembID"]);
                            paramsStore[7].Direction = ParameterDirection.InputOutput;

                            dataLib.ExecuteNonQuery(CommandType.StoredProcedure, SPName, paramsStore);
                            // The member ID returned in @PoliMembID is kept only in a local for
                            // the link call below; detailRow is not updated with it.
                            poliMembID = Convert.ToInt32(paramsStore[7].Value);
                            // float Details
                            if (isNew)
                            {
                                // A new member is also linked to the policy through
                                // spNLHPoliFloaMembSave, using poliID from the master save and the
                                // member ID just returned; existing members are saved without
                                // relinking. The link ID goes in as DBNull and its output is not
                                // read.
                                SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNLHPoliFloaMembSave";
                                paramsStore = new IDbDataParameter[3];
                                paramsStore[0] = dataLib.CreateParameter("@PoliID", DbType.Int32, poliID);
                                paramsStore[1] = dataLib.CreateParameter("@PoliMembID", DbType.Int32, poliMembID);
                                paramsStore[2] = dataLib.CreateParameter("@FloaMembID", DbType.Int32, DBNull.Value);
                                paramsStore[2].Direction = ParameterDirection.InputOutput;

                                dataLib.ExecuteNonQuery(CommandType.StoredProcedure, SPName, paramsStore);
                            }
                        }
                        else
                        {
                            /* Delete the Details*/
                            if (Convert.ToInt16(detailRow["RowStatus"]) == (int)RowStatus.DeletedRow && detailRow["PoliMembID"] != DBNull.Value)
                            {
                                // Deleted rows that were never stored, with a DBNull PoliMembID,
                                // fall through with no call. Stored ones are removed from the
                                // member list and then from the policy link, both by PoliMembID.
                                SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPoliMembListDelete";
                                paramsStore = new IDbDataParameter[1];
                                paramsStore[0] = dataLib.CreateParameter("@PoliMembID", DbType.Int32, detailRow["PoliMembID"]);

                                dataLib.ExecuteNonQuery(CommandType.StoredProcedure, SPName, paramsStore);

                                SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNLHPoliFloaMembDelete";
                                paramsStore = new IDbDataParameter[1];
                                paramsStore[0] = dataLib.CreateParameter("@PoliMembID", DbType.Int32, detailRow["PoliMembID"]);

                                dataLib.ExecuteNonQuery(CommandType.StoredProcedure, SPName, paramsStore);
                            }
                        }
                    }

                    // Table 1 holds documents; path is reset before the loop and replaced for each
                    // row that is kept.
                    docuDetailTable = detailData.Tables[1];
                    path = string.Empty;
                    foreach (DataRow detailDocRow in docuDetailTable.Rows)
                    {
                        if (Convert.ToInt16(detailDocRow["RowStatus"]) != (int)RowStatus.DeletedRow)
                        {
                            // CopyTempFiles copies the temp file into the member/policy folder and
                            // returns its folder-relative path for @DocuPath. If the temp file
                            // does not exist it returns an empty path, copies nothing, and the row
                            // is still saved with that empty path.
                            path = CopyTempFiles(Convert.ToString(detailDocRow["TempDocuPath"]), membID, docuNumb, false);
                            isNew = false;
                            // A DBNull DocuID marks a new document, which after saving also gets a
                            // mapping row to the policy.
                            if (detailDocRow["DocuID"] == DBNull.Value)
                            {
                                isNew = true;
                            }

                            SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPoliDocuMastSave";
                            paramsStore = new IDbDataParameter[11];

                            paramsStore[0] = dataLib.CreateParameter("@DocuDate", DbType.DateTime, detailDocRow["DocuDate"]);
                            paramsStore[1] = dataLib.CreateParameter("@RefeNumb", DbType.String, detailDocRow["RefeNumb"]);
                            paramsStore[2] = dataLib.CreateParameter("@DocuDesc", DbType.String, detailDocRow["DocuDesc"]);
                            paramsStore[3] = dataLib.CreateParameter("@Document", DbType.String, detailDocRow["Document"]);
                            paramsStore[4] = dataLib.CreateParameter("@DocuPath", DbType.String, path);
                            paramsStore[5] = dataLib.CreateParameter("@MainFolderID", DbType.String, detailDocRow["MainFolderID"]);
                            paramsStore[6] = dataLib.CreateParameter("@ParentFolderID", DbType.String, detailDocRow["ParentFolderID"]);
                            paramsStore[7] = dataLib.CreateParameter("@FileID", DbType.String, detailDocRow["FileID"]);
                            paramsStore[8] = dataLib.CreateParameter("@ModiBy", DbType.Int16, detailDocRow["ModiBy"]);
                            // MembID comes from the master row, not from the document row, so
                            // every document is stored under the policy's member.
                            paramsStore[9] = dataLib.CreateParameter("@MembID", DbType.Int32, membID);
                            paramsStore[10] = dataLib.CreateParameter("@DocuID", DbType.Int32, detailDocRow["DocuID"]);
                            paramsStore[10].Direction = ParameterDirection.InputOutput;

                            dataLib.ExecuteNonQuery(CommandType.StoredProcedure, SPName, paramsStore);
                            // docuID is the value the procedure returns in @DocuID; for a new
                            // document it is the ID just created, used by the mapping call.
                            docuID = Convert.ToInt32(paramsStore[10].Value);

                            //Save Docu Mapping
                            if (isNew)
                            {
                                // Mapping is written only for new documents, tying docuID to
                                // poliID; the mapping ID goes in as DBNull and its output is not
                                // read.
                                SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPoliDocuMappSave";
                                paramsStore = new IDbDataParameter[3];
                                paramsStore[0] = dataLib.CreateParameter("@DocuID", DbType.Int32, docuID);
                                paramsStore[1] = dataLib.CreateParameter("@PoliID", DbType.Int32, poliID);
                                paramsStore[2] = dataLib.CreateParameter("@PoliDocuMappID", DbType.Int32, DBNull.Value);
                                paramsStore[2].Direction = ParameterDirection.InputOutput;

                                dataLib.ExecuteNonQuery(CommandType.StoredProcedure, SPName, paramsStore);
                            }
                        }
                        else
                        {
                            /* Delete the Details*/
                            if (Convert.ToInt16(detailDocRow["RowStatus"]) == (int)RowStatus.DeletedRow && detailDocRow["DocuID"] != DBNull.Value)
                            {
                                // With isDelete true, CopyTempFiles removes the stored file that
                                // has the same name as the temp file. It only does so while the
                                // temp file itself still exists, since it checks that path first;
                                // its return value is not used here.
                                CopyTempFiles(Convert.ToString(detailDocRow["TempDocuPath"]), membID, docuNumb, true);

                                // The document record and then its mapping row are deleted by the
                                // same DocuID; an IO error in the file removal above stops the
                                // method before either call runs.
                                SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPoliDocuMastDelete";
                                paramsStore = new IDbDataParameter[1];
                                paramsStore[0] = dataLib.CreateParameter("@DocuID", DbType.Int32, detailDocRow["DocuID"]);

                                dataLib.ExecuteNonQuery(CommandType.StoredProcedure, SPName, paramsStore);

                                SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPoliDocuMappDelete";
                                paramsStore = new IDbDataParameter[1];
                                paramsStore[0] = dataLib.CreateParameter("@DocuID", DbType.Int32, detailDocRow["DocuID"]);

                                dataLib.ExecuteNonQuery(CommandType.StoredProcedure, SPName, paramsStore);
                            }
                        }
                    }
                }
                // true is the only value this method returns; every failure surfaces as an
                // exception.
                return true;
            }
            catch (SqlException sqlException)
            {
                throw sqlException;
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                // Only clears the local reference to the last parameter array built.
                paramsStore = null;
            }
        }

        /// <summary>
        /// Makes the same procedure calls with the same parameters, in the same order, as
        /// SaveMasterDetail: note, master, members from table 0, documents from table 1. A change
        /// to the procedure names or parameter lists in one method does not reach the other.
        /// </summary>
        internal bool SaveUNPolicyDetail(DataRow masterRow, DataSet detailData)
        {
            IDbDataParameter[] paramsStore = null;
            string SPName = "";
            bool isNew = false;
            DataTable detailTable = null;
            DataTable docuDetailTable = null;
            DataTable noteTable = null;
            int poliMembID = 0;
            int poliID = 0;
            int docuID = 0;
            int noteID = 0;
            int membID = 0;
            string docuNumb = string.Empty;
            string path = string.Empty;

            try
            {
                // These two values later name the document folder; a DBNull MembID throws here,
                // before any database call.
                membID = Convert.ToInt32(masterRow["MembID"]);
                docuNumb = Convert.ToString(masterRow["PoliNumb"]);
                if (masterRow["PoliID"] == DBNull.Value)
                {
                    isNew = true;
                }
                // The note comes from table 2, first row only; an empty table skips the note save
                // and leaves noteID at 0.
                noteTable = detailData.Tables[2];
                if (noteTable != null && noteTable.Rows.Count > 0)
                {
                    SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNotesSave";
                    paramsStore = new IDbDataParameter[3];

                    paramsStore[0] = dataLib.CreateParameter("@Notes", DbType.String, noteTable.Rows[0]["Notes"]);
                    paramsStore[1] = dataLib.CreateParameter("@ModiBy", DbType.Int16, noteTable.Rows[0]["ModiBy"]);
                    paramsStore[2] = dataLib.CreateParameter("@NoteID", DbType.Int32, noteTable.Rows[0]["NoteID"]);
                    paramsStore[2].Direction = ParameterDirection.InputOutput;

                    dataLib.ExecuteNonQuery(CommandType.StoredProcedure, SPName, paramsStore);
                    noteID = Convert.ToInt32(paramsStore[2].Value);
                }

                // Writing the note ID into masterRow first is what makes the master save below
                // send it as @NoteID.
                if (noteID != 0)
                {
                    masterRow["NoteID"] = noteID;
                }

                SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNLHPolicySave";
                paramsStore = new IDbDataParameter[28];

                paramsStore[0] = dataLib.CreateParameter("@RecoType", DbType.String, masterRow["RecoType"]);
                paramsStore[1] = dataLib.CreateParameter("@PoliNumb", DbType.String, masterRow["PoliNumb"]);
                paramsStore[2] = dataLib.CreateParameter("@PropNumb", DbType.String, masterRow["PropNumb"]);
                paramsStore[3] = dataLib.CreateParameter("@PropDate", DbType.DateTime, masterRow["PropDate"]);
                paramsStore[4] = dataLib.CreateParameter("@MembID", DbType.Int32, masterRow["MembID"]);
                paramsStore[5] = dataLib.CreateParameter("@ProdID", DbType.Int32, masterRow["ProdID"]);
                paramsStore[6] = dataLib.CreateParameter("@PrevPoliID", DbType.Int32, masterRow["PrevPoliID"]);
                paramsStore[7] = dataLib.CreateParameter("@RiskDate", DbType.DateTime, masterRow["RiskDate"]);
                paramsStore[8] = dataLib.CreateParameter("@ExpiDate", DbType.DateTime, masterRow["ExpiDate"]);
                paramsStore[9] = dataLib.CreateParameter("@SumInsu", DbType.Decimal, masterRow["SumInsu"]);
                paramsStore[10] = dataLib.CreateParameter("@Premium", DbType.Decimal, masterRow["Premium"]);
                paramsStore[11] = dataLib.CreateParameter("@Discount", DbType.Decimal, masterRow["Discount"]);
                paramsStore[12] = dataLib.CreateParameter("@Loading", DbType.Decimal, masterRow["Loading"]);
                paramsStore[13] = dataLib.CreateParameter("@ServTax", DbType.Decimal, masterRow["ServTax"]);
                paramsStore[14] = dataLib.CreateParameter("@NettPrem", DbType.Decimal, masterRow["NettPrem"]);
                paramsStore[15] = dataLib.CreateParameter("@ShorRema", DbType.String, masterRow["ShorRema"]);
                paramsStore[16] = dataLib.CreateParameter("@BrokID", DbType.Int32, masterRow["BrokID"]);
                paramsStore[17] = dataLib.CreateParameter("@SubBrokID", DbType.Int32, masterRow["SubBrokID"]);
                paramsStore[18] = dataLib.CreateParameter("@StafID", DbType.Int32, masterRow["StafID"]);
                paramsStore[19] = dataLib.CreateParameter("@ModeOfPaym", DbType.Int16, masterRow["ModeOfPaym"]);
                paramsStore[20] = dataLib.CreateParameter("@PaymDate", DbType.DateTime, masterRow["PaymDate"]);
                paramsStore[21] = dataLib.CreateParameter("@PaymRefeNumb", DbType.String, masterRow["PaymRefeNumb"]);
                paramsStore[22] = dataLib.CreateParameter("@BankName", DbType.String, masterRow["BankName"]);
                paramsStore[23] = dataLib.CreateParameter("@ReceNumb", DbType.String, masterRow["ReceNumb"]);
                paramsStore[24] = dataLib.CreateParameter("@PoliRece", DbType.Byte, masterRow["PoliRece"]);
                paramsStore[25] = dataLib.CreateParameter("@NoteID", DbType.Int32, masterRow["NoteID"]);
                paramsStore[26] = dataLib.CreateParameter("@ModiBy", DbType.Int32, masterRow["ModiBy"]);
                paramsStore[27] = dataLib.CreateParameter("@PoliID", DbType.Int32, masterRow["PoliID"]);
                // Index 27 is the InputOutput @PoliID that both reads after the call depend on.
                paramsStore[27].Direction = ParameterDirection.InputOutput;

                dataLib.ExecuteNonQuery(CommandType.StoredProcedure, SPName, paramsStore);
                // The generated PoliID is copied back only for a new master row.
                if (isNew)
                {
                    masterRow["PoliID"] = paramsStore[27].Value; //Assign the new Primary Key to the master row
                }


                if (paramsStore[27].Value != null)
                {
                    poliID = Convert.ToInt32(paramsStore[27].Value);
                }

                if (detailData != null)
                {
                    detailTable = detailData.Tables[0];
                    isNew = false;
                    // Each non-deleted member row is saved; a deleted one is removed from the
                    // database only if it has a PoliMembID.
                    foreach (DataRow detailRow in detailTable.Rows)
                    {
                        if (Convert.ToInt16(detailRow["RowStatus"]) != (int)RowStatus.DeletedRow)
                        {
                            isNew = false;
                            if (detailRow["PoliMembID"] == DBNull.Value)
                            {
                                isNew = true;
                            }

                            SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPoliMembListSave";
                            paramsStore = new IDbDataParameter[8];

                            paramsStore[0] = dataLib.CreateParameter("@Name", DbType.String, detailRow["Name"]);
                            paramsStore[1] = dataLib.CreateParameter("@DOB", DbType.DateTime, detailRow["DOB"]);
                            paramsStore[2] = dataLib.CreateParameter("@Age", DbType.Int16, detailRow["Age"]);
                            paramsStore[3] = dataLib.CreateParameter("@SumInsu", DbType.Decimal, detailRow["SumInsu"]);
                            paramsStore[4] = dataLib.CreateParameter("@Premium", DbType.Decimal, detailRow["Premium"]);
                            paramsStore[5] = dataLib.CreateParameter("@Remarks", DbType.String, detailRow["Remarks"]);
                            paramsStore[6] = dataLib.CreateParameter("@ModiBy", DbType.Int16, detailRow["ModiBy"]);
                            paramsStore[7] = dataLib.CreateParameter("@PoliMembID", DbType.Int32, detailRow["PoliMembID"]);
                            paramsStore[7].Direction = ParameterDirection.InputOutput;

                            dataLib.ExecuteNonQuery(CommandType.StoredProcedure, SPName, paramsStore);
                            poliMembID = Convert.ToInt32(paramsStore[7].Value);
                            // float Details
                            if (isNew)
                            {
                                // Links a newly stored member to the policy; poliID is 0 here if
                                // the master save returned a null ID.
                                SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNLHPoliFloaMembSave";
                                paramsStore = new IDbDataParameter[3];
                                paramsStore[0] = dataLib.CreateParameter("@PoliID", DbType.Int32, poliID);
                                paramsStore[1] = dataLib.CreateParameter("@PoliMembID", DbType.Int32, poliMembID);
                                paramsStore[2] = dataLib.CreateParameter("@FloaMembID", DbType.Int32, DBNull.Value);
                                paramsStore[2].Direction = ParameterDirection.InputOutput;

                                dataLib.ExecuteNonQuery(CommandType.StoredProcedure, SPName, paramsStore);
                            }
                        }
                        else
                        {
                            /* Delete the Details*/
                            if (Convert.ToInt16(detailRow["RowStatus"]) == (int)RowStatus.DeletedRow && detailRow["PoliMembID"] != DBNull.Value)
                            {
                                // Member list row first, then the policy link, both keyed by the
                                // row's PoliMembID.
                                SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPoliMembListDelete";
                                paramsStore = new IDbDataParameter[1];
                                paramsStore[0] = dataLib.CreateParameter("@PoliMembID", DbType.Int32, detailRow["PoliMembID"]);

                                dataLib.ExecuteNonQuery(CommandType.StoredProcedure, SPName, paramsStore);

                                SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNLHPoliFloaMembDelete";
                                paramsStore = new IDbDataParameter[1];
                                paramsStore[0] = dataLib.CreateParameter("@PoliMembID", DbType.Int32, detailRow["PoliMembID"]);

                                dataLib.ExecuteNonQuery(CommandType.StoredProcedure, SPName, paramsStore);
                            }
                        }
                    }

                    docuDetailTable = detailData.Tables[1];
                    path = string.Empty;
                    // Document rows follow the same new, existing and deleted handling as members,
                    // plus copying or removing the file.
                    foreach (DataRow detailDocRow in docuDetailTable.Rows)
                    {
                        if (Convert.ToInt16(detailDocRow["RowStatus"]) != (int)RowStatus.DeletedRow)
                        {
                            // For a row whose temp file no longer exists the returned path is
                            // empty, and that empty value is what @DocuPath receives.
                            path = CopyTempFiles(Convert.ToString(detailDocRow["TempDocuPath"]), membID, docuNumb, false);
                            isNew = false;
                            if (detailDocRow["DocuID"] == DBNull.Value)
                            {
                                isNew = true;
                            }

                            SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPoliDocuMastSave";
                            paramsStore = new IDbDataParameter[11];

                            paramsStore[0] = dataLib.CreateParameter("@DocuDate", DbType.DateTime, detailDocRow["DocuDate"]);
                            paramsStore[1] = dataLib.CreateParameter("@RefeNumb", DbType.String, detailDocRow["RefeNumb"]);
                            paramsStore[2] = dataLib.CreateParameter("@DocuDesc", DbType.String, detailDocRow["DocuDesc"]);
                            paramsStore[3] = dataLib.CreateParameter("@Document", DbType.String, detailDocRow["Document"]);
                            paramsStore[4] = dataLib.CreateParameter("@DocuPath", DbType.String, path);
                            paramsStore[5] = dataLib.CreateParameter("@MainFolderID", DbType.String, detailDocRow["MainFolderID"]);
                            paramsStore[6] = dataLib.CreateParameter("@ParentFolderID", DbType.String, detailDocRow["ParentFolderID"]);
                            paramsStore[7] = dataLib.CreateParameter("@FileID", DbType.String, detailDocRow["FileID"]);
                            paramsStore[8] = dataLib.CreateParameter("@ModiBy", DbType.Int16, detailDocRow["ModiBy"]);
                            paramsStore[9] = dataLib.CreateParameter("@MembID", DbType.Int32, membID);
                            paramsStore[10] = dataLib.CreateParameter("@DocuID", DbType.Int32, detailDocRow["DocuID"]);
                            paramsStore[10].Direction = ParameterDirection.InputOutput;

                            dataLib.ExecuteNonQuery(CommandType.StoredProcedure, SPName, paramsStore);
                            docuID = Convert.ToInt32(paramsStore[10].Value);

                            //Save Docu Mapping
                            if (isNew)
                            {
                                // New documents only: ties docuID to the policy's poliID.
                                SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPoliDocuMappSave";
                                paramsStore = new IDbDataParameter[3];
                                paramsStore[0] = dataLib.CreateParameter("@DocuID", DbType.Int32, docuID);
                                paramsStore[1] = dataLib.CreateParameter("@PoliID", DbType.Int32, poliID);
                                paramsStore[2] = dataLib.CreateParameter("@PoliDocuMappID", DbType.Int32, DBNull.Value);
                                paramsStore[2].Direction = ParameterDirection.InputOutput;

                                dataLib.ExecuteNonQuery(CommandType.StoredProcedure, SPName, paramsStore);
                            }
                        }
                        else
                        {
                            /* Delete the Details*/
                            if (Convert.ToInt16(detailDocRow["RowStatus"]) == (int)RowStatus.DeletedRow && detailDocRow["DocuID"] != DBNull.Value)
                            {
                                // Removes the stored copy before the database rows; an IO error
                                // here stops the method before the delete procedures run.
                                CopyTempFiles(Convert.ToString(detailDocRow["TempDocuPath"]), membID, docuNumb, true);

                                SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPoliDocuMastDelete";
                                paramsStore = new IDbDataParameter[1];
                                paramsStore[0] = dataLib.CreateParameter("@DocuID", DbType.Int32, detailDocRow["DocuID"]);

                                dataLib.ExecuteNonQuery(CommandType.StoredProcedure, SPName, paramsStore);

                                SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPoliDocuMappDelete";
                                paramsStore = new IDbDataParameter[1];
                                paramsStore[0] = dataLib.CreateParameter("@DocuID", DbType.Int32, detailDocRow["DocuID"]);

                                dataLib.ExecuteNonQuery(CommandType.StoredProcedure, SPName, paramsStore);
                            }
                        }
                    }
                }
                // Returns true once every note, master, member and document call has completed.
                return true;
            }
            catch (SqlException sqlException)
            {
                throw sqlException;
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                paramsStore = null;
            }
        }

        /// <summary>
        /// Copies a document from its temp path into ApplicationFolder\Documents\Customer
        /// Docs\&lt;db&gt;_&lt;membID&gt;\&lt;poliNumb&gt;\, or deletes that copy when isDelete is
        /// true, and returns the copy's path relative to ApplicationFolder. Example: database DB1,
        /// member 17, policy P1 and temp file C:\t\a.pdf give \Documents\Customer
        /// Docs\DB1_17\P1\a.pdf.
        /// </summary>
        private string CopyTempFiles(string path, int membID, string poliNumb, bool isDelete)
        {
            string customerFolder = string.Empty;
            string localFolder = string.Empty;
            string docuName = string.Empty;
            string destPath = string.Empty;
            string docPath = string.Empty;
            DirectoryInfo docuInfo = null;

            try
            {
                // A missing, null or empty temp path skips every step, and the method returns an
                // empty string, which the save methods then store.
                if (File.Exists(path))
                {
                    // The root comes from the ApplicationFolder app setting; joining the database
                    // name and member ID gives one folder per member per database.
                    customerFolder = ConfigurationManager.AppSettings["ApplicationFolder"] + "\\Documents\\Customer Docs\\" + Convert.ToString(DBSettings.CommonDBName(dataLib.DBInUse) + "_" + membID.ToString()) + "\\";
                    localFolder = customerFolder + poliNumb + "\\";
                    // poliNumb is placed straight into the path, so a value such as ..\x would
                    // resolve outside the member folder; IsWithinFolder rejects that with
                    // ArgumentException before any folder is created.
                    if (!IsWithinFolder(customerFolder, localFolder))
                    {
                        throw new ArgumentException("The policy number does not form a valid document folder name.", "poliNumb");
                    }
                    docuInfo = new DirectoryInfo(localFolder);

                    // The folder is created in delete mode as well, so a delete can leave an empty
                    // policy folder behind.
                    if (!docuInfo.Exists)
                    {
                        docuInfo.Create();
                    }
                    // Refresh reloads the directory state so that Exists, read before the copy,
                    // reflects the Create call.
                    docuInfo.Refresh();
                    destPath = docuInfo.FullName;

                    // Only the file name of the temp path is kept, so two documents of one policy
                    // with the same file name share one stored file, and copying the second
                    // replaces the first.
                    docuName = Path.GetFileName(path);
                    destPath = Path.Combine(destPath, docuName);
                    // docPath repeats the pieces of localFolder without the ApplicationFolder
                    // root; it is returned in both copy and delete modes.
                    docPath = "\\Documents\\Customer Docs\\" + Convert.ToString(DBSettings.CommonDBName(dataLib.DBInUse)) + "_" + membID.ToString() + "\\" + poliNumb + "\\" + docuName;

                    if (isDelete)
                    {
                        if (File.Exists(destPath))
                        {
                            File.Delete(destPath);
                        }
                    }
                    else
                    {
                        if (docuInfo.Exists)
                        {
                            // Overwrite is true, so saving a document again replaces the earlier
                            // copy.
                            File.Copy(path, destPath, true);
                        }
                    }
                }
            }
            catch
            {
                // Rethrows the original exception with its stack trace unchanged.
                throw;
            }

            return docPath;
        }

        /// <summary>
        /// Checks that folder resolves to baseFolder itself or somewhere below it. GetFullPath
        /// makes both paths absolute and resolves .. segments, and a trailing separator is added so
        /// C:\Docs\AB\ does not count as inside C:\Docs\A\, as a plain prefix test would allow. The
        /// comparison ignores case, as Windows file names do.
        /// </summary>
        private static bool IsWithinFolder(string baseFolder, string folder)
        {
            string separator = Path.DirectorySeparatorChar.ToString();
            string basePath = Path.GetFullPath(baseFolder);
            string fullPath = Path.GetFullPath(folder);
            if (!basePath.EndsWith(separator))
            {
                basePath += separator;
            }
            if (!fullPath.EndsWith(separator))
            {
                fullPath += separator;
            }
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Deletes a policy by PoliID with one procedure call, passing the key as a typed Int32
        /// parameter, and returns true once the call completes; any related rows it removes are
        /// decided by the procedure.
        /// </summary>
        internal bool DeleteMasterDetail(object primaryKey)
        {
            IDbDataParameter[] paramsStore = null;
            string SPName = "";

            try
            {
                paramsStore = new IDbDataParameter[1];
                SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNLPolicyDelete";
                paramsStore[0] = dataLib.CreateParameter("@PoliID", DbType.Int32, primaryKey);

                dataLib.ExecuteNonQuery(CommandType.StoredProcedure, SPName, paramsStore);
            }
            catch (SqlException sqlException)
            {
                throw sqlException;
            }
            catch (Exception exp)
            {
                throw exp;
            }
            return true;
        }

        /// <summary>
        /// Asks spNLPoliNumbValidate about the PoliID and PoliNumb pair and maps its scalar result
        /// to a bool: 0 gives false, any other number gives true. A null result converts to 0 and
        /// also gives false; for a new row, PoliID is sent as DBNull.
        /// </summary>
        internal bool ValidateMasterDetail(DataRow masterDetail)
        {
            IDbDataParameter[] paramsStore = null;
            string SPName = "";
            object scalarResult = 0;

            try
            {
                paramsStore = new IDbDataParameter[2];
                SPName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNLPoliNumbValidate";
                paramsStore[0] = dataLib.CreateParameter("@PoliID", DbType.Int32, masterDetail["PoliID"]);
                paramsStore[1] = dataLib.CreateParameter("@PoliNumb", DbType.String, masterDetail["PoliNumb"]);

                scalarResult = dataLib.ExecuteScalar(CommandType.StoredProcedure, SPName, paramsStore);

                if (Convert.ToInt16(scalarResult) == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (SqlException sqlException)
            {
                throw sqlException;
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }



        // To display the portfolio data of a particular member
        public DataTable GetPortfolioData(ProcessParameters parameters)
        {
            // GroupID, MembID and PolicyType must be present: Item is checked for null only for
            // CallFrom and LicenseType, so a missing required item throws when .Value is read.
            int groupID = 0;
            int membID = 0;
            string SPName = "";
            DataTable returnTable = null;
            int intPolicyType = 0;
            string callFrom = "";
            string lookUpType = "";
            string licenseType = "";

            try
            {
                groupID = Convert.ToInt32(parameters.Item("GroupID").Value);
                membID = Convert.ToInt32(parameters.Item("MembID").Value);
                intPolicyType = Convert.ToInt32(parameters.Item("PolicyType").Value);

                // Without CallFrom each policy type gets only group and member; with CallFrom,
                // type 0 also gets callFrom and lookUpType, while types 1 and 2 build the same
                // text in both branches.
                if (parameters.Item("CallFrom") == null)
                {
                    if (intPolicyType == 0)
                    {
                        // Numbers are appended through ToString and strings through ToSqlLiteral,
                        // so group 3 and member 17 give EXECUTE db.owner.spNLCRMHealthPolicyGet
                        // 3,17.
                        SPName = " EXECUTE " + DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNLCRMHealthPolicyGet " + groupID.ToString() + "," + membID.ToString();
                    }
                    else if (intPolicyType == 1)
                    {
                        SPName = " EXECUTE " + DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spOtherInsuranceGet " + groupID.ToString() + "," + membID.ToString();
                    }
                    else if(intPolicyType ==2)
                    {
                        // A missing LicenseType leaves licenseType empty, which is sent as '';
                        // group 3, member 17 and license A give text ending spNLPolicyRegisterGet
                        // 3,17,'A'.
                        if (parameters.Item("LicenseType") != null) licenseType =  Convert.ToString(parameters.Item("LicenseType").Value);
                        SPName = " EXECUTE " + DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNLPolicyRegisterGet " + groupID.ToString() + "," + membID.ToString() + "," + ToSqlLiteral(licenseType);
                    }
                }
                else
                {
                    callFrom = Convert.ToString(parameters.Item("CallFrom").Value);
                    // LookupType is read whenever CallFrom exists, even for types 1 and 2 where it
                    // is not sent, so that item must be present too.
                    lookUpType = Convert.ToString(parameters.Item("LookupType").Value);

                    if (intPolicyType == 0)
                    {
                        // Group 3, member 17, callFrom X and lookUpType Y give text ending
                        // spNLCRMHealthPolicyGet 3,17,'X','Y'.
                        SPName = " EXECUTE " + DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNLCRMHealthPolicyGet " + groupID.ToString() + "," + membID.ToString() + "," + ToSqlLiteral(callFrom) + "," + ToSqlLiteral(lookUpType);
                    }
                    else if (intPolicyType == 1)
                    {
                        SPName = " EXECUTE " + DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spOtherInsuranceGet " + groupID.ToString() + "," + membID.ToString();
                    }
                    else if (intPolicyType == 2)
                    {
                        if (parameters.Item("LicenseType") != null) licenseType = Convert.ToString(parameters.Item("LicenseType").Value);
                        SPName = " EXECUTE " + DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNLPolicyRegisterGet " + groupID.ToString() + "," + membID.ToString() + "," + ToSqlLiteral(licenseType);
                    }
                }
              
                // A PolicyType outside 0 to 2 leaves SPName empty, and that empty text is what
                // reaches GetDataTable.
                returnTable = dataLib.GetDataTable(SPName, CommandType.Text);
            }
            catch (SqlException sqlException)
            {
                throw sqlException;
            }
            catch (Exception exp)
            {
                throw exp;

            }
            return returnTable;
        }

        /// <summary>
        /// PoliKey is converted to int before it is placed into the command text, so only a number
        /// reaches the command, and a value that does not convert throws before any database call.
        /// Example: PoliKey 42 runs EXECUTE db.owner.spNLPolicyDetailsGet 42 and returns the
        /// DataSet built from its results.
        /// </summary>
        internal DataSet GetNonLifePolicyDetails(ProcessParameters parameters)
        {
            DataSet policyDetailsDs = null;
            string sp_Name = "";
            int poliKey = 0;
            
            try
            {
                poliKey = Convert.ToInt32(parameters.Item("PoliKey").Value);
                sp_Name = "EXECUTE " + DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNLPolicyDetailsGet " + poliKey.ToString();
                policyDetailsDs = new DataSet();
                policyDetailsDs = dataLib.ExecuteDataset(CommandType.Text, sp_Name);
            }
            catch (SqlException sqlException)
            {
                throw sqlException;
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return policyDetailsDs;
        }
    }
}
