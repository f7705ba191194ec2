/*
 * Runs three stored procedures in the common database and returns their first result table or a
 * value read from it: a transaction count for a scheme, a maturity amount calculation and a list
 * of a scheme's transactions. Each method gets its inputs from a ProcessParameters bag or from an
 * argument. It turns them into typed parameters through the DataLib given to the constructor,
 * builds a three-part procedure name from DBSettings and that library's DBInUse, and executes the
 * procedure. Inputs missing from the bag become zero or an empty string instead of failing, and
 * any exception is rethrown to the caller.
 */
using System;
using System.Data;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.WM;
using Bralerio.Shared.Report;
using Bralerio.Shared.DataAccess.DataAccessExceptionHandling;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM.Common
{
    public class CommonMethodsData
    {
        /// <summary>
        /// Used by every method to create parameters, to pick the database through DBInUse and to
        /// run the procedures. It is assigned only in the constructor, which stores the argument
        /// without checking it, so a null library shows up as an exception on the first method
        /// call.
        /// </summary>
        private DataLib dataLibrary = null;

        #region Constructor

        public CommonMethodsData(DataLib dataLib)
        {
            dataLibrary = dataLib; 
        }

        #endregion

        #region Get Scheme Transactions Count
        /// <summary>
        /// Used to check whether the scheme is being already used 
        /// </summary>
        /// <param name="parameters">
        /// Parameters:
        /// ScheCode
        /// </param>
        /// <returns>Transactions Count</returns>
        public int GetSchemeTransactionsCount(ProcessParameters parameters)
        {
            string SQLString = "";
            DataTable dTable = null;
            int scheCode = 0;
            int schemeTransactionCount = 0;
            IDbDataParameter[] sqlParams = null;

            try
            {
                sqlParams = new IDbDataParameter[1];

                // ScheCode is optional: when the bag has no such item, scheCode stays 0 and the
                // procedure still runs for scheme 0. A Value of "17" converts to 17, a null Value
                // converts to 0, and text that is not a number throws FormatException.
                if (parameters.Item("ScheCode") != null)
                {
                    scheCode = Convert.ToInt32(parameters.Item("ScheCode").Value);
                }
                sqlParams[0] = dataLibrary.CreateParameter("@scheCode", DbType.Int32, scheCode);
                
                // The name is built as database.owner.procedure, so the database used depends on
                // what CommonDBName returns for the library's current DBInUse.
                SQLString = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGetScheTransCount";
                dTable = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, SQLString, sqlParams).Tables[0];

                // Only the first column of the first row is read as the count. A null table or one
                // with no rows yields 0, so callers cannot tell an empty result from a zero count,
                // and a DBNull in that cell makes Convert.ToInt32 throw InvalidCastException.
                if (dTable != null && dTable.Rows.Count > 0)
                {
                    schemeTransactionCount = Convert.ToInt32(dTable.Rows[0][0]);
                }
                else
                {
                    schemeTransactionCount = 0;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return schemeTransactionCount;
        }
        #endregion 


        #region Calculate Maturity Amount
        /// <summary>
        /// Used to Calculate Maturity Amount for the given details
        /// </summary>
        /// <param name="parameters">
        /// Parameters:
        /// InvtAmt
        /// IntRate
        /// Term
        /// TermMode
        /// CompoundingMode
        /// Days
        /// RecurringMode
        /// MatuAmouPerThou
        /// IncAmouPerThou
        /// ScheType
        /// </param>
        /// <returns>Maturity Amount</returns>
        public DataTable CalculateMaturityAmount(ProcessParameters parameters)
        {
            string SQLString = "";
            DataTable dTable = null;
            IDbDataParameter[] sqlParams = null;

            try
            {
                // Sized for exactly the ten parameters filled below; adding an input means
                // enlarging this array, or the extra assignment throws IndexOutOfRangeException.
                sqlParams = new IDbDataParameter[10];
                decimal InvtAmt;
                // Each of the ten bag keys is optional: a missing numeric key becomes 0, a missing
                // text key becomes an empty string, and these defaults go to the procedure as they
                // are. For example, passing only InvtAmt 10000, IntRate 8 and Term 12 sends the
                // four mode and type strings empty, and Days and both per-thousand amounts as 0.
                if (parameters.Item("InvtAmt") != null)
                {
                    InvtAmt = Convert.ToDecimal(parameters.Item("InvtAmt").Value);
                }
                else
                {
                    InvtAmt = 0;
                }
                decimal IntRate;
                if (parameters.Item("IntRate") != null)
                {
                    IntRate = Convert.ToDecimal(parameters.Item("IntRate").Value);
                }
                else
                {
                    IntRate = 0;
                }
                int Term;
                if (parameters.Item("Term") != null)
                {
                    Term = Convert.ToInt32(parameters.Item("Term").Value);
                }
                else
                {
                    Term = 0;
                }
                string TermMode;
                if (parameters.Item("TermMode") != null)
                {
                    TermMode = Convert.ToString(parameters.Item("TermMode").Value);
                }
                else
                {
                    TermMode = "";
                }
                string CompMode;
                // The bag key here is CompoundingMode, and the per-thousand keys below are spelled
                // MatuAmouPerThou and IncAmouPerThou, unlike the local names and procedure
                // parameters; callers must use these exact spellings or the value falls back to
                // its default without any error.
                if (parameters.Item("CompoundingMode") != null)
                {
                    CompMode = Convert.ToString(parameters.Item("CompoundingMode").Value);
                }
                else
                {
                    CompMode = "";
                }
                int Days;
                if (parameters.Item("Days") != null)
                {
                    Days = Convert.ToInt32(parameters.Item("Days").Value);
                }
                else
                {
                    Days = 0;
                }
                string RecMode;
                if (parameters.Item("RecurringMode") != null)
                {
                    RecMode = Convert.ToString(parameters.Item("RecurringMode").Value);
                }
                else
                {
                    RecMode = "";
                }
                decimal MatuAmtPerThou;
                if (parameters.Item("MatuAmouPerThou") != null)
                {
                    MatuAmtPerThou = Convert.ToDecimal(parameters.Item("MatuAmouPerThou").Value);
                }
                else
                {
                    MatuAmtPerThou = 0;
                }
                decimal IncAmtPerThou;
                if (parameters.Item("IncAmouPerThou") != null)
                {
                    IncAmtPerThou = Convert.ToDecimal(parameters.Item("IncAmouPerThou").Value);
                }
                else
                {
                    IncAmtPerThou = 0;
                }
                string ScheType;
                if (parameters.Item("ScheType") != null)
                {
                    ScheType = Convert.ToString(parameters.Item("ScheType").Value);
                }
                else
                {
                    ScheType = "";
                }
                sqlParams[0] = dataLibrary.CreateParameter("@invtAmt", DbType.Decimal, InvtAmt);
                sqlParams[1] = dataLibrary.CreateParameter("@intRate", DbType.Decimal, IntRate);
                sqlParams[2] = dataLibrary.CreateParameter("@term", DbType.Int32, Term);
                sqlParams[3] = dataLibrary.CreateParameter("@termMode", DbType.String, TermMode);
                sqlParams[4] = dataLibrary.CreateParameter("@compoundingMode", DbType.String, CompMode);
                sqlParams[5] = dataLibrary.CreateParameter("@days", DbType.Int32, Days);
                sqlParams[6] = dataLibrary.CreateParameter("@recurringMode", DbType.String, RecMode);
                sqlParams[7] = dataLibrary.CreateParameter("@matuAmtPerThou", DbType.Decimal, MatuAmtPerThou);
                sqlParams[8] = dataLibrary.CreateParameter("@incAmtPerThou", DbType.Decimal, IncAmtPerThou);
                sqlParams[9] = dataLibrary.CreateParameter("@scheType", DbType.String, ScheType);
                SQLString = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spCalculateMaturityAmount";
                // The first result table is returned as the procedure produces it, with no check
                // on its rows or columns.
                dTable = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, SQLString, sqlParams).Tables[0];
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dTable;
        }
        #endregion

        #region Get Investment Scheme Transactions
        /// <summary>
        /// Used to Get Investment Scheme Transactions for the given Scheme Code
        /// </summary>
        /// <param name="scheCode"></param>
        /// <returns>Transactions Details</returns>
        public DataTable GetInvestmentSchemeTransactions(int scheCode)
        {
            string SQLString = "";
            DataTable dTable = null;
            IDbDataParameter[] sqlParams = null;

            try
            {
                sqlParams = new IDbDataParameter[1];
                // Unlike the count method, the scheme code arrives as a plain int, so there is no
                // missing-key fallback.
                sqlParams[0] = dataLibrary.CreateParameter("@scheCode", DbType.Int32, scheCode);
                SQLString = DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGetInvestmentSchemeTransactions";
                // Only the first result table goes back; any further result sets are ignored.
                dTable = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, SQLString, sqlParams).Tables[0];
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dTable;
        }

        #endregion
    }
}
