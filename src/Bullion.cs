/*
 * Reads, saves and deletes bullion holding records and their attached documents through stored
 * procedures whose three-part names are built from DBSettings.CommonDBName for the DataLib's
 * DBInUse, the configured object owner and a procedure name. Each public method asks the DataLib
 * to create an IDbDataParameter array, runs one or more procedures, and returns a DataRow,
 * DataTable, DataSet or true. SaveMasterDetail saves the master row first so that a new BullionID
 * comes back through an InputOutput parameter. It then walks the document rows, copying or
 * removing each file in a folder keyed by database name, member and bullion ID before saving or
 * deleting that document's records. The only shared state is the DataLib passed to the
 * constructor.
 */
using System;

using System.Data;
using System.Data.SqlClient;

using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;
using Bralerio.Shared;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
   public class Bullion
   {
      #region Declarations
      /// <summary>
      /// To handle the Datalibrary instance.
      /// </summary>
      private DataLib dataLibrary = null;
      #endregion

      #region Constructor
      /// <summary>
      /// Initializes the DataLibrary object
      /// </summary>
      /// <param name="dataLibrary">DataLibrary object</param>
      public Bullion(DataLib dataLibrary)
      {

         // Every method uses this DataLib to create parameters, execute procedures and pick the
         // database through DBInUse; no null check is made, so a null DataLib surfaces as a
         // NullReferenceException when a method first uses it.
         this.dataLibrary = dataLibrary;
      }

      #endregion

      #region Public Methods

      /// <summary>
      /// To get the Bullion Master Details
      /// </summary>
      public DataRow GetMasterRow(object primaryKey)
      {

         IDbDataParameter[] parameters = null;

         string procedureName = string.Empty;
         DataTable resultTable = null;
         DBParameters key = null;
         DataRow masterRow = null;

         try
         {

            // primaryKey must be a DBParameters whose first item holds a boxed int: another key
            // type throws InvalidCastException, and the (int) unbox below also throws if the value
            // is, for example, a long or a string.
            key = (DBParameters)primaryKey;
            parameters = new IDbDataParameter[1];

            parameters[0] = this.dataLibrary.CreateParameter("@BullionID", DbType.Int32, (int)key.Item(0).Value);

            // CommonDBName supplies the database and DBObjectOwner the schema, joined with dots
            // into a name such as Db.Owner.spBullionsGet.
            procedureName = DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionsGet";

            // Only the first table of the returned DataSet is used; indexing Tables[0] throws if
            // the procedure returns no result set.
            resultTable = this.dataLibrary.ExecuteDataset(
                             CommandType.StoredProcedure,
                             procedureName, parameters).Tables[0];
            // Callers reach this name through the returned row's Table property.
            resultTable.TableName = "BullionType";

            // When no bullion matches, a detached blank row with the result's columns is returned
            // instead of null; its BullionID is DBNull, which SaveMasterDetail treats as an
            // insert.
            if (resultTable.Rows.Count > 0)
            {

               masterRow = resultTable.Rows[0];
            }
            else
            {
               // NewRow does not add the row to the table, so resultTable.Rows stays empty.
               masterRow = resultTable.NewRow();
            }


            return masterRow;
         }
         catch (SqlException sqlException)
         {

            throw sqlException;
         }
         catch
         {
            throw;
         }


      }

      /// <summary>
      /// To get the Report Table Data
      /// </summary>
      public DataTable GetPortfolioData(ProcessParameters parameters)
      {


         IDbDataParameter[] sqlParameters = null;

         string procedureName = string.Empty;
         DataTable reportData = null;

         try
         {
            // A null CallFrom item selects the two-parameter call with group and member IDs only;
            // any CallFrom item switches to four parameters, which also require a LookupType item.
            if (parameters.Item("CallFrom") == null)
            {

               sqlParameters = new IDbDataParameter[2];
               // Only this branch converts the values first: a GroupID of "7" is sent as 7, and a
               // null Value becomes 0 because Convert.ToInt32(null) returns 0. The other branch
               // passes the raw values.
               sqlParameters[0] = this.dataLibrary.CreateParameter("@GrouID", DbType.Int32, Convert.ToInt32(parameters.Item("GroupID").Value));
               sqlParameters[1] = this.dataLibrary.CreateParameter("@MembID", DbType.Int32, Convert.ToInt32(parameters.Item("MembID").Value));
            }
            else
            {
               sqlParameters = new IDbDataParameter[4];
               sqlParameters[0] = this.dataLibrary.CreateParameter("@GrouID", DbType.Int32, parameters.Item("GroupID").Value);
               sqlParameters[1] = this.dataLibrary.CreateParameter("@MembID", DbType.Int32, parameters.Item("MembID").Value);
               sqlParameters[2] = this.dataLibrary.CreateParameter("@callFrom", DbType.String, parameters.Item("CallFrom").Value);
               sqlParameters[3] = this.dataLibrary.CreateParameter("@LookupType", DbType.Int32, parameters.Item("LookupType").Value);
            }

            // Both parameter shapes go to the same procedure, which receives either two or four
            // arguments.
            procedureName = DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spInveBullionsGet";

            reportData = this.dataLibrary.ExecuteDataset(
                                       CommandType.StoredProcedure,
                                       procedureName, sqlParameters).Tables[0];
            reportData.TableName = "InvestorBullionData";

            return reportData;
         }
         catch (SqlException sqlException)
         {

            throw sqlException;
         }
         catch
         {
            throw;
         }
      }

      /// <summary>
      /// To get the Details Data of the investor's bullion holdings.
      /// </summary>
      public DataSet GetDetailsData(ProcessParameters parameters)
      {
         IDbDataParameter[] sqlParameters = null;
         string procedureName = string.Empty;

         try
         {
            // This uses the same two-shape parameter choice as GetPortfolioData but never converts
            // the IDs. It returns the whole DataSet from spBullionDataGet, so callers get every
            // result set rather than only the first.
            if (parameters.Item("CallFrom") == null)
            {
               sqlParameters = new IDbDataParameter[2];
               sqlParameters[0] = this.dataLibrary.CreateParameter("@GrouID", DbType.Int32, parameters.Item("GroupID").Value);
               sqlParameters[1] = this.dataLibrary.CreateParameter("@MembID", DbType.Int32, parameters.Item("MembID").Value);
            }
            else
            {
               sqlParameters = new IDbDataParameter[4];
               sqlParameters[0] = this.dataLibrary.CreateParameter("@GrouID", DbType.Int32, parameters.Item("GroupID").Value);
               sqlParameters[1] = this.dataLibrary.CreateParameter("@MembID", DbType.Int32, parameters.Item("MembID").Value);
               sqlParameters[2] = this.dataLibrary.CreateParameter("@callFrom", DbType.String, parameters.Item("CallFrom").Value);
               sqlParameters[3] = this.dataLibrary.CreateParameter("@LookupType", DbType.Int32, parameters.Item("LookupType").Value);
            }

            procedureName = DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionDataGet";

            return this.dataLibrary.ExecuteDataset(CommandType.StoredProcedure, procedureName, sqlParameters);
         }
         catch (SqlException sqlException)
         {
            throw sqlException;
         }
         catch
         {
            throw;
         }
      }

      /// <summary>
      /// To Delete the MasterDetail Using the Primary Key.
      /// </summary>
      public bool DeleteMasterDetail(object primaryKey)
      {
         IDbDataParameter[] parameters = null;


         string procedureName = "";

         DBParameters key = null;

         try
         {
            Type T = primaryKey.GetType();

            // The same cast and unbox rules as GetMasterRow apply. This method runs only
            // spBullionDelete and does not touch document files on disk.
            key = (DBParameters)primaryKey;
            parameters = new IDbDataParameter[1];

            parameters[0] = this.dataLibrary.CreateParameter("@bullionID", DbType.Int32, (int)key.Item(0).Value);

            procedureName = DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionDelete";


            this.dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, procedureName, parameters);


            // Success is reported only as true; any failure reaches the caller as an exception,
            // never as false.
            return true;
         }
         catch (SqlException sqlException)
         {

            throw sqlException;
         }
         catch
         {
            throw;
         }
         finally
         {
            parameters = null;
         }
      }

      /// <summary>
      /// To get the Detail Data.
      /// </summary>
      public DataSet GetDetailData(object primaryKey)
      {

         DataSet dataSet = null;

         DataTable dtbDocument = null;

         string procedureName = "";

         int id = 0;

         DBParameters key = null;
         IDbDataParameter[] parameters = null;

         try
         {

            dataSet = new DataSet();

            parameters = new IDbDataParameter[1];

            key = (DBParameters)primaryKey;

            // A null key, including a null primaryKey because a null reference casts without
            // error, leaves id at 0. The procedure is then queried with BullionID 0.
            if (key != null)
            {
               // Convert.ToInt32 accepts an int, a numeric string or another convertible value,
               // unlike the strict unbox in GetMasterRow.
               id = Convert.ToInt32(key.Item(0).Value);
            }

            parameters[0] = this.dataLibrary.CreateParameter("@bullionID", DbType.Int32, id);

            procedureName = DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionDocuDetaGet";

            dtbDocument = this.dataLibrary.ExecuteDataset(CommandType.StoredProcedure, procedureName, parameters).Tables[0];
            dtbDocument.TableName = "DocumentTable";
            
            // A DataTable can belong to only one DataSet, and dtbDocument still belongs to the
            // DataSet that ExecuteDataset returned. Adding it directly would throw
            // ArgumentException, so a copy is added instead.
            DataTable copydtbDocument = dtbDocument.Copy();
            dataSet.Tables.Add(copydtbDocument);            

            return dataSet;
         }
         catch (SqlException sqlException)
         {

            throw sqlException;
         }
         catch
         {
            throw;
         }
      }

      /// <summary>
      /// To save a MasterDetail into the database.
      /// </summary>
      public bool SaveMasterDetail(DataRow masterRow, DataSet detailData)
      {

         IDbDataParameter[] parameters = null;
         string procedureName = "";
         bool isInsert = false;
         int bullionID = 0;
         int docuID = 0;
         int membID = 0;
         string bullionIDString = string.Empty;
         DataTable documentTable = null;

         try
         {

            // A BullionID of DBNull, as in the blank row from GetMasterRow, or of 0 marks an
            // insert. ID 0 is sent, and the procedure returns the new key.
            if (masterRow["BullionID"] == DBNull.Value || Convert.ToInt32(masterRow["BullionID"]) == 0)
            {
               isInsert = true;
               bullionID = 0;
            }
            else
            {
               bullionID = Convert.ToInt32(masterRow["BullionID"]);
            }



            // Parameter order is fixed: index 11 must stay BullionID, because it is read back
            // after the call.
            parameters = new IDbDataParameter[12];

            procedureName = DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionsSave";

            parameters[0] = this.dataLibrary.CreateParameter("@MembID", DbType.Int32, masterRow["MembID"]);
            parameters[1] = this.dataLibrary.CreateParameter("@AsseClas", DbType.String, masterRow["AsseClas"]);
            parameters[2] = this.dataLibrary.CreateParameter("@PurcDate", DbType.DateTime, masterRow["PurcDate"]);
            parameters[3] = this.dataLibrary.CreateParameter("@Vendor", DbType.String, masterRow["Vendor"]);
            parameters[4] = this.dataLibrary.CreateParameter("@PuriID", DbType.String, masterRow["PuriID"]);
            parameters[5] = this.dataLibrary.CreateParameter("@UnitGram", DbType.String, masterRow["UnitGram"]);
            parameters[6] = this.dataLibrary.CreateParameter("@CostPerGram", DbType.String, masterRow["CostPerGram"]);
            parameters[7] = this.dataLibrary.CreateParameter("@OtheCost", DbType.String, masterRow["OtheCost"]);
            parameters[8] = this.dataLibrary.CreateParameter("@TotaCost", DbType.String, masterRow["TotaCost"]);
            parameters[9] = this.dataLibrary.CreateParameter("@ShorRema", DbType.String, masterRow["ShorRema"]);
            parameters[10] = this.dataLibrary.CreateParameter("@BillNo", DbType.String, masterRow["BillNo"]);            
            parameters[11] = this.dataLibrary.CreateParameter("@BullionID", DbType.Int32, bullionID);
            // InputOutput lets spBullionsSave return the generated BullionID in this parameter's
            // Value.
            parameters[11].Direction = ParameterDirection.InputOutput;

            this.dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, procedureName, parameters);

            // Only an insert writes the returned ID back into masterRow. For example, DBNull is
            // sent as 0, the procedure returns 57, and masterRow["BullionID"] becomes 57. The
            // caller's row then carries the key, and the document loop below uses it.
            if (isInsert)
            {
               {
                  masterRow["BullionID"] = Convert.ToInt32(parameters[11].Value);
               }
            }

            // detailData must hold the documents in Tables[0] with RowStatus, TempDocuPath, DocuID
            // and the saved columns, in the shape that GetDetailData returns.
            documentTable = detailData.Tables[0];

            string updatedPath = string.Empty;


            membID = Convert.ToInt32(masterRow["MembID"]);
            // These values are read after the write-back, so documents of a newly inserted bullion
            // are filed under its new ID and mapped to it.
            bullionIDString = masterRow["BullionID"].ToString();
            bullionID = Convert.ToInt32(masterRow["BullionID"]);


            // RowStatus 3 marks a document for removal, and any other value saves it. A row with
            // status 3 and a DBNull DocuID matches neither branch and is skipped.
            foreach (DataRow document in documentTable.Rows)
            {
               if (Convert.ToInt16(document["RowStatus"]) != 3)
               {
                  // The file is copied before the record is saved. If TempDocuPath does not exist,
                  // CopyTempFiles returns an empty string, and that empty string is stored as
                  // DocuPath.
                  updatedPath = CopyTempFiles(Convert.ToString(document["TempDocuPath"]), membID, bullionIDString, false);

                  // isInsert is reset for each row because the variable was already used to decide
                  // the master insert.
                  isInsert = false;
                  if (document["DocuID"] == DBNull.Value || Convert.ToInt32(document["DocuID"]) == 0)
                  {
                     isInsert = true;
                  }

                  procedureName = DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionDocuMastSave";

                  parameters = new IDbDataParameter[11];

                  parameters[0] = this.dataLibrary.CreateParameter("@DocuDate", DbType.DateTime, document["DocuDate"]);
                  parameters[1] = this.dataLibrary.CreateParameter("@RefeNumb", DbType.String, document["RefeNumb"]);
                  parameters[2] = this.dataLibrary.CreateParameter("@DocuDesc", DbType.String, document["DocuDesc"]);
                  parameters[3] = this.dataLibrary.CreateParameter("@Document", DbType.String, document["Document"]);
                  parameters[4] = this.dataLibrary.CreateParameter("@DocuPath", DbType.String, updatedPath);
                  parameters[5] = this.dataLibrary.CreateParameter("@MainFolderID", DbType.String, document["MainFolderID"]);
                  parameters[6] = this.dataLibrary.CreateParameter("@ParentFolderID", DbType.String, document["ParentFolderID"]);
                  parameters[7] = this.dataLibrary.CreateParameter("@FileID", DbType.String, document["FileID"]);
                  parameters[8] = this.dataLibrary.CreateParameter("@ModiBy", DbType.Int16, document["ModiBy"]);
                  parameters[9] = this.dataLibrary.CreateParameter("@MembID", DbType.Int32, membID);
                  parameters[10] = this.dataLibrary.CreateParameter("@DocuID", DbType.Int32, document["DocuID"]);
                  // DocuID goes in as DBNull or 0 for a new document and is read back after the
                  // call in both cases.
                  parameters[10].Direction = ParameterDirection.InputOutput;

                  this.dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, procedureName, parameters);

                  docuID = Convert.ToInt32(parameters[10].Value);

                  // Only a new document gets a mapping row linking its DocuID to this BullionID;
                  // an updated document keeps its existing mapping.
                  if (isInsert)
                  {


                     procedureName = DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionDocuMappSave";

                     parameters = new IDbDataParameter[3];

                     parameters[0] = this.dataLibrary.CreateParameter("@DocuID", DbType.Int32, docuID);
                     parameters[1] = this.dataLibrary.CreateParameter("@BullionID", DbType.Int32, bullionID);
                     // The mapping ID is sent as DBNull with InputOutput direction, and its
                     // returned value is not read.
                     parameters[2] = this.dataLibrary.CreateParameter("@BullionDocuMappID", DbType.Int32, DBNull.Value);
                     parameters[2].Direction = ParameterDirection.InputOutput;

                     this.dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, procedureName, parameters);
                  }
               }
               else if (Convert.ToInt16(document["RowStatus"]) == 3 && document["DocuID"] != DBNull.Value)
               {

                  // isDelete removes the copied file of the same name from the member and bullion
                  // folder. CopyTempFiles first checks that TempDocuPath still exists, so the copy
                  // stays on disk when the temp file is gone.
                  CopyTempFiles(Convert.ToString(document["TempDocuPath"]), membID, bullionIDString, true);

                  // The document master row is deleted first and its mapping row second, both by
                  // the same DocuID.
                  procedureName = DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionDocuMastDelete";

                  parameters = new IDbDataParameter[1];

                  parameters[0] = this.dataLibrary.CreateParameter("@DocuID", DbType.Int32, document["DocuID"]);


                  this.dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, procedureName, parameters);


                  procedureName = DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spBullionDocuMappDelete";

                  parameters = new IDbDataParameter[1];

                  parameters[0] = this.dataLibrary.CreateParameter("@DocuID", DbType.Int32, document["DocuID"]);


                  this.dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, procedureName, parameters);
               }

            }

            return true;
         }
         catch (SqlException sqlException)
         {

            throw sqlException;
         }
         catch
         {
            throw;
         }
      }

      /// <summary>
      /// To copy the files to application folder
      /// </summary>
      private string CopyTempFiles(string path, int membID, string poliNumb, bool isDelete)
      {

         string destinationPath = string.Empty;
         string newPathWithFileName = string.Empty;

         string fileName = string.Empty;
         string updatedPath = string.Empty;

         System.IO.DirectoryInfo dir = null;

         try
         {
            // A path that does not exist, including null or empty, skips all work and returns an
            // empty string.
            if (System.IO.File.Exists(path))
            {

               // The destination is the ApplicationFolder setting plus \Documents\Customer
               // Docs\<database>_<membID>\<poliNumb>\. For example, database Gold, member 12 and
               // poliNumb "57" give ...\Customer Docs\Gold_12\57\. A missing setting concatenates
               // as empty, leaving a path rooted at the current drive.
               destinationPath = System.Configuration.ConfigurationManager.AppSettings["ApplicationFolder"] + "\\Documents\\Customer Docs\\" + Convert.ToString(DBSettings.CommonDBName(this.dataLibrary.DBInUse) + "_" + membID.ToString()) + "\\" + poliNumb + "\\";                                            
               dir = new System.IO.DirectoryInfo(destinationPath);

               if (!dir.Exists)
               {
                  // Create also makes any missing intermediate folders.
                  dir.Create();
               }

               // DirectoryInfo caches Exists, so Refresh is needed for the check before copying to
               // see the folder just created.
               dir.Refresh();

               newPathWithFileName = dir.FullName;


               fileName = System.IO.Path.GetFileName(path);


               newPathWithFileName = System.IO.Path.Combine(newPathWithFileName, fileName);
               // The returned path repeats the destination minus the ApplicationFolder prefix, so
               // the stored DocuPath is relative to the application folder.
               updatedPath = "\\Documents\\Customer Docs\\" + Convert.ToString(DBSettings.CommonDBName(this.dataLibrary.DBInUse)) + "_" + membID.ToString() + "\\" + poliNumb + "\\" + fileName;

               // Deletion targets the file with the same name in the destination folder, so
               // removing one document removes any copy sharing its file name in that folder.
               if (isDelete)
               {

                  if (System.IO.File.Exists(newPathWithFileName))
                  {
                     System.IO.File.Delete(newPathWithFileName);
                  }
               }
               else
               {

                  if (dir.Exists)
                  {
                     // Overwrite is true, so saving a document whose file name already exists in
                     // the folder replaces the earlier file.
                     System.IO.File.Copy(path, newPathWithFileName, true);
                  }
               }

            }
         }
         catch
         {
            throw;
         }

         // The relative path is returned after both a copy and a delete.
         return updatedPath;
      }
      #endregion Public Methods
   }
}
