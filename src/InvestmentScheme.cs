/*
 * Reads, saves and deletes investment scheme records by calling stored procedures through a shared
 * DataLib. Each method builds its own parameter array, names a procedure in the common database as
 * database.owner.procedure, and runs it. GetMasterRow returns a row for editing, and
 * SaveMasterDetail sends all 23 fields of such a row in one call. Delete and read take their key
 * in different shapes, so callers must pass the form each method casts to.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using Bralerio.Shared;
using Bralerio.Shared.Common;
using Bralerio.Shared.ExceptionManagement;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.Encryption;
using Bralerio.Shared.VMGold.WM.CommonData;
using Bralerio.Shared.VMGold.WM.CommonLibrary;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.DBLogFile;
using Bralerio.Shared.VMGold.MF.MFCommon;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.DEMaster;
using Bralerio.Shared.VMGold.Common;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    /// <summary>
    /// Holds only the DataLib passed in; it keeps no results between calls.
    /// </summary>
    class InvestmentScheme
    {
        private DataLib dataLib = null;
        /// <summary>
        /// Shared by GetMasterRow and SaveMasterDetail, each of which replaces it with a new array
        /// sized for its procedure, so it carries nothing from one call to the next.
        /// </summary>
        private IDbDataParameter[] iDbParameters = null;
        public InvestmentScheme(DataLib dataLibrary)
        {
            dataLib = dataLibrary;
        }

        public bool DeleteMasterDetail(object primaryKey)
        {
            IDbDataParameter[] iDbParameters = null;
            string procedureName = "";
            DBParameters dbParameters = null;
            try
            {
                // The key must be a DBParameters whose first item holds a boxed int; any other
                // shape throws InvalidCastException before the database is touched.
                dbParameters = (DBParameters)primaryKey;

                iDbParameters = new IDbDataParameter[1];
                iDbParameters[0] = dataLib.CreateParameter("@scheID", DbType.Int32, (int)dbParameters.Item(0).Value);

                // For example, a common database named X and owner dbo give
                // X.dbo.spInvestmentSchemeDelete.
                procedureName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spInvestmentSchemeDelete";
                dataLib.ExecuteNonQuery(CommandType.StoredProcedure, procedureName, iDbParameters);

                // Success is reported as true and failure only by an exception, so callers never
                // see false.
                return true;
            }
            catch (SqlException Ex)
            {
                throw Ex;
            }
            catch
            {
                throw;
            }
            finally
            {
                iDbParameters = null;
            }
        }

        /// <summary>
        /// Fetches one scheme by id and returns its first row, or a blank row with the same columns
        /// when the id is not found.
        /// </summary>
        public DataRow GetMasterRow(object primaryKey)
        {
            DataTable dt = null;
            DataRow dr = null;
            string procedureName = "";

            try
            {
                iDbParameters = new IDbDataParameter[1];
                // Here the key itself must be a boxed int, unlike DeleteMasterDetail, which
                // expects a DBParameters.
                iDbParameters[0] = dataLib.CreateParameter("@scheID", DbType.Int32, (int)primaryKey);

                procedureName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spInvestmentSchemeGet";

                dt = dataLib.ExecuteDataset(CommandType.StoredProcedure, procedureName, iDbParameters).Tables[0];
                // A missing id gives a detached row from NewRow, not null, so callers can fill it
                // in as a new record; it is not added to the table's Rows.
                if (dt.Rows.Count == 0)
                {
                    dr = dt.NewRow();
                }
                else
                {
                    dr = dt.Rows[0];
                }
                return dr;
            }
            catch (SqlException ex)
            {
                throw ex;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Sends every column of masterRow to spInvestSchemeSave in a single call; the DataSet
        /// argument is not read here.
        /// </summary>
        public bool SaveMasterDetail(DataRow masterRow, DataSet ds)
        {
            bool newItem = false;
            string procedureName = "";
            int mode = 0;
            string isRenewal = string.Empty;
            try
            {
                // A row with no ScheID gives mode 0 and newItem true; a row with ScheID 42 gives
                // mode 42.
                if (masterRow["ScheID"] == DBNull.Value)
                {
                    newItem = true;
                    mode = 0;
                }
                else
                {
                    mode = Convert.ToInt32(masterRow["ScheID"]);
                }

                // The array length must equal the count of parameters filled in below (indices 0
                // to 22); adding a field means raising it too.
                iDbParameters = new IDbDataParameter[23];
                procedureName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spInvestSchemeSave";

                // ScheID goes through as stored, so a new row sends DBNull for @ScheID.
                iDbParameters[0] = dataLib.CreateParameter("@ScheID", DbType.Int32, masterRow["ScheID"]);
                iDbParameters[1] = dataLib.CreateParameter("@ScheName", DbType.String, masterRow["ScheName"]);
                iDbParameters[2] = dataLib.CreateParameter("@ScheShorName", DbType.String, masterRow["ScheShorName"]);
                iDbParameters[3] = dataLib.CreateParameter("@ScheType", DbType.String, masterRow["ScheType"]);
                iDbParameters[4] = dataLib.CreateParameter("@ScheTerm", DbType.Int32, masterRow["ScheTerm"]);
                iDbParameters[5] = dataLib.CreateParameter("@ScheTermUnit", DbType.String, masterRow["ScheTermUnit"]);
                iDbParameters[6] = dataLib.CreateParameter("@ScheRecuMode", DbType.String, masterRow["ScheRecuMode"]);
                iDbParameters[7] = dataLib.CreateParameter("@ScheInteRate", DbType.Decimal, masterRow["ScheInteRate"]);
                iDbParameters[8] = dataLib.CreateParameter("@ScheCompMode", DbType.String, masterRow["ScheCompMode"]);
                iDbParameters[9] = dataLib.CreateParameter("@SchePayaOn", DbType.String, masterRow["SchePayaOn"]);
                iDbParameters[10] = dataLib.CreateParameter("@ScheIsTaxFree", DbType.Boolean, masterRow["ScheIsTaxFree"]);
                iDbParameters[11] = dataLib.CreateParameter("@ScheIsInde", DbType.Boolean, masterRow["ScheIsInde"]);
                iDbParameters[12] = dataLib.CreateParameter("@ScheIsTaxSave", DbType.Boolean, masterRow["ScheIsTaxSave"]);
                iDbParameters[13] = dataLib.CreateParameter("@ScheMinInveAmou", DbType.Decimal, masterRow["ScheMinInveAmou"]);
                iDbParameters[14] = dataLib.CreateParameter("@ScheIncoFreq", DbType.String, masterRow["ScheIncoFreq"]);
                iDbParameters[15] = dataLib.CreateParameter("@ScheIncoAmou", DbType.Decimal, masterRow["ScheIncoAmou"]);
                iDbParameters[16] = dataLib.CreateParameter("@ScheMatuAmou", DbType.Decimal, masterRow["ScheMatuAmou"]);
                iDbParameters[17] = dataLib.CreateParameter("@ScheDocuType", DbType.String, masterRow["ScheDocuType"]);
                iDbParameters[18] = dataLib.CreateParameter("@ScheAvaiFrom", DbType.DateTime, masterRow["ScheAvaiFrom"]);
                iDbParameters[19] = dataLib.CreateParameter("@ScheAvaiTo", DbType.DateTime, masterRow["ScheAvaiTo"]);
                iDbParameters[20] = dataLib.CreateParameter("@ScheTermDays", DbType.Int32, masterRow["ScheTermDays"]);
                // isRBIBond goes through Convert.ToBoolean; a DBNull reaches the procedure as it is.
                iDbParameters[21] = dataLib.CreateParameter("@isRBIBond", DbType.Boolean, masterRow["isRBIBond"] == DBNull.Value ? DBNull.Value : (object)Convert.ToBoolean(masterRow["isRBIBond"]));
                iDbParameters[22] = dataLib.CreateParameter("@RBIBondMonth", DbType.String, masterRow["RBIBondMonth"]);
                // Every column named above must exist in masterRow, or indexing throws before the
                // procedure runs.
                dataLib.ExecuteNonQuery(CommandType.StoredProcedure, procedureName, iDbParameters);
                return true;
            }
            catch (SqlException ex)
            {
                throw ex;
            }
            catch
            {
                throw;
            }
        }
    }
}
