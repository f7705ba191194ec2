/*
 * Serves three scheme queries (transaction count, maturity amount and investment scheme
 * transactions) by creating a CommonMethodsData on the stored DataLib for each call and returning
 * its result. Exceptions reach the caller.
 */
using System;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM.Common;
using System.Data;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    public class CommonMethods:ICommonMethodsDAL
    {
        #region Private Variables
        /// <summary>
        /// Empty with the first constructor; the second stores the name it is given.
        /// </summary>
        private string appDBName = "";
        DataLib dataLibrary = null;
        #endregion Private Variables

        #region Constructor
        public CommonMethods(DataLib datalib)
        {
            appDBName = "";
            dataLibrary = datalib;
        }

        /// <summary>
        /// Stores the given database name and DataLib; the assignments themselves cannot throw.
        /// </summary>
        public CommonMethods(string newAppDBName, DataLib datalib)
        {
            try
            {
                appDBName = newAppDBName;
                dataLibrary = datalib;
            }
            catch
            {
                throw;
            }
        }
        #endregion Constructor

        /// <summary>
        /// Returns whatever count CommonMethodsData computes from the parameters.
        /// </summary>
        public int GetSchemeTransactionsCount(ProcessParameters parameters)
        {
            CommonMethodsData commonDAL = null;
            try
            {
                commonDAL = new CommonMethodsData(dataLibrary);
                return commonDAL.GetSchemeTransactionsCount(parameters);
            }
            catch(Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// Returns CommonMethodsData's maturity amount table for the parameters.
        /// </summary>
        public DataTable CalculateMaturityAmount(ProcessParameters parameters)
        {
            CommonMethodsData commonDAL = null;
            try
            {
                commonDAL = new CommonMethodsData(dataLibrary);
                return commonDAL.CalculateMaturityAmount(parameters);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// The scheme code is passed through unchanged to CommonMethodsData.
        /// </summary>
        public DataTable GetInvestmentSchemeTransactions(int scheCode)
        {
            CommonMethodsData commonDAL = null;
            try
            {
                commonDAL = new CommonMethodsData(dataLibrary);
                return commonDAL.GetInvestmentSchemeTransactions(scheCode);
            }
            catch (Exception err)
            {
                throw err;
            }
        }
    }
}
