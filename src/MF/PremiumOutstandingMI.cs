/*
 * Runs spLIPremiumOutstandingGet in the common database with the report's PeriodFrom, PeriodTo and
 * FilterBy values, and returns every result set the procedure gives as one DataSet.
 */
namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF
{
    #region References
    using System.Data;
    using Bralerio.Shared.DataAccess;
    using Bralerio.Shared.Report;
    using Bralerio.Shared.VMGold;
    #endregion

    /// <summary>
    /// Life insurance premiums outstanding in the period PeriodFrom to PeriodTo.
    /// </summary>
    public class PremiumOutstandingMI
    {
        private DataLib dataLibrary;

        public PremiumOutstandingMI(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        public DataSet ProcessReportData(ProcessParameters processParameters)
        {
            IDbDataParameter[] parameters = new IDbDataParameter[3];
            try
            {
                // Item gives null for an absent name, so all three names must be present or .Value
                // throws. A present name with a null value goes out as DBNull.
                parameters[0] = dataLibrary.CreateParameter("@PeriodFrom", DbType.DateTime, processParameters.Item("PeriodFrom").Value);
                parameters[1] = dataLibrary.CreateParameter("@PeriodTo", DbType.DateTime, processParameters.Item("PeriodTo").Value);
                parameters[2] = dataLibrary.CreateParameter("@FilterBy", DbType.Int32, processParameters.Item("FilterBy").Value);
                return dataLibrary.ExecuteDataset(CommandType.StoredProcedure, DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spLIPremiumOutstandingGet", parameters);
            }
            catch
            {
                throw;
            }
        }
    }
}
