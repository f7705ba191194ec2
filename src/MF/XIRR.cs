namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    #region References
    using System;
    using System.Data;
    using Bralerio.Shared.DataAccess;
    using Bralerio.Shared.VMGold;
    using Bralerio.Shared.VMGold.MF;
    #endregion

    /// <summary>
    /// Reads the stock transactions that an XIRR is taken over: rows of TranTypeID, Amount and
    /// TranDate up to tillDate.
    /// </summary>
    public class XIRR
    {
        private DataLib dataLibrary;
        private string dbName;

        /// <summary>An empty dbName reads from the common database of the database in use.</summary>
        public XIRR(string dbName, DataLib dataLib)
        {
            dataLibrary = dataLib;
            this.dbName = dbName == "" ? DBSettings.CommonDBName(dataLib.DBInUse) : dbName;
        }

        /// <summary>Transactions of one scrip in one demat account.</summary>
        public DataTable GetXIRR(bool isConsiderRecentTransactions, int dematAccoID, int scriID, double marketValue, DateTime tillDate)
        {
            IDbDataParameter[] parameters = new IDbDataParameter[4];
            parameters[0] = dataLibrary.CreateParameter("@DemaAccoID", DbType.Int32, dematAccoID);
            parameters[1] = dataLibrary.CreateParameter("@ScriID", DbType.Int32, scriID);
            parameters[2] = dataLibrary.CreateParameter("@TillDate", DbType.DateTime, tillDate);
            parameters[3] = dataLibrary.CreateParameter("@IsConsiderRecentTransactions", DbType.Boolean, isConsiderRecentTransactions);
            return dataLibrary.ExecuteDataset(CommandType.StoredProcedure, dbName + "." + DBSettings.DBObjectOwner + ".spSTXIRRTransGet", parameters).Tables[0];
        }

        /// <summary>Transactions of a whole group or member, as xirrType says.</summary>
        public DataTable GetXIRR(bool isConsiderRecentTransactions, int groupMemberID, double marketValue, XIRRType xirrType, DateTime tillDate)
        {
            IDbDataParameter[] parameters = new IDbDataParameter[3];
            parameters[0] = dataLibrary.CreateParameter(xirrType == XIRRType.IsGroupWise ? "@GrouID" : "@MembID", DbType.Int32, groupMemberID);
            parameters[1] = dataLibrary.CreateParameter("@TillDate", DbType.DateTime, tillDate);
            parameters[2] = dataLibrary.CreateParameter("@IsConsiderRecentTransactions", DbType.Boolean, isConsiderRecentTransactions);
            return dataLibrary.ExecuteDataset(CommandType.StoredProcedure, dbName + "." + DBSettings.DBObjectOwner + ".spSTGroupXIRRTransGet", parameters).Tables[0];
        }
    }
}
