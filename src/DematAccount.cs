/*
 * Reads and saves a member's demat account record through stored procedures on the common
 * database, passing data as a DataRow. GetMasterRow picks a lookup procedure by how many keys the
 * caller supplies and always returns a row shaped like the result table, which is blank when
 * nothing matched. SaveMaster chooses an insert or an update procedure from the row's DemaAccoID
 * and, after an insert, writes the generated ID back into the row. Both methods build their
 * parameters into the shared iDbParameters field, so one instance should not run them
 * concurrently.
 */
namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    #region References
    using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using Bralerio.Shared.DataAccess;
    using Bralerio.Shared.VMGold;
    using DBParameters = Bralerio.Shared.DBParameters;
    #endregion

    /// <summary>
    /// Contains functions to read and save demat account details
    /// </summary>
    public class DematAccount
    {
        #region Class-Level Declarations

        /// <summary>
        /// Supplies parameter creation, the database in use and stored-procedure execution for
        /// every call in this class.
        /// </summary>
        private DataLib DataLibrary;
                //Initializing the string is necessary as SqlParameters.Add for a NULL DBObjectOwner created other problem 
        //in the context of the application's Effects
        private string DBObjectOwner = string.Empty;
        private string spName = string.Empty;
        /// <summary>
        /// Both methods rebuild this array at the start of each call, so it holds only the latest
        /// call's parameters.
        /// </summary>
        private IDbDataParameter[] iDbParameters = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor has one parameter
        /// </summary>
        /// <param name="dataLibrary">Data library for the current DB</param>
        public DematAccount(DataLib dataLibrary)
        {
            DataLibrary = dataLibrary;
        }
        #endregion

        #region IDAL Members Implementation

        public DataRow GetMasterRow(object primaryKey)
        {
            DataTable dataTable = null;
            DBParameters dbParams = null;
            DataRow inRow = null;
            try
            {
                // The key must be a DBParameters collection; any other object makes this cast
                // throw.
                dbParams = (DBParameters)primaryKey;
                //Validation for the received primaryKey: primaryKey for this method could have result when GetMasterKeyData() or when AddNew()
                //1. When AddNew() is performed, in this method the call for sp with parameter membID received in primaryKey.
                //2. When GetMasterKeyData() is performed, in this method the call for sp with parameters in DematAcno and membID
                if (dbParams.Count == 2)
                {
                    // With two items, the first item's Name is sent as the account number and the
                    // second item's Name, converted to an integer, as the member id.
                    iDbParameters = new IDbDataParameter[2];
                    iDbParameters[0] = DataLibrary.CreateParameter("@DematAcno", DbType.String, System.Convert.ToString(dbParams.Item(0).Name));
                    iDbParameters[1] = DataLibrary.CreateParameter("@membid", DbType.Int32, System.Convert.ToInt32(dbParams.Item(1).Name));
                    // The name takes the form database.owner.procedure, with the database chosen
                    // by CommonDBName for the library's current database.
                    spName = DBSettings.CommonDBName(DataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGetDematAccountDetails";
                    // Only the first result set returned by the procedure is used.
                    dataTable = DataLibrary.ExecuteDataset(CommandType.StoredProcedure, spName, iDbParameters).Tables[0];
                    // Both branches give the table the same name, so callers see "DematDetail"
                    // whichever procedure ran.
                    dataTable.TableName = "DematDetail";
                }
                else
                {
                    iDbParameters = new IDbDataParameter[1];
                    // With any other count, the first item's Value, not its Name, is converted to
                    // the member id.
                    iDbParameters[0] = DataLibrary.CreateParameter("@membId", DbType.Int32, System.Convert.ToInt32(dbParams.Item(0).Value));
                    spName = DBSettings.CommonDBName(DataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGetDematAccountRow";
                    dataTable = DataLibrary.ExecuteDataset(CommandType.StoredProcedure, spName, iDbParameters).Tables[0];
                    dataTable.TableName = "DematDetail";
                }
                // When no record exists the result is a new detached row with the table's columns,
                // ready for the caller to fill and pass to SaveMaster; otherwise only the first
                // row is returned, even if several came back.
                if (dataTable.Rows.Count == 0)
                {
                    inRow = dataTable.NewRow();
                }
                else
                {
                    inRow = dataTable.Rows[0];
                }
                return inRow;
            }
            catch (SqlException sqlexception)
            {
                throw sqlexception;
            }
            catch
            {
                throw;
            }
        }

        public bool SaveMaster(DataRow masterRow)
        {
            bool isNew = false;
            string spName = "";
            try
            {
                // A row counts as new when DemaAccoID is DBNull or converts to 0; for example, an
                // ID of 0 selects spSaveDematAccounts, while 57 selects spUpdateDematAccounts.
                if (masterRow["DemaAccoID"] == System.DBNull.Value || System.Convert.ToInt32(masterRow["DemaAccoID"]) == 0)
                //New
                {
                    spName = DBSettings.CommonDBName(DataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSaveDematAccounts";
                    // The insert and update lists send the same ten values in the same order; only
                    // the direction of the ID parameter differs.
                    iDbParameters = new IDbDataParameter[10];
                    iDbParameters[0] = DataLibrary.CreateParameter("@MembId", DbType.Int32, masterRow["MembId"]);
                    iDbParameters[1] = DataLibrary.CreateParameter("@DemaAccoNumb", DbType.String, masterRow["DemaAccoNumb"]);
                    iDbParameters[2] = DataLibrary.CreateParameter("@DemaAccoOpenDate", DbType.DateTime, masterRow["DemaAccoOpenDate"]);
                    iDbParameters[3] = DataLibrary.CreateParameter("@BankName", DbType.String, masterRow["BankName"]);
                    iDbParameters[4] = DataLibrary.CreateParameter("@BankBran", DbType.String, masterRow["BankBran"]);
                    iDbParameters[5] = DataLibrary.CreateParameter("@BankAccountNo", DbType.String, masterRow["BankAccountNo"]);
                    iDbParameters[6] = DataLibrary.CreateParameter("@MICRNo", DbType.String, masterRow["MICRNo"]);
                    iDbParameters[7] = DataLibrary.CreateParameter("@AccountType", DbType.String, masterRow["AccountType"]);
                    iDbParameters[8] = DataLibrary.CreateParameter("@BrokerName", DbType.String, masterRow["BrokerName"]);

                    iDbParameters[9] = DataLibrary.CreateParameter("@DematAccountID", DbType.Int32, masterRow["DemaAccoID"]);
                    // InputOutput lets the insert procedure return the newly assigned ID in this
                    // parameter after execution.
                    iDbParameters[9].Direction = ParameterDirection.InputOutput;
                    isNew = true;
                }
                else
                //Modify
                {
                    spName = DBSettings.CommonDBName(DataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spUpdateDematAccounts";
                    iDbParameters = new IDbDataParameter[10];
                    iDbParameters[0] = DataLibrary.CreateParameter("@MembId", DbType.Int32, masterRow["MembId"]);
                    iDbParameters[1] = DataLibrary.CreateParameter("@DemaAccoNumb", DbType.String, masterRow["DemaAccoNumb"]);
                    iDbParameters[2] = DataLibrary.CreateParameter("@DemaAccoOpenDate", DbType.DateTime, masterRow["DemaAccoOpenDate"]);
                    iDbParameters[3] = DataLibrary.CreateParameter("@BankName", DbType.String, masterRow["BankName"]);
                    iDbParameters[4] = DataLibrary.CreateParameter("@BankBran", DbType.String, masterRow["BankBran"]);
                    iDbParameters[5] = DataLibrary.CreateParameter("@BankAccountNo", DbType.String, masterRow["BankAccountNo"]);
                    iDbParameters[6] = DataLibrary.CreateParameter("@MICRNo", DbType.String, masterRow["MICRNo"]);
                    iDbParameters[7] = DataLibrary.CreateParameter("@AccountType", DbType.String, masterRow["AccountType"]);
                    iDbParameters[8] = DataLibrary.CreateParameter("@BrokerName", DbType.String, masterRow["BrokerName"]);
                    iDbParameters[9] = DataLibrary.CreateParameter("@DematAccountID", DbType.Int32, masterRow["DemaAccoID"]);
                }
                if (isNew == false)
                {
                    //Modify
                    DataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, spName, iDbParameters);
                }
                else
                {
                    //New
                    DataLibrary.ExecuteNonQuery(CommandType.StoredProcedure, spName, iDbParameters);
                    // If the procedure returned an ID, say 57, it is stored in the row, so a later
                    // SaveMaster on the same row takes the update branch.
                    if (isNew == true && iDbParameters[9].Value != System.DBNull.Value)
                    {
                        masterRow["DemaAccoID"] = System.Convert.ToInt32(iDbParameters[9].Value);
                    }
                }
                // The result is true whenever the procedure runs; failures reach the caller as
                // exceptions rather than as a false return.
                return true;
            }
            catch (SqlException sqlexception)
            {
                throw sqlexception;
            }
            catch
            {
                throw;
            }
        }

        #endregion
    }
}
