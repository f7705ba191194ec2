/*
 * Assembles a consolidated portfolio DataSet for one group or one member by running a query per
 * asset class and reshaping the rows into report tables. ProcessData first copies a non-empty
 * TempCustomers view into a temp table on the library's connection. It then calls
 * GetClientPortfolioData, which builds the percentage-labelled SummaryData table through
 * GetGroupwisePortfolioData, fetches members and per-member asset totals, and pivots them through
 * GetMemberwisePortfolioData. Optional insurance, cash-flow and policy tables are added last. The
 * methods share the injected DataLib and the caller's ProcessParameters, which they both read and
 * write, and ErrorLogging traces each step when the DebugMode setting is true.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;
using Bralerio.App.DataAccess;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM.InvestorLogin
{
    /// <summary>
    /// Holds no state besides the data library passed to the constructor. Each query method and
    /// each helper report object it creates works through that library, and the inputs and outputs
    /// of a run travel in the ProcessParameters object it is given.
    /// </summary>
    class InvestorConsolidatedLoginReport
    {
        /// <summary>
        /// Assigned once in the constructor and read by the queries: GetConnection and GetDataTable
        /// are called on it, and FixedTermInvestmentReport and PortfolioEventsData are constructed
        /// with it. A null library is not rejected at construction, so the failure only surfaces at
        /// the first call that uses it.
        /// </summary>
        DataLib dataLibrary = null;
        /// <summary>
        /// PortfolioSummaryReport Constructor
        /// </summary>
        /// <param name="datalib">Data Library</param>
        public InvestorConsolidatedLoginReport(DataLib datalib)
        {
            try
            {
                dataLibrary = datalib;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Processing The PortfolioSummaryReport
        /// </summary>
        /// <param name="processParameters">ProcessParameter</param>
        /// <returns> returns </returns>
        internal DataSet ProcessData(ProcessParameters processParameters)
        {
            DataSet portfolioData = null;
            DataView tempCustomers = null;
            CommonLib commonMethod = null;
            IDbConnection cnSQL = null;
            string tableName = "";
            try
            {
                // The connection is taken from the library before the temp table work so that
                // CreateTempTable and DropTempTable both act on this same connection. The report
                // queries further on go through dataLibrary.GetDataTable rather than through this
                // variable.
                cnSQL = dataLibrary.GetConnection();
                commonMethod = new CommonLib(dataLibrary);
                // TempCustomers must exist in the parameters, because Item(...) is dereferenced
                // without a null check. Its value must be a DataView or null, since any other type
                // fails the cast with InvalidCastException. GetClientPortfolioData reads the same
                // entry again.
                tempCustomers = (DataView)processParameters.Item("TempCustomers").Value;

                // A view with at least one row is copied into a temp table keyed on its LookUpID
                // column. A null or empty view instead drops the TempCustomers temp table, so no
                // earlier copy remains on the connection for this run.
                if (tempCustomers != null && tempCustomers.Count != 0)
                    tableName = commonMethod.CreateTempTable(cnSQL, "TempCustomers", tempCustomers, "LookUpID");
                else
                    commonMethod.DropTempTable(cnSQL, "TempCustomers");

                // All report inputs come from processParameters, and the call writes back into
                // that object. It appends LookupType and sets TempMembers, and depending on flags
                // it also sets FilterBy and rewrites PeriodFrom and PeriodTo, so the caller sees
                // these values after ProcessData returns.
                portfolioData = GetClientPortfolioData(processParameters);

                return portfolioData;
            }
            catch (SqlException e)
            {
                throw e;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// ErrorLogging is used to maintain error in logfile
        /// </summary>
        /// <param name="logMessage">The message to write to the log file</param>
        public void ErrorLogging(string logMessage)
        {
            // The log file name carries the current month, day and two-digit year, so each
            // calendar day gets its own file. The file sits under an ErrorLog folder beneath the
            // application's base directory rather than the working directory.
            string errorLog = "ErrorLog\\ErrorCWP-" + DateTime.Now.ToString("MMddyy") + ".log";
            errorLog = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, errorLog);
            // GetFullPath normalises the combined path so that GetDirectoryName returns the
            // absolute ErrorLog folder that is checked and created below.
            errorLog = System.IO.Path.GetFullPath(errorLog);
            string logDirPath = System.IO.Path.GetDirectoryName(errorLog);
            // The DebugMode app setting gates all logging and must be present. A missing key
            // yields null and ToString throws NullReferenceException, and a value that is not True
            // or False (in any letter case) makes Convert.ToBoolean throw FormatException. Because
            // GetClientPortfolioData logs as its first step, and logs again in its catch, such a
            // configuration stops the report before any query runs.
            string debugModeSucess = ConfigurationManager.AppSettings["DebugMode"].ToString();
            if (Convert.ToBoolean(debugModeSucess))
            {
                // The folder is created on demand the first time a message is written while
                // DebugMode is true. CreateDirectory also creates any missing parent folders.
                if (!System.IO.Directory.Exists(logDirPath))
                    System.IO.Directory.CreateDirectory(logDirPath);

                // FileMode.Append creates the file when it does not exist and places writes at its
                // end. FileShare.ReadWrite lets other handles read or write the same file while
                // this one is open, so two runs can log to the same day's file.
                using (System.IO.FileStream fs = new System.IO.FileStream(errorLog, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite))
                {
                    using (System.IO.StreamWriter writer = new System.IO.StreamWriter(fs))
                    {
                        // Each entry is the timestamp followed directly by the message, since no
                        // separator is added here, and then a dashed line. For example, a message
                        // that begins with a space reads as 'MM/dd/yyyy HH:mm:ss Called
                        // GetPPFTotal Count : 3'.
                        writer.WriteLine(System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + logMessage);
                        writer.WriteLine("---------------------");
                        writer.Flush();
                    }
                }

            }
        }

        /// <summary>
        /// GetClientPortfolioData get all client portfolio data as per given filtering criteria data
        /// </summary>
        /// <param name="processParameters">Process parameters</param>
        /// <returns>Returns all group member related data based on which client are navigating through portfolio sumamry report</returns>
        public DataSet GetClientPortfolioData(ProcessParameters processParameters)
        {
            // Tables are added to the result in this order, each only when its condition holds:
            // SummaryData (always, index 0), InsuranceData, OtherInsuranceData, MembersData
            // (always), the unnamed per-member summary (not for the home page),
            // MemberWisePortfolioSummary (always), two event tables, one projected cash-flow table
            // and OutputData. The optional tables shift later positions, so a reader by index must
            // know which flags were set. For example, with only IsOtherInsurance true and no
            // home-page flag, MembersData sits at index 2.
            DataTable summaryData = null;
            DataTable portFolioWiseData = null;
            String dbName = string.Empty;
            int groupID = 0;
            // Stays 1 for the whole method and is passed in the groupBy position of the asset
            // queries and of GetRDTotal, whereas GetGroupwisePortfolioData passes 0 there. The
            // results in this method are therefore read per member, mostly with column 1 as the
            // member id.
            int lookupType = 1;
            int membID = 0;
            int IsGroupwise = 0;
            DataSet completeReportdata = null;
            DataTable dtMembersOfGroup = null;
            DataTable portfolioData = null;
            DataSet ds = null;
            DataRow row = null;
            DataView memberIDs = null;
            DataView tempCustomers = null;
            DataTable GrpDetail;
            string groupIDList = "0";
            string memberIDList = "0";
            DataColumn column = null;
            int IsCustomerDesk;
            try
            {
                ErrorLogging("InvestorLoginConsolidatedReport GetClientPortfolioData Started: ");
                // This column object is attached to summaryData further down. A DataColumn can
                // belong to only one table, so the same instance cannot also be added elsewhere.
                column = new DataColumn();
                memberIDs = new DataView();
                portfolioData = new DataTable();
                portfolioData.Columns.Add("LookUpID", typeof(int));
                tempCustomers = (DataView)processParameters.Item("TempCustomers").Value;
                ds = new DataSet();

                portFolioWiseData = new DataTable();

                completeReportdata = new DataSet();
                dtMembersOfGroup = new DataTable();

                // The group-wise summary is built first and becomes table 0, and its GroupID and
                // MembID values feed the id lists below. The call also appends a LookupType entry
                // to processParameters. It requires DBName, IconTable, TempCustomers and whichever
                // GroupID or MembID entries its mode reads.
                completeReportdata.Tables.Add(GetGroupwisePortfolioData(processParameters));

                GrpDetail = completeReportdata.Tables[0];

                // A missing IsCustomerDesk entry counts as 0, and the value is expected to be 0 or
                // 1. The member lookup and the stock query test for 1 and pass 0 otherwise, while
                // the other queries test for 0 and forward the value. A value such as 2 is
                // therefore forwarded to most queries but replaced by 0 for those two.
                if (processParameters.Item("IsCustomerDesk") != null)
                {
                    IsCustomerDesk = Convert.ToInt32(processParameters.Item("IsCustomerDesk").Value);
                }
                else
                {
                    IsCustomerDesk = 0;
                }
                
                ErrorLogging(" GetClientPortfolioData portFolioSummaryData Count: " + Convert.ToString(GrpDetail.Rows.Count));

                // IsGroupwise is the inverse of the IsGroupWise parameter, and it is what the
                // queries receive as lookupType. IsGroupWise=1 with GroupID=42 gives IsGroupwise
                // 0, groupID 42 and membID 0. IsGroupWise=0 with MembID=7 gives IsGroupwise 1,
                // groupID 0 and membID 7. Without the entry all three stay 0, which is group mode
                // with both ids 0.
                if (processParameters.Item("IsGroupWise") != null)
                {
                    if (Convert.ToInt32(processParameters.Item("IsGroupWise").Value) == 1)
                    {
                        IsGroupwise = 0;
                        membID = 0;
                        groupID = Convert.ToInt32(processParameters.Item("GroupID").Value);

                    }
                    else
                    {
                        IsGroupwise = 1;
                        membID = Convert.ToInt32(processParameters.Item("MembID").Value);
                        groupID = 0;
                    }
                }



                DataTable DataTableGrp;
                DataRow dtrw;

                // The lists are comma-joined values from table 0's rows, with the leading comma
                // trimmed. Rows (GroupID 10, MembID 101) and (10, 102) give groupIDList "10,10"
                // and memberIDList "101,102". Duplicates are kept, which an IN filter tolerates,
                // and both lists are filled whatever the mode.
                if (GrpDetail.Rows.Count > 0)
                {
                    groupIDList = "";
                    memberIDList = "";
                    for (int d = 0; d < GrpDetail.Rows.Count; d++)
                    {
                        groupIDList = groupIDList + "," + Convert.ToString(GrpDetail.Rows[d]["GroupID"]);
                        memberIDList = memberIDList + "," + Convert.ToString(GrpDetail.Rows[d]["MembID"]);

                    }
                    groupIDList = groupIDList.Trim(new char[] { ',' });
                    memberIDList = memberIDList.Trim(new char[] { ',' });
                }
                else
                {
                    groupIDList = "";
                    memberIDList = "";
                    // With no summary rows, the ids come from TempCustomers instead. Group mode
                    // fills only groupIDList and member mode fills only memberIDList. ToTable() is
                    // rebuilt on every access.
                    for (int d = 0; d < tempCustomers.ToTable().Rows.Count; d++)
                    {
                        if (IsGroupwise == 0)
                            groupIDList = groupIDList + "," + Convert.ToString(tempCustomers.ToTable().Rows[d]["LookUpID"]);
                        else
                            memberIDList = memberIDList + "," + Convert.ToString(tempCustomers.ToTable().Rows[d]["LookUpID"]);

                    }
                    groupIDList = groupIDList.Trim(new char[] { ',' });
                    memberIDList = memberIDList.Trim(new char[] { ',' });

                }

                // DBName is placed in front of every procedure name as dbName.owner.procedure.
                // Convert.ToString turns a null Value into an empty string rather than throwing,
                // while a missing entry throws on Item(...).Value.
                dbName = Convert.ToString(processParameters.Item("DBName").Value);

                #region Insurance

                // Insurance cover is fetched only when IsForHomePage is absent (its value is never
                // examined) and IsInsuranceCover is true. On this path IsGroupWise must be
                // present, because its raw value is read without a null check and passed as
                // groupBy. IsGroupwise goes in the lookupType position, as in the other queries.
                if (processParameters.Item("IsForHomePage") == null)
                {
                    if (processParameters.Item("IsInsuranceCover") != null && Convert.ToBoolean(processParameters.Item("IsInsuranceCover").Value))
                    {
                        if (IsCustomerDesk == 0)
                        {
                            completeReportdata.Tables.Add(GetInsuranceCover(dbName, groupID, membID, Convert.ToInt32(processParameters.Item("IsGroupWise").Value), "Reports", IsGroupwise, 0));
                        }
                        else
                        {
                            completeReportdata.Tables.Add(GetInsuranceCover(dbName, groupID, membID, Convert.ToInt32(processParameters.Item("IsGroupWise").Value), "Reports", IsGroupwise, IsCustomerDesk));
                        }
                    }
                }
                // The count logged here, and after other insurance, is the number of tables in the
                // DataSet rather than rows: 1 when no insurance table was added, 2 after one.
                ErrorLogging(" Called GetInsuranceCover Count : " + Convert.ToString(completeReportdata.Tables.Count));
                #endregion
                #region otherInsurance
                // Other insurance is not gated on IsForHomePage, so with IsOtherInsurance true its
                // table is added even to a home-page result. Its query takes no groupBy argument.
                if (processParameters.Item("IsOtherInsurance") != null && Convert.ToBoolean(processParameters.Item("IsOtherInsurance").Value))
                {
                    if (IsCustomerDesk == 0)
                    {
                        completeReportdata.Tables.Add(GetOtherInsuranceData(dbName, groupID, membID, "Reports", IsGroupwise, 0));
                    }
                    else
                    {
                        completeReportdata.Tables.Add(GetOtherInsuranceData(dbName, groupID, membID, "Reports", IsGroupwise, IsCustomerDesk));
                    }
                }
                ErrorLogging(" Called GetOtherInsuranceData Count : " + Convert.ToString(completeReportdata.Tables.Count));
                #endregion
                #region Investment
                // summaryData collects one row per member and asset class from the per-member
                // queries below, each query appending in turn. GetMemberwisePortfolioData later
                // looks up these rows by AssetClassID and MembID. TotalPremPaid defaults to 0 and
                // is filled only for ULIP rows.
                summaryData = new DataTable();
                summaryData.Columns.Add("MembID", typeof(int));
                summaryData.Columns.Add("GroupID", typeof(int));
                summaryData.Columns.Add("AssetClassID", typeof(int));
                summaryData.Columns.Add("Amount", typeof(double));
                column.DataType = typeof(double);
                column.ColumnName = "TotalPremPaid";
                column.DefaultValue = 0;
                summaryData.Columns.Add(column);
                // With an empty TableName, DataSet.Tables.Add assigns a generated name when the
                // table is added, so the name this table ends up with depends on the DataSet it
                // joins.
                summaryData.TableName = "";
                // GroupID is read straight from the parameters rather than from groupID, so the
                // entry must exist even in member mode, where groupID is 0. The result must
                // contain MembID, GrouID, IsHead, ShorName, FullName and MembInde, which the
                // filters below and GetMemberwisePortfolioData read.
                if (IsCustomerDesk == 1)
                {
                    dtMembersOfGroup = GetMembersOfGroup(dbName, Convert.ToInt32(processParameters.Item("GroupID").Value), "Reports", IsGroupwise, IsCustomerDesk);
                }
                else
                {
                    dtMembersOfGroup = GetMembersOfGroup(dbName, Convert.ToInt32(processParameters.Item("GroupID").Value), "Reports", IsGroupwise, 0);
                }


                
                DataView dvMemberIDs = new DataView();
                DataTable dtMemberIDs = new DataTable();
                DataRow[] dr = null;
                dvMemberIDs = dtMembersOfGroup.DefaultView;

                ErrorLogging(" Called GetMembersOfGroup Count : " + Convert.ToString(dtMembersOfGroup.Rows.Count));

                // In group mode the head rows of the listed groups are kept. An empty list skips
                // Select, because an empty IN () is not a valid filter expression. Clone then
                // supplies an empty table with the same columns, so the distinct projection still
                // finds GrouID and ShorName. The projection yields one row per distinct (GrouID,
                // ShorName) pair, so "10,10" selects group 10's head row once.
                if (IsGroupwise == 0)
                {
                    dr = groupIDList == "" ? new DataRow[0] : dtMembersOfGroup.Select("IsHead=1 AND GrouID IN (" + groupIDList + ")");
                    if (dr.Length != 0)
                        dtMemberIDs = dr.CopyToDataTable();
                    else
                        dtMemberIDs = dtMembersOfGroup.Clone();


                    dvMemberIDs = dtMemberIDs.DefaultView;
                    dtMemberIDs = dvMemberIDs.ToTable(true, "GrouID", "ShorName");
                }
                else
                {

                    // Member mode keeps the rows whose MembID is in the list and reduces them to
                    // the same distinct (GrouID, ShorName) pairs. Two members of group 10 sharing
                    // one ShorName therefore produce a single MembersData row.
                    dr = memberIDList == "" ? new DataRow[0] : dtMembersOfGroup.Select(" MembID IN (" + memberIDList + ")");
                    if (dr.Length != 0)
                        dtMemberIDs = dr.CopyToDataTable();
                    else
                        dtMemberIDs = dtMembersOfGroup.Clone();

                    dvMemberIDs = dtMemberIDs.DefaultView;
                    dtMemberIDs = dvMemberIDs.ToTable(true, "GrouID", "ShorName");
                }
                // MembersData is added in every mode, possibly with no rows, so it is always
                // present in the result.
                dtMemberIDs.TableName = "MembersData";
                completeReportdata.Tables.Add(dtMemberIDs);


                // Every member the lookup returned, not only those matched above, is copied into a
                // one-column LookUpID table whose view replaces the TempMembers parameter value.
                // The TempMembers entry must already exist, since Value is assigned without a null
                // check.
                foreach (DataRow rw in dtMembersOfGroup.Rows)
                {
                    row = portfolioData.NewRow();
                    row["LookUpID"] = Convert.ToInt32(rw["MembID"]);
                    portfolioData.Rows.Add(row);
                }
                memberIDs = portfolioData.DefaultView;
                processParameters.Item("TempMembers").Value = memberIDs;

                dtrw = summaryData.NewRow();

                if (IsCustomerDesk == 1)
                {
                    DataTableGrp = GetStockMarketValueTotal(dbName, groupID, membID, lookupType, "Reports", IsGroupwise, IsCustomerDesk);
                }
                else
                {
                    DataTableGrp = GetStockMarketValueTotal(dbName, groupID, membID, lookupType, "Reports", IsGroupwise, 0);
                }

                ErrorLogging(" Called GetStockMarketValueTotal Count : " + Convert.ToString(DataTableGrp.Rows.Count));

                // In this per-member result column 0 is the amount and column 1 the member id. A
                // DBNull amount prints as an empty string and is skipped, and only amounts above 0
                // are kept, so a member whose stock value is 0 or negative gets no Stock row.
                if (DataTableGrp.Rows.Count > 0)
                {
                    foreach (DataRow rw in DataTableGrp.Rows)
                    {
                        if (!String.IsNullOrEmpty(rw[0].ToString()))
                        {
                            if (Convert.ToDouble(rw[0]) > 0)
                            {
                                dtrw = summaryData.NewRow();
                                dtrw["AssetClassID"] = AssetClassID.Stock;
                                dtrw["GroupID"] = Convert.ToInt32(rw["GrouID"]);
                                dtrw["MembID"] = Convert.ToInt32(rw[1]);
                                dtrw["Amount"] = Convert.ToDouble(rw[0]);
                                summaryData.Rows.Add(dtrw);

                            }
                        }

                    }
                }

                // DataTableGrp is reused for each asset query in turn. Each block reads only the
                // table returned just before it, and the next assignment replaces the cleared
                // table.
                DataTableGrp.Rows.Clear();
                dtrw = null;

                if (IsCustomerDesk == 0)
                {
                    DataTableGrp = GetMutualFundPortfolio(dbName, groupID, membID, lookupType, "Reports", IsGroupwise, 0);
                }
                else
                {
                    DataTableGrp = GetMutualFundPortfolio(dbName, groupID, membID, lookupType, "Reports", IsGroupwise, IsCustomerDesk);
                }

                ErrorLogging(" Called GetMutualFundPortfolio Count : " + Convert.ToString(DataTableGrp.Rows.Count));

                // Mutual fund rows have no positive-amount check, unlike stocks, so a zero or
                // negative fund value is still recorded. Only an empty amount is skipped.
                if (DataTableGrp.Rows.Count > 0)
                {
                    foreach (DataRow rw in DataTableGrp.Rows)
                    {
                        if (!String.IsNullOrEmpty(rw[0].ToString()))
                        {
                            dtrw = summaryData.NewRow();
                            dtrw["AssetClassID"] = AssetClassID.MutualFund;
                            dtrw["GroupID"] = Convert.ToInt32(rw["GrouID"]);
                            dtrw["MembID"] = Convert.ToInt32(rw[1]);
                            dtrw["Amount"] = Convert.ToDouble(rw[0]);
                            summaryData.Rows.Add(dtrw);
                        }

                    }
                }

                DataTableGrp.Rows.Clear();
                dtrw = null;

                // GetPMSTotal takes the member id before the group id, and callFrom, lookupType
                // and groupBy in that order, unlike its neighbours. Here IsGroupwise fills
                // lookupType and lookupType (1) fills groupBy.
                if (IsCustomerDesk == 0)
                {
                    DataTableGrp = GetPMSTotal(dbName, membID, groupID, "Reports", IsGroupwise, lookupType, 0);
                }
                else
                {
                    DataTableGrp = GetPMSTotal(dbName, membID, groupID, "Reports", IsGroupwise, lookupType, IsCustomerDesk);
                }

                // PMS rows are kept under the same rule as stocks: the amount must be non-empty
                // and above 0.
                if (DataTableGrp != null)
                {
                    if (DataTableGrp.Rows.Count > 0)
                    {
                        foreach (DataRow rw in DataTableGrp.Rows)
                        {
                            if (!String.IsNullOrEmpty(rw[0].ToString()))
                            {
                                if (Convert.ToDouble(rw[0]) > 0)
                                {
                                    dtrw = summaryData.NewRow();
                                    dtrw["AssetClassID"] = AssetClassID.PMS;
                                    dtrw["GroupID"] = Convert.ToInt32(rw["GrouID"]);
                                    dtrw["MembID"] = Convert.ToInt32(rw[1]);
                                    dtrw["Amount"] = Convert.ToDouble(rw[0]);
                                    summaryData.Rows.Add(dtrw);
                                }
                            }

                        }
                    }
                    DataTableGrp.Rows.Clear();
                    dtrw = null;
                }
                ErrorLogging(" Called GetPMSTotal Count : " + Convert.ToString(DataTableGrp.Rows.Count));

                if (IsCustomerDesk == 0)
                {
                    DataTableGrp = GetUlipFundTotal(dbName, groupID, membID, lookupType, "Reports", IsGroupwise, 0);
                }
                else
                {
                    DataTableGrp = GetUlipFundTotal(dbName, groupID, membID, lookupType, "Reports", IsGroupwise, IsCustomerDesk);
                }

                ErrorLogging(" Called GetUlipFundTotal Count : " + Convert.ToString(DataTableGrp.Rows.Count));

                if (DataTableGrp.Rows.Count > 0)
                {
                    foreach (DataRow rw in DataTableGrp.Rows)
                    {
                        if (!String.IsNullOrEmpty(rw[0].ToString()))
                        {
                            dtrw = summaryData.NewRow();
                            dtrw["AssetClassID"] = AssetClassID.ULIPPolicies;
                            dtrw["GroupID"] = Convert.ToInt32(rw["GrouID"]);
                            dtrw["MembID"] = Convert.ToInt32(rw[1]);
                            dtrw["Amount"] = Convert.ToDouble(rw[0]);
                            dtrw["TotalPremPaid"] = Convert.ToDouble(rw["TotalPremPaid"]);
                            summaryData.Rows.Add(dtrw);
                        }

                    }
                }

                DataTableGrp.Rows.Clear();
                dtrw = null;

                if (IsCustomerDesk == 0)
                {
                    DataTableGrp = GetInvestmentTypeWiseTotal(dbName, groupID, membID, InvestmentType.FixedDepositAndBonds, lookupType, "Reports", IsGroupwise, 0);
                }
                else
                {
                    DataTableGrp = GetInvestmentTypeWiseTotal(dbName, groupID, membID, InvestmentType.FixedDepositAndBonds, lookupType, "Reports", IsGroupwise, IsCustomerDesk);
                }

                ErrorLogging(" Called GetInvestmentTypeWiseTotal Count : " + Convert.ToString(DataTableGrp.Rows.Count));

                // The FD and bond result is read with the member id taken by the column name
                // MembID rather than by position. There is no positive check, so zero totals are
                // recorded.
                if (DataTableGrp.Rows.Count > 0)
                {
                    foreach (DataRow rw in DataTableGrp.Rows)
                    {
                        if (!String.IsNullOrEmpty(rw[0].ToString()))
                        {
                            dtrw = summaryData.NewRow();
                            dtrw["AssetClassID"] = AssetClassID.FDANDBonds;
                            dtrw["GroupID"] = Convert.ToInt32(rw["GrouID"]);
                            dtrw["MembID"] = Convert.ToInt32(rw["MembID"]);
                            dtrw["Amount"] = Convert.ToDouble(rw[0]);
                            summaryData.Rows.Add(dtrw);
                        }

                    }
                }
                dtrw = null;
                // Recurring deposits are totalled in process from the TempCustomers view rather
                // than by one procedure call. Here groupBy is 1, so GetRDTotal takes its
                // per-member branch in both modes. It returns Total, MembID and GrouID in that
                // order, matching the column 0 and column 1 reads below.
                if (IsCustomerDesk == 0)
                {
                    DataTableGrp = GetRDTotal(dbName, tempCustomers, IsGroupwise, lookupType, 0);
                }
                else
                {
                    DataTableGrp = GetRDTotal(dbName, tempCustomers, IsGroupwise, lookupType, IsCustomerDesk);
                }


                ErrorLogging(" Called GetRDTotal Count : " + Convert.ToString(DataTableGrp.Rows.Count));

                if (DataTableGrp.Rows.Count > 0)
                {
                    foreach (DataRow rw in DataTableGrp.Rows)
                    {
                        if (!String.IsNullOrEmpty(rw[0].ToString()))
                        {
                            dtrw = summaryData.NewRow();
                            dtrw["AssetClassID"] = AssetClassID.RecurringDeposit;
                            dtrw["GroupID"] = Convert.ToInt32(rw["GrouID"]);
                            dtrw["MembID"] = Convert.ToInt32(rw[1]);
                            dtrw["Amount"] = Convert.ToDouble(rw[0]);
                            summaryData.Rows.Add(dtrw);
                        }

                    }
                }
                dtrw = null;
                if (IsCustomerDesk == 0)
                {
                    DataTableGrp = GetPPFTotal(dbName, groupID, membID, lookupType, "Reports", IsGroupwise, 0);
                }
                else
                {
                    DataTableGrp = GetPPFTotal(dbName, groupID, membID, lookupType, "Reports", IsGroupwise, IsCustomerDesk);
                }


                ErrorLogging(" Called GetPPFTotal Count : " + Convert.ToString(DataTableGrp.Rows.Count));

                // PPF keeps only non-empty amounts above 0, like stocks and PMS.
                if (DataTableGrp.Rows.Count > 0)
                {
                    foreach (DataRow rw in DataTableGrp.Rows)
                    {
                        if (!String.IsNullOrEmpty(rw[0].ToString()))
                        {
                            if (Convert.ToDouble(rw[0]) > 0)
                            {
                                dtrw = summaryData.NewRow();
                                dtrw["AssetClassID"] = AssetClassID.PPF;
                                dtrw["GroupID"] = Convert.ToInt32(rw["GrouID"]);
                                dtrw["MembID"] = Convert.ToInt32(rw[1]);
                                dtrw["Amount"] = Convert.ToDouble(rw[0]);
                                summaryData.Rows.Add(dtrw);
                            }
                        }
                    }
                }
                DataTableGrp.Rows.Clear();
                dtrw = null;
                if (IsCustomerDesk == 0)
                {
                    DataTableGrp = GetLifeInsuranceTotalPremiumPaid(dbName, groupID, membID, lookupType, "Reports", IsGroupwise, 0);
                }
                else
                {
                    DataTableGrp = GetLifeInsuranceTotalPremiumPaid(dbName, groupID, membID, lookupType, "Reports", IsGroupwise, IsCustomerDesk);
                }

                ErrorLogging(" Called GetLifeInsuranceTotalPremiumPaid Count : " + Convert.ToString(DataTableGrp.Rows.Count));

                // This result is laid out differently: column 0 is the member id and column 1 the
                // premium paid. A row is kept when the member id is present, and a null or empty
                // premium becomes 0, so (101, DBNull) gives MembID 101 with Amount 0.
                if (DataTableGrp.Rows.Count > 0)
                {
                    foreach (DataRow rw in DataTableGrp.Rows)
                    {
                        if (!String.IsNullOrEmpty(rw[0].ToString()))
                        {
                            dtrw = summaryData.NewRow();
                            dtrw["AssetClassID"] = AssetClassID.LifeInsurance;
                            dtrw["GroupID"] = Convert.ToInt32(rw["GrouID"]);
                            dtrw["MembID"] = Convert.ToInt32(rw[0]);
                            dtrw["Amount"] = rw[1] == DBNull.Value || Convert.ToString(rw[1]) == "" ? 0 : Convert.ToDouble(rw[1]);
                            summaryData.Rows.Add(dtrw);
                        }
                    }
                }

                dtrw = null;
                if (IsCustomerDesk == 0)
                {
                    DataTableGrp = GetBullionTotal(dbName, groupID, membID, lookupType, "Reports", IsGroupwise, 0);
                }
                else
                {
                    DataTableGrp = GetBullionTotal(dbName, groupID, membID, lookupType, "Reports", IsGroupwise, IsCustomerDesk);
                }

                ErrorLogging(" Called GetBullionTotal Count : " + Convert.ToString(DataTableGrp.Rows.Count));



                // Bullion rows keep any non-empty amount, including 0, as mutual fund rows do.
                if (DataTableGrp.Rows.Count > 0)
                {
                    foreach (DataRow rw in DataTableGrp.Rows)
                    {
                        if (!String.IsNullOrEmpty(rw[0].ToString()))
                        {
                            dtrw = summaryData.NewRow();
                            dtrw["AssetClassID"] = AssetClassID.Bullion;
                            dtrw["GroupID"] = Convert.ToInt32(rw["GrouID"]);
                            dtrw["MembID"] = Convert.ToInt32(rw[1]);
                            dtrw["Amount"] = Convert.ToDouble(rw[0]);
                            summaryData.Rows.Add(dtrw);
                        }
                    }
                }

                dtrw = null;

                // The per-member rows join the result only when IsForHomePage is absent, but they
                // are still passed to the member-wise pivot below in every case.
                if (processParameters.Item("IsForHomePage") == null)
                {
                    completeReportdata.Tables.Add(summaryData);
                }

                // The pivot checks every member from the lookup against summaryData. Only members
                // with at least one asset row appear in MemberWisePortfolioSummary.
                portFolioWiseData = GetMemberwisePortfolioData(dtMembersOfGroup, summaryData);
                completeReportdata.Tables.Add(portFolioWiseData);

                ErrorLogging(" Called GetMemberwisePortfolioData Count : " + Convert.ToString(portFolioWiseData.Rows.Count));




                // FilterBy is written back into the parameters: group mode (IsGroupwise 0) stores
                // GroupWise and member mode stores MemberWise. The FilterBy entry must already
                // exist.
                if (processParameters.Item("IsForHomePage") == null)
                {
                    if (IsGroupwise == 0)
                        processParameters.Item("FilterBy").Value = (Int32)ReportEntity.ConsolidatedPortfolioSummaryFilterBy.GroupWise;
                    else
                        processParameters.Item("FilterBy").Value = (Int32)ReportEntity.ConsolidatedPortfolioSummaryFilterBy.MemberWise;

                    // The event data is fetched when either IsInvestmentAndPrem or
                    // IsExpectedCashFlow is true. Its first two tables are copied because a
                    // DataTable can belong to only one DataSet, and adding ds's own tables here
                    // would throw. A non-empty result must therefore hold at least two tables.
                    if ((processParameters.Item("IsInvestmentAndPrem") != null && Convert.ToBoolean(processParameters.Item("IsInvestmentAndPrem").Value)) ||
                        (processParameters.Item("IsExpectedCashFlow") != null && Convert.ToBoolean(processParameters.Item("IsExpectedCashFlow").Value)))
                    {
                        ds = GetPortfolioEventList(dbName, groupID, processParameters);
                        if (ds.Tables.Count > 0)
                        {
                            completeReportdata.Tables.Add(ds.Tables[0].Copy());
                            completeReportdata.Tables.Add(ds.Tables[1].Copy());
                        }
                    }

                    // This block runs after the event list, and GetProjectedCashFlowEventList
                    // rewrites PeriodFrom and PeriodTo inside processParameters. The event list
                    // call therefore received the period values as the caller set them.
                    if (processParameters.Item("IsProjectedCashFlow") != null && Convert.ToBoolean(processParameters.Item("IsProjectedCashFlow").Value))
                    {
                        ds = GetProjectedCashFlowEventList(dbName, groupID, processParameters);
                        ErrorLogging(" Called GetProjectedCashFlowEventList Count : " + Convert.ToString(ds.Tables.Count));
                        if (ds.Tables.Count > 0)
                        {
                            ErrorLogging(" Called portFolioSummaryData Count : " + Convert.ToString(completeReportdata.Tables.Count));
                            completeReportdata.Tables.Add(ds.Tables[0].Copy());
                        }


                    }

                    // The life insurance status table, named OutputData, is added last. It uses
                    // IsGroupwise as its lookupType, like the other queries.
                    if ((processParameters.Item("IsLifeInsurance") != null) && (Convert.ToBoolean(processParameters.Item("IsLifeInsurance").Value)))
                    {
                        completeReportdata.Tables.Add(GetLifeInsuranceCRMStatus(dbName, groupID, membID, "Reports", IsGroupwise));
                    }
                }
                #endregion

            }
            catch (Exception err)
            {
                // The message and stack trace are logged before the bare throw, which rethrows err
                // with its original stack. If ErrorLogging itself throws here, that exception
                // propagates instead of err.
                ErrorLogging(" GetClientPortfolioData Exception: " + Convert.ToString(err.Message) + "Exception :" + err.StackTrace);
                throw;
            }
            return completeReportdata;
        }

        /// <summary>
        /// Gets the groupwise and memberwise portfolio summary data
        /// </summary>
        /// <param name="parameters">Process parameters</param>
        /// <returns>The asset class wise summary data</returns>
        public DataTable GetGroupwisePortfolioData(ProcessParameters parameters)
        {
            // Builds SummaryData, the table the report opens with. It holds one row per asset
            // result, each with a description, an as-on note, a Type label, the class icon and the
            // amount. A final pass appends each row's share of the grand total to Type. Unlike
            // GetClientPortfolioData, this method passes 0 as groupBy, and most results are read
            // with an as-on date in column 1.
            DataTable portfolioData = null;
            DataTable tempData = null;
            string dbName = string.Empty;
            int groupID = 0;
            int membID = 0;
            int spFlag = 0;
            int lookupType = 0;
            DataTable dtIconTable = null;
            DataRow[] drIcon = null;
            DataView memberIDs = null;

            int IsCustomerDesk;


            if (parameters.Item("IsCustomerDesk") != null)
            {
                IsCustomerDesk = Convert.ToInt32(parameters.Item("IsCustomerDesk").Value);
            }
            else
            {
                IsCustomerDesk = 0;
            }
            try
            {
                memberIDs = (DataView)parameters.Item("TempCustomers").Value;
                // Here lookupType equals GetClientPortfolioData's IsGroupwise. IsGroupWise=1 gives
                // 0, with groupID set and membID 0; any other value gives 1, with membID set.
                // Without the entry both GroupID and MembID are read and must exist, and
                // lookupType stays 0, whereas GetClientPortfolioData then uses 0 for both ids.
                if (parameters.Item("IsGroupWise") != null)
                {
                    if (Convert.ToInt32(parameters.Item("IsGroupWise").Value) == 1)
                    {
                        lookupType = 0;
                        groupID = Convert.ToInt32(parameters.Item("GroupID").Value);
                        membID = 0;
                    }
                    else
                    {
                        lookupType = 1;
                        groupID = 0;
                        membID = Convert.ToInt32(parameters.Item("MembID").Value);
                    }
                }
                else
                {
                    groupID = Convert.ToInt32(parameters.Item("GroupID").Value);
                    membID = Convert.ToInt32(parameters.Item("MembID").Value);
                }
                // Appends the mode computed above to the parameters under the name LookupType.
                parameters.Add(new ProcessParameter("LookupType", lookupType));

                dbName = Convert.ToString(parameters.Item("DBName").Value);

                // IconTable must be a DataTable with AssetID and ImageInByteArr columns. For each
                // class the first row matching the AssetID supplies the icon, and with no match
                // Icon stays DBNull.
                dtIconTable = (DataTable)parameters.Item("IconTable").Value;

                portfolioData = new DataTable();
                portfolioData.Columns.Add("GroupID", typeof(int));
                portfolioData.Columns.Add("MembID", typeof(int));
                portfolioData.Columns.Add("AssetClassID", typeof(int));
                portfolioData.Columns.Add("AssetClassDesc", typeof(string));
                portfolioData.Columns.Add("AsOn", typeof(string));
                portfolioData.Columns.Add("Amount", typeof(double));
                portfolioData.Columns.Add("Type", typeof(string));
                portfolioData.Columns.Add("Icon", typeof(byte[]));

                portfolioData.TableName = "SummaryData";

                DataRow rw = portfolioData.NewRow();

                if (IsCustomerDesk == 1)
                {
                    tempData = GetStockMarketValueTotal(dbName, groupID, membID, spFlag, "Reports", lookupType, IsCustomerDesk);
                }
                else
                {
                    tempData = GetStockMarketValueTotal(dbName, groupID, membID, spFlag, "Reports", lookupType, 0);
                }


                // Column 0 is the amount and column 1 the as-on date, formatted as dd-MMM-yyyy in
                // the current culture. A row whose amount is empty is not added. Unlike in
                // GetClientPortfolioData, zero or negative amounts are kept here.
                if (tempData.Rows.Count > 0)
                {
                    drIcon = dtIconTable.Select("AssetID=" + Convert.ToInt32(AssetClassID.Stock).ToString());
                    for (int i = 0; i < tempData.Rows.Count; i++)
                    {
                        rw = portfolioData.NewRow();
                        rw["AssetClassID"] = AssetClassID.Stock;
                        rw["AssetClassDesc"] = "Value of Stocks";                       
                        if (drIcon != null && drIcon.Length != 0)
                            rw["Icon"] = drIcon[0]["ImageInByteArr"];                        
                        if (!String.IsNullOrEmpty(tempData.Rows[i][1].ToString()))
                            rw["AsOn"] = "(as on " + Convert.ToDateTime(tempData.Rows[i][1]).ToString("dd-MMM-yyyy") + ")";
                        rw["Type"] = "Stocks";
                        rw["GroupID"] = Convert.ToInt32(tempData.Rows[i]["GrouID"]);
                        rw["MembID"] = Convert.ToInt32(tempData.Rows[i]["MembID"]);
                        if (!String.IsNullOrEmpty(tempData.Rows[i][0].ToString()))
                        {
                            rw["Amount"] = Convert.ToDouble(tempData.Rows[i][0]);
                            portfolioData.Rows.Add(rw);
                        }
                    }
                    tempData.Rows.Clear();
                }
                rw = null;
                if (IsCustomerDesk == 0)
                {
                    tempData = GetMutualFundPortfolio(dbName, groupID, membID, spFlag, "Reports", lookupType, 0);
                }
                else
                {
                    tempData = GetMutualFundPortfolio(dbName, groupID, membID, spFlag, "Reports", lookupType, IsCustomerDesk);
                }


                // Mutual funds follow the stock pattern: column 0 is the amount, column 1 an
                // optional date, and the Type label is MF.
                if (tempData.Rows.Count > 0)
                {
                    drIcon = dtIconTable.Select("AssetID=" + Convert.ToInt32(AssetClassID.MutualFund).ToString());
                    for (int i = 0; i < tempData.Rows.Count; i++)
                    {
                        rw = portfolioData.NewRow();
                        rw["AssetClassID"] = AssetClassID.MutualFund;
                        rw["AssetClassDesc"] = "Fund Value of Mutual Fund Portfolio";
                        if (drIcon != null && drIcon.Length != 0)
                            rw["Icon"] = drIcon[0]["ImageInByteArr"];
                        if (!String.IsNullOrEmpty(tempData.Rows[i][1].ToString()))
                            rw["AsOn"] = "(as on " + Convert.ToDateTime(tempData.Rows[i][1]).ToString("dd-MMM-yyyy") + ")";
                        rw["Type"] = "MF";
                        rw["GroupID"] = Convert.ToInt32(tempData.Rows[i]["GrouID"]);
                        rw["MembID"] = Convert.ToInt32(tempData.Rows[i]["MembID"]);
                        if (!String.IsNullOrEmpty(tempData.Rows[i][0].ToString()))
                        {
                            rw["Amount"] = Convert.ToDouble(tempData.Rows[i][0]);
                            portfolioData.Rows.Add(rw);
                        }

                    }
                    tempData.Rows.Clear();
                }
                rw = null;
                if (IsCustomerDesk == 0)
                {
                    tempData = GetPMSTotal(dbName, membID, groupID, "Reports", lookupType, spFlag, 0);
                }
                else
                {
                    tempData = GetPMSTotal(dbName, membID, groupID, "Reports", lookupType, spFlag, IsCustomerDesk);
                }


                // Whether any PMS row is added depends only on the first row's Amount, converted
                // with Convert.ToInt64, which rounds. An amount of 0.4 becomes 0 and drops every
                // PMS row, while 0.6 becomes 1 and keeps them all. A DBNull there throws
                // InvalidCastException. Each kept row also needs a non-null date in column 2,
                // which is converted without a check.
                if (tempData.Rows.Count > 0 && Convert.ToInt64(tempData.Rows[0]["Amount"]) > 0)
                {
                    for (int i = 0; i < tempData.Rows.Count; i++)
                    {
                        rw = portfolioData.NewRow();
                        rw["AssetClassID"] = AssetClassID.PMS;
                        rw["AssetClassDesc"] = "PMS";
                        rw["Type"] = "PMS";
                        rw["AsOn"] = "(as on " + Convert.ToDateTime(tempData.Rows[i][2]).ToString("dd-MMM-yyyy") + ")";
                        rw["GroupID"] = Convert.ToInt32(tempData.Rows[i]["GrouID"]);
                        rw["MembID"] = Convert.ToInt32(tempData.Rows[i]["MembID"]);
                        drIcon = dtIconTable.Select("AssetID=" + Convert.ToInt32(AssetClassID.PMS).ToString());
                        if (drIcon != null && drIcon.Length != 0)
                        {
                            rw["Icon"] = drIcon[0]["ImageInByteArr"];
                        }
                        if (!String.IsNullOrEmpty(tempData.Rows[i][0].ToString()))
                        {
                            rw["Amount"] = Convert.ToDouble(tempData.Rows[i][0]);
                            portfolioData.Rows.Add(rw);
                        }
                    }
                    tempData.Rows.Clear();
                }
                rw = null;
                if (IsCustomerDesk == 0)
                {
                    tempData = GetUlipFundTotal(dbName, groupID, membID, spFlag, "Reports", lookupType, 0);
                }
                else
                {
                    tempData = GetUlipFundTotal(dbName, groupID, membID, spFlag, "Reports", lookupType, IsCustomerDesk);
                }


                // ULIP follows the stock pattern, with column 0 as the amount and column 1 as an
                // optional date.
                if (tempData.Rows.Count > 0)
                {
                    drIcon = dtIconTable.Select("AssetID=" + Convert.ToInt32(AssetClassID.ULIPPolicies).ToString());
                    for (int i = 0; i < tempData.Rows.Count; i++)
                    {
                        rw = portfolioData.NewRow();
                        rw["AssetClassID"] = AssetClassID.ULIPPolicies;
                        rw["AssetClassDesc"] = "Fund Value of ULIP policies";
                        if (drIcon != null && drIcon.Length != 0)
                            rw["Icon"] = drIcon[0]["ImageInByteArr"];
                        if (!String.IsNullOrEmpty(tempData.Rows[i][1].ToString()))
                            rw["AsOn"] = "(as on " + Convert.ToDateTime(tempData.Rows[i][1]).ToString("dd-MMM-yyyy") + ")";
                        rw["Type"] = "ULIP";
                        rw["GroupID"] = Convert.ToInt32(tempData.Rows[i]["GrouID"]);
                        rw["MembID"] = Convert.ToInt32(tempData.Rows[i]["MembID"]);
                        if (!String.IsNullOrEmpty(tempData.Rows[i][0].ToString()))
                        {
                            rw["Amount"] = Convert.ToDouble(tempData.Rows[i][0]);
                            portfolioData.Rows.Add(rw);
                        }
                    }
                    tempData.Rows.Clear();
                }
                rw = null;
                if (IsCustomerDesk == 0)
                {
                    tempData = GetInvestmentTypeWiseTotal(dbName, groupID, membID, InvestmentType.FixedDepositAndBonds, spFlag, "Reports", lookupType, 0);
                }
                else
                {
                    tempData = GetInvestmentTypeWiseTotal(dbName, groupID, membID, InvestmentType.FixedDepositAndBonds, spFlag, "Reports", lookupType, IsCustomerDesk);
                }


                // FD and bond rows read the amount from the Total column and show a fixed
                // purchase-value note instead of a date.
                if (tempData.Rows.Count > 0)
                {
                    for (int i = 0; i < tempData.Rows.Count; i++)
                    {
                        rw = portfolioData.NewRow();
                        rw["AssetClassID"] = AssetClassID.FDANDBonds;
                        rw["AssetClassDesc"] = "Investments in FDs, Bonds etc";
                        rw["Type"] = "FDs,Bonds";
                        rw["GroupID"] = Convert.ToInt32(tempData.Rows[i]["GrouID"]);
                        rw["MembID"] = Convert.ToInt32(tempData.Rows[i]["MembID"]);
                        drIcon = dtIconTable.Select("AssetID=" + Convert.ToInt32(AssetClassID.FDANDBonds).ToString());
                        if (drIcon != null && drIcon.Length != 0)
                        {
                            rw["Icon"] = drIcon[0]["ImageInByteArr"];
                        }
                        rw["AsOn"] = "(Purchase Value)";
                        if (!String.IsNullOrEmpty(tempData.Rows[i]["Total"].ToString()))
                        {
                            rw["Amount"] = Convert.ToDouble(tempData.Rows[i]["Total"]);
                            portfolioData.Rows.Add(rw);
                        }
                    }
                    tempData.Rows.Clear();
                }
                rw = null;
                if (IsCustomerDesk == 0)
                {
                    tempData = GetRDTotal(dbName, memberIDs, lookupType, spFlag, 0);
                }
                else
                {
                    tempData = GetRDTotal(dbName, memberIDs, lookupType, spFlag, IsCustomerDesk);
                }


                // GetRDTotal receives lookupType, and 0 as groupBy. In group mode (lookupType 0)
                // it returns one row per GrouID with MembID 0, so deposits of 1000 and 2500 in
                // group 10 give (3500, 0, 10). In member mode it returns one row per member.
                if (tempData.Rows.Count > 0)
                {
                    drIcon = dtIconTable.Select("AssetID=" + Convert.ToInt32(AssetClassID.RecurringDeposit).ToString());
                    for (int i = 0; i < tempData.Rows.Count; i++)
                    {
                        rw = portfolioData.NewRow();
                        rw["AssetClassID"] = AssetClassID.RecurringDeposit;
                        rw["GroupID"] = Convert.ToInt32(tempData.Rows[i]["GrouID"]);
                        rw["MembID"] = Convert.ToInt32(tempData.Rows[i]["MembID"]);
                        rw["AssetClassDesc"] = "Savings in Recurring Deposits";
                        rw["Type"] = "RDs";
                        if (drIcon != null && drIcon.Length != 0)
                            rw["Icon"] = drIcon[0]["ImageInByteArr"];
                        rw["AsOn"] = "(Invested Amount)";
                        if (!String.IsNullOrEmpty(tempData.Rows[i]["Total"].ToString()))
                        {
                            rw["Amount"] = Convert.ToDouble(tempData.Rows[i]["Total"]);
                            portfolioData.Rows.Add(rw);
                        }
                    }
                    tempData.Rows.Clear();
                }
                rw = null;
                if (IsCustomerDesk == 0)
                {
                    tempData = GetPPFTotal(dbName, groupID, membID, spFlag, "Reports", lookupType, 0);
                }
                else
                {
                    tempData = GetPPFTotal(dbName, groupID, membID, spFlag, "Reports", lookupType, IsCustomerDesk);
                }


                if (tempData.Rows.Count > 0)
                {
                    drIcon = dtIconTable.Select("AssetID=" + Convert.ToInt32(AssetClassID.PPF).ToString());
                    for (int i = 0; i < tempData.Rows.Count; i++)
                    {
                        rw = portfolioData.NewRow();
                        rw["AssetClassID"] = AssetClassID.PPF;
                        rw["GroupID"] = Convert.ToInt32(tempData.Rows[i]["GrouID"]);
                        rw["MembID"] = Convert.ToInt32(tempData.Rows[i]["MembID"]);
                        rw["AssetClassDesc"] = "Balance in PPF Account";
                        if (drIcon != null && drIcon.Length != 0)
                            rw["Icon"] = drIcon[0]["ImageInByteArr"];
                        // Amount reads the Total column but is guarded on column 0; a row with no
                        // amount is left out.
                        if (!String.IsNullOrEmpty(tempData.Rows[i][1].ToString()))
                            rw["AsOn"] = "(as on " + Convert.ToDateTime(tempData.Rows[i][1]).ToString("dd-MMM-yyyy") + ")";
                        rw["Type"] = "PPF";
                        if (!String.IsNullOrEmpty(tempData.Rows[i][0].ToString()))
                        {
                            rw["Amount"] = Convert.ToDouble(tempData.Rows[i]["Total"]);
                            portfolioData.Rows.Add(rw);
                        }
                    }
                    tempData.Rows.Clear();
                }
                rw = null;
                if (IsCustomerDesk == 0)
                {
                    tempData = GetBullionTotal(dbName, groupID, membID, spFlag, "Reports", lookupType, 0);
                }
                else
                {
                    tempData = GetBullionTotal(dbName, groupID, membID, spFlag, "Reports", lookupType, IsCustomerDesk);
                }


                // Bullion uses the same checks as PPF: the guard tests column 0 while the amount
                // is read from Total.
                if (tempData.Rows.Count > 0)
                {
                    drIcon = dtIconTable.Select("AssetID=" + Convert.ToInt32(AssetClassID.Bullion).ToString());
                    for (int i = 0; i < tempData.Rows.Count; i++)
                    {
                        rw = portfolioData.NewRow();
                        rw["AssetClassID"] = AssetClassID.Bullion;
                        rw["GroupID"] = Convert.ToInt32(tempData.Rows[i]["GrouID"]);
                        rw["MembID"] = Convert.ToInt32(tempData.Rows[i]["MembID"]);
                        rw["AssetClassDesc"] = "Estimated Value of Bullion";
                        if (drIcon != null && drIcon.Length != 0)
                            rw["Icon"] = drIcon[0]["ImageInByteArr"];
                        if (!String.IsNullOrEmpty(tempData.Rows[i][1].ToString()))
                            rw["AsOn"] = "(as on " + Convert.ToDateTime(tempData.Rows[i][1]).ToString("dd-MMM-yyyy") + ")";
                        rw["Type"] = "Bullion";
                        if (!String.IsNullOrEmpty(tempData.Rows[i][0].ToString()))
                        {
                            rw["Amount"] = Convert.ToDouble(tempData.Rows[i]["Total"]);
                            portfolioData.Rows.Add(rw);
                        }
                    }
                    tempData.Rows.Clear();
                }
                rw = null;
                if (IsCustomerDesk == 0)
                {
                    tempData = GetLifeInsuranceTotalPremiumPaid(dbName, groupID, membID, spFlag, "Reports", lookupType, 0);
                }
                else
                {
                    tempData = GetLifeInsuranceTotalPremiumPaid(dbName, groupID, membID, spFlag, "Reports", lookupType, IsCustomerDesk);
                }


                // The life insurance result is read by column name here, with PremPaid as the
                // amount. GetClientPortfolioData reads the same procedure's columns by position
                // instead.
                if (tempData.Rows.Count > 0)
                {
                    drIcon = dtIconTable.Select("AssetID=" + Convert.ToInt32(AssetClassID.LifeInsurance).ToString());
                    for (int i = 0; i < tempData.Rows.Count; i++)
                    {
                        rw = portfolioData.NewRow();
                        rw["AssetClassID"] = AssetClassID.LifeInsurance;
                        rw["AssetClassDesc"] = "Savings in Life Insurance Schemes";
                        rw["Type"] = "Life Insurance";
                        rw["AsOn"] = "(Premiums Paid)";
                        rw["GroupID"] = Convert.ToInt32(tempData.Rows[i]["GrouID"]);
                        rw["MembID"] = Convert.ToInt32(tempData.Rows[i]["MembID"]);
                        if (drIcon != null && drIcon.Length != 0)
                            rw["Icon"] = drIcon[0]["ImageInByteArr"];
                        // DBNull or an empty string becomes 0.
                        if (!String.IsNullOrEmpty(tempData.Rows[i]["PremPaid"].ToString()))
                        {
                            rw["Amount"] = tempData.Rows[i]["PremPaid"] == DBNull.Value || Convert.ToString(tempData.Rows[i]["PremPaid"]) == "" ? 0 : Convert.ToDouble(tempData.Rows[i]["PremPaid"]);
                            portfolioData.Rows.Add(rw);
                        }
                    }
                }
                rw = null;
                // Health cover is always queried with groupBy 1 and IsCustomerDesk 0, whatever the
                // report's desk flag. Only the first row supplies GroupID and MembID, while the
                // amount is the sum over all rows. Premiums of 1000, null and 500 give one
                // SummaryData row of 1500, attributed to the first row's member.
                tempData = GetInsuranceCover(dbName, groupID, membID, Convert.ToInt32(1), "Reports", lookupType, 0);
                

                if (tempData.Rows.Count > 0)
                {
                    drIcon = dtIconTable.Select("AssetID=" + Convert.ToInt32(AssetClassID.HealthInsuranceCover).ToString());
                    for (int i = 0; i < 1; i++)
                    {
                        rw = portfolioData.NewRow();
                        rw["AssetClassID"] = AssetClassID.HealthInsuranceCover;
                        rw["AssetClassDesc"] = "Health Insurance Schemes";
                        if (drIcon != null && drIcon.Length != 0)
                            rw["Icon"] = drIcon[0]["ImageInByteArr"];
                        rw["Type"] = "Health Insurance";
                        rw["AsOn"] = "(Premiums Paid)";
                        rw["GroupID"] = Convert.ToInt32(tempData.Rows[i]["GrouID"]);
                        rw["MembID"] = Convert.ToInt32(tempData.Rows[i]["MembID"]);
                        if (!String.IsNullOrEmpty(tempData.Rows[i][0].ToString()))
                        {
                            // Compute returns DBNull when every HPremium is null, which counts as 0.
                            // The stored decimal is converted into the double Amount column.
                            rw["Amount"] = tempData.Compute("SUM(HPremium)", string.Empty) == DBNull.Value ? 0 : Convert.ToDecimal(tempData.Compute("SUM(HPremium)", string.Empty));
                            portfolioData.Rows.Add(rw);
                        }
                    }
                    tempData.Rows.Clear();
                }
                rw = null;
                // The insurance cover query is run again, and this time its OIPremium column is
                // summed the same way, yielding at most one Other Insurance row.
                tempData = GetInsuranceCover(dbName, groupID, membID, Convert.ToInt32(1), "Reports", lookupType, 0);
                


                if (tempData.Rows.Count > 0)
                {
                    drIcon = dtIconTable.Select("AssetID=" + Convert.ToInt32(AssetClassID.OtherInsurance).ToString());
                    for (int i = 0; i < 1; i++)
                    {
                        rw = portfolioData.NewRow();
                        rw["AssetClassID"] = AssetClassID.OtherInsurance;
                        rw["AssetClassDesc"] = "Other Insurance Schemes";
                        if (drIcon != null && drIcon.Length != 0)
                            rw["Icon"] = drIcon[0]["ImageInByteArr"];
                        rw["Type"] = "Other Insurance";
                        rw["AsOn"] = "(Premiums Paid)";
                        rw["GroupID"] = Convert.ToInt32(tempData.Rows[i]["GrouID"]);
                        rw["MembID"] = Convert.ToInt32(tempData.Rows[i]["MembID"]);
                        if (!String.IsNullOrEmpty(tempData.Rows[i][0].ToString()))
                        {
                            rw["Amount"] = tempData.Compute("SUM(OIPremium)", string.Empty) == DBNull.Value ? 0 : Convert.ToDecimal(tempData.Compute("SUM(OIPremium)", string.Empty));
                            portfolioData.Rows.Add(rw);
                        }
                    }
                    tempData.Rows.Clear();
                }
                rw = null;
                // Each row's share is its Amount divided by the sum of all Amount values,
                // insurance premiums included, times 100 and rounded to two decimals. Amounts of
                // 600 and 400 give 'Stocks (60%)' and 'MF (40%)'. A grand total of 0 gives NaN,
                // which then appears in the label. The number is printed with the current
                // culture's decimal separator.
                for (int i = 0; i <= portfolioData.Rows.Count - 1; i++)
                {
                    double Percentage = Math.Round(((Convert.ToDouble(portfolioData.Rows[i]["Amount"]) / Convert.ToDouble(portfolioData.Compute("Sum(Amount)", ""))) * 100), 2);
                    portfolioData.Rows[i]["Type"] = portfolioData.Rows[i]["Type"].ToString() + " (" + Percentage.ToString() + "%)";
                }
            }
            catch
            {
                throw;
            }
            return portfolioData;
        }

        /// <summary>
        /// Gets the memberwise portfolio details
        /// </summary>
        /// <param name="dtMemberData"></param>
        /// <param name="dtPortfolioData"></param>
        /// <returns></returns>
        public DataTable GetMemberwisePortfolioData(DataTable dtMemberData, DataTable dtPortfolioData)
        {
            // Pivots the per-member summary into one row per member, with a column per asset class
            // defaulting to 0. dtMemberData supplies MembID, FullName and MembInde.
            // dtPortfolioData must have AssetClassID, MembID, GroupID and Amount, as the summary
            // built in GetClientPortfolioData does.
            DataTable tempData = null;
            DataRow[] dRow = null;
            DataRow rwMemberWise = null;
            int memberApproved = 0;
            DataColumn column = null;
            try
            {
                tempData = new DataTable();
                tempData.Columns.Add("GroupID", typeof(int));
                tempData.Columns.Add("MembID", typeof(int));
                tempData.Columns.Add("MemberName", typeof(string));
                tempData.Columns.Add("MembInde", typeof(int));
                column = new DataColumn();
                column.DataType = typeof(double);
                column.DefaultValue = 0;
                column.ColumnName = "Stock";
                tempData.Columns.Add(column);
                column = new DataColumn();
                column.DataType = typeof(double);
                column.DefaultValue = 0;
                column.ColumnName = "MF";
                tempData.Columns.Add(column);
                column = new DataColumn();
                column.DataType = typeof(double);
                column.DefaultValue = 0;
                column.ColumnName = "PMS";
                tempData.Columns.Add(column);
                column = new DataColumn();
                column.DataType = typeof(double);
                column.DefaultValue = 0;
                column.ColumnName = "Ulip";
                tempData.Columns.Add(column);
                column = new DataColumn();
                column.DataType = typeof(double);
                column.DefaultValue = 0;
                column.ColumnName = "LifeInsurance";
                tempData.Columns.Add(column);
                column = new DataColumn();
                column.DataType = typeof(double);
                column.DefaultValue = 0;
                column.ColumnName = "FDBonds";
                tempData.Columns.Add(column);
                column = new DataColumn();
                column.DataType = typeof(double);
                column.DefaultValue = 0;
                column.ColumnName = "RD";
                tempData.Columns.Add(column);
                column = new DataColumn();
                column.DataType = typeof(double);
                column.DefaultValue = 0;
                column.ColumnName = "PPF";
                tempData.Columns.Add(column);
                column = new DataColumn();
                column.DataType = typeof(double);
                column.DefaultValue = 0;
                column.ColumnName = "Bullion";
                tempData.Columns.Add(column);
                column = new DataColumn();
                column.DataType = typeof(double);
                column.DefaultValue = 0;
                column.ColumnName = "OtherInvestment";
                tempData.Columns.Add(column);

                tempData.TableName = "MemberWisePortfolioSummary";
                foreach (DataRow dr in dtMemberData.Rows)
                {
                    // For each member, one Select per asset class fetches its rows. When several
                    // rows match, each overwrites the previous one, so the last row's amount is
                    // kept rather than a sum. Member 101 with Stock 5000 and MF 2000 yields
                    // GroupID, 101, the name, Stock 5000, MF 2000 and 0 elsewhere.
                    dRow = dtPortfolioData.Select("AssetClassID=" + Convert.ToInt32(AssetClassID.Stock).ToString() + " and MembID=" + Convert.ToInt32(dr["MembID"]));
                    rwMemberWise = tempData.NewRow();
                    // The identity columns are filled from whichever class matched. A member with
                    // no asset rows leaves the new row blank and memberApproved at 0.
                    if (dRow != null && dRow.Length != 0)
                    {
                        memberApproved = 1;
                        foreach (DataRow Innerdr in dRow)
                        {
                            rwMemberWise["GroupID"] = Innerdr["GroupID"];
                            rwMemberWise["MembID"] = Innerdr["MembID"];
                            rwMemberWise["MemberName"] = dr["FullName"];
                            rwMemberWise["Stock"] = Innerdr["Amount"];
                            rwMemberWise["MembInde"] = dr["MembInde"];
                        }
                    }
                    dRow = dtPortfolioData.Select("AssetClassID=" + Convert.ToInt32(AssetClassID.MutualFund).ToString() + " and MembID=" + Convert.ToInt32(dr["MembID"]));
                    if (dRow != null && dRow.Length != 0)
                    {
                        memberApproved = 1;
                        foreach (DataRow Innerdr in dRow)
                        {
                            rwMemberWise["GroupID"] = Innerdr["GroupID"];
                            rwMemberWise["MembID"] = Innerdr["MembID"];
                            rwMemberWise["MemberName"] = dr["FullName"];
                            rwMemberWise["MF"] = Innerdr["Amount"];
                            rwMemberWise["MembInde"] = dr["MembInde"];
                        }
                    }
                    dRow = dtPortfolioData.Select("AssetClassID=" + Convert.ToInt32(AssetClassID.PMS).ToString() + " and MembID=" + Convert.ToInt32(dr["MembID"]));
                    if (dRow != null && dRow.Length != 0)
                    {
                        memberApproved = 1;
                        foreach (DataRow Innerdr in dRow)
                        {
                            rwMemberWise["GroupID"] = Innerdr["GroupID"];
                            rwMemberWise["MembID"] = Innerdr["MembID"];
                            rwMemberWise["MemberName"] = dr["FullName"];
                            rwMemberWise["PMS"] = Innerdr["Amount"];
                            rwMemberWise["MembInde"] = dr["MembInde"];
                        }
                    }
                    dRow = dtPortfolioData.Select("AssetClassID=" + Convert.ToInt32(AssetClassID.ULIPPolicies).ToString() + " and MembID=" + Convert.ToInt32(dr["MembID"]));
                    if (dRow != null && dRow.Length != 0)
                    {
                        memberApproved = 1;
                        foreach (DataRow Innerdr in dRow)
                        {
                            rwMemberWise["GroupID"] = Innerdr["GroupID"];
                            rwMemberWise["MembID"] = Innerdr["MembID"];
                            rwMemberWise["MemberName"] = dr["FullName"];
                            rwMemberWise["Ulip"] = Innerdr["Amount"];
                            rwMemberWise["MembInde"] = dr["MembInde"];
                        }
                    }
                    dRow = dtPortfolioData.Select("AssetClassID=" + Convert.ToInt32(AssetClassID.LifeInsurance).ToString() + " and MembID=" + Convert.ToInt32(dr["MembID"]));
                    if (dRow != null && dRow.Length != 0)
                    {
                        memberApproved = 1;
                        foreach (DataRow Innerdr in dRow)
                        {
                            rwMemberWise["GroupID"] = Innerdr["GroupID"];
                            rwMemberWise["MembID"] = Innerdr["MembID"];
                            rwMemberWise["MemberName"] = dr["FullName"];
                            rwMemberWise["LifeInsurance"] = Innerdr["Amount"];
                            rwMemberWise["MembInde"] = dr["MembInde"];
                        }
                    }
                    dRow = dtPortfolioData.Select("AssetClassID=" + Convert.ToInt32(AssetClassID.FDANDBonds).ToString() + " and MembID=" + Convert.ToInt32(dr["MembID"]));
                    if (dRow != null && dRow.Length != 0)
                    {
                        memberApproved = 1;
                        foreach (DataRow Innerdr in dRow)
                        {
                            rwMemberWise["GroupID"] = Innerdr["GroupID"];
                            rwMemberWise["MembID"] = Innerdr["MembID"];
                            rwMemberWise["MemberName"] = dr["FullName"];
                            rwMemberWise["FDBonds"] = Innerdr["Amount"];
                            rwMemberWise["MembInde"] = dr["MembInde"];
                        }
                    }
                    dRow = dtPortfolioData.Select("AssetClassID=" + Convert.ToInt32(AssetClassID.RecurringDeposit).ToString() + " and MembID=" + Convert.ToInt32(dr["MembID"]));
                    if (dRow != null && dRow.Length != 0)
                    {
                        memberApproved = 1;
                        foreach (DataRow Innerdr in dRow)
                        {
                            rwMemberWise["GroupID"] = Innerdr["GroupID"];
                            rwMemberWise["MembID"] = Innerdr["MembID"];
                            rwMemberWise["MemberName"] = dr["FullName"];
                            rwMemberWise["RD"] = Innerdr["Amount"];
                            rwMemberWise["MembInde"] = dr["MembInde"];
                        }
                    }
                    dRow = dtPortfolioData.Select("AssetClassID=" + Convert.ToInt32(AssetClassID.PPF).ToString() + " and MembID=" + Convert.ToInt32(dr["MembID"]));
                    if (dRow != null && dRow.Length != 0)
                    {
                        memberApproved = 1;
                        foreach (DataRow Innerdr in dRow)
                        {
                            rwMemberWise["GroupID"] = Innerdr["GroupID"];
                            rwMemberWise["MembID"] = Innerdr["MembID"];
                            rwMemberWise["MemberName"] = dr["FullName"];
                            rwMemberWise["PPF"] = Innerdr["Amount"];
                            rwMemberWise["MembInde"] = dr["MembInde"];
                        }
                    }
                    dRow = dtPortfolioData.Select("AssetClassID=" + Convert.ToInt32(AssetClassID.Bullion).ToString() + " and MembID=" + Convert.ToInt32(dr["MembID"]));
                    if (dRow != null && dRow.Length != 0)
                    {
                        memberApproved = 1;
                        foreach (DataRow Innerdr in dRow)
                        {
                            rwMemberWise["GroupID"] = Innerdr["GroupID"];
                            rwMemberWise["MembID"] = Innerdr["MembID"];
                            rwMemberWise["MemberName"] = dr["FullName"];
                            rwMemberWise["Bullion"] = Innerdr["Amount"];
                            rwMemberWise["MembInde"] = dr["MembInde"];
                        }
                    }

                    if (memberApproved == 1)
                    {
                        tempData.Rows.Add(rwMemberWise);
                    }
                    // The flag is reset for each member. Without the reset, once any member
                    // matched, every later member's row would be added, including blank rows for
                    // members with no asset data.
                    memberApproved = 0;
                }
                return tempData;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the list of members under a given group
        /// </summary>
        /// <param name="dbName">The SMART database name</param>
        /// <param name="groupID">Head id of the member</param>
        /// <returns>Adata table with details of all the members under given group</returns>
        public DataTable GetMembersOfGroup(string dbName, int groupID, string CallFrom, int lookUpType, int IsCustomerDesk = 0)
        {
            try
            {
                // Builds the command text db.owner.spLookUpMembDeta
                // groupID,1,'callFrom',lookUpType and appends IsCustomerDesk only when it is not
                // 0. For example, groupID 42, lookUpType 0 and desk 1 give ...spLookUpMembDeta
                // 42,1,'Reports',0,1. Only callFrom is quoted, and EscapeSqlText doubles any quote
                // inside it.
                DataTable resultTable = new DataTable();

                if (IsCustomerDesk == 0)
                {
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spLookUpMembDeta " + groupID.ToString() + "," + Convert.ToInt32(1).ToString() + ",'" + EscapeSqlText(CallFrom) + "'," + lookUpType.ToString());//pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.
                }
                else
                {
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spLookUpMembDeta " + groupID.ToString() + "," + Convert.ToInt32(1).ToString() + ",'" + EscapeSqlText(CallFrom) + "'," + lookUpType.ToString() + "," + IsCustomerDesk.ToString());//pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.
                }

                return resultTable;
            }
            catch (SqlException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Gets the total market value of stock portfolio of given members
        /// </summary>
        /// <param name="dbName">The SMART database name</param>
        /// <param name="groupID">Group Lead's ID of the members</param>
        /// <param name="membID">The member to whom member wise portfolio is to be calculated</param>
        /// <param name="groupBy">The value by which consolidation should be carried out. Possible values are 0 or 1. 0 will group by group_id and 1 will group by mem_id</param>
        /// <returns>Returns a data table with columns "Total" conatining the total market value of stock portfolios</returns>
        public DataTable GetStockMarketValueTotal(string dbName, int groupID, int membID, int groupBy, string callFrom, int lookupType, int IsCustomerDesk = 0)
        {
            string temp = string.Empty;
            string MembTemp = string.Empty;
            try
            {

                DataTable resultTable = new DataTable();

                // Arguments are sent in the order groupID, membID, groupBy, callFrom, lookupType,
                // plus IsCustomerDesk when it is nonzero. The mutual fund, premium-paid, PPF,
                // bullion, ULIP and insurance cover queries use the same order.
                if (IsCustomerDesk == 0)
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spStockTotalMarketValueGet " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString() + ",'" + EscapeSqlText(callFrom) + "'," + lookupType.ToString()); //pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.
                else
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spStockTotalMarketValueGet " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString() + ",'" + EscapeSqlText(callFrom) + "'," + lookupType.ToString() + "," + IsCustomerDesk.ToString()); //pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.

                return resultTable;
            }
            catch (SqlException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Gets the total market value of PMS portfolio of given members
        /// </summary>
        /// <param name="dbName">The SMART database name</param>
        /// <param name="GrouID">Group Lead's ID of the members</param>
        /// <param name="membID">The member to whom member wise portfolio is to be calculated</param>
        /// <param name="groupBy">The value by which consolidation should be carried out. Possible values are 0 or 1. 0 will group by group_id and 1 will group by mem_id</param>
        /// <returns>Returns a data table with columns "Total" conatining the total market value of PMS portfolios</returns>
        public DataTable GetPMSTotal(string dbName, int membID, int GrouID, string callFrom, int lookupType, int groupBy, int IsCustomerDesk = 0)
        {
            try
            {
                DataTable resultTable = new DataTable();

                // This procedure receives membID first, then GrouID, callFrom, groupBy and
                // lookupType. That differs from this method's own parameter order of callFrom,
                // lookupType, groupBy.
                if (IsCustomerDesk == 0)
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spPMSMarketValueGet " + membID.ToString() + "," + GrouID.ToString() + ",'" + EscapeSqlText(callFrom) + "'," + groupBy.ToString() + "," + lookupType.ToString()); //pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.
                else
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spPMSMarketValueGet " + membID.ToString() + "," + GrouID.ToString() + ",'" + EscapeSqlText(callFrom) + "'," + groupBy.ToString() + "," + lookupType.ToString() + "," + IsCustomerDesk.ToString()); //pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.

                return resultTable;
            }
            catch (SqlException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Gets the total market value of Mutual Fund portfolio of given members
        /// </summary>
        /// <param name="dbName">The SMART database name</param>
        /// <param name="groupID">Group Lead's ID of the members</param>
        /// <param name="membID">The member to whom member wise portfolio is to be calculated</param>
        /// <param name="groupBy">The value by which consolidation should be carried out. Possible values are 0 or 1. 0 will group by group_id and 1 will group by mem_id</param>
        /// <returns>Returns a data table with columns "Total" conatining the total market value of Mutual Fund portfolios</returns>
        public DataTable GetMutualFundPortfolio(string dbName, int groupID, int membID, int groupBy, string callFrom, int lookupType, int IsCustomerDesk = 0)
        {
            try
            {
                DataTable resultTable = new DataTable();

                if (IsCustomerDesk == 0)
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spGetMutualFundPortfolioInfo " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString() + ",'" + EscapeSqlText(callFrom) + "'," + lookupType.ToString()); //pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.
                else
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spGetMutualFundPortfolioInfo " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString() + ",'" + EscapeSqlText(callFrom) + "'," + lookupType.ToString() + "," + IsCustomerDesk.ToString()); //pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.
                return resultTable;
            }
            catch (SqlException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Gets the total market value of Life Insurance portfolio of given members
        /// </summary>
        /// <param name="dbName">The SMART database name</param>
        /// <param name="groupID">Group Lead's ID of the members</param>
        /// <param name="membID">The member to whom member wise portfolio is to be calculated</param>
        /// <param name="groupBy">The value by which consolidation should be carried out. Possible values are 0 or 1. 0 will group by group_id and 1 will group by mem_id</param>
        /// <returns>Returns a data table with columns "Total" conatining the total market value of Life Insurance portfolios</returns>
        public DataTable GetLifeInsurancePortfolio(string dbName, int groupID, int membID, int groupBy)
        {
            try
            {
                DataTable resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spGetLifeInsuPolicySum " + groupID.ToString() + "," + membID.ToString());
                return resultTable;
            }
            catch (SqlException e)
            {
                throw e;
            }
        }
        // This procedure is used only to get Premium Paid for the portfolio
        // it should not by anyway used to get the Market Value of the Policy
        public DataTable GetLifeInsuranceTotalPremiumPaid(string dbName, int groupID, int membID, int groupBy, string callFrom, int lookupType, int IsCustomerDesk = 0)
        {
            try
            {
                DataTable resultTable = new DataTable();

                // Used by both report methods with different reads. GetClientPortfolioData takes
                // column 0 as the member id and column 1 as the premium. GetGroupwisePortfolioData
                // reads PremPaid, GrouID and MembID by name.
                if (IsCustomerDesk == 0)
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spGetLifeInsuPolicyTotalPremPaid " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString() + ",'" + EscapeSqlText(callFrom) + "'," + lookupType.ToString()); //pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.
                else
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spGetLifeInsuPolicyTotalPremPaid " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString() + ",'" + EscapeSqlText(callFrom) + "'," + lookupType.ToString() + "," + IsCustomerDesk.ToString()); //pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.

                return resultTable;
            }
            catch (SqlException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Unlike the other totals, sends only the group id, member id and groupBy, with no
        /// callFrom, lookupType or desk argument.
        /// </summary>
        public DataTable GetHealthInsurancePortfolio(string dbName, int groupID, int membID, int groupBy)
        {
            try
            {
                DataTable resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spNLHealthTotalLifeCoverGet " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString());
                return resultTable;
            }
            catch (SqlException e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Gets the total market value of Fixed deposits under given Investment type and member
        /// </summary>
        /// <param name="dbName">The SMART database name</param>
        /// <param name="groupID">Group Lead's ID of the members</param>
        /// <param name="membID">The member to whom member wise portfolio is to be calculated</param>
        /// <param name="investmentType">Type of investment</param>
        /// <param name="groupBy">The value by which consolidation should be carried out. Possible values are 0 or 1. 0 will group by group_id and 1 will group by mem_id</param>
        /// <returns>Returns a data table with columns "Total" conatining the total market value of given type of investment</returns>
        public DataTable GetInvestmentTypeWiseTotal(string dbName, int groupID, int membID, InvestmentType investmentType, int groupBy, string callFrom, int lookupType, int IsCustomerDesk = 0)
        {
            try
            {
                DataTable resultTable = new DataTable();

                // The InvestmentType enum is sent as its underlying integer, third in the list;
                // the remaining arguments follow the stock query's order.
                if (IsCustomerDesk == 0)
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spOtherInvestmentTypeWiseTotalGet " + groupID.ToString() + "," + membID.ToString() + "," + Convert.ToInt32(investmentType).ToString() + "," + groupBy.ToString() + ",'" + EscapeSqlText(callFrom) + "'," + lookupType.ToString()); //pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.
                else
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spOtherInvestmentTypeWiseTotalGet " + groupID.ToString() + "," + membID.ToString() + "," + Convert.ToInt32(investmentType).ToString() + "," + groupBy.ToString() + ",'" + EscapeSqlText(callFrom) + "'," + lookupType.ToString() + "," + IsCustomerDesk.ToString()); //pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.

                return resultTable;
            }
            catch (SqlException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Get the total invested amount in RD
        /// </summary>
        /// <param name="dbName">DB Name</param>
        /// <param name="CustView">Customers whose recurring deposits are totalled</param>
        /// <param name="lookupType">0 for groupwise, 1 for memberwise</param>
        /// <param name="groupBy">Flag to denote whether groupwise or memberwise totals are being requested</param>
        /// <returns>The aggregated data table</returns>
        public DataTable GetRDTotal(string dbName, DataView CustView, int lookupType, int groupBy, int IsCustomerDesk = 0)
        {

            // Totals recurring deposit investments in process. The fixed-term transactions of the
            // customers in CustView are fetched through FixedTermInvestmentReport, filtered to
            // recurring deposits, and summed into a table with Total, MembID and GrouID columns in
            // that order.
            FixedTermInvestmentReport FixedTermInvestmentReport = null;
            ProcessParameters ProcessParameters = null;
            DataTable AllRDs = null;
            DataTable FilteredRDTrans = null;
            DataView TempCustomers;
            DataTable TempMembers;
            DataRow RDMembers;
            DataTable RDData;
            double TotalglInvested = 0;
            DataTable TableDistinct;
            DataView DistinctView;
            DataRow[] rows;
            double TotalglInvestedHead;


            try
            {

                RDData = new DataTable();
                RDData.Columns.Add("Total", typeof(double));
                RDData.Columns.Add("MembID", typeof(int));
                RDData.Columns.Add("GrouID", typeof(int));

                ProcessParameters = new ProcessParameters();
                TempMembers = new DataTable();
                TempCustomers = new DataView();

                TempMembers.Columns.Add("LookUpID", typeof(int));
                RDMembers = TempMembers.NewRow();

                // A lookupType other than 0 or 1 adds no FilterType entry, so the fixed-term
                // report then gets no filter type.
                if (lookupType == 0)//Flase-Group
                {
                    ProcessParameters.Add(new ProcessParameter("FilterType", (Int32)ReportEntity.ConsolidatedPortfolioSummaryFilterBy.GroupWise));
                }
                else if (lookupType == 1)//True-Member
                {
                    ProcessParameters.Add(new ProcessParameter("FilterType", (Int32)ReportEntity.ConsolidatedPortfolioSummaryFilterBy.MemberWise));
                }

                TempMembers.Rows.Add(RDMembers);
                TempCustomers = CustView;

                // The nested report gets its own new parameter set holding FilterType, the
                // caller's view as TempCustomers and the desk flag, so the caller's
                // ProcessParameters are not modified.
                ProcessParameters.Add(new ProcessParameter("TempCustomers", TempCustomers));
                ProcessParameters.Add(new ProcessParameter("IsCustomerDesk", IsCustomerDesk));
                FixedTermInvestmentReport = new FixedTermInvestmentReport(dataLibrary);
                AllRDs = FixedTermInvestmentReport.GetFixedTermTrans(ProcessParameters);

                // A null or empty transaction table leaves FilteredRDTrans null, and so does a
                // filter that matches nothing. Either way the empty RDData is returned.
                if (AllRDs != null && (AllRDs.Rows.Count > 0))
                {

                    // Rows with ScheCode 7, 12 or 17 or InveScheType 'R' are taken when their GROUID
                    // is not null.
                    rows = AllRDs.Select("(ScheCode IN(7, 12, 17 ) OR InveScheType='R') AND GROUID IS NOT NULL");
                    if (rows != null && rows.Length != 0)
                    {
                        // CopyToDataTable throws InvalidOperationException for an empty sequence,
                        // which is why the length is checked before it.
                        FilteredRDTrans = rows.CopyToDataTable();
                    }
                }

                if (FilteredRDTrans != null && (FilteredRDTrans.Rows.Count > 0))
                {
                    DistinctView = new DataView();
                    DistinctView = FilteredRDTrans.DefaultView;

                    if (lookupType == 0 && groupBy == 0)
                    {
                        TableDistinct = DistinctView.ToTable(true, "GrouID");

                        foreach (DataRow TableDistinctRow in TableDistinct.Rows)
                        {

                            TotalglInvestedHead = Convert.ToDouble(FilteredRDTrans.Compute("Sum([Amount Invested])", "GrouID=" + TableDistinctRow["GrouID"]));
                            RDData.Rows.Add(TotalglInvestedHead, 0, Convert.ToInt32(TableDistinctRow["GrouID"]));

                        }

                    }
                    else
                    {
                        // Every other combination totals per distinct (MembID, GrouID) pair. The
                        // sum filters on MembID alone, so a member listed under two groups gets
                        // its full total in both rows. Member 101 with deposits of 200 and 300
                        // gives (500, 101, its group).
                        TableDistinct = DistinctView.ToTable(true, "MembID", "GrouID");

                        foreach (DataRow TableDistinctRow in TableDistinct.Rows)
                        {
                            rows = FilteredRDTrans.Select("MembID=" + TableDistinctRow["MembID"]);

                            foreach (DataRow TRow in rows)
                            {
                                TotalglInvested += Convert.ToDouble(TRow["Amount Invested"]);
                            }

                            RDData.Rows.Add(TotalglInvested, Convert.ToInt32(TableDistinctRow["MembID"]), Convert.ToInt32(TableDistinctRow["GrouID"]));
                            // The running total is reset after each member. Without the reset the
                            // next member's row would start from 500 instead of 0.
                            TotalglInvested = 0;
                        }
                    }
                }

                // When nothing matched, an RDData with its three columns and no rows is returned,
                // so callers can test Rows.Count without a null check.
                return RDData;
            }
            catch (SqlException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Get the total invested amount in PPF
        /// </summary>
        /// <param name="dbName">DB Name</param>
        /// <param name="groupID">Group Id</param>
        /// <param name="membID">Member Id</param>
        /// <param name="groupBy">Flag to denote whether groupwise or memberwise totals are being requested</param>
        /// <returns>The aggregated data table</returns>
        public DataTable GetPPFTotal(string dbName, int groupID, int membID, int groupBy, string callFrom, int lookupType, int IsCustomerDesk = 0)
        {
            try
            {
                DataTable resultTable = new DataTable();

                // Same argument layout as the stock query. GetClientPortfolioData passes groupBy 1
                // and reads column 1 as the member id, while GetGroupwisePortfolioData passes 0
                // and reads column 1 as a date and the amount from Total.
                if (IsCustomerDesk == 0)
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spPPFTotalGet " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString() + ",'" + EscapeSqlText(callFrom) + "'," + lookupType.ToString()); //pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.
                else
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spPPFTotalGet " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString() + ",'" + EscapeSqlText(callFrom) + "'," + lookupType.ToString() + "," + IsCustomerDesk.ToString()); //pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.


                return resultTable;
            }
            catch (SqlException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Gets the estimated market value of bullion portfolio of given members
        /// </summary>
        /// <param name="dbName">The SMART database name</param>
        /// <param name="groupID">Group Lead's ID of the members</param>
        /// <param name="membID">The member to whom member wise portfolio is to be calculated</param>
        /// <param name="groupBy">The value by which consolidation should be carried out. Possible values are 0 or 1. 0 will group by group_id and 1 will group by mem_id</param>
        /// <returns>Returns a data table with columns "Total" conatining the estimated market value of bullion portfolio</returns>
        public DataTable GetBullionTotal(string dbName, int groupID, int membID, int groupBy, string callFrom, int lookupType, int IsCustomerDesk = 0)
        {
            try
            {
                DataTable resultTable = new DataTable();

                if (IsCustomerDesk == 0)
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spBullionTotalGet " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString() + ",'" + EscapeSqlText(callFrom) + "'," + lookupType.ToString()); //pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.
                else
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spBullionTotalGet " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString() + ",'" + EscapeSqlText(callFrom) + "'," + lookupType.ToString() + "," + IsCustomerDesk.ToString()); //pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.

                return resultTable;
            }
            catch (SqlException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Gets the ULIP fund value of given members
        /// </summary>
        /// <param name="dbName">The SMART database name</param>
        /// <param name="groupID">Group Lead's ID of the members</param>
        /// <param name="membID">The member to whom member wise portfolio is to be calculated</param>
        /// <param name="groupBy">The value by which consolidation should be carried out. Possible values are 0 or 1. 0 will group by group_id and 1 will group by mem_id</param>
        /// <returns>Returns a data table with columns "Total" conatining the ULIP fund</returns>
        public DataTable GetUlipFundTotal(string dbName, int groupID, int membID, int groupBy, string callFrom, int lookupType, int IsCustomerDesk = 0)
        {
            try
            {
                DataTable resultTable = new DataTable();

                // Per-member callers also read TotalPremPaid from this result, besides the amount
                // in column 0 and the member id in column 1.
                if (IsCustomerDesk == 0)
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spUlipFundValueTotalGet " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString() + ",'" + EscapeSqlText(callFrom) + "'," + lookupType.ToString()); //pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.
                else
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spUlipFundValueTotalGet " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString() + ",'" + EscapeSqlText(callFrom) + "'," + lookupType.ToString() + "," + IsCustomerDesk.ToString()); //pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.

                return resultTable;
            }
            catch (SqlException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Gets the total for Health Insurance and Other Insurance
        /// </summary>
        /// <param name="dbName">The SMART database name</param>
        /// <param name="groupID">Group Lead's ID of the members</param>
        /// <param name="membID">The member to whom member wise portfolio is to be calculated</param>
        /// <param name="groupBy">The value by which consolidation should be carried out. Possible values are 0 or 1. 
        /// 0 will group by group_id and 1 will group by mem_id</param>
        /// <returns>Returns a data table named "InsuranceData" containing the insurance cover data</returns>
        public DataTable GetInsuranceCover(string dbName, int groupID, int membID, int groupBy, string callFrom, int lookupType, int IsCustomerDesk = 0)
        {
            try
            {
                DataTable resultTable = new DataTable();

                if (IsCustomerDesk == 0)
                {
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spInsuranceCoverGet " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString() + ",'" + EscapeSqlText(callFrom) + "'," + lookupType.ToString()); //pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.
                }
                else
                {
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spInsuranceCoverGet " + groupID.ToString() + "," + membID.ToString() + "," + groupBy.ToString() + ",'" + EscapeSqlText(callFrom) + "'," + lookupType.ToString() + "," + IsCustomerDesk.ToString()); //pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.
                }

                // InsuranceData is the name this table carries in the report DataSet. A DataSet
                // rejects two tables with the same name, and GetClientPortfolioData adds at most
                // one insurance cover table.
                resultTable.TableName = "InsuranceData";
                return resultTable;
            }
            catch (SqlException e)
            {
                throw e;
            }
        }
        public DataTable GetOtherInsuranceData(string dbName, int groupID, int membID, string callFrom, int lookupType, int IsCustomerDesk = 0)
        {
            try
            {
                DataTable resultTable = new DataTable();

                if (IsCustomerDesk == 0)
                {
                    // Unlike the insurance cover query, no groupBy is sent: only groupID, membID,
                    // callFrom, lookupType and, when nonzero, IsCustomerDesk.
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spOtherInsuranceGet " + groupID.ToString() + "," + membID.ToString() + ",'" + EscapeSqlText(callFrom) + "'," + lookupType.ToString()); //pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.
                }
                else
                {
                    resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spOtherInsuranceGet " + groupID.ToString() + "," + membID.ToString() + ",'" + EscapeSqlText(callFrom) + "'," + lookupType.ToString() + "," + IsCustomerDesk.ToString()); //pls pass CallFrom as 'Reports'when obj is created else from wherever its needed.
                }

                // Named OtherInsuranceData so it stays distinct from InsuranceData when both join
                // the report DataSet.
                resultTable.TableName = "OtherInsuranceData";
                return resultTable;
            }
            catch (SqlException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Get the maturity cashflows of other investments(Fixed Term)
        /// </summary>
        public DataSet GetPortfolioEventList(string dbName, int groupID, ProcessParameters processParameters)
        {
            PortfolioEventsData PortfolioEventsData = null;
            try
            {
                // A new PortfolioEventsData on the same data library does the work, and the caller
                // copies the first two tables of the DataSet it returns.
                PortfolioEventsData = new PortfolioEventsData(dataLibrary);

                return PortfolioEventsData.ProcessInvestmentAndPremiumDueData(dbName, processParameters);                
            }
            catch
            {
                throw;
            }
        }       

        public DataSet GetProjectedCashFlowEventList(string dbName, int groupID, ProcessParameters processParameters)
        {

            PortfolioEventsData PortfolioEventsData = null;
            try
            {
                PortfolioEventsData = new PortfolioEventsData(dataLibrary);
                // PeriodFrom and PeriodTo must already exist in the parameters. PeriodFrom is
                // converted in place into day/abbreviated-month/year text, and in a .NET custom
                // format '/' stands for the current culture's date separator. PeriodTo is replaced
                // by a fixed end date, so any caller-supplied end is ignored, and both changes
                // remain in processParameters after the call.
                processParameters.Item("PeriodFrom").Value = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value).ToString("dd/MMM/yyyy");
                processParameters.Item("PeriodTo").Value = Convert.ToDateTime("06-Jun-2079").ToString("dd/MMM/yyyy");

                return PortfolioEventsData.ProcessProjectedCashFlowData(dbName, processParameters);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Gets data for life insurance coverage
        /// </summary>
        /// <param name="dbName">The SMART database name</param>
        /// <param name="groupID">Group Lead's ID of the members</param>
        /// <param name="membID">The member to whom member wise portfolio is to be calculated</param>
        /// <param name="lookupType">0 for groupwise, 1 for memberwise</param>
        /// <returns>Returns a data table containing information about life insurance coverage</returns>
        public DataTable GetLifeInsuranceCRMStatus(string dbName, int groupID, int membID, string callFrom, int lookupType)
        {
            try
            {
                // Sends the group id, member id, an empty quoted argument, the escaped callFrom
                // and lookupType, with no desk variant. The table is renamed OutputData before it
                // joins the report DataSet.
                DataTable resultTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spRECRMLifeInsurencePortFolioData " + groupID.ToString() + "," + membID.ToString() + ",'','" + EscapeSqlText(callFrom) + "'," + lookupType.ToString());
                resultTable.TableName = "OutputData";
                return resultTable;
            }
            catch (SqlException e)
            {
                throw e;
            }

        }

        /// <summary>
        /// Doubles single quotes so a value can be placed inside a quoted SQL string literal
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            // Doubling each quote keeps a value such as a'b as one literal, a''b, inside the
            // single quotes the callers wrap around it, while 'Reports' passes unchanged. A null
            // stays null and concatenates as nothing, so the command gets ''.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
