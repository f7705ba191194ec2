namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    #region References
    using System.Data;
    using Bralerio.Shared.DataAccess;
    using Bralerio.Shared.VMGold;
    #endregion

    /// <summary>
    /// Builds the temporary tables (#name, one IDFld column) that the reports join their
    /// selections on. They live on the connection they are made on.
    /// </summary>
    public class CommonLib
    {
        private DataLib dataLibrary;
        private string dbName = "";

        public CommonLib(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        public CommonLib(string dbName, DataLib dataLib)
        {
            this.dbName = dbName;
            dataLibrary = dataLib;
        }

        /// <summary>
        /// Creates #tableName anew on conn and fills it with the view's columnName values (the
        /// second column when columnName is empty); returns the table name.
        /// </summary>
        public string CreateTempTable(IDbConnection conn, string tableName, DataView viewID, string columnName)
        {
            string dataValue = null;
            IDbDataParameter[] parms = null;
            try
            {
                DropTempTable(conn, tableName);
                dataLibrary.ExecuteNonQuery(conn, CommandType.Text, "CREATE TABLE #" + tableName + "( IDFld int )");
                for (int i = 0; i < viewID.Count; i++)
                {
                    if (columnName == "" || columnName == null)
                    {
                        dataValue = viewID[i].Row[1].ToString();
                    }
                    else
                    {
                        dataValue = viewID[i].Row[columnName].ToString();
                    }
                    parms = new IDbDataParameter[1];
                    parms[0] = dataLibrary.CreateParameter("@IDValue", DbType.String, dataValue);
                    dataLibrary.ExecuteNonQuery(conn, CommandType.Text, "INSERT INTO #" + tableName + " VALUES (@IDValue)", parms);
                }
            }
            catch
            {
                throw;
            }
            return tableName;
        }

        /// <summary>Drops #tableName on conn when it exists.</summary>
        public void DropTempTable(IDbConnection conn, string tableName)
        {
            string database = dbName == "" ? DBSettings.AppDBName(dataLibrary.DBInUse) : dbName;
            try
            {
                dataLibrary.ExecuteNonQuery(conn, CommandType.Text, "EXECUTE " + database + "." + DBSettings.DBObjectOwner + ".spDropTempTable '#" + tableName + "'");
            }
            catch
            {
                throw;
            }
        }
    }
}
