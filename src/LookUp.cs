/*
 * Resolves a CommonLookUpType to a DataTable of choices in one of two ways. Most types call a
 * stored procedure in the common database chosen by the DataLib's DBInUse. Status, frequency, term
 * unit, interest option and compounding types get a small fixed table built in memory. GetLookUp
 * is the single entry point: it switches on the type, builds a three-part database.owner.procedure
 * name, binds any values from the DBParameters collection by position, and returns the first table
 * of the result. The in-memory builders share one schema of two string columns, LookUpID and
 * LookUpDescription.
 */
using System;
using System.Data;
using Bralerio.Shared;
using Bralerio.Shared.VMGold.WM;
using Bralerio.Shared.VMGold;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM;
using Bralerio.Shared.DataAccess; 
using System.Data.SqlClient;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    internal class LookUp
    {
        
        /// <summary>
        /// Supplies both the database choice and the execution for every procedure call. It is set
        /// only by the DataLib constructor, so an instance made with the parameterless constructor
        /// can serve only the in-memory lookups.
        /// </summary>
        DataLib dataLib = null;
        string DBObjectOwner = String.Empty;
        /// <summary>
        /// Holds the procedure name or command text built by the latest database-backed call. It is
        /// overwritten on each such call and carries nothing from one call to the next.
        /// </summary>
        string spName = string.Empty;

        public LookUp()
        {
        }
        public LookUp(DataLib dataLib)
        {
            this.dataLib = dataLib;
        }


        #region NonBatch
        /// <summary>
        /// Parameters are read by position with Item(0) and Item(1), so callers must supply them in
        /// the order each procedure expects. Cases that read no parameters accept a null
        /// collection. Returns null when lookUpType matches no case.
        /// </summary>
        internal DataTable GetLookUp(CommonLookUpType lookUpType, DBParameters parameters)
        {
            DataTable dataTableLookUP = null;
            IDbDataParameter[] parametersArr = null;

            try
            {
                switch (lookUpType)
                {

                    case CommonLookUpType.TransactionMaster:
                        {
                            // The name is the common database for dataLib.DBInUse, then the owner,
                            // then the procedure, so different DBInUse values route the same
                            // lookup to different databases. Only the first returned table is
                            // kept.
                            spName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spSWSTTranType";
                            dataTableLookUP = dataLib.ExecuteDataset(CommandType.StoredProcedure, spName).Tables[0];
                            break;
                        }
                    // This case, like the frequency, term unit, interest option and compounding
                    // cases, is answered without touching the database.
                    case CommonLookUpType.InvestmentStatus:
                        {
                            dataTableLookUP = GetInvestmentStatusTypes();
                            break;
                        }                    
                    case CommonLookUpType.InvestmentType:
                        {
                            spName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spLookupInvestType";
                            dataTableLookUP = dataLib.ExecuteDataset(CommandType.StoredProcedure, spName).Tables[0];
                            break;
                        }
                    case CommonLookUpType.InstallmentFreq:
                        {

                            dataTableLookUP = GetInstallmentFreqTable();
                            break;
                        }
                    case CommonLookUpType.TermUnit:
                        {
                            dataTableLookUP = GetTermUnitTable();
                            break;
                        }
                    case CommonLookUpType.InterestOption:
                        {
                            dataTableLookUP = GetInterestOption();
                            break;
                        }
                    case CommonLookUpType.CompoundingModes:
                        {
                            dataTableLookUP = GetCompoundingModeTable();
                            break;
                        }
                    case CommonLookUpType.PaymentModes:
                        {
                            spName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spPaymentMode";
                            dataTableLookUP = dataLib.ExecuteDataset(CommandType.StoredProcedure, spName).Tables[0];
                            break;
                        }
                    case CommonLookUpType.NonLifeInsurer:
                        {
                            spName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spLookUpNLInsurer";
                            dataTableLookUP = dataLib.ExecuteDataset(CommandType.StoredProcedure, spName).Tables[0];
                            break;
                        }
                    case CommonLookUpType.NLInsurerWisePolypType:
                        {
                            parametersArr = new IDbDataParameter[1];
                            // A null value becomes DBNull.Value; any other value is sent as its
                            // string form, so an int 7 is bound as "7". The command is plain text
                            // naming the procedure followed by its argument, which SQL Server runs
                            // as a procedure call because it is the first statement of the batch.
                            parametersArr[0] = dataLib.CreateParameter("@Param0", DbType.String, (object)parameters.Item(0).Value?.ToString() ?? DBNull.Value);
                            spName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spLookUpNLInsuWiseProdType @Param0";
                           
                            // CommandType.Text rather than StoredProcedure, because the command
                            // string carries the argument list itself and the bound @Param0 fills
                            // that placeholder.
                            dataTableLookUP = dataLib.ExecuteDataset(CommandType.Text, spName, parametersArr).Tables[0];
                            break;
                        }
                    case CommonLookUpType.NLInsureAndPolicyTypeWiseProduct:
                        {
                            parametersArr = new IDbDataParameter[2];
                            parametersArr[0] = dataLib.CreateParameter("@Param0", DbType.String, (object)parameters.Item(0).Value?.ToString() ?? DBNull.Value);
                            parametersArr[1] = dataLib.CreateParameter("@Param1", DbType.String, (object)parameters.Item(1).Value?.ToString() ?? DBNull.Value);
                            // Same text-command pattern with two positional values: Item(0) fills
                            // @Param0 and Item(1) fills @Param1, and each null becomes
                            // DBNull.Value.
                            spName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spNLInsuAndProdTypeWiseProducts @Param0,@Param1";
                            dataTableLookUP = dataLib.ExecuteDataset(CommandType.Text, spName, parametersArr).Tables[0];
                            break;
                        }
                    //FIWithdrawalType
                    case CommonLookUpType.FIWithdrawalType:
                        {
                            spName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spFIWithdrawalTypesGet";
                            dataTableLookUP = dataLib.ExecuteDataset(CommandType.StoredProcedure, spName).Tables[0];
                            break;
                        }
                    case CommonLookUpType.ScripLookup:
                        {
                            parametersArr = new IDbDataParameter[2];
                            // Unlike the text cases, the values go through unconverted as Int32
                            // parameters named @GroupID and @MembID, so Item(0) must be the group
                            // and Item(1) the member.
                            parametersArr[0] = dataLib.CreateParameter("@GroupID", DbType.Int32, parameters.Item(0).Value);
                            parametersArr[1] = dataLib.CreateParameter("@MembID", DbType.Int32, parameters.Item(1).Value);
                            spName = DBSettings.CommonDBName(dataLib.DBInUse) + "." + DBSettings.DBObjectOwner + ".spGetLookupScrip ";
                            dataTableLookUP = dataLib.ExecuteDataset(CommandType.StoredProcedure, spName, parametersArr).Tables[0];
                            break;
                        }
                }
            }
            catch (SqlException Ex)
            {
                throw Ex;               
            }
            catch { throw; }
            return dataTableLookUP;
        }

        /// <summary>
        /// Builds six frequency codes, D, W, M, Q, H and Y, each with its description. A new table
        /// is made on each call, so changes by one caller never reach another.
        /// </summary>
        private DataTable GetInstallmentFreqTable()
        {
            DataTable dtbl = null;

            try
            {
                dtbl = new DataTable();
                dtbl.Columns.Add("LookUpID", typeof(string));
                dtbl.Columns.Add("LookUpDescription", typeof(string));

                dtbl.Rows.Add(new object[] { "D", "Daily" });
                dtbl.Rows.Add(new object[] { "W", "Weekly" });
                dtbl.Rows.Add(new object[] { "M", "Monthly" });
                dtbl.Rows.Add(new object[] { "Q", "Quarterly" });
                dtbl.Rows.Add(new object[] { "H", "Half Yearly" });
                dtbl.Rows.Add(new object[] { "Y", "Yearly" });
            }
            catch { throw; }
            return dtbl;
        }

        /// <summary>
        /// Three term units: days, months and years.
        /// </summary>
        private DataTable GetTermUnitTable()
        {
            DataTable dtbl = null;

            try
            {
                dtbl = new DataTable();
                dtbl.Columns.Add("LookUpID", typeof(string));
                dtbl.Columns.Add("LookUpDescription", typeof(string));

                dtbl.Rows.Add(new object[] { "D", "Days" });
                dtbl.Rows.Add(new object[] { "M", "Months" });
                dtbl.Rows.Add(new object[] { "Y", "Years" });
            }
            catch { throw; }
            return dtbl;
        }

        /// <summary>
        /// Five interest options: one accumulated choice, A, and four payout frequencies that reuse
        /// the M, Q, H and Y letters of the frequency table.
        /// </summary>
        private DataTable GetInterestOption()
        {
            DataTable dtbl = null;

            try
            {
                dtbl = new DataTable();
                dtbl.Columns.Add("LookUpID", typeof(string));
                dtbl.Columns.Add("LookUpDescription", typeof(string));

                dtbl.Rows.Add(new object[] { "A", "Accumulated" });
                dtbl.Rows.Add(new object[] { "M", "Payable Monthly" });
                dtbl.Rows.Add(new object[] { "Q", "Payable Quarterly" });
                dtbl.Rows.Add(new object[] { "H", "Payable Half-Yearly" });
                dtbl.Rows.Add(new object[] { "Y", "Payable Yearly" });
            }
            catch { throw; }
            return dtbl;
        }

        /// <summary>
        /// Holds the installment frequency list with one extra leading row, N for None, giving
        /// seven rows.
        /// </summary>
        private DataTable GetCompoundingModeTable()
        {
            DataTable dtbl = null;

            try
            {
                dtbl = new DataTable();
                dtbl.Columns.Add("LookUpID", typeof(string));
                dtbl.Columns.Add("LookUpDescription", typeof(string));

                dtbl.Rows.Add(new object[] { "N", "None" });
                dtbl.Rows.Add(new object[] { "D", "Daily" });
                dtbl.Rows.Add(new object[] { "W", "Weekly" });
                dtbl.Rows.Add(new object[] { "M", "Monthly" });
                dtbl.Rows.Add(new object[] { "Q", "Quarterly" });
                dtbl.Rows.Add(new object[] { "H", "Half Yearly" });
                dtbl.Rows.Add(new object[] { "Y", "Yearly" });
            }
            catch { throw; }
            return dtbl;
        }

        /// <summary>
        /// Five status codes, each the first letter of its description.
        /// </summary>
        private DataTable GetInvestmentStatusTypes()
        {
            DataTable dtbl = null;

            try
            {
                dtbl = new DataTable();
                dtbl.Columns.Add("LookUpID", typeof(string));
                dtbl.Columns.Add("LookUpDescription", typeof(string));

                dtbl.Rows.Add(new object[] { "A", "Active" });
                dtbl.Rows.Add(new object[] { "I", "Inactive" });
                dtbl.Rows.Add(new object[] { "M", "Matured" });
                dtbl.Rows.Add(new object[] { "S", "Surrendered" });
                dtbl.Rows.Add(new object[] { "P", "Pledged" });
            }
            catch { throw; }
            return dtbl;
        }
        
        private string GetParametersString(DBParameters parameters)
        {
            string stroutput = "";
            try
            {
                if (parameters != null && parameters.Count > 0)
                {
                    foreach (DBParameter parameter in parameters)
                    {
                        if (parameter.Value.GetType() == typeof(DateTime) || parameter.Value.GetType() == typeof(string))
                        {
                            stroutput = stroutput + "'" + parameter.Value.ToString().Trim() + "'";
                        }
                        else
                        {
                            stroutput += parameter.Value.ToString().Trim();
                        }
                        stroutput += ",";
                    }
                    stroutput = stroutput.Substring(0, stroutput.Length - 1);
                }

                return stroutput;
            }
            catch { throw; }
        }
        #endregion 
    }
}
