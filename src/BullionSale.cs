/*
 * Loads and saves the sales, payment transactions and attached documents that belong to one
 * bullion record, using stored procedures in the common database, and copies uploaded document
 * files into a folder for each member. GetDetailData reads three result sets, all keyed by the
 * bullion ID, into one DataSet with fixed table names, and GetMasterRow reads the bullion record
 * itself. SaveMasterDetail stores the member ID from the master row in a field and then calls
 * SaveSalesDetails. SaveSalesDetails walks the sales rows and then saves payments and documents.
 * The document step relies on that member ID having been set first. Every procedure call builds a
 * new parameter array and assigns it to one shared field.
 */
#region NAMESPACES

using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Configuration;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
#endregion NAMESPACES

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    /// <summary>
    /// Provides methods to add/retrieve Master-Detail information 
    /// from the database in context with Bullion Sale
    /// </summary>
    public class BullionSale
    {
        
        #region Private Variables

        /// <summary>
        /// Data access helper passed in by the constructor; every read, write and procedure name
        /// lookup goes through it.
        /// </summary>
        private DataLib dataLib;
        /// <summary>
        /// Parameter array shared by the save methods; each procedure call puts a new array here,
        /// so it only ever holds the last call's parameters. GetMasterRow declares a local of the
        /// same name that hides this field.
        /// </summary>
        System.Data.IDbDataParameter[] iDbParameters = null;

        // Table names
        private const string SALES_TABLE = "SalesTable";
        /// <summary>
        /// These names are given to the tables GetDetailData returns, and SaveSalesDetails looks
        /// tables up by the same names, so a detail set shaped like GetDetailData's output can be
        /// passed back to SaveMasterDetail.
        /// </summary>
        private const string SALES_PAYMENT_TABLE = "SalesPaymentTable";
        private const string DOCUMENT_TABLE = "DocumentTable";

        private int MembID = 0;

        #endregion Private Variables


        #region Constructor

        public BullionSale(DataLib dataLibrary)
        {
            dataLib = dataLibrary;
        }
        #endregion Constructor

        public System.Data.DataSet GetDetailData(object primaryKey)
        {
            DataSet ds = null;
            DataTable salesTable = null;
            DataTable paymentTable = null;
            DataTable documentTable = null;
            string procName = "";
            int bullionID = 0;
            DBParameters keyColumns = null;
           
            try
            {
                ds = new DataSet();
                // One single-element array serves all three procedure calls, because each takes
                // only @BullionID.
                iDbParameters = new IDbDataParameter[1];

                keyColumns = (DBParameters)primaryKey;
                if (primaryKey != null)
                {
                    // Only the first key item is used; Convert.ToInt32 accepts any convertible
                    // value, such as a string "12" or a long 12.
                    bullionID = Convert.ToInt32(keyColumns.Item(0).Value);
                }

                iDbParameters[0] = dataLib.CreateParameter("@BullionID", DbType.Int32, bullionID);

                // Get the bullion sales
                procName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionsSalesGet";
                // The procedure name is a three-part name: common database, object owner,
                // procedure. Only the first table of the result is kept.
                salesTable = dataLib.ExecuteDataset(CommandType.StoredProcedure, procName, iDbParameters).Tables[0];
                salesTable.TableName = SALES_TABLE;

                // Get the bullion sales payment transactions
                procName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionsSalesTransGet";
                paymentTable = dataLib.ExecuteDataset(CommandType.StoredProcedure, procName, iDbParameters).Tables[0];
                paymentTable.TableName = SALES_PAYMENT_TABLE;

                // Get the bullion sales documents
                procName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionSaleDocuDetaGet";
                documentTable = dataLib.ExecuteDataset(CommandType.StoredProcedure, procName, iDbParameters).Tables[0];
                documentTable.TableName = DOCUMENT_TABLE;

                // Each table is copied because it already belongs to the DataSet that
                // ExecuteDataset returned, and a DataTable that sits in one DataSet cannot be
                // added to another.
                DataTable salesTab = salesTable.Copy();
                DataTable paymntTab = paymentTable.Copy();
                DataTable documentTab = documentTable.Copy();

                ds.Tables.Add(salesTab);
                ds.Tables.Add(paymntTab);
                ds.Tables.Add(documentTab);
                return ds;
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

        /// <summary>
        /// Returns the first row of spBullionsGet for the key, or a new detached row with the
        /// table's columns when nothing matches. Unlike GetDetailData, a null key is not handled,
        /// and the (int) unboxing cast needs the first key item to hold exactly a boxed Int32.
        /// </summary>
        public System.Data.DataRow GetMasterRow(object primaryKey)
        {
            IDbDataParameter[] iDbParameters = null;
            string procName = string.Empty;
            DataTable bullionTable = null;
            DBParameters keyColumns = null;
            DataRow bullionRow = null;


            try
            {
                keyColumns = (DBParameters)primaryKey;
                iDbParameters = new IDbDataParameter[1];
                iDbParameters[0] = dataLib.CreateParameter("@BullionID", DbType.Int32, (int)keyColumns.Item(0).Value);

                // Get the bullion details
                procName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionsGet";
                bullionTable = dataLib.ExecuteDataset(CommandType.StoredProcedure, procName, iDbParameters).Tables[0];
                bullionTable.TableName = "BullionType";

                // Return the Master row
                if (bullionTable.Rows.Count > 0)
                {
                    bullionRow = bullionTable.Rows[0];
                }
                else
                {
                    // NewRow only creates the row and does not add it to the table, so the caller
                    // receives an empty row with the table's columns and default values.
                    bullionRow = bullionTable.NewRow();
                }
                return bullionRow;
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

        /// <summary>
        /// A DBNull BullionID is saved as 0. MembID must be present, because Convert.ToInt32 throws
        /// InvalidCastException on DBNull. Returns true whenever no exception is thrown; the result
        /// of SaveSalesDetails is not checked.
        /// </summary>
        public bool SaveMasterDetail(System.Data.DataRow masterRow, System.Data.DataSet detailData)
        {
            int bullionID = 0;

            try
            {
                // Get BullionID
                if (masterRow["BullionID"] == System.DBNull.Value)
                {
                    bullionID = 0;
                }
                else
                {
                    bullionID = Convert.ToInt32(masterRow["BullionID"]);
                }

                // This must happen before SaveSalesDetails, because the document save inside it
                // reads MembID for the folder name and the @MembID parameter.
                MembID = Convert.ToInt32(masterRow["MembID"]);
                               
                // Save the Sales details
                SaveSalesDetails(bullionID, detailData);

                return true;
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

        /// <summary>
        /// Deletes, inserts or updates each sales row, writes the new sale IDs back into the rows,
        /// and then saves payments and documents. The return value is never set to false, so the
        /// method returns true or throws.
        /// </summary>
        private bool SaveSalesDetails(int bullionID, DataSet detailDataSet)
        {
            bool isNew = false;
            string procName = "";
            DataTable salesTable = null;
            bool salesDetlSaved = true;
            int bullID = 0;

            try
            {
                // If the DataSet has no table by this name, the lookup returns null and the
                // foreach below throws NullReferenceException.
                salesTable = detailDataSet.Tables[SALES_TABLE];

                foreach (DataRow dr in salesTable.Rows)
                {
                    // Delete
                    if (Convert.ToByte(dr["RowStatus"]) == Convert.ToByte(RowStatus.Delete))
                    {
                        // Before deleting sales detail, the payments detail will be deleted.
                        iDbParameters = new IDbDataParameter[1];
                        iDbParameters[0] = dataLib.CreateParameter("@BullSaleID", System.Data.DbType.Int32, dr["BullSaleID"]);

                        // Delete the transactions
                        procName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionsSalesTranDelete";
                        // The sale's payment transactions are deleted before the sale row itself,
                        // using the same @BullSaleID.
                        dataLib.ExecuteNonQuery(CommandType.StoredProcedure, procName, iDbParameters);

                        // Delete the Sales detail
                        iDbParameters = new IDbDataParameter[1];
                        iDbParameters[0] = dataLib.CreateParameter("@BullSaleID", System.Data.DbType.Int32, dr["BullSaleID"]);

                        procName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionsSalesDelete";
                        dataLib.ExecuteNonQuery(CommandType.StoredProcedure, procName, iDbParameters);

                    }

                    // Create/Edit
                    else
                    {
                        // A DBNull ID or one that prints as "0" counts as a new sale; isNew is set
                        // here but never cleared inside the loop.
                        if ((dr["BullSaleID"] == System.DBNull.Value) || (dr["BullSaleID"].ToString() == "0"))
                        {
                            bullID = 0;
                            isNew = true;
                        }
                        else
                        {
                            bullID = Convert.ToInt32(dr["BullSaleID"]);
                        }

                        iDbParameters = new IDbDataParameter[8];

                        iDbParameters[0] = dataLib.CreateParameter("@BullionID", System.Data.DbType.Int32, bullionID);
                        iDbParameters[1] = dataLib.CreateParameter("@SoldDate", System.Data.DbType.DateTime, dr["SoldDate"]);
                        iDbParameters[2] = dataLib.CreateParameter("@SoldTo", System.Data.DbType.String, dr["SoldTo"]);
                        iDbParameters[3] = dataLib.CreateParameter("@Qty", System.Data.DbType.Double, dr["Qty"]);
                        iDbParameters[4] = dataLib.CreateParameter("@CostPerGram", System.Data.DbType.Double, dr["CostPerGram"]);
                        iDbParameters[5] = dataLib.CreateParameter("@OtherCharges", System.Data.DbType.Double, dr["OtherCharges"]);
                        iDbParameters[6] = dataLib.CreateParameter("@Total", System.Data.DbType.Double, dr["Total"]);

                        iDbParameters[7] = dataLib.CreateParameter("@BullSaleID", System.Data.DbType.Int32, bullID);
                        // InputOutput sends 0 for a new sale and receives the ID that
                        // spBullionsSales assigns, which is read back below.
                        iDbParameters[7].Direction = ParameterDirection.InputOutput;
                                                
                        // Save the Sales details
                        procName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionsSales";
                        dataLib.ExecuteNonQuery(CommandType.StoredProcedure, procName, iDbParameters);

                        // Because isNew can stay true from an earlier row, this also tests the
                        // row's own ID, so only rows that are still unsaved get the returned ID.
                        // Example: rows with IDs 12 and then DBNull; the second row gets, say, 57,
                        // and bullID becomes 57.
                        if (isNew && (dr["BullSaleID"] == System.DBNull.Value || dr["BullSaleID"].ToString() == "0"))
                        {
                            dr["BullSaleID"] = Convert.ToInt32(iDbParameters[7].Value);
                            bullID = Convert.ToInt32(dr["BullSaleID"]);
                        }
                    }
                }
                // bullID is whatever the loop left: the ID of the last row that was not deleted,
                // or 0 if every row was deleted or the table is empty. Payments without their own
                // BullionSaleID go to that sale.
                SaveSalesPaymentDetails(bullID, detailDataSet.Tables[SALES_PAYMENT_TABLE]);
                // The master bullion ID, not a sale ID, is passed here; the document folder name
                // and the mapping rows use it.
                SaveDocumentDetails(bullionID, detailDataSet.Tables[DOCUMENT_TABLE]);

            }
            catch (SqlException sqlErr)
            {
                throw sqlErr;
            }
            catch
            {
                throw;
            }
            return salesDetlSaved;

        }


        /// <summary>
        /// Deletes or saves each payment row through stored procedures. New transaction IDs are not
        /// written back into the rows.
        /// </summary>
        private void SaveSalesPaymentDetails(int bullSaleID, DataTable paymentDetails)
        {
            string procName = "";
            int bullTranID = 0;

            try
            {

                // A null table, such as when SalesPaymentTable is missing from the DataSet, makes
                // this loop throw NullReferenceException.
                foreach (DataRow dr in paymentDetails.Rows)
                {
                    // Delete
                    if (Convert.ToByte(dr["RowStatus"]) == Convert.ToByte(RowStatus.Delete))
                    {
                        iDbParameters = new IDbDataParameter[1];

                        iDbParameters[0] = dataLib.CreateParameter("@BullionTranID", System.Data.DbType.Int32, dr["BullionTranID"]);

                        // Delete the transactions
                        procName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionsPaymentDelete";
                        dataLib.ExecuteNonQuery(CommandType.StoredProcedure, procName, iDbParameters);

                    }

                    // Create/Edit
                    else
                    {

                        // DBNull is sent as 0; a stored 0 converts to 0 as well.
                        if (dr["BullionTranID"] == System.DBNull.Value)
                        {
                            bullTranID = 0;
                        }
                        else
                        {
                            bullTranID = Convert.ToInt32(dr["BullionTranID"]);
                        }

                        iDbParameters = new IDbDataParameter[10];

                        // A stored payment keeps its own sale; a new one goes to the sale saved last.
                        iDbParameters[0] = dataLib.CreateParameter("@BullionSaleID", System.Data.DbType.Int32, paymentDetails.Columns.Contains("BullionSaleID") && dr["BullionSaleID"] != System.DBNull.Value ? dr["BullionSaleID"] : bullSaleID);
                        iDbParameters[1] = dataLib.CreateParameter("@TranDate", System.Data.DbType.DateTime, dr["TranDate"]);
                        iDbParameters[2] = dataLib.CreateParameter("@TranType", System.Data.DbType.String, dr["TranType"]);
                        iDbParameters[3] = dataLib.CreateParameter("@Amount", System.Data.DbType.Double, dr["Amount"]);
                        // The row's TranModeID column feeds the @TranMode parameter.
                        iDbParameters[4] = dataLib.CreateParameter("@TranMode", System.Data.DbType.Int32, dr["TranModeID"]);
                        iDbParameters[5] = dataLib.CreateParameter("@BankName", System.Data.DbType.String, dr["BankName"]);
                        iDbParameters[6] = dataLib.CreateParameter("@BankAccountNo", System.Data.DbType.String, dr["BankAccountNo"]);
                        iDbParameters[7] = dataLib.CreateParameter("@TranRefeNumb", System.Data.DbType.String, dr["TranRefeNumb"]);
                        iDbParameters[8] = dataLib.CreateParameter("@ShorRema", System.Data.DbType.String, dr["ShorRema"]);

                        iDbParameters[9] = dataLib.CreateParameter("@BullionTranID", System.Data.DbType.Int32, bullTranID);
                        // The value returned through this InputOutput parameter is not copied back
                        // to the row.
                        iDbParameters[9].Direction = ParameterDirection.InputOutput;

                        // Save the transactions
                        procName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionsPayment";
                        dataLib.ExecuteNonQuery(CommandType.StoredProcedure, procName, iDbParameters);

                    }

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
        }
        # region ManageDocumentDetails

        /// <summary>
        /// Create Document to the Database
        /// </summary>
        /// <param name="bullSaleID"></param>
        /// <param name="DocumentDetails"></param>
        private void SaveDocumentDetails(int bullSaleID, DataTable DocumentDetails)
        {
            // For each document row not marked 3, copies its temp file into the member's folder
            // and saves the document record; new documents are also mapped to bullSaleID. Rows
            // marked 3 that have a DocuID have their file, record and mapping removed.
            DataTable dtDocumentDetails = null;
            int mbrID = 0;
            string poliNum = string.Empty;
            int DocuID = 0;
            bool isNew = false;
            string procName = "";
                       
            try
            {
                
                string path = string.Empty;
                dtDocumentDetails = DocumentDetails;
                // MembID must already be set by SaveMasterDetail, otherwise the folder name and
                // @MembID use 0.
                mbrID = MembID;
                // The ID as text becomes the subfolder name. For example, 42 gives the folder 42
                // under the member's folder.
                poliNum = bullSaleID.ToString();
                foreach (DataRow dr in dtDocumentDetails.Rows)
                {
                    // Status 3 is treated as delete in this method; every other value saves the
                    // row.
                    if (Convert.ToInt16(dr["RowStatus"]) != 3)
                    {
                        isNew = false;
                        // The file is copied before the record is written. If TempDocuPath is
                        // DBNull or names a missing file, CopyTempFiles returns an empty string
                        // and @DocuPath is saved as empty.
                        path = CopyTempFiles(Convert.ToString(dr["TempDocuPath"]), mbrID, poliNum, false);
                        // A DBNull or zero DocuID marks the document as new, which decides below
                        // whether a mapping row is created.
                        if (dr["DocuID"] == System.DBNull.Value || Convert.ToInt32(dr["DocuID"]) == 0)
                        {
                            isNew = true;
                        }

                        procName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionSaleDocuMastSave";
                        
                        iDbParameters = new IDbDataParameter[11];
                        iDbParameters[0] = dataLib.CreateParameter("@DocuDate", DbType.DateTime, dr["DocuDate"]);
                        iDbParameters[1] = dataLib.CreateParameter("@RefeNumb", DbType.String, dr["RefeNumb"]);
                        iDbParameters[2] = dataLib.CreateParameter("@DocuDesc", DbType.String, dr["DocuDesc"]);
                        iDbParameters[3] = dataLib.CreateParameter("@Document", DbType.String, dr["Document"]);
                        iDbParameters[4] = dataLib.CreateParameter("@DocuPath", DbType.String, path);
                        iDbParameters[5] = dataLib.CreateParameter("@MainFolderID", DbType.String, dr["MainFolderID"]);
                        iDbParameters[6] = dataLib.CreateParameter("@ParentFolderID", DbType.String, dr["ParentFolderID"]);
                        iDbParameters[7] = dataLib.CreateParameter("@FileID", DbType.String, dr["FileID"]);
                        iDbParameters[8] = dataLib.CreateParameter("@ModiBy", DbType.Int16, dr["ModiBy"]);
                        iDbParameters[9] = dataLib.CreateParameter("@MembID", DbType.Int32, mbrID);
                        // The row's DocuID, which may be DBNull, is sent in, and the procedure
                        // returns the stored ID through the same parameter.
                        iDbParameters[10] = dataLib.CreateParameter("@DocuID", DbType.Int32, dr["DocuID"]);
                        iDbParameters[10].Direction = ParameterDirection.InputOutput;

                        dataLib.ExecuteNonQuery(CommandType.StoredProcedure, procName, iDbParameters);

                        // Convert.ToInt32 throws if the procedure leaves the output as DBNull.
                        DocuID = Convert.ToInt32(iDbParameters[10].Value);

                        // Save Document Details
                        if (isNew)
                        {
                            procName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionSaleDocuMappSave";

                            iDbParameters = new IDbDataParameter[3];
                            iDbParameters[0] = dataLib.CreateParameter("@DocuID", System.Data.DbType.Int32, DocuID);
                            iDbParameters[1] = dataLib.CreateParameter("@BullionSaleID", System.Data.DbType.Int32, bullSaleID);

                            // DBNull is sent so the procedure assigns the mapping ID; the returned
                            // value is not read.
                            iDbParameters[2] = dataLib.CreateParameter("@BullionSaleDocuMappID", System.Data.DbType.Int32, System.DBNull.Value);
                            iDbParameters[2].Direction = ParameterDirection.InputOutput;

                            dataLib.ExecuteNonQuery(CommandType.StoredProcedure, procName, iDbParameters);
                        }
                    }

                    //If the Member Document is deleted
                    else if (Convert.ToInt16(dr["RowStatus"]) == 3 && !(dr["DocuID"] == System.DBNull.Value))
                    {
                        // The copied file is deleted by the file name of TempDocuPath, and only
                        // while that temp file still exists, because CopyTempFiles checks the
                        // source path first.
                        CopyTempFiles(Convert.ToString(dr["TempDocuPath"]), mbrID, poliNum, true);

                        // The document record and then its mapping are deleted, both keyed by
                        // DocuID.
                        procName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionSaleDocuMastDelete";

                        iDbParameters = new IDbDataParameter[1];
                        iDbParameters[0] = dataLib.CreateParameter("@DocuID", System.Data.DbType.Int32, dr["DocuID"]);

                        dataLib.ExecuteNonQuery(CommandType.StoredProcedure, procName, iDbParameters);

                        procName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionSaleDocuMappDelete";

                        iDbParameters = new IDbDataParameter[1];
                        iDbParameters[0] = dataLib.CreateParameter("@DocuID", System.Data.DbType.Int32, dr["DocuID"]);

                        dataLib.ExecuteNonQuery(CommandType.StoredProcedure, procName, iDbParameters);
                    }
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
        }
        /// <summary>
        /// Builds the folder ApplicationFolder\Documents\Customer Docs\&lt;common
        /// db&gt;_&lt;member&gt;\&lt;poliNumb&gt;\, then copies the source file there or deletes
        /// the copy, and returns the path relative to ApplicationFolder. Example: database X,
        /// member 7, poliNumb "42", file scan.pdf gives \Documents\Customer Docs\X_7\42\scan.pdf.
        /// It returns empty if the source file does not exist.
        /// </summary>
        private string CopyTempFiles(string path, int membID, string poliNumb, bool isDelete)
        {
            string destPath = string.Empty;
            string destPathName = string.Empty;
            string pathName = string.Empty;
            string relPath = string.Empty;
            DirectoryInfo dir = null;

            try
            {
                if (File.Exists(path))
                {
                    // A missing ApplicationFolder setting concatenates as an empty string, which
                    // makes the path relative to the process's current directory.
                    destPath = ConfigurationManager.AppSettings["ApplicationFolder"] + "\\Documents\\Customer Docs\\" + Convert.ToString(DBSettings.CommonDBName(dataLib.DBInUse) + "_" + membID.ToString()) + "\\" + poliNumb + "\\";
                    dir = new DirectoryInfo(destPath);
                    if (!dir.Exists)
                    {
                        // Create also creates any missing parent folders.
                        dir.Create();
                    }
                    // DirectoryInfo caches Exists, so Refresh is needed for the check below to see
                    // a folder that Create has just made; without it the copy would be skipped.
                    dir.Refresh();
                    destPathName = dir.FullName;
                    pathName = Path.GetFileName(path);

                    // Only the file name of the source is kept, so sources with the same name in
                    // different temp folders map to the same destination.
                    destPathName = Path.Combine(destPathName, pathName);
                    relPath = "\\Documents\\Customer Docs\\" + Convert.ToString(DBSettings.CommonDBName(dataLib.DBInUse)) + "_" + membID.ToString() + "\\" + poliNumb + "\\" + pathName;
                    if (isDelete == true)
                    {
                        if (File.Exists(destPathName))
                        {
                            File.Delete(destPathName);
                        }
                    }
                    else
                    {
                        if (dir.Exists)
                        {
                            // Overwrite is true, so an existing file with the same name in the
                            // folder is replaced.
                            File.Copy(path, destPathName, true);
                        }
                    }

                }

            }
            catch
            {
                throw;
            }
            return relPath;
        }

        #endregion ManageDocumentDetails
    }
}
