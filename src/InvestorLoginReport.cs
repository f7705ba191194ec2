/*
 * Builds the portfolio data for an investor's view. It runs stored procedures in the caller's
 * database through the shared DataLib and reshapes the results into DataTables. ProcessData hands
 * the parameters to GetClientPortfolioData. For web callers, that method builds a DataSet from a
 * group summary with percentage shares, insurance tables, per-member asset rows, a member-by-class
 * pivot, event lists and CRM status. Mobile callers get only the insurance cover or only the
 * summary. The asset getters take a groupBy argument: the summary passes 0 and the per-member path
 * passes 1, and both read the amount and member ID or date by column position.
 */
#region "Imports" 
using System;
using System.Data;
using Bralerio.Shared.Report;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using System.Data.SqlClient;
using System.IO; 
using System.Configuration;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.Common;
using Bralerio.Shared.VMGold.WM.CommonLibrary;
#endregion

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    /// <summary> 
    /// This class is used for to get xml data for  customer login details. 
    /// </summary> 
    internal class InvestorLoginReport
    {
        #region "Variables"
        /// <summary>
        /// Data access object from the constructor. Every stored-procedure query here runs through
        /// it, and GetRDTotal and the two event-list methods pass it on to the report objects they
        /// create.
        /// </summary>
        DataLib dataLibrary = null;
        #endregion

        #region "Constructors" 
        /// <summary> 
        /// Constructor 
        /// </summary> 
        /// <param name="datalib"></param> 
        public InvestorLoginReport(DataLib datalib)
        {
            try
            {
                // Only stores the reference. A null DataLib is accepted here and fails only at the
                // first query that uses it.
                dataLibrary = datalib;
            }
            catch
            {
                throw;
            }
        }

        #endregion "Constructors"

        #region "Methods"

        #region "Public methods"

        /// <summary> 
        /// This funtion used to process xml data 
        /// </summary> 
        /// <param name="processParameters"></param> 
        /// <returns></returns> 
        internal DataSet ProcessData(ProcessParameters processParameters)
        {
            DataSet dataSet = null;

            try
            {
                // The whole build is delegated to GetClientPortfolioData, so the parameters this
                // method needs are the ones that method and its callees read.
                dataSet = GetClientPortfolioData(processParameters);
                return dataSet;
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

        #endregion "Public methods"

        #region Private Methods

        #region  MembersPortfolioInfo

        /// <summary>
        /// Builds the SummaryData table, with one row per asset class that has data. Each row holds
        /// a description, an as-on label, the total amount, a display type and, for web callers, an
        /// icon. Classes are queried in a fixed order: stock, MF, PMS, ULIP, FD and bonds, RD, PPF,
        /// bullion, life insurance. Each getter gets memCount 0 as its groupBy; GetRDTotal, for
        /// example, turns that into one summed row. A final pass appends each class's percentage
        /// share to Type.
        /// </summary>
        public DataTable GetGroupwisePortfolioData(ProcessParameters parameters)
        {
            DataTable dtPortFolioSummaryData = new DataTable();
            DataTable dtResPortfolioData = null;
            string dbName = string.Empty;
            int groupID = 0;
            int membID = 0;
            // Stays 0 for the whole method and is passed as groupBy, unlike the 1 that
            // GetClientPortfolioData uses when it wants one row per member.
            int memCount = 0;
            int IsCustomerDesk = 0;
            DataTable invImageTable = null;
            DataRow[] drInvestmentTypeIcon = null;
            // The flags default to true. Only the stock, MF, bullion and life insurance queries
            // consult them; PMS, ULIP, FD, RD and PPF are always fetched.
            Boolean boolIsShowStock = true;
            Boolean boolIsShowMF = true;
            Boolean boolIsShowBankDeposits = true;
            Boolean boolIsShowPostalInvestment = true;
            Boolean boolIsShowCompanyDepoNBonds = true;
            Boolean boolIsShowBullion = true;
            Boolean boolIsShowLifeInsurance = true;
            Boolean boolIsShowHealthInsurance = true;
            Boolean boolIsShowGeneralInsurance = true;

            try
            {
                // The flags are read only when IsShowStock is present, and any failure is
                // swallowed. Flags read before the failing one keep their new values and the rest
                // stay true. For example, a missing IsShowMF leaves the stock flag as sent and
                // every later class shown.
                try
                {
                    if (parameters.Item("IsShowStock") != null)
                    {
                        boolIsShowStock = Convert.ToBoolean(parameters.Item("IsShowStock").Value);
                        boolIsShowMF = Convert.ToBoolean(parameters.Item("IsShowMF").Value);
                        boolIsShowBankDeposits = Convert.ToBoolean(parameters.Item("IsShowBankDeposits").Value);
                        boolIsShowPostalInvestment = Convert.ToBoolean(parameters.Item("IsShowPostalInvestment").Value);
                        boolIsShowCompanyDepoNBonds = Convert.ToBoolean(parameters.Item("IsShowCompanyDepoNBonds").Value);
                        boolIsShowBullion = Convert.ToBoolean(parameters.Item("IsShowBullion").Value);
                        boolIsShowLifeInsurance = Convert.ToBoolean(parameters.Item("IsShowLifeInsurance").Value);
                        boolIsShowHealthInsurance = Convert.ToBoolean(parameters.Item("IsShowHealthInsurance").Value);
                        boolIsShowGeneralInsurance = Convert.ToBoolean(parameters.Item("IsShowGeneralInsurance").Value);
                    }
                }
                catch
                {
                }
                // IsGroupWise chooses the scope. A value of 1 means the whole group, with membID
                // forced to 0; any other value means one member, with groupID forced to 0. Without
                // the key both IDs are passed through as given, so both keys must then be present
                // or the conversion throws.
                if (parameters.Item("IsGroupWise") != null)
                {
                    if (Convert.ToInt32(parameters.Item("IsGroupWise").Value) == 1)
                    {
                        groupID = Convert.ToInt32(parameters.Item("GroupID").Value);
                        membID = 0;
                    }
                    else
                    {
                        groupID = 0;
                        membID = Convert.ToInt32(parameters.Item("MembID").Value);

                    }
                }
                else
                {
                    groupID = Convert.ToInt32(parameters.Item("GroupID").Value);
                    membID = Convert.ToInt32(parameters.Item("MembID").Value);
                }

                // DBName is required. Each getter bracket-quotes it with QuoteDbName before
                // prefixing it to the procedure name.
                dbName = Convert.ToString(parameters.Item("DBName").Value);

                //image byte arary to the column
                if (parameters.Item("IsMobileApp") == null)
                {
                    // Web callers, who send no IsMobileApp key, must supply IconTable with the
                    // AssetID and ImageInByteArr columns the icon lookups read. Mobile callers
                    // leave invImageTable null, which is why every icon lookup below is guarded by
                    // the same IsMobileApp check.
                    invImageTable = (DataTable)parameters.Item("IconTable").Value;
                }
                if (parameters.Item("IsCustomerDesk") != null)
                {
                    // An IsCustomerDesk value of 1 makes every getter use its longer call with the
                    // extra customer-desk arguments. Any other value, like an absent key, is
                    // passed on as 0.
                    IsCustomerDesk = Convert.ToInt32(parameters.Item("IsCustomerDesk").Value);
                }



                //create resultant table
                dtResPortfolioData = new DataTable();
                // Column layout of the summary table. Amount is Double so the final pass can
                // Compute Sum(Amount) over it, and Icon holds raw image bytes copied from
                // IconTable.
                dtResPortfolioData.Columns.Add("GroupID", typeof(int));
                dtResPortfolioData.Columns.Add("AssetClassID", typeof(int));
                dtResPortfolioData.Columns.Add("AssetClassDesc", typeof(string));
                dtResPortfolioData.Columns.Add("AsOn", typeof(string));
                dtResPortfolioData.Columns.Add("Amount", typeof(Double));
                dtResPortfolioData.Columns.Add("Type", typeof(string));
                dtResPortfolioData.Columns.Add("Icon", typeof(Byte[]));
                // The table name identifies the summary inside the DataSet that
                // GetClientPortfolioData returns.
                dtResPortfolioData.TableName = "SummaryData";
                
                DataRow dr = dtResPortfolioData.NewRow();


                // When the stock flag is off, dtPortFolioSummaryData is still the empty table
                // created at the start, so the Rows.Count check below adds no stock row.
                if (boolIsShowStock)
                    dtPortFolioSummaryData = (IsCustomerDesk == 1) ? GetStockMarketValueTotal(dbName, groupID, membID, memCount, IsCustomerDesk) : GetStockMarketValueTotal(dbName, groupID, membID, memCount, 0);

                // A fresh row is created for each class but added to the table only once an amount
                // is known. Rows that are never added are simply dropped.
                dr = dtResPortfolioData.NewRow();
                dr["AssetClassID"] = AssetClassID.Stock;
                // Both branches give the same text, so for stocks the description does not depend
                // on the mobile flag.
                if (parameters.Item("IsMobileApp") != null && parameters.Item("IsMobileApp").Value == "1")
                {
                    dr["AssetClassDesc"] = "Stocks";
                }
                else
                {
                    dr["AssetClassDesc"] = "Stocks";
                }
                // The getter's first row is read by position: column 0 is the amount and column 1
                // the as-on date. An empty date leaves AsOn null, and an empty amount means the
                // row is never added.
                if (dtPortFolioSummaryData.Rows.Count > 0)
                {
                    if (!string.IsNullOrEmpty(dtPortFolioSummaryData.Rows[0][1].ToString()))
                    {
                        // This short day-month-two-digit-year form is what mobile callers keep.
                        // Web callers overwrite it below with the abbreviated month name and
                        // four-digit year.
                        dr["AsOn"] = "(as on " + Convert.ToDateTime(dtPortFolioSummaryData.Rows[0][1]).ToString("dd-MM-yy") + ")";
                    }
                    // to bind icons
                    if (parameters.Item("IsMobileApp") == null)
                    {
                        // Select filters the icon table by asset ID. If no icon matches, Icon
                        // stays DBNull and the row is still added.
                        drInvestmentTypeIcon = invImageTable.Select("AssetID=" + Convert.ToInt32(AssetClassID.Stock).ToString());
                        if (drInvestmentTypeIcon != null && drInvestmentTypeIcon.Length != 0)
                            dr["Icon"] = drInvestmentTypeIcon[0]["ImageInByteArr"];
                        if (!string.IsNullOrEmpty(dtPortFolioSummaryData.Rows[0][1].ToString()))
                        {
                            dr["AsOn"] = "(as on " + Convert.ToDateTime(dtPortFolioSummaryData.Rows[0][1]).ToString("dd-MMM-yyyy") + ")";
                        }
                    }
                    dr["Type"] = "Stocks";
                    dr["GroupID"] = groupID;
                    if (!string.IsNullOrEmpty(dtPortFolioSummaryData.Rows[0][0].ToString()))
                    {
                        dr["Amount"] = Convert.ToDouble(dtPortFolioSummaryData.Rows[0][0]);
                        dtResPortfolioData.Rows.Add(dr);
                    }

                    // Clearing matters when the next flag-gated class is hidden. Its query is then
                    // skipped and this same table is examined again; being empty, it adds no row
                    // instead of repeating the stock figures under another class.
                    dtPortFolioSummaryData.Rows.Clear();
                }

                dr = null;
                if (boolIsShowMF)

                    dtPortFolioSummaryData = (IsCustomerDesk == 1) ? GetMutualFundPortfolio(dbName, groupID, membID, memCount, IsCustomerDesk) : GetMutualFundPortfolio(dbName, groupID, membID, memCount, 0);

                // MF follows the stock pattern: reuse of the table, the same two-column layout,
                // and short or long date forms depending on the caller.
                dr = dtResPortfolioData.NewRow();
                dr["AssetClassID"] = AssetClassID.MutualFund;
                if (parameters.Item("IsMobileApp") != null && parameters.Item("IsMobileApp").Value == "1")
                {
                    dr["AssetClassDesc"] = "Mutual Funds";
                }
                else
                {
                    dr["AssetClassDesc"] = "Mutual Funds";
                }
                if (dtPortFolioSummaryData.Rows.Count > 0)
                {
                    if (!string.IsNullOrEmpty(dtPortFolioSummaryData.Rows[0][1].ToString()))
                    {
                        dr["AsOn"] = "(as on " + Convert.ToDateTime(dtPortFolioSummaryData.Rows[0][1]).ToString("dd-MM-yy") + ")";
                    }
                    if (parameters.Item("IsMobileApp") == null)
                    {
                        drInvestmentTypeIcon = invImageTable.Select("AssetID=" + Convert.ToInt32(AssetClassID.MutualFund).ToString());
                        if (drInvestmentTypeIcon != null && drInvestmentTypeIcon.Length != 0)
                            dr["Icon"] = drInvestmentTypeIcon[0]["ImageInByteArr"];
                        if (!string.IsNullOrEmpty(dtPortFolioSummaryData.Rows[0][1].ToString()))
                        {
                            dr["AsOn"] = "(as on " + Convert.ToDateTime(dtPortFolioSummaryData.Rows[0][1]).ToString("dd-MMM-yyyy") + ")";
                        }
                    }
                    // Type starts as a short label. The final loop appends the percentage, so MF
                    // might become MF(25%).
                    dr["Type"] = "MF";
                    dr["GroupID"] = groupID;
                    if (!string.IsNullOrEmpty(dtPortFolioSummaryData.Rows[0][0].ToString()))
                    {
                        dr["Amount"] = Convert.ToDouble(dtPortFolioSummaryData.Rows[0][0]);
                        dtResPortfolioData.Rows.Add(dr);
                    }

                    // Cleared for the same reason as the stock table. PMS and ULIP are fetched
                    // unconditionally next, so they always replace it.
                    dtPortFolioSummaryData.Rows.Clear();
                }

                dr = null;
                // PMS is always queried, and its getter takes membID before groupID. A row is
                // added only when the first row's Amount rounds to a positive whole number. For
                // example, a first Amount of 0.4 rounds to 0 and suppresses the row even if later
                // rows hold value. A DBNull first Amount throws in the conversion.
                dtPortFolioSummaryData = (IsCustomerDesk == 1) ? GetPMSTotal(dbName, membID, groupID, IsCustomerDesk) : GetPMSTotal(dbName, membID, groupID, 0);
                dr = dtResPortfolioData.NewRow();
                dr["AssetClassID"] = AssetClassID.PMS;
                if (dtPortFolioSummaryData.Rows.Count > 0 && Convert.ToInt64(dtPortFolioSummaryData.Rows[0]["Amount"]) > 0)
                {
                    if (parameters.Item("IsMobileApp") != null && parameters.Item("IsMobileApp").Value == "1")
                    {
                        dr["AssetClassDesc"] = "PMS";
                    }
                    else
                    {
                        dr["AssetClassDesc"] = "PMS";
                    }
                    dr["Type"] = "PMS";
                    // The date comes from column 2 and is not checked for emptiness, so that
                    // column must hold a date whenever the amount is positive.
                    dr["AsOn"] = "(as on " + Convert.ToDateTime(dtPortFolioSummaryData.Rows[0][2]).ToString("dd-MMM-yyyy") + ")";
                    dr["GroupID"] = groupID;
                    if (parameters.Item("IsMobileApp") == null)
                    {
                        drInvestmentTypeIcon = invImageTable.Select("AssetID=" + Convert.ToInt32(AssetClassID.PMS).ToString());
                        if (drInvestmentTypeIcon != null && drInvestmentTypeIcon.Length != 0)
                            dr["Icon"] = drInvestmentTypeIcon[0]["ImageInByteArr"];
                    }
                    if (!string.IsNullOrEmpty(dtPortFolioSummaryData.Rows[0][0].ToString()))
                    {
                        // Compute sums Amount over every returned row, so several PMS rows
                        // collapse into one summary figure; rows of 1000 and 2500 give 3500.
                        dr["Amount"] = Convert.ToDouble(dtPortFolioSummaryData.Compute("Sum(Amount)", ""));
                        dtResPortfolioData.Rows.Add(dr);
                    }
                }
                dr = null;
                // ULIP is always queried. Column 0 is the fund value and column 1 the as-on date.
                dtPortFolioSummaryData = (IsCustomerDesk == 1) ? GetUlipFundTotal(dbName, groupID, membID, memCount, IsCustomerDesk) : GetUlipFundTotal(dbName, groupID, membID, memCount, 0);
                dr = dtResPortfolioData.NewRow();
                dr["AssetClassID"] = AssetClassID.ULIPPolicies;
                if (parameters.Item("IsMobileApp") != null && parameters.Item("IsMobileApp").Value == "1")
                {
                    dr["AssetClassDesc"] = "ULIP Fund Value";
                }
                else
                {
                    dr["AssetClassDesc"] = "ULIP Fund Value";
                }
                if (dtPortFolioSummaryData.Rows.Count > 0)
                {
                    // Web callers get the long date with the as-on prefix. Callers whose
                    // IsMobileApp value is "1" get only the short date in parentheses. A caller
                    // with any other IsMobileApp value gets no date at all.
                    if (parameters.Item("IsMobileApp") == null)
                    {
                        drInvestmentTypeIcon = invImageTable.Select("AssetID=" + Convert.ToInt32(AssetClassID.ULIPPolicies).ToString());
                        if (drInvestmentTypeIcon != null && drInvestmentTypeIcon.Length != 0)
                            dr["Icon"] = drInvestmentTypeIcon[0]["ImageInByteArr"];
                        if (!string.IsNullOrEmpty(dtPortFolioSummaryData.Rows[0][1].ToString()))
                        {
                            dr["AsOn"] = "(as on " + Convert.ToDateTime(dtPortFolioSummaryData.Rows[0][1]).ToString("dd-MMM-yyyy") + ")";
                        }

                    }
                    else if (parameters.Item("IsMobileApp") != null && parameters.Item("IsMobileApp").Value == "1")
                    {
                        if (!string.IsNullOrEmpty(dtPortFolioSummaryData.Rows[0][1].ToString()))
                        {
                            dr["AsOn"] = "(" + Convert.ToDateTime(dtPortFolioSummaryData.Rows[0][1]).ToString("dd-MM-yy") + ")";
                        }
                    }
                    dr["Type"] = "ULIP";
                    dr["GroupID"] = groupID;

                    if (!string.IsNullOrEmpty(dtPortFolioSummaryData.Rows[0][0].ToString()))
                    {
                        dr["Amount"] = Convert.ToDouble(dtPortFolioSummaryData.Rows[0][0]);
                        dtResPortfolioData.Rows.Add(dr);
                    }

                    dtPortFolioSummaryData.Rows.Clear();
                }
                dr = null;

                // FD and bonds come from GetInvestmentTypeWiseTotal with the FixedDepositAndBonds
                // type. This is the one class whose description differs between mobile and web.
                dtPortFolioSummaryData = (IsCustomerDesk == 1) ? GetInvestmentTypeWiseTotal(dbName, groupID, membID, InvestmentType.FixedDepositAndBonds, memCount, IsCustomerDesk) : GetInvestmentTypeWiseTotal(dbName, groupID, membID, InvestmentType.FixedDepositAndBonds, memCount, 0);
                dr = dtResPortfolioData.NewRow();

                dr["AssetClassID"] = AssetClassID.FDANDBonds;
                if (parameters.Item("IsMobileApp") != null && parameters.Item("IsMobileApp").Value == "1")
                {
                    dr["AssetClassDesc"] = "FDs, Bonds etc";
                }
                else
                {
                    dr["AssetClassDesc"] = "FDs, Bonds, Debentures";
                }
                dr["Type"] = "FDs,Bonds";
                dr["GroupID"] = groupID;
                if (dtPortFolioSummaryData.Rows.Count > 0)
                {
                    if (parameters.Item("IsMobileApp") == null)
                    {
                        drInvestmentTypeIcon = invImageTable.Select("AssetID=" + Convert.ToInt32(AssetClassID.FDANDBonds).ToString());

                        if (drInvestmentTypeIcon != null && drInvestmentTypeIcon.Length != 0)
                            dr["Icon"] = drInvestmentTypeIcon[0]["ImageInByteArr"];
                    }
                    // AsOn is fixed text for every caller, so this row shows purchase value rather
                    // than a dated valuation.
                    dr["AsOn"] = "(Purchase value)";
                    if (!string.IsNullOrEmpty(dtPortFolioSummaryData.Rows[0]["Total"].ToString()))
                    {
                        // The first row's Total gates the addition, but the amount is Sum(Total)
                        // over all rows. Compute returns DBNull when no Total is set, and that is
                        // mapped to 0.
                        dr["Amount"] = (dtPortFolioSummaryData.Compute("Sum(Total)", "") == DBNull.Value) ? 0 : Convert.ToDouble(dtPortFolioSummaryData.Compute("Sum(Total)", ""));
                        dtResPortfolioData.Rows.Add(dr);
                    }
                }
                dr = null;
                // GetRDTotal builds its table in memory from fixed-term transactions. With groupBy
                // 0 it returns one row whose Total is the summed invested amount, so only the
                // first row is read.
                dtPortFolioSummaryData = (IsCustomerDesk == 1) ? GetRDTotal(dbName, groupID, membID, memCount, IsCustomerDesk) : GetRDTotal(dbName, groupID, membID, memCount, 0);
                dr = dtResPortfolioData.NewRow();
                dr["AssetClassID"] = AssetClassID.RecurringDeposit;
                dr["GroupID"] = groupID;
                if (parameters.Item("IsMobileApp") != null && parameters.Item("IsMobileApp").Value == "1")
                {
                    dr["AssetClassDesc"] = "Recurring Deposits";
                }
                else
                {
                    dr["AssetClassDesc"] = "Recurring Deposits";

                }
                dr["Type"] = "RDs";
                if (dtPortFolioSummaryData.Rows.Count > 0)
                {
                    if (parameters.Item("IsMobileApp") == null)
                    {
                        drInvestmentTypeIcon = invImageTable.Select("AssetID=" + Convert.ToInt32(AssetClassID.RecurringDeposit).ToString());
                        if (drInvestmentTypeIcon != null && drInvestmentTypeIcon.Length != 0)
                            dr["Icon"] = drInvestmentTypeIcon[0]["ImageInByteArr"];
                    }
                    // A fixed label is used because GetRDTotal's result has only Total and MembID
                    // columns and no date.
                    dr["AsOn"] = "(Invested amount)";
                    if (!string.IsNullOrEmpty(dtPortFolioSummaryData.Rows[0]["Total"].ToString()))
                    {
                        dr["Amount"] = Convert.ToDouble(dtPortFolioSummaryData.Rows[0]["Total"]);
                        dtResPortfolioData.Rows.Add(dr);
                    }
                }
                dr = null;
                // PPF is always queried. Column 1 holds the as-on date, formatted long for web
                // callers and short in parentheses for mobile callers sending "1".
                dtPortFolioSummaryData = (IsCustomerDesk == 1) ? GetPPFTotal(dbName, groupID, membID, memCount, IsCustomerDesk) : GetPPFTotal(dbName, groupID, membID, memCount, 0);
                dr = dtResPortfolioData.NewRow();
                dr["AssetClassID"] = AssetClassID.PPF;
                dr["GroupID"] = groupID;
                if (parameters.Item("IsMobileApp") != null && parameters.Item("IsMobileApp").Value == "1")
                {
                    dr["AssetClassDesc"] = "PPF Account";
                }
                else
                {
                    dr["AssetClassDesc"] = "PPF Account";
                }
                if (dtPortFolioSummaryData.Rows.Count > 0)
                {
                    if (parameters.Item("IsMobileApp") == null)
                    {
                        drInvestmentTypeIcon = invImageTable.Select("AssetID=" + Convert.ToInt32(AssetClassID.PPF).ToString());
                        if (drInvestmentTypeIcon != null && drInvestmentTypeIcon.Length != 0)
                            dr["Icon"] = drInvestmentTypeIcon[0]["ImageInByteArr"];
                        if (parameters.Item("IsMobileApp") == null && !string.IsNullOrEmpty(dtPortFolioSummaryData.Rows[0][1].ToString()))
                        {
                            dr["AsOn"] = "(as on " + Convert.ToDateTime(dtPortFolioSummaryData.Rows[0][1]).ToString("dd-MMM-yyyy") + ")";
                        }
                    }
                    else if (parameters.Item("IsMobileApp") != null && parameters.Item("IsMobileApp").Value == "1")
                    {
                        if (!string.IsNullOrEmpty(dtPortFolioSummaryData.Rows[0][1].ToString()))
                        {
                            dr["AsOn"] = "(" + Convert.ToDateTime(dtPortFolioSummaryData.Rows[0][1]).ToString("dd-MM-yy") + ")";
                        }
                    }
                    dr["Type"] = "PPF";
                    // As for the stock, MF and ULIP classes, the PPF row is added only with an
                    // amount.
                    if (!string.IsNullOrEmpty(dtPortFolioSummaryData.Rows[0][0].ToString()))
                    {
                        dr["Amount"] = Convert.ToDouble(dtPortFolioSummaryData.Rows[0]["Total"]);
                        dtResPortfolioData.Rows.Add(dr);
                    }
                    dtPortFolioSummaryData.Rows.Clear();
                }
                dr = null;
                // If the bullion flag is off, the PPF table is examined again. It was cleared
                // whenever it had rows, so nothing is added.
                if (boolIsShowBullion)
                    dtPortFolioSummaryData = (IsCustomerDesk == 1) ? GetBullionTotal(dbName, groupID, membID, memCount, IsCustomerDesk) : GetBullionTotal(dbName, groupID, membID, memCount, 0);
                dr = dtResPortfolioData.NewRow();
                dr["AssetClassID"] = AssetClassID.Bullion;
                dr["GroupID"] = groupID;
                if (parameters.Item("IsMobileApp") != null && parameters.Item("IsMobileApp").Value == "1")
                {
                    dr["AssetClassDesc"] = "Bullion";
                }
                else
                {
                    dr["AssetClassDesc"] = "Bullion";

                }
                // Convert.ToInt32 rounds, so a first-row Total of 0.4 counts as zero and
                // suppresses the row, while 0.6 rounds to 1 and keeps it.
                if (dtPortFolioSummaryData.Rows.Count > 0 && Convert.ToInt32(dtPortFolioSummaryData.Rows[0]["Total"]) > 0)
                {
                    if (parameters.Item("IsMobileApp") == null)
                    {
                        drInvestmentTypeIcon = invImageTable.Select("AssetID=" + Convert.ToInt32(AssetClassID.Bullion).ToString());
                        if (drInvestmentTypeIcon != null && drInvestmentTypeIcon.Length != 0)
                            dr["Icon"] = drInvestmentTypeIcon[0]["ImageInByteArr"];
                        if (!string.IsNullOrEmpty(dtPortFolioSummaryData.Rows[0][1].ToString()))
                        {
                            dr["AsOn"] = "(as on " + Convert.ToDateTime(dtPortFolioSummaryData.Rows[0][1]).ToString("dd-MMM-yyyy") + ")";
                        }
                    }
                    else if (parameters.Item("IsMobileApp") != null && parameters.Item("IsMobileApp").Value == "1")
                    {
                        if (!string.IsNullOrEmpty(dtPortFolioSummaryData.Rows[0][1].ToString()))
                        {
                            dr["AsOn"] = "(" + Convert.ToDateTime(dtPortFolioSummaryData.Rows[0][1]).ToString("dd-MM-yy") + ")";
                        }
                    }
                    // The amount comes from Total by name, while the presence check reads column 0
                    // by position.
                    if (!string.IsNullOrEmpty(dtPortFolioSummaryData.Rows[0][0].ToString()))
                    {
                        dr["Amount"] = Convert.ToDouble(dtPortFolioSummaryData.Rows[0]["Total"]);
                    }
                    dr["Type"] = "Bullion";
                    dtResPortfolioData.Rows.Add(dr);
                    dtPortFolioSummaryData.Rows.Clear();
                }
                dr = null;
                // Life insurance reports premiums paid rather than a valuation, so its AsOn is
                // fixed text set before the data is examined.
                if (boolIsShowLifeInsurance)
                    dtPortFolioSummaryData = (IsCustomerDesk == 1) ? GetLifeInsuranceTotalPremiumPaid(dbName, groupID, membID, memCount, IsCustomerDesk) : GetLifeInsuranceTotalPremiumPaid(dbName, groupID, membID, memCount, 0);
                dr = dtResPortfolioData.NewRow();
                dr["AssetClassID"] = AssetClassID.LifeInsurance;
                if (parameters.Item("IsMobileApp") != null && parameters.Item("IsMobileApp").Value == "1")
                {
                    dr["AssetClassDesc"] = "Life Insurance";
                }
                else
                {
                    dr["AssetClassDesc"] = "Life Insurance";
                }
                dr["Type"] = "Life Insurance";
                dr["AsOn"] = "(Premiums Paid)";
                dr["GroupID"] = groupID;
                // PremPaid is read by name here, while the per-member path in
                // GetClientPortfolioData reads the same procedure's output by position.
                if (dtPortFolioSummaryData.Rows.Count > 0)
                {
                    if (parameters.Item("IsMobileApp") == null)
                    {
                        drInvestmentTypeIcon = invImageTable.Select("AssetID=" + Convert.ToInt32(AssetClassID.LifeInsurance).ToString());
                        if (drInvestmentTypeIcon != null && drInvestmentTypeIcon.Length != 0)
                            dr["Icon"] = drInvestmentTypeIcon[0]["ImageInByteArr"];
                    }
                    if (!string.IsNullOrEmpty(dtPortFolioSummaryData.Rows[0]["PremPaid"].ToString()))
                    {
                        dr["Amount"] = (dtPortFolioSummaryData.Rows[0]["PremPaid"] == DBNull.Value || Convert.ToString(dtPortFolioSummaryData.Rows[0]["PremPaid"]) == "") ? 0 : Convert.ToDouble(dtPortFolioSummaryData.Rows[0]["PremPaid"]);
                        dtResPortfolioData.Rows.Add(dr);
                    }
                }
                dr = null;
                // Each row's share of the grand total, rounded to two decimals, is appended to
                // Type. For example, Stocks 3000, MF 1000 and PPF 1000 total 5000, giving
                // Stocks(60%), MF(20%) and PPF(20%). If every amount is 0 the division is 0/0, and
                // the text shows NaN. The number is formatted with the current culture, so the
                // decimal separator follows the thread's culture.
                for (int sNo = 0; sNo <= dtResPortfolioData.Rows.Count - 1; sNo++)
                {
                    double per = Math.Round(Convert.ToDouble(dtResPortfolioData.Rows[sNo]["Amount"]) / Convert.ToDouble(dtResPortfolioData.Compute("Sum(Amount)", "")) * 100, 2);
                    dtResPortfolioData.Rows[sNo]["Type"] = dtResPortfolioData.Rows[sNo]["Type"]?.ToString() + "(" + per.ToString() + "%)";
                }
               
            }
            catch
            {
                throw;
            }
            // The table is returned even when no class had data; it then has its columns and no
            // rows.
            return dtResPortfolioData;
        }
        #endregion

        #region Functions



        /// <summary>
        /// Runs spPMSMarketValueGet with the member ID first, then the group ID. Unlike the other
        /// getters it sends no groupBy, so the summary and the per-member path run the same query.
        /// </summary>
        public DataTable GetPMSTotal(string dbName, int membID, int GrouID, int IsCustomerDesk = 0)
        {
            try
            {
                DataTable dtMarketVal = new DataTable();
                if (IsCustomerDesk == 0)
                {
                    // The command is one text batch: bracket-quoted database, DBObjectOwner
                    // schema, procedure name and comma-separated integers. The integers need no
                    // quoting, so dbName is the only text piece and it goes through QuoteDbName.
                    dtMarketVal = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spPMSMarketValueGet " + membID.ToString() + "," + GrouID.ToString());
                }
                else
                {
                    // The customer-desk form appends an empty string and a 0 before the flag, the
                    // same extra arguments the other getters append.
                    dtMarketVal = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spPMSMarketValueGet " + membID.ToString() + "," + GrouID.ToString() + ",'',0,0," + IsCustomerDesk.ToString());
                }
                return dtMarketVal;
            }
            catch (SqlException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Appends a timestamped message to a daily log file in an ErrorLog folder under the
        /// application's base directory. Nothing is written unless the DebugMode app setting
        /// converts to true. A missing setting throws from ToString on null, and any text other
        /// than true or false, in any case, throws FormatException.
        /// </summary>
        public void ErrorLogging(string logMessage)
        {
            const string modName = "CWP";
            const string secName = "ErrorLog";
            // The relative name is ErrorLog\ErrorCWP- followed by the MMddyy date and .log. It is
            // combined with the base directory and normalised by GetFullPath, giving one file per
            // calendar day.
            string logDir = secName + "\\Error" + modName + "-" + DateTime.Now.ToString("MMddyy") + ".log";
            logDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, logDir);
            logDir = Path.GetFullPath(logDir);
            string dirname = Path.GetDirectoryName(logDir);
            string DbgMode = ConfigurationManager.AppSettings["DebugMode"].ToString();
            bool IsUseFile = Convert.ToBoolean(DbgMode);

            if (IsUseFile)
            {
                // The folder is created on demand before the file is opened.
                if (!Directory.Exists(dirname))
                    Directory.CreateDirectory(dirname);

                // FileMode.Append creates the file if absent and writes at its end.
                // FileShare.ReadWrite lets other readers and writers open it at the same time.
                using (FileStream fs = new FileStream(logDir, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        // The timestamp is joined to the message with no separator, and a dashed
                        // line follows each entry.
                        sw.WriteLine(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + logMessage);
                        sw.WriteLine("---------------------");
                        sw.Flush();
                    }
                }
            }
        }
        /// <summary>
        /// For web callers, who send no IsMobileApp key, this fills a DataSet in a fixed order. The
        /// order is SummaryData, InsuranceData, OtherInsuranceData, MembersData, the per-member
        /// asset rows, MemberWisePortfolioSummary, then event lists and CRM status.
        /// OtherInsuranceData, the per-member rows, the event lists and CRM status are left out
        /// when IsForHomePage is sent. Mobile callers get either the insurance cover table or the
        /// summary table alone.
        /// </summary>
        public DataSet GetClientPortfolioData(ProcessParameters processParameters)
        {
            DataTable dtResPortfolioData = null;
            DataTable dtMemberwisePortfolioData = null;
            DataTable dtPortFolioSummaryData = null;
            string dbName = string.Empty;
            int groupID = 0;
            // memCount is 1 here, so every getter below is asked for per-member rows;
            // GetGroupwisePortfolioData passes 0.
            int memCount = 1;
            int membID = 0;
            DataSet dsRes = null;
            DataTable dtMembers = null;
            DataTable dtTemp = null;
            DataSet dsTemp = null;
            DataRow dr = null;
            DataView dvTempMembers = null;
            DataColumn dcolumn = null;
            try
            {
                dcolumn = new DataColumn();
                dvTempMembers = new DataView();
                dtTemp = new DataTable();
                dtTemp.Columns.Add("LookUpID", typeof(int));

                // The log call comes before any data is fetched. A missing or unparsable DebugMode
                // setting therefore aborts the whole request.
                ErrorLogging("InvestorLoginReport GetClientPortfolioData Started: ");

                dsTemp = new DataSet();
                dtMemberwisePortfolioData = new DataTable();
                dsRes = new DataSet();
                dtMembers = new DataTable();

                int IsCustomerDesk = 0;
                // Read once for the per-member queries; GetGroupwisePortfolioData reads the same
                // key again.
                if (processParameters.Item("IsCustomerDesk") != null)
                {
                    IsCustomerDesk = Convert.ToInt32(processParameters.Item("IsCustomerDesk").Value);
                }

                if (processParameters.Item("IsMobileApp") == null)
                {
                    // The summary is built first from the same parameters and resolves its own
                    // scope independently of the IDs below.
                    dsRes.Tables.Add(GetGroupwisePortfolioData(processParameters));
                    dbName = Convert.ToString(processParameters.Item("DBName").Value);
                    // Same scope rule as the summary: an IsGroupWise value of 1 selects the group,
                    // any other value one member.
                    if (processParameters.Item("IsGroupWise") != null)
                    {
                        if (Convert.ToInt32(processParameters.Item("IsGroupWise").Value) == 1)
                        {
                            membID = 0;
                            groupID = Convert.ToInt32(processParameters.Item("GroupID").Value);
                        }
                        else
                        {
                            membID = Convert.ToInt32(processParameters.Item("MembID").Value);
                            groupID = 0;
                        }

                    }
                    else
                    {
                        // As in GetGroupwisePortfolioData, both IDs are taken as given.
                        membID = Convert.ToInt32(processParameters.Item("MembID").Value);
                        groupID = Convert.ToInt32(processParameters.Item("GroupID").Value);
                    }
                    // Insurance cover is added on every web request; other insurance only when the
                    // request is not for the home page.
                    dsRes.Tables.Add(GetInsuranceCover(dbName, groupID, membID));
                    if (processParameters.Item("IsForHomePage") == null)
                    {
                        dsRes.Tables.Add(GetOtherInsuranceData(dbName, groupID, membID));
                    }
                    // Long-format table with one row per member and asset class. TotalPremPaid
                    // defaults to 0 because only ULIP rows fill it, and the pivot reads it for its
                    // Ulip column. With an empty TableName, the DataSet assigns a default name
                    // when the table is added.
                    dtResPortfolioData = new DataTable();
                    dtResPortfolioData.Columns.Add("MembID", typeof(int));
                    dtResPortfolioData.Columns.Add("GroupID", typeof(int));
                    dtResPortfolioData.Columns.Add("AssetClassID", typeof(int));
                    dtResPortfolioData.Columns.Add("Amount", typeof(double));
                    dcolumn.DataType = typeof(System.Double);
                    dcolumn.ColumnName = "TotalPremPaid";
                    dcolumn.DefaultValue = 0;
                    dtResPortfolioData.Columns.Add(dcolumn);
                    dtResPortfolioData.TableName = "";

                    // Members are looked up under the GrouID key, separate from the GroupID key
                    // used for the scope, so web callers must send both. The returned table must
                    // have MembID, GrouID, ShorName, FullName and MembInde columns, which the code
                    // below reads by name.
                    dtMembers = GetMembersOfGroup(dbName, Convert.ToInt32(processParameters.Item("GrouID").Value));
                    DataView dvmembers = new DataView();
                    DataTable dt = new DataTable();
                    dvmembers = dtMembers.DefaultView;

                    if (processParameters.Item("IsGroupWise") != null && Convert.ToInt32(processParameters.Item("IsGroupWise").Value) == 1)
                    {
                        // MembersData keeps only the rows of the selected group or member, then
                        // reduces them to GrouID and ShorName.
                        DataRow[] rRow = dtMembers.Select(" GrouID IN (" + groupID + ")");
                        // CopyToDataTable throws on an empty array, so an empty clone is used when
                        // nothing matches. It keeps the column layout for ToTable.
                        if (rRow.Length != 0)
                            dt = rRow.CopyToDataTable();
                        else
                            dt = dtMembers.Clone();
                        dvmembers = dt.DefaultView;
                        // ToTable with distinct set collapses repeated GrouID and ShorName pairs,
                        // so several members of one group give a single row.
                        dt = dvmembers.ToTable(true, "GrouID", "ShorName");
                    }
                    else
                    {
                        DataRow[] rRow = dtMembers.Select(" MembID IN (" + membID + ")");
                        if (rRow.Length != 0)
                            dt = rRow.CopyToDataTable();
                        else
                            dt = dtMembers.Clone();
                        dvmembers = dt.DefaultView;
                        dt = dvmembers.ToTable(true, "GrouID", "ShorName");
                    }
                    dt.TableName = "MembersData";
                    dsRes.Tables.Add(dt);

                    // Every member of the group, whatever the scope, goes into a one-column
                    // LookUpID table whose view becomes TempMembers.
                    foreach (DataRow r in dtMembers.Rows)
                    {
                        dr = dtTemp.NewRow();
                        dr["LookUpID"] = Convert.ToInt32(r["MembID"]);
                        dtTemp.Rows.Add(dr);
                    }
                    dvTempMembers = dtTemp.DefaultView;
                    // The event-list calls below receive this same parameters object. Value is
                    // assigned rather than a parameter added, so TempMembers must already exist in
                    // processParameters or Item's null result throws here.
                    processParameters.Item("TempMembers").Value = dvTempMembers;

                    DataRow dr1 = dtResPortfolioData.NewRow(); ;

                    // In per-member stock rows, column 0 is the amount and column 1 the member ID.
                    // Only positive amounts are kept.
                    dtPortFolioSummaryData = (IsCustomerDesk == 1) ? GetStockMarketValueTotal(dbName, groupID, membID, memCount, IsCustomerDesk) : GetStockMarketValueTotal(dbName, groupID, membID, memCount, 0);

                    if (dtPortFolioSummaryData.Rows.Count > 0)
                    {
                        foreach (DataRow r in dtPortFolioSummaryData.Rows)
                        {
                            if (!string.IsNullOrEmpty(r[0].ToString()))
                            {
                                if (Convert.ToDouble(r[0]) > 0)
                                {
                                    dr1 = dtResPortfolioData.NewRow();
                                    dr1["AssetClassID"] = AssetClassID.Stock;
                                    dr1["GroupID"] = groupID;
                                    dr1["MembID"] = Convert.ToInt32(r[1]);
                                    dr1["Amount"] = Convert.ToDouble(r[0]);
                                    dtResPortfolioData.Rows.Add(dr1);
                                }
                            }
                        }
                    }
                    // Rows are cleared between classes so the reused variable never carries stale
                    // rows. FD and RD results are not cleared, but the next query replaces each
                    // before it is read again.
                    dtPortFolioSummaryData.Rows.Clear();
                    dr1 = null;
                    // MF, PMS, ULIP, FD, RD and life insurance keep any non-empty amount, zero or
                    // negative included. Only stock and PPF filter each row for a positive value.
                    dtPortFolioSummaryData = (IsCustomerDesk == 1) ? GetMutualFundPortfolio(dbName, groupID, membID, memCount, IsCustomerDesk) : GetMutualFundPortfolio(dbName, groupID, membID, memCount, 0);
                    if (dtPortFolioSummaryData.Rows.Count > 0)
                    {
                        foreach (DataRow r in dtPortFolioSummaryData.Rows)
                        {
                            if (!string.IsNullOrEmpty(r[0].ToString()))
                            {
                                dr1 = dtResPortfolioData.NewRow();
                                dr1["AssetClassID"] = AssetClassID.MutualFund;
                                dr1["GroupID"] = groupID;
                                dr1["MembID"] = Convert.ToInt32(r[1]);
                                dr1["Amount"] = Convert.ToDouble(r[0]);
                                dtResPortfolioData.Rows.Add(dr1);
                            }
                        }
                    }
                    dtPortFolioSummaryData.Rows.Clear();
                    dr1 = null;
                    // PMS receives the same member and group IDs as in the summary, and its rows
                    // carry the amount, then the member ID. Here a null result is tolerated; the
                    // other getters' results are used without a null check.
                    dtPortFolioSummaryData = (IsCustomerDesk == 1) ? GetPMSTotal(dbName, membID, groupID, IsCustomerDesk) : GetPMSTotal(dbName, membID, groupID, 0);
                    if (dtPortFolioSummaryData != null)
                    {

                        if (dtPortFolioSummaryData.Rows.Count > 0)
                        {
                            foreach (DataRow r in dtPortFolioSummaryData.Rows)
                            {
                                if (!string.IsNullOrEmpty(r[0].ToString()))
                                {
                                    dr1 = dtResPortfolioData.NewRow();
                                    dr1["AssetClassID"] = AssetClassID.PMS;
                                    dr1["GroupID"] = groupID;
                                    dr1["MembID"] = Convert.ToInt32(r[1]);
                                    dr1["Amount"] = Convert.ToDouble(r[0]);
                                    dtResPortfolioData.Rows.Add(dr1);
                                }
                            }
                        }
                        dtPortFolioSummaryData.Rows.Clear();
                        dr1 = null;
                    }


                    dtPortFolioSummaryData = (IsCustomerDesk == 1) ? GetUlipFundTotal(dbName, groupID, membID, memCount, IsCustomerDesk) : GetUlipFundTotal(dbName, groupID, membID, memCount, 0);
                    if (dtPortFolioSummaryData.Rows.Count > 0)
                    {
                        foreach (DataRow r in dtPortFolioSummaryData.Rows)
                        {
                            if (!string.IsNullOrEmpty(r[0].ToString()))
                            {
                                dr1 = dtResPortfolioData.NewRow();
                                dr1["AssetClassID"] = AssetClassID.ULIPPolicies;
                                dr1["GroupID"] = groupID;
                                dr1["MembID"] = Convert.ToInt32(r[1]);
                                dr1["Amount"] = Convert.ToDouble(r[0]);
                                // ULIP rows also carry TotalPremPaid, which the member pivot shows
                                // in place of the fund value.
                                dr1["TotalPremPaid"] = Convert.ToDouble(r["TotalPremPaid"]);
                                dtResPortfolioData.Rows.Add(dr1);
                            }
                        }
                    }
                    dtPortFolioSummaryData.Rows.Clear();
                    dr1 = null;
                    // FD and bonds rows use the same amount-then-member layout; the investment
                    // type is fixed to FixedDepositAndBonds.
                    dtPortFolioSummaryData = (IsCustomerDesk == 1) ? GetInvestmentTypeWiseTotal(dbName, groupID, membID, InvestmentType.FixedDepositAndBonds, memCount, IsCustomerDesk) : GetInvestmentTypeWiseTotal(dbName, groupID, membID, InvestmentType.FixedDepositAndBonds, memCount, 0);
                    if (dtPortFolioSummaryData.Rows.Count > 0)
                    {
                        foreach (DataRow r in dtPortFolioSummaryData.Rows)
                        {
                            if (!string.IsNullOrEmpty(r[0].ToString()))
                            {
                                dr1 = dtResPortfolioData.NewRow();
                                dr1["AssetClassID"] = AssetClassID.FDANDBonds;
                                dr1["GroupID"] = groupID;
                                dr1["MembID"] = Convert.ToInt32(r[1]);
                                dr1["Amount"] = Convert.ToDouble(r[0]);
                                dtResPortfolioData.Rows.Add(dr1);
                            }
                        }
                    }
                    dr1 = null;
                    // With groupBy 1, GetRDTotal returns one row per member, with Total in column
                    // 0 and MembID in column 1, matching these positional reads.
                    dtPortFolioSummaryData = (IsCustomerDesk == 1) ? GetRDTotal(dbName, groupID, membID, memCount, IsCustomerDesk) : GetRDTotal(dbName, groupID, membID, memCount, 0);
                    if (dtPortFolioSummaryData.Rows.Count > 0)
                    {
                        foreach (DataRow r in dtPortFolioSummaryData.Rows)
                        {
                            if (!string.IsNullOrEmpty(r[0].ToString()))
                            {
                                dr1 = dtResPortfolioData.NewRow();
                                dr1["AssetClassID"] = AssetClassID.RecurringDeposit;
                                dr1["GroupID"] = groupID;
                                dr1["MembID"] = Convert.ToInt32(r[1]);
                                dr1["Amount"] = Convert.ToDouble(r[0]);
                                dtResPortfolioData.Rows.Add(dr1);
                            }
                        }
                    }
                    dr1 = null;
                    dtPortFolioSummaryData = (IsCustomerDesk == 1) ? GetPPFTotal(dbName, groupID, membID, memCount, IsCustomerDesk) : GetPPFTotal(dbName, groupID, membID, memCount, 0);
                    if (dtPortFolioSummaryData.Rows.Count > 0)
                    {
                        foreach (DataRow r in dtPortFolioSummaryData.Rows)
                        {
                            if (!string.IsNullOrEmpty(r[0].ToString()))
                            {
                                if (Convert.ToDouble(r[0]) > 0)
                                {
                                    dr1 = dtResPortfolioData.NewRow();
                                    dr1["AssetClassID"] = AssetClassID.PPF;
                                    dr1["GroupID"] = groupID;
                                    dr1["MembID"] = Convert.ToInt32(r[1]);
                                    dr1["Amount"] = Convert.ToDouble(r[0]);
                                    dtResPortfolioData.Rows.Add(dr1);
                                }
                            }
                        }
                    }
                    dtPortFolioSummaryData.Rows.Clear();
                    dr1 = null;
                    // Life insurance rows reverse the layout: column 0 is the member ID and column
                    // 1 the premium paid, which becomes 0 when DBNull or empty.
                    dtPortFolioSummaryData = (IsCustomerDesk == 1) ? GetLifeInsuranceTotalPremiumPaid(dbName, groupID, membID, memCount, IsCustomerDesk) : GetLifeInsuranceTotalPremiumPaid(dbName, groupID, membID, memCount, 0);
                    if (dtPortFolioSummaryData.Rows.Count > 0)
                    {
                        foreach (DataRow r in dtPortFolioSummaryData.Rows)
                        {
                            if (!string.IsNullOrEmpty(r[0].ToString()))
                            {
                                dr1 = dtResPortfolioData.NewRow();
                                dr1["AssetClassID"] = AssetClassID.LifeInsurance;
                                dr1["GroupID"] = groupID;
                                dr1["MembID"] = Convert.ToInt32(r[0]);
                                dr1["Amount"] = (r[1] == DBNull.Value || Convert.ToString(r[1]) == "") ? 0 : Convert.ToDouble(r[1]);
                                dtResPortfolioData.Rows.Add(dr1);
                            }
                        }
                    }
                    dr1 = null;
                    // The whole bullion block is skipped unless the first row's Total rounds to a
                    // positive integer; after that every non-empty row is kept.
                    dtPortFolioSummaryData = (IsCustomerDesk == 1) ? GetBullionTotal(dbName, groupID, membID, memCount, IsCustomerDesk) : GetBullionTotal(dbName, groupID, membID, memCount, 0);
                    if (dtPortFolioSummaryData.Rows.Count > 0 && Convert.ToInt32(dtPortFolioSummaryData.Rows[0]["Total"]) > 0)
                    {
                        foreach (DataRow r in dtPortFolioSummaryData.Rows)
                        {
                            if (!string.IsNullOrEmpty(r[0].ToString()))
                            {
                                dr1 = dtResPortfolioData.NewRow();
                                dr1["AssetClassID"] = AssetClassID.Bullion;
                                dr1["GroupID"] = groupID;
                                dr1["MembID"] = Convert.ToInt32(r[1]);
                                dr1["Amount"] = Convert.ToDouble(r[0]);
                                dtResPortfolioData.Rows.Add(dr1);
                            }
                        }
                    }
                    dr1 = null;

                    // On the home page the long-format table stays out of the DataSet but still
                    // feeds the member pivot below.
                    if (processParameters.Item("IsForHomePage") == null)
                    {

                        dsRes.Tables.Add(dtResPortfolioData);
                    }

                    // The pivot walks all members of the group, not just the scoped ones. Members
                    // with no asset row are dropped inside it, so only members present in
                    // dtResPortfolioData appear.
                    dtMemberwisePortfolioData = GetMemberwisePortfolioData(dtMembers, dtResPortfolioData);

                    // MemberWisePortfolioSummary is added on both home and full pages.
                    dsRes.Tables.Add(dtMemberwisePortfolioData);

                    if (processParameters.Item("IsForHomePage") == null)
                    {
                        // GetPortfolioEventList runs before GetProjectedCashFlowEventList, which
                        // rewrites PeriodFrom and PeriodTo in the shared parameters, so the first
                        // call sees the caller's original period values. Tables are copied because
                        // a DataTable owned by one DataSet cannot be added to another. Two tables
                        // are read whenever any are returned.
                        dsTemp = GetPortfolioEventList(dbName, groupID, processParameters);
                        if (dsTemp.Tables.Count > 0)
                        {
                            dsRes.Tables.Add(dsTemp.Tables[0].Copy());
                            dsRes.Tables.Add(dsTemp.Tables[1].Copy());
                        }
                        // Only the first table of the projected cash-flow result is copied into
                        // the response.
                        dsTemp = GetProjectedCashFlowEventList(dbName, groupID, processParameters);
                        if (dsTemp.Tables.Count > 0)
                        {
                            dsRes.Tables.Add(dsTemp.Tables[0].Copy());
                        }
                        // CRM status is added last and only for full pages.
                        dsRes.Tables.Add(GetLifeInsuranceCRMStatus(dbName, groupID, membID));
                    }
                }
                else
                {
                    // With IsInsuranceCover equal to "1", only the cover table is returned. If
                    // IsGroupWise is absent here, both IDs stay 0, unlike the web path. Otherwise
                    // the summary is returned, built without icons because IsMobileApp is present.
                    if (processParameters.Item("IsInsuranceCover") != null && processParameters.Item("IsInsuranceCover").Value == "1")
                    {
                        dbName = Convert.ToString(processParameters.Item("DBName").Value);
                        if (processParameters.Item("IsGroupWise") != null)
                        {
                            if (Convert.ToInt32(processParameters.Item("IsGroupWise").Value) == 1)
                            {
                                membID = 0;
                                groupID = Convert.ToInt32(processParameters.Item("GroupID").Value);
                            }
                            else
                            {
                                membID = Convert.ToInt32(processParameters.Item("MembID").Value);
                                groupID = 0;
                            }

                        }
                        dsRes.Tables.Add(GetInsuranceCover(dbName, groupID, membID));
                    }
                    else
                    {
                        dsRes.Tables.Add(GetGroupwisePortfolioData(processParameters));
                    }
                    if (processParameters.Item("IsMobileApp") == null)
                    {
                        dsRes.Tables.Add(GetLifeInsuranceCRMStatus(dbName, groupID, membID));
                    }
                }

            }
            catch
            {
                throw;
            }
            // On success dsRes holds at least one table: the summary on the web path, and the
            // cover or the summary on the mobile path.
            return dsRes;
        }

      

        /// <summary>
        /// This function is used to get a member wise portfolio summary based on the members and the
        /// asset class wise portfolio data and binds it to a datatable.
        /// </summary>
        /// <param name="dtMemberData">This parameter is of type datatable and holds the members of the group.</param>
        /// <param name="dtPortfolioData">This parameter is of type datatable and holds the asset class wise portfolio data.</param>
        /// <returns>Returns a datatable.</returns>
        public DataTable GetMemberwisePortfolioData(DataTable dtMemberData, DataTable dtPortfolioData)
        {

            DataTable dtResPortfolioData = null;
            DataRow[] filterRow = null;
            DataRow drLocal = null;
            int IsMemRecord = 0;
            DataColumn dcolumn = null;
            try
            {
                // Wide layout with one row per member. Every amount column defaults to 0, so a
                // class with no data shows 0 rather than DBNull. MembID is typed as string here,
                // while the input tables hold it as int.
                dtResPortfolioData = new DataTable();
                dtResPortfolioData.Columns.Add("GroupID", typeof(int));
                dtResPortfolioData.Columns.Add("MemberName", typeof(string));
                dtResPortfolioData.Columns.Add("MembID", typeof(string));
                dtResPortfolioData.Columns.Add("MembInde", typeof(int));


                dcolumn = new DataColumn();
                dcolumn.DataType = typeof(System.Double);

                dcolumn.DefaultValue = 0;
                dcolumn.ColumnName = "Stock";
                dtResPortfolioData.Columns.Add(dcolumn);

                dcolumn = new DataColumn();
                dcolumn.DataType = typeof(System.Double);

                dcolumn.DefaultValue = 0;
                dcolumn.ColumnName = "MF";
                dtResPortfolioData.Columns.Add(dcolumn);

                dcolumn = new DataColumn();
                dcolumn.DataType = typeof(System.Double);

                dcolumn.DefaultValue = 0;
                dcolumn.ColumnName = "Ulip";
                dtResPortfolioData.Columns.Add(dcolumn);

                dcolumn = new DataColumn();
                dcolumn.DataType = typeof(System.Double);

                dcolumn.DefaultValue = 0;
                dcolumn.ColumnName = "LifeInsurance";
                dtResPortfolioData.Columns.Add(dcolumn);

                dcolumn = new DataColumn();
                dcolumn.DataType = typeof(System.Double);

                dcolumn.DefaultValue = 0;
                dcolumn.ColumnName = "FDBonds";
                dtResPortfolioData.Columns.Add(dcolumn);

                dcolumn = new DataColumn();
                dcolumn.DataType = typeof(System.Double);

                dcolumn.DefaultValue = 0;
                dcolumn.ColumnName = "RD";
                dtResPortfolioData.Columns.Add(dcolumn);

                dcolumn = new DataColumn();
                dcolumn.DataType = typeof(System.Double);

                dcolumn.DefaultValue = 0;
                dcolumn.ColumnName = "PPF";
                dtResPortfolioData.Columns.Add(dcolumn);

                dcolumn = new DataColumn();
                dcolumn.DataType = typeof(System.Double);

                dcolumn.DefaultValue = 0;
                dcolumn.ColumnName = "Bullion";
                dtResPortfolioData.Columns.Add(dcolumn);

                dcolumn = new DataColumn();
                dcolumn.DataType = typeof(System.Double);

                dcolumn.DefaultValue = 0;
                dcolumn.ColumnName = "OtherInvestment";
                dtResPortfolioData.Columns.Add(dcolumn);

                dcolumn = new DataColumn();
                dcolumn.DataType = typeof(System.Double);

                dcolumn.DefaultValue = 0;
                dcolumn.ColumnName = "PMS";
                dtResPortfolioData.Columns.Add(dcolumn);

                // Under this name the pivot appears in the DataSet built by
                // GetClientPortfolioData.
                dtResPortfolioData.TableName = "MemberWisePortfolioSummary";

                // For each member, each class is filtered by AssetClassID and MembID. If several
                // rows match, the last one's amount wins, because each assignment overwrites the
                // one before. For example, a member with Stock 5000 and MF 2000 yields one row
                // with Stock 5000, MF 2000 and 0 elsewhere.
                foreach (DataRow r in dtMemberData.Rows)
                {


                    // The identifying columns are rewritten inside every class block that matches,
                    // so they are set as long as at least one class matched the member.
                    filterRow = dtPortfolioData.Select("AssetClassID=" + Convert.ToInt32(AssetClassID.Stock).ToString() + " and MembID=" + Convert.ToInt32(r["MembID"]).ToString());
                    drLocal = dtResPortfolioData.NewRow();

                    if (filterRow != null && filterRow.Length != 0)
                    {
                        IsMemRecord = 1;
                        foreach (DataRow r1 in filterRow)
                        {
                            drLocal["GroupID"] = r1["GroupID"];
                            drLocal["MemberName"] = r["FullName"];
                            drLocal["MembID"] = r["MembID"];
                            drLocal["MembInde"] = r["MembInde"];
                            drLocal["Stock"] = r1["Amount"];
                        }
                    }
                    filterRow = dtPortfolioData.Select("AssetClassID=" + Convert.ToInt32(AssetClassID.MutualFund).ToString() + " and MembID=" + Convert.ToInt32(r["MembID"]).ToString());

                    if (filterRow != null && filterRow.Length != 0)
                    {
                        IsMemRecord = 1;
                        foreach (DataRow r1 in filterRow)
                        {
                            drLocal["GroupID"] = r1["GroupID"];
                            drLocal["MemberName"] = r["FullName"];
                            drLocal["MembID"] = r["MembID"];
                            drLocal["MF"] = r1["Amount"];
                            drLocal["MembInde"] = r["MembInde"];
                        }
                    }
                    filterRow = dtPortfolioData.Select("AssetClassID=" + Convert.ToInt32(AssetClassID.ULIPPolicies).ToString() + " and MembID=" + Convert.ToInt32(r["MembID"]).ToString());

                    if (filterRow != null && filterRow.Length != 0)
                    {
                        IsMemRecord = 1;
                        foreach (DataRow r1 in filterRow)
                        {
                            drLocal["GroupID"] = r1["GroupID"];
                            drLocal["MemberName"] = r["FullName"];
                            drLocal["MembID"] = r["MembID"];
                            // Ulip takes TotalPremPaid rather than Amount, so this column reports
                            // premiums paid, not fund value.
                            drLocal["Ulip"] = r1["TotalPremPaid"];
                            drLocal["MembInde"] = r["MembInde"];
                        }
                    }
                    filterRow = dtPortfolioData.Select("AssetClassID=" + Convert.ToInt32(AssetClassID.LifeInsurance).ToString() + " and MembID=" + Convert.ToInt32(r["MembID"]).ToString());

                    if (filterRow != null && filterRow.Length != 0)
                    {
                        IsMemRecord = 1;
                        foreach (DataRow r1 in filterRow)
                        {
                            drLocal["GroupID"] = r1["GroupID"];
                            drLocal["MemberName"] = r["FullName"];
                            drLocal["MembID"] = r["MembID"];
                            drLocal["LifeInsurance"] = r1["Amount"];
                            drLocal["MembInde"] = r["MembInde"];
                        }
                    }
                    filterRow = dtPortfolioData.Select("AssetClassID=" + Convert.ToInt32(AssetClassID.FDANDBonds).ToString() + " and MembID=" + Convert.ToInt32(r["MembID"]).ToString());

                    if (filterRow != null && filterRow.Length != 0)
                    {
                        IsMemRecord = 1;
                        foreach (DataRow r1 in filterRow)
                        {
                            drLocal["GroupID"] = r1["GroupID"];
                            drLocal["MemberName"] = r["FullName"];
                            drLocal["MembID"] = r["MembID"];
                            drLocal["FDBonds"] = r1["Amount"];
                            drLocal["MembInde"] = r["MembInde"];
                        }
                    }
                    filterRow = dtPortfolioData.Select("AssetClassID=" + Convert.ToInt32(AssetClassID.RecurringDeposit).ToString() + " and MembID=" + Convert.ToInt32(r["MembID"]).ToString());

                    if (filterRow != null && filterRow.Length != 0)
                    {
                        IsMemRecord = 1;
                        foreach (DataRow r1 in filterRow)
                        {
                            drLocal["GroupID"] = r1["GroupID"];
                            drLocal["MemberName"] = r["FullName"];
                            drLocal["MembID"] = r["MembID"];
                            drLocal["RD"] = r1["Amount"];
                            drLocal["MembInde"] = r["MembInde"];
                        }
                    }
                    filterRow = dtPortfolioData.Select("AssetClassID=" + Convert.ToInt32(AssetClassID.PPF).ToString() + " and MembID=" + Convert.ToInt32(r["MembID"]).ToString());

                    if (filterRow != null && filterRow.Length != 0)
                    {
                        IsMemRecord = 1;
                        foreach (DataRow r1 in filterRow)
                        {
                            drLocal["GroupID"] = r1["GroupID"];
                            drLocal["MemberName"] = r["FullName"];
                            drLocal["MembID"] = r["MembID"];
                            drLocal["PPF"] = r1["Amount"];
                            drLocal["MembInde"] = r["MembInde"];
                        }
                    }
                    filterRow = dtPortfolioData.Select("AssetClassID=" + Convert.ToInt32(AssetClassID.PMS).ToString() + " and MembID=" + Convert.ToInt32(r["MembID"]).ToString());

                    if (filterRow != null && filterRow.Length != 0)
                    {
                        IsMemRecord = 1;
                        foreach (DataRow r1 in filterRow)
                        {
                            drLocal["GroupID"] = r1["GroupID"];
                            drLocal["MemberName"] = r["FullName"];
                            drLocal["MembID"] = r["MembID"];
                            drLocal["PMS"] = r1["Amount"];
                            drLocal["MembInde"] = r["MembInde"];
                        }
                    }
                    filterRow = dtPortfolioData.Select("AssetClassID=" + Convert.ToInt32(AssetClassID.Bullion).ToString() + " and MembID=" + Convert.ToInt32(r["MembID"]).ToString());

                    if (filterRow != null && filterRow.Length != 0)
                    {
                        IsMemRecord = 1;
                        foreach (DataRow r1 in filterRow)
                        {
                            drLocal["GroupID"] = r1["GroupID"];
                            drLocal["MemberName"] = r["FullName"];
                            drLocal["MembID"] = r["MembID"];
                            drLocal["Bullion"] = r1["Amount"];
                            drLocal["MembInde"] = r["MembInde"];
                        }
                    }
                    // A member with no row in any class is omitted. The flag is reset so the next
                    // member starts unmarked.
                    if (IsMemRecord == 1)
                    {
                        dtResPortfolioData.Rows.Add(drLocal);
                    }
                    IsMemRecord = 0;
                }
                return dtResPortfolioData;
            }
            catch
            {
                throw;
            }

        }

       
        /// <summary>
        /// Wraps the database name in square brackets and doubles any closing bracket inside. A
        /// name already wrapped in one pair is first unwrapped, with doubled brackets undone, so it
        /// is not quoted twice. Sales becomes [Sales], [Sales] stays [Sales], a]b becomes [a]]b],
        /// and null or empty gives [].
        /// </summary>
        private static string QuoteDbName(string dbName)
        {
            string name = dbName ?? string.Empty;
            if (name.Length > 1 && name.StartsWith("[") && name.EndsWith("]"))
                name = name.Substring(1, name.Length - 2).Replace("]]", "]");
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Runs spLookUpMembDeta with the group ID and a fixed second argument of 1. The member
        /// list it returns feeds MembersData, TempMembers and the pivot.
        /// </summary>
        public DataTable GetMembersOfGroup(string dbName, int groupID)
        {
            try
            {
                DataTable dtMember = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spLookUpMembDeta " + groupID.ToString() + "," + (1).ToString());
                return dtMember;
            }
            catch (SqlException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Runs spStockTotalMarketValueGet with group ID, member ID and groupBy. Callers read
        /// column 0 as the amount, and column 1 as the as-on date in the summary or the member ID
        /// in the per-member path.
        /// </summary>
        public DataTable GetStockMarketValueTotal(string dbName, int groupID, int membID, int groupBy, int IsCustomerDesk = 0)
        {
            string sql = string.Empty;
            string strFromDate = string.Empty;
            string strToDate = string.Empty;
            try
            {
                DataTable dtMarketVal = new DataTable();
                if (IsCustomerDesk == 0)
                {
                    dtMarketVal = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spStockTotalMarketValueGet " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString());
                }
                else
                {
                    // The customer-desk form appends an empty string, 0 and the flag after the
                    // three integers.
                    dtMarketVal = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spStockTotalMarketValueGet " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString() + ",'',0," + IsCustomerDesk.ToString());
                }
                return dtMarketVal;
            }
            catch (SqlException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Same call shape as the stock getter, against spGetMutualFundPortfolioInfo, with the same
        /// positional layout read by callers.
        /// </summary>
        public DataTable GetMutualFundPortfolio(string dbName, int groupID, int membID, int groupBy, int IsCustomerDesk = 0)
        {
            try
            {
                DataTable dtMutlFundPortFolio = new DataTable();
                if (IsCustomerDesk == 0)
                {
                    dtMutlFundPortFolio = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spGetMutualFundPortfolioInfo " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString());
                }
                else
                {
                    dtMutlFundPortFolio = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spGetMutualFundPortfolioInfo " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString() + ",'',0," + IsCustomerDesk.ToString());
                }
                return dtMutlFundPortFolio;
            }
            catch (SqlException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs spGetLifeInsuPolicySum with the group and member IDs only.
        /// </summary>
        public DataTable GetLifeInsurancePortfolio(string dbName, int groupID, int membID, int groupBy)
        {
            try
            {
                DataTable dtLifeInsurencePolicyTotal = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spGetLifeInsuPolicySum " + groupID.ToString() + "," + membID.ToString());
                return dtLifeInsurencePolicyTotal;
            }
            catch (SqlException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Per-member callers read column 0 as member ID and column 1 as premium paid, while the
        /// summary reads the PremPaid column by name.
        /// </summary>
        public DataTable GetLifeInsuranceTotalPremiumPaid(string dbName, int groupID, int membID, int groupBy, int IsCustomerDesk = 0)
        {
            try
            {
                DataTable dtLifeInsurencePolicyTotal = new DataTable();
                if (IsCustomerDesk == 0)
                {
                    dtLifeInsurencePolicyTotal = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spGetLifeInsuPolicyTotalPremPaid " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString());
                }
                else
                {
                    dtLifeInsurencePolicyTotal = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spGetLifeInsuPolicyTotalPremPaid " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString() + ",'',0," + IsCustomerDesk.ToString());
                }
                return dtLifeInsurencePolicyTotal;
            }
            catch (SqlException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Runs spNLHealthTotalLifeCoverGet with group ID, member ID and groupBy, and has no
        /// customer-desk form.
        /// </summary>
        public DataTable GetHealthInsurancePortfolio(string dbName, int groupID, int membID, int groupBy)
        {
            try
            {
                DataTable dtHealthInsurencePolicyTotal = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spNLHealthTotalLifeCoverGet " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString());
                return dtHealthInsurencePolicyTotal;
            }
            catch (SqlException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// The investment type enum is sent as its integer value, between the member ID and
        /// groupBy. The summary then sums the Total column over the returned rows.
        /// </summary>
        public DataTable GetInvestmentTypeWiseTotal(string dbName, int groupID, int membID, InvestmentType investmentType, int groupBy, int IsCustomerDesk = 0)
        {
            try
            {
                DataTable dt = new DataTable();
                if (IsCustomerDesk == 0)
                {
                    dt = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spOtherInvestmentTypeWiseTotalGet " + groupID.ToString() + "," + membID.ToString() + "," + Convert.ToInt32(investmentType).ToString() + "," + groupBy.ToString());
                }
                else
                {
                    dt = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spOtherInvestmentTypeWiseTotalGet " + groupID.ToString() + "," + membID.ToString() + "," + Convert.ToInt32(investmentType).ToString() + "," + groupBy.ToString() + ",'',0," + IsCustomerDesk.ToString());
                }
                return dt;
            }
            catch (SqlException ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Computes recurring-deposit totals in memory. It asks FixedTermInvestmentReport for
        /// fixed-term transactions of one member or group, keeps rows whose ScheCode is 7, 12 or 17
        /// or whose InveScheType is R, and sums Amount Invested. The result columns are Total then
        /// MembID, matching the callers' positional and named reads.
        /// </summary>
        public DataTable GetRDTotal(string dbName, int groupID, int membID, int groupBy, int IsCustomerDesk = 0)
        {
            FixedTermInvestmentReport dcFixedTermInvestmentReport = null;
            ProcessParameters objParameters = null;
            DataTable dtFdTransdata = null;
            DataTable dtFdTransaction = null;
            DataView dvLookUp = null;
            DataTable dtTemp = null;
            DataRow dr = null;
            DataTable dtResTable = null;
            Double dAmount = 0;
            DataTable dt = null;
            DataView dv = null;
            DataRow[] filterRow = null;
            Double dAmountTemp = 0;

            try
            {
                dtResTable = new DataTable();
                dtResTable.Columns.Add("Total", typeof(double));
                dtResTable.Columns.Add("MembID", typeof(int));

                objParameters = new ProcessParameters();

                dtTemp = new DataTable();
                dvLookUp = new DataView();
                dtTemp.Columns.Add("LookUpID", typeof(int));
                dr = dtTemp.NewRow();
                // A member ID takes priority over a group ID: FilterType 1 filters by member, 2 by
                // group. When both IDs are 0, LookUpID stays null and no FilterType is added.
                if (membID != 0)
                {
                    dr["LookUpID"] = membID;
                    objParameters.Add(new ProcessParameter("FilterType", 1));
                }
                else if (groupID != 0)
                {
                    dr["LookUpID"] = groupID;
                    objParameters.Add(new ProcessParameter("FilterType", 2));

                }
                // IsCustomerDesk is always added, either as 1 or with a null value, so the
                // parameter exists in both cases.
                if (IsCustomerDesk == 1)
                {
                    objParameters.Add(new ProcessParameter("IsCustomerDesk", IsCustomerDesk));
                }
                else
                {
                    objParameters.Add(new ProcessParameter("IsCustomerDesk", null));
                }
                dtTemp.Rows.Add(dr);

                dvLookUp = dtTemp.DefaultView;
                // The one-row LookUpID view goes in as TempCustomers, the same shape as the
                // TempMembers view built in GetClientPortfolioData.
                objParameters.Add(new ProcessParameter("TempCustomers", dvLookUp)); // Table type
                dcFixedTermInvestmentReport = new FixedTermInvestmentReport(dataLibrary);

                // GetFixedTermTrans receives only the parameters built here, not the caller's
                // parameter set.
                dtFdTransaction = dcFixedTermInvestmentReport.GetFixedTermTrans(objParameters);
                if (dtFdTransaction != null)
                {
                    if (dtFdTransaction.Rows.Count > 0)
                    {
                        // A row qualifies if its ScheCode is one of the listed values or its
                        // InveScheType is R. With no match, dtFdTransdata stays null, since
                        // CopyToDataTable is only called on a non-empty array.
                        filterRow = dtFdTransaction.Select("ScheCode IN(7, 12, 17 ) OR [InveScheType]='R'");
                        if (filterRow != null && filterRow.Length != 0)
                        {
                            dtFdTransdata = filterRow.CopyToDataTable();

                        }

                    }
                }

                // Without qualifying rows the result table keeps its two columns and no rows, and
                // callers add nothing.
                if (dtFdTransdata != null && dtFdTransdata.Rows.Count > 0)
                {
                    dv = new DataView();

                    dv = dtFdTransdata.DefaultView;
                    // Distinct member IDs drive the per-member loop; each member's rows are then
                    // re-selected and summed.
                    dt = dv.ToTable(true, new string[] { "MembID" });
                    // groupBy 0 yields one row holding the grand total and a null MembID; any
                    // other value yields one row per distinct member. For example, member 3 with
                    // 1000 and 2500 invested and member 4 with 400 give rows (3500, 3) and (400,
                    // 4).
                    if (groupBy == 0)
                    {
                        dAmount = Convert.ToDouble(dtFdTransdata.Compute("Sum([Amount Invested])", ""));
                        dtResTable.Rows.Add(new object[] { dAmount });
                    }
                    else
                    {
                        foreach (DataRow r in dt.Rows)
                        {
                            filterRow = dtFdTransdata.Select("MembID=" + r["MembID"]?.ToString());
                            foreach (DataRow r1 in filterRow)
                            {
                                dAmountTemp += Convert.ToDouble(r1["Amount Invested"]);
                            }
                            dtResTable.Rows.Add(new object[] { dAmountTemp, Convert.ToInt32(r["MembID"]) });
                            // The running sum is reset per member; without this, each total would
                            // include every earlier member's amounts.
                            dAmountTemp = 0;
                        }
                    }
                }
                return dtResTable;
            }
            catch (SqlException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Same call shape as the stock getter, against spPPFTotalGet. Callers read the amount from
        /// column 0 or Total, and the date or member ID from column 1.
        /// </summary>
        public DataTable GetPPFTotal(string dbName, int groupID, int membID, int groupBy, int IsCustomerDesk = 0)
        {
            try
            {
                DataTable dtMarketVal = new DataTable();
                if (IsCustomerDesk == 0)
                {
                    dtMarketVal = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spPPFTotalGet " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString());
                }
                else
                {
                    dtMarketVal = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spPPFTotalGet " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString() + ",'',0," + IsCustomerDesk.ToString());
                }
                return dtMarketVal;
            }
            catch (SqlException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Same call shape, against spBullionTotalGet. The callers test the first row's Total by
        /// name before using any row.
        /// </summary>
        public DataTable GetBullionTotal(string dbName, int groupID, int membID, int groupBy, int IsCustomerDesk = 0)
        {
            try
            {
                DataTable dtMarketVal = new DataTable();
                if (IsCustomerDesk == 0)
                {
                    dtMarketVal = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spBullionTotalGet " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString());
                }
                else
                {
                    dtMarketVal = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spBullionTotalGet " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString() + ",'',0," + IsCustomerDesk.ToString());
                }
                return dtMarketVal;
            }
            catch (SqlException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Same call shape, against spUlipFundValueTotalGet. Per-member callers also read a
        /// TotalPremPaid column by name.
        /// </summary>
        public DataTable GetUlipFundTotal(string dbName, int groupID, int membID, int groupBy, int IsCustomerDesk = 0)
        {
            try
            {
                DataTable dtMarketVal = new DataTable();
                if (IsCustomerDesk == 0)
                {
                    dtMarketVal = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spUlipFundValueTotalGet " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString());
                }
                else
                {
                    dtMarketVal = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spUlipFundValueTotalGet " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString() + ",'',0," + IsCustomerDesk.ToString());
                }
                return dtMarketVal;
            }
            catch (SqlException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Runs spInsuranceCoverGet with group and member IDs; the table is then known as
        /// InsuranceData in the returned DataSet.
        /// </summary>
        public DataTable GetInsuranceCover(string dbName, int groupID, int membID)
        {
            try
            {
                DataTable dtInsuranceCover = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spInsuranceCoverGet " + groupID.ToString() + "," + membID.ToString());
                dtInsuranceCover.TableName = "InsuranceData";
                return dtInsuranceCover;
            }
            catch (SqlException ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Runs spOtherInsuranceGet; the table is then known as OtherInsuranceData in the returned
        /// DataSet.
        /// </summary>
        public DataTable GetOtherInsuranceData(string dbName, int groupID, int membID)
        {
            try
            {
                DataTable dtInsuranceCover = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spOtherInsuranceGet " + groupID.ToString() + "," + membID.ToString());
                dtInsuranceCover.TableName = "OtherInsuranceData";
                return dtInsuranceCover;

            }
            catch (SqlException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public DataSet GetPortfolioEventList(string dbName, int groupID, ProcessParameters processParameters)
        {
            PortfolioEventsData objPortfolioEventsData = null;
            try
            {
                objPortfolioEventsData = new PortfolioEventsData(dataLibrary);
                // Returns whatever DataSet PortfolioEventsData builds from the shared parameters,
                // which on the web path already carry TempMembers. GetClientPortfolioData copies
                // its first two tables when it has any.
                return objPortfolioEventsData.ProcessInvestmentAndPremiumDueData(dbName, processParameters);
            }
            catch
            {
                throw;
            }

        }
        public DataSet GetProjectedCashFlowEventList(string dbName, int groupID, ProcessParameters processParameters)
        {
            PortfolioEventsData objPortfolioEventsData = null;
            try
            {
                objPortfolioEventsData = new PortfolioEventsData(dataLibrary);
                // Rewrites the caller's PeriodFrom in place as a dd/MMM/yyyy string and replaces
                // PeriodTo with a fixed literal date in the same format. Both changes stay in the
                // shared parameters after the call, and PeriodFrom must hold a value
                // Convert.ToDateTime can parse.
                processParameters.Item("PeriodFrom").Value = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value).ToString("dd/MMM/yyyy");
                processParameters.Item("PeriodTo").Value = Convert.ToDateTime("06-Jun-2079").ToString("dd/MMM/yyyy");
                return objPortfolioEventsData.ProcessProjectedCashFlowData(dbName, processParameters);
            }
            catch
            {
                throw;
            }

        }
        /// <summary>
        /// Runs spRECRMLifeInsurencePortFolioData with group and member IDs and names the result
        /// OutputData in the returned DataSet.
        /// </summary>
        public DataTable GetLifeInsuranceCRMStatus(string dbName, int groupID, int membID)
        {
            try
            {
                DataTable dtLifeInsurenceCRM = dataLibrary.GetDataTable(QuoteDbName(dbName) + "." + DBSettings.DBObjectOwner + ".spRECRMLifeInsurencePortFolioData " + groupID.ToString() + "," + membID.ToString());
                dtLifeInsurenceCRM.TableName = "OutputData";
                return dtLifeInsurenceCRM;
            }
            catch (SqlException ex)
            {
                throw ex;
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
