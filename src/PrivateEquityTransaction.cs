/*
 * Loads, saves and deletes private equity master records and their transaction detail rows through
 * stored procedures in the common database, and reads a PMS transaction summary for Excel export
 * from the application database. PrivateEquityTransaction does the work.
 * PrivateEquityTransactionMaster implements IPrivateEquityTransactionDAL by creating a new
 * PrivateEquityTransaction for each call and passing the arguments through unchanged, so no state
 * is kept between calls. Reads build an EXECUTE string with the id converted to an int, while
 * saves and deletes pass parameters built by DataLib.CreateParameter. Save and delete methods
 * return true when the procedure runs and throw when it fails.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bralerio.Shared;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold.MF.Common;
using Bralerio.Shared.VMGold.Common;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.WM.CommonLibrary;


namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    /// <summary>
    /// Wraps one DataLib and issues one stored procedure call per method.
    /// </summary>
    public class PrivateEquityTransaction
    {
        private DataLib dataLibrary = null;

        public PrivateEquityTransaction(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// Runs spGetPrivEquiMast for the id converted to an int, so a non-numeric id throws before
        /// any query runs. Returns the first row of the result.
        /// </summary>
        internal DataRow GetMasterRow(object PrivEquiID)
        {
            DataTable dtPrivateEquityData=null;
            DataRow ReturnRow = null;
            try
            {
                dtPrivateEquityData = dataLibrary.GetDataTable("EXECUTE " + Bralerio.Shared.VMGold.DBSettings.CommonDBName(dataLibrary.DBInUse)
                    + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spGetPrivEquiMast " + Convert.ToInt32(PrivEquiID));

                // With no match, a new detached row is returned that carries the result's columns
                // and their default values, so callers always get a row to fill in for a new
                // record.
                ReturnRow = dtPrivateEquityData.Rows.Count >= 1 ? dtPrivateEquityData.Rows[0] : dtPrivateEquityData.NewRow();
            }
            catch (System.Data.OleDb.OleDbException)
            {
                throw;
            }
            catch
            {

                throw;
            }
            return ReturnRow;
        }

        /// <summary>
        /// Runs spGetPrivEquiTranDeta for the id and returns the rows in a new DataSet. The single
        /// table in that DataSet is named PrivateEquityData.
        /// </summary>
        internal DataSet GetDetailData(object PrivEquiIDDeta)
        {
            DataTable dtPrivateEquityData = null;
            DataSet dsPrivateEquityData = null;

            try
            {
                dsPrivateEquityData = new DataSet();
                dtPrivateEquityData = dataLibrary.GetDataTable("EXECUTE " + Bralerio.Shared.VMGold.DBSettings.CommonDBName(dataLibrary.DBInUse)
                    + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spGetPrivEquiTranDeta " + Convert.ToInt32(PrivEquiIDDeta));

                dtPrivateEquityData.TableName = "PrivateEquityData";

                dsPrivateEquityData.Tables.Add(dtPrivateEquityData);
                return dsPrivateEquityData;
            }
            catch
            {
                
                throw;
            }
        }

        internal bool SavaPrivateEquityDetail(DataRow masterRow)
        {
            IDbDataParameter[] parameters = null;
            bool b_DteaID = false;
            string packageName = "";
            int DteaID = 0;
            try
            {
                if (masterRow["PrivEquiTranDetaID"] == System.DBNull.Value || Convert.ToInt32(masterRow["PrivEquiTranDetaID"]) == 0)
                {
                    DteaID = 0;
                    b_DteaID = true;
                }
                else
                {
                    DteaID = Convert.ToInt32(masterRow["PrivEquiTranDetaID"]);
                }
                // Nine parameters, filled from the row's PrivEquiID, Trans, Date, Quantity, Rate,
                // Amount, Remark and MembID columns, plus the detail id worked out above.
                parameters = new IDbDataParameter[9];

                packageName = Bralerio.Shared.VMGold.DBSettings.CommonDBName(dataLibrary.DBInUse) 
                    + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spPrivEquiTranDetaSave";

                parameters[0] = dataLibrary.CreateParameter("@PrivEquiID", DbType.Int32, masterRow["PrivEquiID"]);
                parameters[1] = dataLibrary.CreateParameter("@Trans", DbType.String, masterRow["Trans"]);
                parameters[2] = dataLibrary.CreateParameter("@Date", DbType.DateTime, masterRow["Date"]);
                parameters[3] = dataLibrary.CreateParameter("@Quantity", DbType.Decimal, masterRow["Quantity"]);
                parameters[4] = dataLibrary.CreateParameter("@Rate", DbType.Decimal, masterRow["Rate"]);
                parameters[5] = dataLibrary.CreateParameter("@Amount", DbType.Decimal, masterRow["Amount"]);
                parameters[6] = dataLibrary.CreateParameter("@Remark", DbType.String, masterRow["Remark"]);
                parameters[7] = dataLibrary.CreateParameter("@TranEquiDetaID", DbType.Int32,DteaID);
                parameters[8] = dataLibrary.CreateParameter("@MembID", DbType.Int32, masterRow["MembID"]);

                dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure,packageName, parameters);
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

        internal bool SavePrivateEquityMast(DataRow masterRow)
        {
            IDbDataParameter[] parameters = null;
            bool b_PrivID= false;
            string packageName = "";
            int PrivID = 0;
            try
            {
                if (masterRow["PrivEquiID"] == System.DBNull.Value || Convert.ToInt32(masterRow["PrivEquiID"]) == 0)
                {
                    PrivID = 0;
                    b_PrivID = true;
                }
                else
                {
                    PrivID = Convert.ToInt32(masterRow["PrivEquiID"]);
                }
                parameters = new IDbDataParameter[10];

                packageName = Bralerio.Shared.VMGold.DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + 
                    Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spPrivEquiMastSave";
                parameters[0] = dataLibrary.CreateParameter("@AssetName", DbType.String, masterRow["AssetName"]);
                parameters[1] = dataLibrary.CreateParameter("@RefeNo", DbType.String, masterRow["RefeNo"]);
                parameters[2] = dataLibrary.CreateParameter("@Goal", DbType.String, masterRow["Goal"]);
                parameters[3] = dataLibrary.CreateParameter("@Company", DbType.String, masterRow["Company"]);
                parameters[4] = dataLibrary.CreateParameter("@Agent", DbType.String, masterRow["Agent"]);
                parameters[5] = dataLibrary.CreateParameter("@PrivEquiID", DbType.String, masterRow["PrivEquiID"]);
                parameters[6] = dataLibrary.CreateParameter("@AsOnDate", DbType.Date, masterRow["AsOnDate"]);
                parameters[7] = dataLibrary.CreateParameter("@CurrentPrice", DbType.Decimal, masterRow["CurrentPrice"]);
                parameters[8] = dataLibrary.CreateParameter("@EntityName", DbType.String, masterRow["EntityName"]);
                // The @MVDate parameter reads the row's MVAsOnDate column, so a row passed here
                // needs that column name.
                parameters[9] = dataLibrary.CreateParameter("@MVDate", DbType.Date, masterRow["MVAsOnDate"]);

                dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, packageName, parameters);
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
        /// Deletes one detail row through spPrivEquiTranDetaDelete. The key is passed unchanged as
        /// a string-typed parameter.
        /// </summary>
        internal bool DeletePrivateEquityDetail(object PrimaryKey)
        {
            IDbDataParameter[] parameters = null;
            string packageName = "";
            try
            {
                parameters = new IDbDataParameter[1];

                packageName = Bralerio.Shared.VMGold.DBSettings.CommonDBName(dataLibrary.DBInUse) + "." +
                    Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spPrivEquiTranDetaDelete";

                parameters[0] = dataLibrary.CreateParameter("@PrivEquiTranDetaID", DbType.String, PrimaryKey);

                dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure,packageName, parameters);
                return true;
            }
            catch (SqlException sSqlException)
            {
                throw sSqlException;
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

        internal bool DeletePrivateEquityMast(object PrimaryKey)
        {
            IDbDataParameter[] parameters = null;
            string packageName = "";

            try
            {
                parameters = new IDbDataParameter[1];

                packageName = Bralerio.Shared.VMGold.DBSettings.CommonDBName(dataLibrary.DBInUse) + "." +
                    Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spPrivEquiMastDelete";

                parameters[0] = dataLibrary.CreateParameter("@PrivEquiMast", DbType.String, PrimaryKey);

                dataLibrary.ExecuteNonQuery(CommandType.StoredProcedure,packageName, parameters);
                return true;
            }
            catch (SqlException sSqlException)
            {
                throw sSqlException;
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
        /// Runs spGetPMSTranSummary in the application database with a null parameter array and
        /// renames the first result table to PMS_ExcelExport. A call that returns no tables throws
        /// on that rename.
        /// </summary>
        internal DataSet GetDetailPMS_ExcelExportData()
        {
            string packageName = "";
            IDbDataParameter[] parameters = null;
            DataSet dsProcessData = null;
            DataTable dtPMSTransType = new DataTable();
            try
            {
                dsProcessData = new DataSet();


                packageName = Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse)
                + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spGetPMSTranSummary";

                dsProcessData = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, packageName, parameters);
                dsProcessData.Tables[0].TableName = "PMS_ExcelExport";
                

                return dsProcessData;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
    }


    #region "PMS Transaction Master Class"

    /// <summary>
    /// This class is used to load, save and delete the private equity master and detail data.
    /// </summary>
    public class PrivateEquityTransactionMaster : Bralerio.AppServices.DataAccess.IDAL.VMGold.WM.IPrivateEquityTransactionDAL
    {
        /// <summary>
        /// Handed to a new PrivateEquityTransaction on each interface call.
        /// </summary>
        private DataLib dataLibrary;
        /// <summary>
        /// Initializes the class with the data library.</summary>
        /// <param name="dataLib">this is type of DataLib contains user defined data which ll have 
        /// connection string and also other  data used to create mtasterRow</param>
        public PrivateEquityTransactionMaster(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        #region "IPrivateEquityTransactionDAL Members"

        /// <summary>
        /// This function is used to get the data from the Database and 
        /// return the same in table format</summary>
        public DataSet GetDetailData(object PrivateEquityID)
        {
            PrivateEquityTransaction privateEquityDetailTransaction = null;
            try
            {
                // A fresh worker per call means the methods share nothing but the DataLib.
                privateEquityDetailTransaction = new PrivateEquityTransaction(dataLibrary);
                return privateEquityDetailTransaction.GetDetailData(PrivateEquityID);
            }
            catch
            {
                throw;
            }
        }

        public DataRow GetMasterRow(object PrimaryKey)
        {
            PrivateEquityTransaction masterTransaction = null;
            try
            {
                masterTransaction = new PrivateEquityTransaction(dataLibrary);
                // Returns either the stored master row or an empty detached row with the same
                // columns.
                return masterTransaction.GetMasterRow(PrimaryKey);
            }
            catch
            {
                throw;
            }
        }

        public bool SavePrivateEquityMast(DataRow masterRow)
        {
            PrivateEquityTransaction masterTransaction = null;
            try
            {
                masterTransaction = new PrivateEquityTransaction(dataLibrary);
                // Returns true once the save procedure runs. Failures propagate as exceptions.
                return masterTransaction.SavePrivateEquityMast(masterRow);
            }
            catch
            {
                throw;
            }
        }

        public bool SavaPrivateEquityDetail(DataRow masterRow)
        {
            PrivateEquityTransaction masterTransaction = null;
            try
            {
                masterTransaction = new PrivateEquityTransaction(dataLibrary);
                // The detail id in the row decides whether 0 or the stored id is sent to the save
                // procedure.
                return masterTransaction.SavaPrivateEquityDetail(masterRow);
            }
            catch
            {
                throw;
            }
        }

        public bool DeletePrivateEquityDetail(object PrimaryKey)
        {
            PrivateEquityTransaction masterTransaction = null;
            try
            {
                masterTransaction = new PrivateEquityTransaction(dataLibrary);
                // Passes the key through unchanged to the detail delete procedure.
                return masterTransaction.DeletePrivateEquityDetail(PrimaryKey);
            }
            catch
            {
                throw;
            }
        }

        public bool DeletePrivateEquityMast(object PrimaryKey)
        {
            PrivateEquityTransaction masterTransaction = null;
            try
            {
                masterTransaction = new PrivateEquityTransaction(dataLibrary);
                // Passes the key through unchanged to the master delete procedure.
                return masterTransaction.DeletePrivateEquityMast(PrimaryKey);
            }
            catch
            {
                throw;
            }
        }

        public DataSet GetDetailPMS_ExcelExportData()
        {
            PrivateEquityTransaction masterTransaction = null;
            try
            {
                masterTransaction = new PrivateEquityTransaction(dataLibrary);
                // Takes no arguments. The export summary has no filter from this side.
                return masterTransaction.GetDetailPMS_ExcelExportData();
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
    #endregion
}
