/*
 * Looks up the rate row for a fixed income scheme on a given date. FISingleInvestment calls the
 * spFixedIncomeScheRateGet procedure and returns the first row of its result, or a blank row with
 * the result's columns when none match. FISingleInvestmentMaster exposes that lookup through
 * IFISingleInvestment by creating a FISingleInvestment for each call with its own DataLib.
 */
using System;
using System.Data;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold.WM;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;
using System.Data.SqlClient;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class FISingleInvestment
    {
        DataLib dataLib = null;

        public FISingleInvestment(DataLib dataLibrary)
        {
            dataLib = dataLibrary;
        }

        #region IDAL Member Implementation
        public DataRow GetFISingleInvestmentRate(int scheCode, DateTime investmentDate)
        {
            IDbDataParameter[] param = null;
            DataRow dr = null;
            string spName = "";
            DataTable dt = null;
            try
            {
                param = new IDbDataParameter[2];
                param[0] = dataLib.CreateParameter("@scheCode", DbType.Int32, scheCode);
                // The date is sent as DbType.Date, a date without a time of day.
                param[1] = dataLib.CreateParameter("@date", DbType.Date, investmentDate);
                string dbInUse = "";
                // Unlike DematAccount, this code takes the database from SysDBName in the shared
                // settings rather than from the DataLib's current database.
                dbInUse = Convert.ToString(Bralerio.Shared.VMGold.DBSettings.SysDBName);
                spName = Bralerio.Shared.VMGold.DBSettings.CommonDBName(dbInUse) + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spFixedIncomeScheRateGet";
                dt = dataLib.ExecuteDataset(CommandType.StoredProcedure, spName, param).Tables[0];
                // An empty result yields a detached new row whose fields hold the columns' default
                // values, so callers get a row object rather than null.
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

            catch (SqlException sqlex)
            {
                throw sqlex;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }




    public partial class FISingleInvestmentMaster : IFISingleInvestment
    {
        private DataLib dataLib = null;

        public FISingleInvestmentMaster(DataLib dataLibrary)
        {
            dataLib = dataLibrary;
        }
        #region IDAL Member Implementation
        public DataRow GetFISingleInvestmentRate(int scheCode, DateTime investmentDate)
        {
            FISingleInvestment fiSingleInvestment = null;
            try
            {
                fiSingleInvestment = new FISingleInvestment(dataLib);
                // Results and exceptions from the lookup are returned unchanged.
                return fiSingleInvestment.GetFISingleInvestmentRate(scheCode, investmentDate);
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
