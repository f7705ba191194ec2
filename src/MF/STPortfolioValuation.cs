/*
 * Fills the temp table #TempMember with the LookUpID values of the tempCustomer view, then runs
 * spSTPortfolioValuation with an @IsGroup flag and returns its DataSet. Both steps use the
 * DataLib's one held connection, so the table exists when the procedure runs. The order must stay
 * the same: table first, procedure second.
 */
namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    #region References
    using System;
    using System.Data;
    using Bralerio.Shared.DataAccess;
    using Bralerio.Shared.Report;
    using Bralerio.Shared.VMGold;
    #endregion

    /// <summary>
    /// Stock portfolio valuation: one row per holding (ScriID among its columns) of the members
    /// or group in the tempCustomer lookup.
    /// </summary>
    public class STPortfolioValuation
    {
        private DataLib dataLibrary;

        public STPortfolioValuation(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        public DataSet ProcessData(ProcessParameters processParameters)
        {
            IDbConnection conn = null;
            IDbDataParameter[] parameters = new IDbDataParameter[1];
            try
            {
                // This is the same connection that ExecuteDataset falls back to when it is given
                // none.
                conn = dataLibrary.GetConnection();
                new CommonLib(dataLibrary).CreateTempTable(conn, "TempMember", (DataView)processParameters.Item("tempCustomer").Value, "LookUpID");
                // IsGroupWise may be absent, which gives 0. tempCustomer must be present and hold
                // a DataView.
                parameters[0] = dataLibrary.CreateParameter("@IsGroup", DbType.Int32, processParameters.Item("IsGroupWise") != null ? processParameters.Item("IsGroupWise").Value : 0);
                return dataLibrary.ExecuteDataset(CommandType.StoredProcedure, DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSTPortfolioValuation", parameters);
            }
            catch
            {
                throw;
            }
        }
    }
}
