/*
 * Builds dated event lists for portfolio reports and keeps them in two DataTables shared by all
 * methods: one holds due events such as premiums, deposit installments and SIP, SWP and STP
 * payments, and the other holds cash-flow events such as maturities, interest, life-policy cash
 * flows and annuities. Each of the three Process methods first loads the base table or tables it
 * needs from a stored procedure. It then calls helper methods that generate rows by stepping dates
 * from each holding's start by its frequency and append them straight to those fields. For that
 * reason a helper must not run before the table it fills has been loaded. The Process methods then
 * filter the rows on DueDate, sort them by Investor or GrouName according to FilterBy, and copy
 * the result into the DataSet they return. The ProcessParameters keys PeriodFrom, PeriodTo,
 * FilterBy, GroupID, GrouID and TempCustomers, together with the CallFrm field, carry the shared
 * inputs to the queries.
 */
using System;
using System.Data;
using System.IO;
using System.Configuration;
using System.Text;
using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.DataAccess.IDAL.VMGold.WM.OtherAssets;
using Bralerio.Shared.VMGold.WM.CommonLibrary;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold;
using Bralerio.Shared.VMGold.MF.Common;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    /// <summary>
    /// Both event tables and CallFrm are instance fields. Two Process calls on the same instance
    /// therefore share and overwrite them, and the value of CallFrm carries over from one call to
    /// the next. The helpers read and write columns by name and rely on the column set that the
    /// loading stored procedures return.
    /// </summary>
    public class PortfolioEventsData
    {
        #region Private Declarations

        /// <summary>
        /// Replaced by the output of sp_EventListData in ProcessOutstandingData and
        /// ProcessInvestmentAndPremiumDueData. The premium, SIP, SWP, STP and deposit-installment
        /// helpers then append to it. Helpers use it directly, so they fail with a
        /// NullReferenceException if they run on a fresh instance before one of those methods has
        /// loaded it.
        /// </summary>
        DataTable portFolioEventTable;
        /// <summary>
        /// Loaded from sp_CashFlowEventListData. Its InvType column is renamed to InvestmentType
        /// right after loading. The maturity, interest, life cash-flow, annuity and fund-maturity
        /// helpers append rows that use that renamed column.
        /// </summary>
        DataTable portFolioCashFlowEventTable;

        
        /// <summary>
        /// Exposes the same DataLib as dataLibrary. GetPremiumOutstanding reads it through this
        /// property when it builds PremiumOutstandingMI, so assigning it changes the library that
        /// every later query on this instance uses.
        /// </summary>
        public DataLib dataLib 
        {
            get 
            {
                return dataLibrary;   
            }
            set 
            {
                dataLibrary = value;
            }
        }
        /// <summary>
        /// Data library used for database access
        /// </summary>
        private DataLib dataLibrary = null;

        private StringBuilder fromClause = new StringBuilder();
        private StringBuilder joinClause = new StringBuilder();
        private StringBuilder sql = new StringBuilder ();
        /// <summary>
        /// Passed as a trailing argument to most of the stored procedure calls. It starts at 0. It
        /// is changed only by ProcessInvestmentAndPremiumDueData, from the CallFrom parameter, and
        /// by the deposit installment helpers, from a CallFrm parameter. A value set in one call
        /// stays for later calls on the same instance.
        /// </summary>
        private int CallFrm = 0;
        #endregion

        #region Constructor and Destructor
        /// <summary>
        /// constructor to initialize dataLib
        /// </summary>
        /// <param name="dataLib"></param>
        public PortfolioEventsData(DataLib dataLib)
        {
            // Only the data library is stored here; both event tables stay null until a Process
            // method loads them.
            dataLibrary = dataLib;
        }
        #endregion

        #region Member

        /// <summary>
        /// Produces the projected cash-flow listing from PeriodFrom onward. It loads the cash-flow
        /// table, adds FD interest and interest-payable rows when a GrouID parameter is present,
        /// then adds life insurance cash flows, deposit maturities and fund maturities. Finally it
        /// tags every remaining row with the April-to-March financial year that holds its DueDate.
        /// </summary>
        internal DataSet ProcessProjectedCashFlowData(string dbName, ProcessParameters processParameters)
        {
            string fromDate = string.Empty;
            string toDate = string.Empty;
            int filterBy = 0;

            DataSet returnDataSet = new DataSet("PortFolioCashFlowEventDataSet");
            DataView tempDataView = null;
            IDbConnection connection = null;
            DataView finalDataView = null;
            DataTable finalTable = null;
            int fromYear = 0;
            int toYear = 0;

            DataRow[] dr = null;
            DataTable tempDataTable = null;
            DataTable fdTable = new DataTable();

            try
            {
                
                ErrorLogging("ProcessProjectedCashFlowData Started: " + Convert.ToString(dbName)); 
                
                // Dates go to SQL as dd/MMM/yyyy text. Because toDate is fixed, the listing has no
                // upper bound other than that far date, whatever PeriodTo holds.
                fromDate = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value).ToString("dd/MMM/yyyy");
                toDate = Convert.ToDateTime("06-Jun-2500").ToString("dd/MMM/yyyy");
                // TempCustomers must hold a DataView or null; a value of any other type makes this
                // cast throw before any query runs.
                tempDataView = (DataView)processParameters.Item("TempCustomers").Value;
                // FilterBy is sent to the procedure and also chooses the sort below: 1 sorts by
                // investor, and any other value sorts by group name.
                filterBy = Convert.ToInt32(processParameters.Item("FilterBy").Value);
                // The April-to-March financial year that holds PeriodFrom.
                fromYear = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value).AddMonths(-3).Year;
                toYear = Convert.ToDateTime(processParameters.Item("PeriodTo").Value).Year;

                connection = dataLibrary.GetConnection();
                // CreateTemporaryTables runs before the stored procedure calls, so the TempMember
                // table built from the customer view exists when they execute. A null or empty
                // view leaves that table as it was.
                CreateTemporaryTables(dbName, tempDataView);
                ErrorLogging("portFolioCashFlowEventTable SP=> sp_CashFlowEventListData : " + Convert.ToString(fromDate) + " ," + Convert.ToString(toDate) + " ," + Convert.ToString(filterBy));
                // This call passes the two quoted dates and FilterBy only, without the CallFrm
                // argument that the other call to sp_CashFlowEventListData adds.
                portFolioCashFlowEventTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".sp_CashFlowEventListData '" + fromDate + "','" + toDate + "'," + filterBy.ToString());
                portFolioCashFlowEventTable.TableName = "ProjectedCashFlowEventTable";
                // The procedure returns both InvestmentType and InvType. The first is dropped so
                // that InvType can take its name, since a table cannot hold two columns with the
                // same name. Every later reader, merge and helper then sees InvType's values under
                // InvestmentType.
                portFolioCashFlowEventTable.Columns.Remove("InvestmentType");
                portFolioCashFlowEventTable.Columns["InvType"].ColumnName = "InvestmentType";

               
                //Merging data from other assets
                if (processParameters.Item("GrouID") != null)
                {
                    // GetFDInterestData returns its rows in a separate table instead of writing to
                    // the field, so they are merged in here.
                    fdTable = GetFDInterestData(dbName, processParameters);
                    // MissingSchemaAction.Ignore adds the FD rows but drops any of their columns
                    // that the cash-flow table lacks. The true argument keeps the target's current
                    // values for rows that match. AcceptChanges then marks every row as unchanged.
                    portFolioCashFlowEventTable.Merge(fdTable, true, MissingSchemaAction.Ignore);
                    portFolioCashFlowEventTable.AcceptChanges();
                    //merging FD interest payble events
                    GetInterestPayable(dbName, processParameters);
                }
                // These helpers append to portFolioCashFlowEventTable by column name. They must
                // follow the load and rename above, because they write InvestmentType and the
                // other columns directly.
                GetLifeInsuranceCashFlowData(dbName, processParameters);
                GetBankRDProjectedCashFlowEventData(dbName, processParameters);
                ErrorLogging("GetMFFMPData Calling: " + Convert.ToString(dbName));
                GetMFFMPData(dbName,processParameters);

                ErrorLogging("portFolioCashFlowEventTable Count: " + Convert.ToString(portFolioCashFlowEventTable.DefaultView.Count));
                // DefaultView returns the table's single shared view, so the filter and sort set
                // here stay on the field's view after the method returns.
                finalDataView = portFolioCashFlowEventTable.DefaultView;
                // This check guards RowFilter, which throws when its expression names a column the
                // table does not have.
                if (finalDataView.Table.Columns.Contains("DueDate"))
                {
                    // Both bounds are inclusive, so the rows kept run from PeriodFrom through the
                    // fixed far toDate.
                    finalDataView.RowFilter = " DueDate >= '" + fromDate + "' AND DueDate <= '" + toDate + "'";
                }
                // FilterBy 1 sorts by investor and then date. Any other value sorts by group name
                // and then date, and only when both of those columns exist; otherwise the view
                // keeps the table's order.
                if (filterBy == 1)
                {
                    finalDataView.Sort = "Investor,DueDate ";
                }
                else
                {
                    ErrorLogging("filterBy Calling: " + Convert.ToString(dbName));
                    if (finalDataView.Table.Columns.Contains("GrouName") && finalDataView.Table.Columns.Contains("DueDate"))
                    {
                        finalDataView.Sort = "GrouName,DueDate ";
                    }
                }
                // ToTable copies the visible rows, in sort order, into a new table that is
                // detached from the field and its view.
                finalTable = finalDataView.ToTable();
                // FinancialYear is filled in by the loop below. When DueDate is missing it is
                // added, so the per-year Select does not throw; every DueDate is then null, no
                // year matches and the result is empty.
                finalTable.Columns.Add("FinancialYear", typeof(string));
                if (!finalTable.Columns.Contains("DueDate"))
                {
                    finalTable.Columns.Add("DueDate", typeof(DateTime));
                }

                // Clone copies only the schema, so tempDataTable starts empty and receives the
                // rows one financial year at a time.
                tempDataTable = finalTable.Clone();

                // Rows are grouped into April-to-March financial years, starting from the one that
                // holds PeriodFrom and running up to the fixed 2500 horizon.
                for (int i = fromYear; i <= 2500; i++)
                {
                    // Each Select picks rows from 1 April of year i up to, but not including, 1
                    // April of i+1, so a row can fall in only one year. Rows dated before 1 April
                    // of fromYear match no year and are left out. Every pass scans finalTable
                    // again, up to year 2500.
                    dr = finalTable.Select(" DueDate >= '01/04/" + i + "' AND DueDate < '01/04/" + (i + 1) + "'");
                    if (dr.Length > 0)
                    {
                        foreach (DataRow tempDr in dr)
                        {
                            // The label joins the year with the last two digits of the next year,
                            // so i = 2500 gives "2500-01". The label is set on the finalTable row
                            // before ImportRow, so the copy carries it.
                            tempDr["FinancialYear"] = i + "-" + (i + 1).ToString().Substring(2, 2);
                            tempDataTable.ImportRow(tempDr);
                        }
                    }
                }
                // Only the regrouped table is returned. Its rows are ordered by financial year
                // and, within a year, in finalTable's order.
                returnDataSet.Tables.Add(tempDataTable);
            }
            catch (Exception errorForProjectedCashFlowEventData)
            {
                // The failure is logged with its message and stack trace and then rethrown
                // unchanged.
                ErrorLogging("ProcessProjectedCashFlowData Exception: " + Convert.ToString(errorForProjectedCashFlowEventData.Message) + "Stacktrace " + errorForProjectedCashFlowEventData.StackTrace);
                throw;
            }
            finally
            {
            }
            return returnDataSet;
        }



        /// <summary>
        ///  To Get SIP Outstanding Event Data
        /// </summary>
        /// <param name="processParameters"></param>
        /// <returns></returns>
            
        internal DataSet SIPOutstanding(string dbName, ProcessParameters processParameters)
        {
            DataSet returnDataSet = null;
            DataRow drRow = null;
            int filterBy = Convert.ToInt32(processParameters.Item("FilterBy").Value);
            DataTable sipDueDT = null;
            DateTime fromDate = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value);
            DateTime toDate = Convert.ToDateTime(processParameters.Item("PeriodTo").Value);
            int NoOfInst = 0;
            try
            {
                returnDataSet =  new DataSet();

                // Each row that GetMFSIPDueEventList returns is one SIP. It is expanded below into
                // dated rows in portFolioEventTable, so that table must already have been loaded
                // by a Process method.
                sipDueDT = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".GetMFSIPDueEventList " + filterBy.ToString()+","+CallFrm.ToString());

                // The table name is used only for identification and does not change which rows
                // are read.
                sipDueDT.TableName = "TempSIPTable";

                if (sipDueDT.Rows.Count > 0)
                {
                    foreach (DataRow tablerow in  sipDueDT.Rows)
                    {
                        NoOfInst = 0;

                        // The installment count spans PeriodFrom to PeriodTo, not the plan's own
                        // start, and the loop below also stops once the stepped date passes
                        // EndDate. NoOfInst is reset first because GetDateDifference adds to the
                        // value it is given by reference.
                        GetDateDifference(tablerow["Frequency"].ToString(), fromDate, toDate, ref NoOfInst);
                        DateTime startDate;
                        startDate = new DateTime();
                        DateTime endDate;
                        endDate = new DateTime();
                        // statTodate holds the due date for the current pass. It starts at
                        // StarDate and, after each pass, is recomputed as StarDate plus i
                        // frequency steps.
                        DateTime statTodate = Convert.ToDateTime(tablerow["StarDate"]);
                        for (int i = 1; i <= NoOfInst; i++)
                        {
                            DataRow newDr = portFolioEventTable.NewRow();

                            startDate = Convert.ToDateTime(tablerow["StarDate"]);
                            endDate = Convert.ToDateTime(tablerow["EndDate"]);

                            {
                                // A row is built only when the plan starts on or before PeriodTo
                                // and ends on or after PeriodFrom.
                                if (Convert.ToDateTime(tablerow["StarDate"]) <= toDate && Convert.ToDateTime(tablerow["StarDate"]) <= statTodate && Convert.ToDateTime(tablerow["EndDate"]) >= fromDate)
                                {
                                    // RecoID is the row count plus one, so the numbers follow the
                                    // order in which rows are added to the table.
                                    newDr["RecoID"] = portFolioEventTable.Rows.Count + 1;
                                    newDr["MembID"] = tablerow["MembID"];
                                    newDr["MembInde"] = tablerow["MembInde"];
                                    newDr["GrouName"] = tablerow["GrouName"];
                                    newDr["GrouID"] = tablerow["GrouID"];
                                    newDr["ScheCode"] = tablerow["ScheCode"];
                                    newDr["DueDate"] = statTodate;
                                    newDr["InvestmentType"] = tablerow["InvestmentType"];
                                    newDr["Investor"] = tablerow["Investor"];
                                    newDr["RefNumber"] = tablerow["RefNumber"];
                                    newDr["ConsAddr"] = tablerow["ConsAddr"];
                                    newDr["DefaMobi"] = tablerow["DefaMobi"];
                                    newDr["BusiEmai"] = tablerow["BusiEmai"];
                                    newDr["DefaLandLine"] = tablerow["DefaLandLine"];
                                    newDr["GrouCode"] = tablerow["GrouCode"];
                                    // OtherInfo gets ",DueDate=" and the due date in dd/MM/yyyy
                                    // appended. For example, a due date of the 5th of March gives
                                    // ",DueDate=05/03/" followed by the year.
                                    newDr["OtherInfo"] = tablerow["OtherInfo"]+",DueDate="+ statTodate.ToString("dd/MM/yyyy");

                                    if (startDate == statTodate)
                                    {
                                        newDr["Event"] = "SIP Installment";
                                    }
                                    else if (startDate > statTodate || startDate < statTodate)
                                    {
                                        newDr["Event"] = "SIP Installment";
                                    }
                                    // A due date equal to EndDate replaces the label with "Last
                                    // SIP".
                                    if (endDate == statTodate)
                                    {
                                        newDr["Event"] = "Last SIP";
                                    }

                                    newDr["Amount"] = tablerow["Amount"];

                                    // Remarks end with the debit account. The bank name is added
                                    // in brackets only when BankName is a non-empty string, and a
                                    // DBNull BankName converts to an empty string here.
                                    newDr["Remarks"] = tablerow["Remarks"]+" Debit Account: " + tablerow["AccountNo"];
                                    
                                    if (tablerow["BankName"].ToString() != "")
                                    {
                                        newDr["Remarks"] = newDr["Remarks"] + " (" + tablerow["BankName"] + ")";
                                    }
                                  
                                    // Only due dates on or before PeriodTo are added to the table.
                                    if (statTodate <= toDate)
                                    {
                                        portFolioEventTable.Rows.Add(newDr);
                                    }
                                }
                            }

                            // Each step is measured from StarDate rather than from the previous
                            // date, so month-end days do not drift. A monthly start on the 31st
                            // gives the 30th in 30-day months and returns to the 31st wherever
                            // that day exists.
                            if (tablerow["Frequency"].ToString() == "D")
                            {
                                statTodate = startDate.AddDays(i);
                            }
                            else if (tablerow["Frequency"].ToString() == "W")
                            {
                                statTodate = startDate.AddDays(7 * i);
                            }
                            else if (tablerow["Frequency"].ToString() == "M")
                            {
                                statTodate = startDate.AddMonths(i);
                                    
                            }
                            else if (tablerow["Frequency"].ToString() == "Q")
                            {
                                statTodate = startDate.AddMonths(3 * i);
                            }
                            else if (tablerow["Frequency"].ToString() == "H")
                            {
                                statTodate = startDate.AddMonths(6 * i);
                            }
                            else if (tablerow["Frequency"].ToString() == "S" || tablerow["Frequency"].ToString() == "T")
                            {
                                // For S and T the date stays at StarDate, so each pass produces
                                // the same date until NoOfInst passes have run.
                                statTodate = startDate;
                            }
                            else
                            {
                                // Any other code, including Y, steps by whole years.
                                statTodate = startDate.AddYears(i);
                            }
                            // The loop stops once the next date passes EndDate; the row for the
                            // current pass has already been handled.
                            if (statTodate > endDate)
                            {
                                break;
                            }
                        }
    
                       
                    }
                }

                //Outstanding OpenSIP and nextInstalment, when the data set holds them
                if (portFolioEventTable != null && returnDataSet.Tables.Count > 0)
                {
                    foreach (DataRow dr in returnDataSet.Tables[0].Rows)
                    {
                        drRow = portFolioEventTable.NewRow();
                        drRow["RecoID"] = portFolioEventTable.Rows.Count + 1;
                        drRow["MembID"] = dr["MembID"];
                        drRow["MembInde"] = dr["MembInde"];
                        drRow["GrouName"] = dr["GrouName"];
                        drRow["GrouID"] = dr["GrouID"];
                        drRow["ScheCode"] = 0;
                        drRow["DueDate"] = dr["DueDate"];
                        drRow["InvestmentType"] = "SIP";
                        drRow["Investor"] = dr["Investor"];
                        drRow["RefNumber"] = dr["FolioNumber"];
                        drRow["Amount"] = dr["Amount"];
                        drRow["Remarks"] = dr["AMCFundShorName"].ToString();
                        drRow["OtherInfo"] = dr["OtherInfo"];
                        portFolioEventTable.Rows.Add(drRow);
                    }
                }

            }
            catch
            {
                throw;
            }
            return returnDataSet;
        }

         /// <summary>
         /// Appends outstanding-premium rows to portFolioEventTable, which must already be loaded.
         /// PremiumOutstandingMI.ProcessReportData supplies them, and only table 0 of its result is
         /// read, so that result must contain at least one table.
         /// </summary>
         internal void GetPremiumOutstanding(string dbName, ProcessParameters processParameters)
         {
            
             PremiumOutstandingMI premiumOutstanding = null;
             DataRow drRow = null;
             DataSet ds = null;
             try
             {
                 ds= new DataSet();
                 premiumOutstanding = new PremiumOutstandingMI(dataLib);
                 ds = premiumOutstanding.ProcessReportData(processParameters);
                 
                 // These three columns are added on first use so that the assignments below do not
                 // throw. Callers that run later, such as
                 // GetLifeInsurancePremiumCalenderEventData, then find them already present.
                 if (!portFolioEventTable.Columns.Contains("PayURL"))
                 {
                     portFolioEventTable.Columns.Add("PayURL", typeof(string));
                 }
                 if (!portFolioEventTable.Columns.Contains("BasicPrem"))
                 {
                     portFolioEventTable.Columns.Add("BasicPrem", typeof(Double));
                 }
                 if (!portFolioEventTable.Columns.Contains("PaymMode"))
                 {
                     portFolioEventTable.Columns.Add("PaymMode", typeof(string));
                 }
                 
                 //Premium Oustanding
                 if (portFolioEventTable != null)
                 {
                     foreach (DataRow dr in ds.Tables[0].Rows)
                     {
                         drRow = portFolioEventTable.NewRow();
                         drRow["RecoID"] = portFolioEventTable.Rows.Count + 1;
                         drRow["MembID"] = dr["MembID"];
                         drRow["MembInde"] = dr["MembInde"];
                         drRow["GrouName"] = dr["GrouName"];
                         drRow["GrouID"] = dr["GrouID"];
                         drRow["ScheCode"] = 0;
                         // Formatting the date as dd/MM/yyyy and parsing it back drops the time of
                         // day. A value at 14:30 becomes midnight of the same day, so it compares
                         // like a plain date in the later RowFilter.
                         drRow["DueDate"] = DateTime.ParseExact(Convert.ToDateTime(dr["DueDate"]).ToString("dd/MM/yyyy"), "dd/MM/yyyy", null);
                         // InvestmentType holds the insurer's short name here, not a product
                         // category.
                         drRow["InvestmentType"] = dr["InsuShorName"];
                         drRow["Investor"] = dr["MembName"];
                         drRow["RefNumber"] = dr["PoliNumb"];
                         // The Event text is fixed, so every row from this method is labelled the
                         // same way whatever the policy's mode.
                         drRow["Event"] = "Premium Outstanding";

                         drRow["Amount"] = dr["Premium"];
                         drRow["Remarks"] = dr["Product"].ToString();
                         drRow["OtherInfo"] = dr["OtherInfo"];
                         drRow["PayURL"] = dr["PayURL"];
                         drRow["PaymMode"] = dr["Payment"];
                         // EventType joins the insurer's short name to the event text; an
                         // InsuShorName of X gives "X-Premium Outstanding".
                         drRow["EventType"] = dr["InsuShorName"] + "-" + drRow["Event"];

                         double basicPrem= Convert.ToDouble(dr["TaxaPrem"]);
                         drRow["BasicPrem"] = basicPrem;

                         portFolioEventTable.Rows.Add(drRow);
                     }
                 }

            }
            catch
            {
                 throw;
            }
        

         }

        /// <summary>
        /// Returns due events only. It loads portFolioEventTable for PeriodFrom to PeriodTo, adds
        /// outstanding premiums, and returns one filtered and sorted copy. It leaves
        /// portFolioCashFlowEventTable alone and passes CallFrm as it stands, which is 0 on a fresh
        /// instance.
        /// </summary>
        internal DataSet ProcessOutstandingData(string dbName, ProcessParameters processParameters)
        {
            string fromDate = string.Empty;
            string toDate = string.Empty;
            int filterBy = 0;
            DataSet returnDataSet = new DataSet("PortFolioEventDataSet");
            DataView tempDataView = null;
            IDbConnection connection = null;
            DataView finalDataView = null;
            try
            {
                // fromDate and toDate are kept as dd/MMM/yyyy text because they are spliced into
                // the procedure call and then parsed back for the row filter.
                fromDate = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value).ToString("dd/MMM/yyyy");
                toDate = Convert.ToDateTime(processParameters.Item("PeriodTo").Value).ToString("dd/MMM/yyyy");
                // TempCustomers must be a DataView or null, as in the other Process methods, or
                // the cast throws.
                tempDataView = (DataView)processParameters.Item("TempCustomers").Value;
                filterBy = Convert.ToInt32(processParameters.Item("FilterBy").Value);
                connection = dataLibrary.GetConnection();
                CreateTemporaryTables(dbName, tempDataView);
                // The result of sp_EventListData replaces the field's table entirely, which
                // discards rows from any earlier call on this instance.
                portFolioEventTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner +  ".sp_EventListData '" + fromDate + "','" + toDate + "'," + filterBy.ToString() +","+ CallFrm.ToString());
                portFolioEventTable.TableName = "PortFolioEventTable";

                // This must follow the load above, because it adds columns and rows to the newly
                // loaded table.
                GetPremiumOutstanding(dbName, processParameters);

                finalDataView = portFolioEventTable.DefaultView;
                DataView temp = new DataView(portFolioEventTable);
                // The text dates are parsed and printed again in the current culture's default
                // format. Both bounds are inclusive, so the midnight due dates stored by
                // GetPremiumOutstanding on PeriodTo itself pass the filter.
                finalDataView.RowFilter = " DueDate >= '" + Convert.ToDateTime(fromDate).ToString() + "' AND DueDate <= '" + Convert.ToDateTime(toDate).ToString() + "'";
                if (filterBy == 1)
                {
                    finalDataView.Sort = "Investor,DueDate ";
                }
                else
                {
                    finalDataView.Sort = "GrouName,DueDate ";
                }
                // ToTable copies the filtered rows in sort order and keeps the table name
                // PortFolioEventTable.
                returnDataSet.Tables.Add(finalDataView.ToTable());
            }
            catch
            {
                throw;
            }
            finally
            {
            }
            return returnDataSet;
        }


        /// <summary>
        /// Builds both report tables for PeriodFrom to PeriodTo. Due events are premiums, deposit
        /// installments, SIP, SWP and STP. Cash flows are FD interest, life cash flows and
        /// annuities, deposit maturities, other-investment maturities and fund maturities. The
        /// helpers run in a fixed order after both base tables are loaded and the IsAmount column
        /// is added.
        /// </summary>
        internal DataSet ProcessInvestmentAndPremiumDueData(string dbName, ProcessParameters processParameters)
        {
            string fromDate = string.Empty;
            string toDate = string.Empty;
            int filterBy = 0;
            DataSet returnDataSet = new DataSet("PortFolioEventDataSet");
            DataView tempDataView = null;
            IDbConnection connection = null;
            DataView finalDataView = null;
            DataColumn dc = null;
            DataTable fdTable = new DataTable();


            try
            {
                ErrorLogging("ProcessInvestmentAndPremiumDueData Started :"); 
                
                fromDate = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value).ToString("dd/MMM/yyyy");
                toDate = Convert.ToDateTime(processParameters.Item("PeriodTo").Value).ToString("dd/MMM/yyyy");
                tempDataView = (DataView)processParameters.Item("TempCustomers").Value;
                filterBy = Convert.ToInt32(processParameters.Item("FilterBy").Value);


                try
                {
                    // A CallFrom parameter sets CallFrm for every later query in this call. When
                    // the parameter is missing, or its conversion fails and the error is
                    // swallowed, CallFrm keeps its previous value.
                    if (processParameters.Item("CallFrom") != null)
                    {
                        CallFrm = Convert.ToInt32(processParameters.Item("CallFrom").Value);
                    }
                }
                catch
                {

                }

                connection = dataLibrary.GetConnection();

                CreateTemporaryTables(dbName, tempDataView);
                // Both base tables are loaded with the same four arguments before any helper runs,
                // and each replaces the field's previous table.
                portFolioEventTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".sp_EventListData '" + fromDate + "','" + toDate + "'," + filterBy.ToString() + "," + CallFrm.ToString());
                portFolioCashFlowEventTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".sp_CashFlowEventListData '" + fromDate + "','" + toDate + "'," + filterBy.ToString() + "," + CallFrm.ToString());

                portFolioEventTable.TableName = "PortFolioEventTable";

                portFolioCashFlowEventTable.TableName = "CashFlowEventTable";

                // This is the same swap as in ProcessProjectedCashFlowData: the values of InvType
                // take the name InvestmentType.
                portFolioCashFlowEventTable.Columns.Remove("InvestmentType");
                portFolioCashFlowEventTable.Columns["InvType"].ColumnName = "InvestmentType";

                // IsAmount defaults to "0" for every existing and new event row. GetMFSWPData and
                // GetMFSTPData write WithdrawalBasis into it, so the column must exist before they
                // run.
                dc = new DataColumn();
                dc.DataType = typeof(string);
                dc.ColumnName = "IsAmount";
                dc.DefaultValue = "0";
                portFolioEventTable.Columns.Add(dc);
               
                //Merging data from other assets
                if (processParameters.Item("GrouID") != null)
                {
                    // This branch runs only when GrouID is supplied. GetFDInterestData and
                    // GetInterestPayable also read the MembID parameter, so that parameter must be
                    // present too.
                    fdTable = GetFDInterestData(dbName, processParameters);
                    portFolioCashFlowEventTable.Merge(fdTable, true, MissingSchemaAction.Ignore);
                    portFolioCashFlowEventTable.AcceptChanges();
                    //merging FD interest payble events
                    GetInterestPayable(dbName, processParameters);
                }
                ErrorLogging("GetLifeInsurancePremiumCalenderEventData before :");
                // Premium rows go to the event table. When the policy list is not empty, this also
                // adds the PayURL, BasicPrem and PaymMode columns to that table.
                GetLifeInsurancePremiumCalenderEventData(dbName, processParameters);
                ErrorLogging("GetBankRDInvestmentEventData before :");
                // The deposit helpers may overwrite CallFrm from a CallFrm parameter before they
                // query, which affects every later call that passes it.
                GetBankRDInvestmentEventData(dbName, processParameters);
                ErrorLogging("GetBankRDScheMastInvestmentEventData before :");
                GetBankRDScheMastInvestmentEventData(dbName, processParameters);
                ErrorLogging("GetMFSIPData before :");
                // GetMFSIPData adds the SIP result's columns to portFolioEventTable. The SIP, SWP and
                // STP rows are appended to it.
                GetMFSIPData(dbName, processParameters);
                ErrorLogging("GetMFSWPData before :");
                GetMFSWPData(dbName, processParameters);
                ErrorLogging("GetMFSTPData before :");
                GetMFSTPData(dbName, processParameters);
                ErrorLogging("GetLifeInsuranceCashFlowData before :");
                GetLifeInsuranceCashFlowData(dbName, processParameters);
                // The extra other-investment query runs only when the parameter collection holds
                // exactly 12 entries. Its rows become Maturity cash flows, and the scheme-master
                // deposit maturities follow them.
                if (processParameters.Count == 12)
                {
                    DataTable dt1 = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".sp_CashFlowEventListData_otherinvest '" + fromDate + "','" + toDate + "'," + filterBy.ToString() + "," + CallFrm.ToString());
                    foreach (DataRow drRow1 in dt1.Rows)
                    {
                        // Rows are copied into the cash-flow table column by column, so dt1 must
                        // supply every column named here, including opendate.
                        DataRow drRow = portFolioCashFlowEventTable.NewRow();
                        drRow["RecoID"] = portFolioCashFlowEventTable.Rows.Count + 1;
                        drRow["MembID"] = drRow1["MembID"];
                        drRow["GrouID"] = drRow1["GrouID"];
                        drRow["GrouName"] = drRow1["GrouName"];
                        // This first EventType is overwritten below, once Event has been fixed to
                        // "Maturity".
                        drRow["EventType"] = drRow1["InvestmentType"] + "-" + drRow1["Event"];
                        drRow["ScheCode"] = drRow1["ScheCode"];
                        drRow["DueDate"] = drRow1["DueDate"];
                        drRow["InvestmentType"] = drRow1["InvestmentType"];
                        drRow["Investor"] = drRow1["Investor"];
                        drRow["RefNumber"] = drRow1["RefNumber"];
                        drRow["Area"] = drRow1["Area"];
                        drRow["ConsAddr"] = drRow1["ConsAddr"];
                        drRow["DefaMobi"] = drRow1["DefaMobi"];
                        drRow["BusiEmai"] = drRow1["BusiEmai"];
                        drRow["DefaLandLine"] = drRow1["DefaLandLine"];
                        drRow["GrouCode"] = drRow1["GrouCode"];

                        // OtherInfo gets the source DueDate appended in its default text form as
                        // ",MaturityDate=".
                        drRow["OtherInfo"] = drRow1["OtherInfo"] + ",MaturityDate=" + drRow1["DueDate"];
                        drRow["Event"] = "Maturity";
                        drRow["EventType"] = drRow1["InvestmentType"] + "-" + drRow["Event"];
                        // Remarks end with the opening date in the current culture's short date
                        // format.
                        drRow["Remarks"] = drRow1["Remarks"] + "   Invested on: " + Convert.ToDateTime(drRow1["opendate"]).ToShortDateString(); ;
                        drRow["Amount"] = drRow1["Amount"];

                        portFolioCashFlowEventTable.Rows.Add(drRow);
                    }
                    GetBankRDScheMastCashFlowEventData(dbName, processParameters);
                }
                ErrorLogging("GetBankRDCashFlowEventData before :");
                // GetBankRDCashFlowEventData runs on every call, after the optional scheme-master
                // maturities.
                GetBankRDCashFlowEventData(dbName, processParameters);
                ErrorLogging("GetMFFMPData before :");
                GetMFFMPData(dbName, processParameters);

                // The first returned table comes from portFolioEventTable, the second from
                // portFolioCashFlowEventTable.
                // Both use the same date filter and sort.
                finalDataView = portFolioEventTable.DefaultView;
                finalDataView.RowFilter = " DueDate >= '" + Convert.ToDateTime(fromDate).ToString() + "' AND DueDate <= '" + Convert.ToDateTime(toDate).ToString() + "'";

                if (filterBy == 1)
                {
                    finalDataView.Sort = "Investor,DueDate ";
                }
                else
                {
                    finalDataView.Sort = "GrouName,DueDate ";
                }
                // The first copy is taken before the view is switched to the cash-flow table. Each
                // view belongs to its own table, so setting the second filter does not change the
                // copy already taken.
                returnDataSet.Tables.Add(finalDataView.ToTable());

                finalDataView = portFolioCashFlowEventTable.DefaultView;
                finalDataView.RowFilter = " DueDate >= '" + Convert.ToDateTime(fromDate).ToString() + "' AND DueDate <= '" + Convert.ToDateTime(toDate).ToString() + "'";

                if (filterBy == 1)
                {
                    finalDataView.Sort = "Investor,DueDate ";
                }
                else
                {
                    finalDataView.Sort = "GrouName,DueDate ";
                }
                // The cash-flow copy keeps the name CashFlowEventTable that was set after loading.
                returnDataSet.Tables.Add(finalDataView.ToTable());
            }
            catch (Exception errorForGenericIDPPData)
            {
                ErrorLogging("ProcessInvestmentAndPremiumDueData Exception :" + errorForGenericIDPPData.Message + "Stacktrace :" + errorForGenericIDPPData.StackTrace);
                throw;
            }
            finally
            {
            }


            return returnDataSet;
        }
        /// <summary>
        /// TO Get Life Insurance Cash Flow Event Data
        /// </summary>
        /// <param name="processParameters"></param>
        internal void GetLifeInsuranceCashFlowData(string dbName, ProcessParameters processParameters)
        {

            DataTable dtQuery = null;
            DataTable tempCashFlowTable = null;
            DataRow drRow = null;
            int policyKey = 0;

            #region Local Variable

            string recoids = string.Empty;
            int GroupID = 0;
            int filterBy = 0;
            int installmentNo = 0;
            #endregion

            try
            {
                dtQuery = new DataTable();
                // The policy list is keyed by the GroupID parameter, which is a different key from
                // the GrouID that gates the FD interest merge in the callers.
                GroupID = Convert.ToInt32(processParameters.Item("GroupID").Value);
                recoids = "(5,6,7,8)";
                filterBy = Convert.ToInt32(processParameters.Item("FilterBy").Value);
                DateTime frmdt = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value);
                // As in ProcessProjectedCashFlowData, the cash-flow window runs from PeriodFrom to
                // a fixed far date, so PeriodTo does not limit life cash flows in this method.
                DateTime todt = Convert.ToDateTime("06/Jun/2500");
                // spLifeInsuranceEventList receives GroupID, the quoted id list, CallFrm and
                // FilterBy, and each row it returns is one policy. For each policy, this method
                // either copies the policy's stored cash-flow schedule or generates annuity
                // payments, and appends the rows to portFolioCashFlowEventTable.
                dtQuery = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spLifeInsuranceEventList " + GroupID.ToString() + ",'" + recoids + "'," + CallFrm.ToString() + "," + filterBy.ToString());
                dtQuery.TableName = "lifePolicyTable";

                if (dtQuery.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtQuery.Rows)
                    {

                        policyKey = Convert.ToInt32(dr["PoliKey"]);

                        //recoid CashFlow
                        if (dr["AnnuStartDate"] == DBNull.Value || dr["AnnuStartDate"] == null
                            || ((dr["MiniAnnuEndDate"] == DBNull.Value || dr["MiniAnnuEndDate"] == null) && (dr["AnnuMode"] == DBNull.Value || dr["AnnuMode"] == null)))
                        {
                            tempCashFlowTable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spPolicyCashFlowGet " + policyKey.ToString());
                            tempCashFlowTable.TableName = "CashFlowTable";
                            // Only cash flows from PeriodFrom through the far date are kept, and
                            // rows with a null CashFlowDate are skipped just below.
                            DataRow[] dtrRecoIdRow = tempCashFlowTable.Select(" CashFlowDate >= '" + frmdt.ToString() + "' AND CashFlowDate <= '" + todt.ToString() + "'");
                            foreach (DataRow rowForHRIPolicy in dtrRecoIdRow)
                            {
                                if (rowForHRIPolicy["CashFlowDate"] != System.DBNull.Value && rowForHRIPolicy["CashFlowDate"] != null)
                                {
                                    drRow = portFolioCashFlowEventTable.NewRow();
                                    drRow["RecoID"] = portFolioCashFlowEventTable.Rows.Count + 1;
                                    drRow["MembID"] = dr["MembID"];
                                    drRow["MembInde"] = dr["MembInde"];
                                    drRow["GrouName"] = dr["GrouName"];
                                    drRow["GrouID"] = dr["GrouID"];
                                    drRow["ScheCode"] = dr["ScheCode"];
                                    drRow["DueDate"] = rowForHRIPolicy["CashFlowDate"];
                                    drRow["InvestmentType"] = dr["InvestmentType"];
                                    drRow["Investor"] = dr["Investor"];
                                    drRow["Area"] = dr["Area"];
                                    drRow["RefNumber"] = dr["RefNumber"];
                                    drRow["Event"] = rowForHRIPolicy["CashFlowDesc"];
                                    drRow["Amount"] = rowForHRIPolicy["CashFlowAmou"];

                                    // installmentNo counts the survival-benefit descriptions in
                                    // the order Select returns them and is reset after each
                                    // policy. For a schedule of SB, SB and Maturity, the three
                                    // rows carry InstallmentNo 1, 2 and 2.
                                    if (drRow["Event"].ToString() == "SB" || drRow["Event"].ToString() == "sb" || drRow["Event"].ToString() == "Sur. Ben." || drRow["Event"].ToString() == "Sur. Ben" || drRow["Event"].ToString() == "Survival Benefit" || drRow["Event"].ToString() == "S B Due" || drRow["Event"].ToString() == "SB Due")
                                    {
                                        installmentNo++;
                                    }

                                    // These descriptions and Maturity get the sum assured appended
                                    // to Remarks; every other description keeps the policy's
                                    // Remarks unchanged.
                                    if ((drRow["Event"].ToString() == "SB") || (drRow["Event"].ToString() == "sb") || (drRow["Event"].ToString() == "Sur. Ben.") ||
                                        (drRow["Event"].ToString() == "Sur. Ben") || (drRow["Event"].ToString() == "Survival Benefit") || (drRow["Event"].ToString() == "S B Due") || (drRow["Event"].ToString() == "SB Due")
                                         || drRow["Event"].ToString() == "Maturity")
                                    {
                                        drRow["Remarks"] = dr["Remarks"] + " Sum assured: " + dr["SumAssu"];
                                    }
                                    else
                                    {
                                        drRow["Remarks"] = dr["Remarks"].ToString();
                                    }

                                    drRow["ConsAddr"] = dr["ConsAddr"];
                                    drRow["DefaMobi"] = dr["DefaMobi"];
                                    drRow["BusiEmai"] = dr["BusiEmai"];
                                    drRow["DefaLandLine"] = dr["DefaLandLine"];
                                    drRow["GrouCode"] = dr["GrouCode"];
                                    // Each cash flow carries the policy's text and its own entry.
                                    drRow["OtherInfo"] = dr["OtherInfo"] + ",CashFlowAmount=" + rowForHRIPolicy["CashFlowAmou"] + ",InstallmentNo=" + installmentNo + ",CashflowDate=" + drRow["DueDate"];
                                    // EventType joins the insurer's short name to the cash-flow
                                    // description, for example "X-Maturity".
                                    drRow["EventType"] = dr["InsuShorName"] + "-" + drRow["Event"];
                                    portFolioCashFlowEventTable.Rows.Add(drRow);
                                }
                            }
                            installmentNo = 0;
                        }

                        // A null annuity amount is set to 0 on the policy row itself, so the
                        // conversions in the annuity branch below do not fail.
                        if (dr["AnnuAmou"] == null || dr["AnnuAmou"] == DBNull.Value)
                        {
                            dr["AnnuAmou"] = 0;
                        }

                        // Annuity payments are generated from AnnuStartDate up to and including
                        // MiniAnnuEndDate, stepping by the number of months that GetModeDiviFact
                        // returns for AnnuMode.
                        if (dr["AnnuStartDate"] != DBNull.Value && dr["AnnuStartDate"] != null && dr["MiniAnnuEndDate"] != DBNull.Value && dr["MiniAnnuEndDate"] != null && dr["AnnuMode"] != DBNull.Value && dr["AnnuMode"] != null)
                        {
                            var startDate = Convert.ToDateTime((dr["AnnuStartDate"]));
                            var initialDate = Convert.ToDateTime((dr["AnnuStartDate"]));
                            var endDate = Convert.ToDateTime((dr["MiniAnnuEndDate"]));

                            double amou = 0; int helper = 0; int counter = 0;
                            // start holds the next anniversary at which a growing annuity steps
                            // up. It is set on the first row, so the DateTime.Now value here is
                            // only a placeholder.
                            DateTime start = DateTime.Now;

                            while (startDate <= endDate)
                            {
                                drRow = portFolioCashFlowEventTable.NewRow();
                                drRow["RecoID"] = portFolioCashFlowEventTable.Rows.Count + 1;
                                drRow["MembID"] = dr["MembID"]; ;
                                drRow["MembInde"] = dr["MembInde"];
                                drRow["GrouName"] = dr["GrouName"];
                                drRow["GrouID"] = dr["GrouID"];
                                drRow["ScheCode"] = dr["ScheCode"];
                                drRow["DueDate"] = startDate;
                                drRow["InvestmentType"] = dr["InvestmentType"];
                                drRow["Investor"] = dr["Investor"];
                                drRow["Area"] = dr["Area"];
                                drRow["RefNumber"] = dr["RefNumber"];
                                // Mode S gives the text "Annuity " with a trailing space; every
                                // other row gets "Annuity".
                                if (dr["AnnuMode"].Equals("S"))
                                {
                                    drRow["Event"] = "Annuity ";
                                }
                                else if (startDate == initialDate)
                                {

                                    drRow["Event"] = "Annuity";
                                }
                                else if (startDate == endDate)
                                {
                                    drRow["Event"] = "Annuity";
                                }
                                else
                                {
                                    drRow["Event"] = "Annuity";
                                }

                                // With option G the amount grows by 3% on each anniversary of the
                                // first payment. A monthly annuity of 1000 starting on the 10th
                                // pays 1000 for rows 1 to 12, 1030 from row 13 and 1060.9 from row
                                // 25. The step-up needs the stepped date to equal start exactly.
                                if (dr["AnnuOpti"].ToString() == "G" && counter != 0)
                                {
                                    if (amou == 0)
                                    {
                                        amou = Convert.ToDouble(dr["AnnuAmou"]);
                                    }
                                    if (startDate == start)
                                    {
                                        amou = amou + (amou * 0.03);
                                        start = startDate.AddYears(1);
                                    }
                                }
                                else if (dr["AnnuOpti"].ToString() == "G" && counter == 0)
                                {
                                    // helper never changes, so this branch sets the base amount
                                    // and the first anniversary on the first row only, while
                                    // counter is 0.
                                    if (helper == 0)
                                    {
                                        start = startDate.AddYears(1);
                                        amou = Convert.ToDouble(dr["AnnuAmou"]);
                                    }
                                }
                                else
                                {
                                    // Without option G, every row pays the flat AnnuAmou.
                                    amou = Convert.ToDouble(dr["AnnuAmou"]);
                                }
                                counter++;
                                drRow["Amount"] = amou;

                                drRow["Remarks"] = dr["Remarks"].ToString();

                                drRow["ConsAddr"] = dr["ConsAddr"];
                                drRow["DefaMobi"] = dr["DefaMobi"];
                                drRow["BusiEmai"] = dr["BusiEmai"];
                                drRow["DefaLandLine"] = dr["DefaLandLine"];
                                drRow["GrouCode"] = dr["GrouCode"];
                                drRow["EventType"] = dr["InsuShorName"] + "-" + drRow["Event"];

                                // AnnuityDate is the due date with its time dropped, written in
                                // the default DateTime format. AnnuityAmount is the amount after
                                // any step-up.
                                drRow["OtherInfo"] = dr["OtherInfo"] + ",AnnuityDate=" + DateTime.ParseExact(Convert.ToDateTime(drRow["DueDate"]).ToString("dd/MM/yyyy"), "dd/MM/yyyy", null).ToString() + ",AnnuityAmount=" + drRow["Amount"];
                                portFolioCashFlowEventTable.Rows.Add(drRow);

                                // Mode S jumps past the end date, so only one row is produced.
                                // Other modes step from the current date, so a monthly start on
                                // the 31st moves to the 28th or 29th after February and keeps that
                                // day.
                                if (Convert.ToString(dr["AnnuMode"]) == "S")
                                {
                                    startDate = endDate.AddMonths(1);
                                }
                                else
                                {
                                    startDate = startDate.AddMonths(GetModeDiviFact(Convert.ToString(dr["AnnuMode"])));
                                }

                                // After the last payment, the Event of the table's final row is
                                // set to "Annuity", which also turns the mode-S text into
                                // "Annuity". AcceptChanges then marks every cash-flow row as
                                // unchanged.
                                if (startDate > endDate)
                                {
                                    if (portFolioCashFlowEventTable.Rows.Count > 0)
                                    {
                                        portFolioCashFlowEventTable.Rows[portFolioCashFlowEventTable.Rows.Count - 1]["Event"] = "Annuity";

                                        portFolioCashFlowEventTable.AcceptChanges();
                                    }

                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                dtQuery = null;
                tempCashFlowTable = null;
            }
        }



        /// <summary>
        /// To Get Life Insurance Premium Calender Event Data
        /// </summary>
        /// <param name="processParameters"></param>
        internal void GetLifeInsurancePremiumCalenderEventData(string dbName, ProcessParameters processParameters)
        {
            DataTable dtQuery = null;
            DataSet ds = null;
            DataTable tempTable = null;
            DataRow drRow = null;
            int policyKey = 0;

            #region Local Variable

            DateTime startDateComp;
            string recoids = string.Empty;
            int GroupID =0;
            #endregion

            try
            {
                ErrorLogging("GetLifeInsurancePremiumCalenderEventData Started :"); 
                ds = new DataSet();
                dtQuery = new DataTable();
                GroupID = Convert.ToInt32(processParameters.Item("GroupID").Value);
                recoids = "(5,6,7,8)";
                DateTime fromDate = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value);
                DateTime toDate = Convert.ToDateTime(processParameters.Item("PeriodTo").Value);
                int filterBy = Convert.ToInt32(processParameters.Item("FilterBy").Value);
                // Unlike the cash-flow variant, this call also passes PeriodFrom and PeriodTo.
                // ExecuteDataset returns the policy list together with a product table, which
                // GenerateOtherInfoStringForLifeInsurance reads as table 1.
                ds = dataLibrary.ExecuteDataset(CommandType.Text,dbName + "." + DBSettings.DBObjectOwner + ".spLifeInsuranceEventList " + GroupID.ToString() + ",'" + recoids + "'," + CallFrm.ToString() + "," + filterBy.ToString() + ",'" + Convert.ToDateTime(fromDate).ToString("dd/MMM/yyyy") + "','" + Convert.ToDateTime(toDate).ToString("dd/MMM/yyyy") + "'");
                
                // When no tables come back, dtQuery stays the empty table created above and no
                // rows are added.
                if (ds.Tables.Count > 0)
                {
                    dtQuery = GenerateOtherInfoStringForLifeInsurance(ds);
                    
                }

                // The name is set even on an empty result so that dtQuery always carries the same
                // table name.
                dtQuery.TableName = "lifePolicyTable";
                
                if (dtQuery.Rows.Count > 0)
                {
                    // The event table gets them too, because assigning to a missing column throws.
                    foreach (DataTable table in new DataTable[] { dtQuery, portFolioEventTable })
                    {
                        if (!table.Columns.Contains("PayURL"))
                        {
                            table.Columns.Add("PayURL", typeof(string));
                        }
                        if (!table.Columns.Contains("BasicPrem"))
                        {
                            table.Columns.Add("BasicPrem", typeof(Double));
                        }
                        if (!table.Columns.Contains("PaymMode"))
                        {
                            table.Columns.Add("PaymMode", typeof(string));
                        }
                    }
                }

                if (dtQuery.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtQuery.Rows)
                    {
                        DateTime firstpremdateInpPolicy = new DateTime();
                        DateTime appDateInpPolicy = new DateTime();
                        
                        policyKey = Convert.ToInt32(dr["PoliKey"]);
                        
                        // The premium schedule is read per policy without a transaction; each of
                        // its rows is one instalment with a DueDate and an InstPrem.
                        tempTable = PremiumScheduleTableGet(dbName, policyKey, null);


                        // For mode S, or for an empty schedule, appDateInpPolicy stays at
                        // DateTime's default value, so no row is labelled "Last Premium".
                        // appDateInpPolicy is taken from the schedule's last row, so the label
                        // relies on the instalments coming back in date order.
                        if (Convert.ToString(dr["PaymMode"]) != "S" && tempTable.Rows.Count>0)
                        {
                          
                            firstpremdateInpPolicy = Convert.ToDateTime(tempTable.Rows[0]["DueDate"]);
                            appDateInpPolicy = Convert.ToDateTime(tempTable.Rows[tempTable.Rows.Count - 1]["DueDate"]);
                        }

                        // Only instalments inside PeriodFrom to PeriodTo become events. The last
                        // schedule date is taken from the full schedule, so the final instalment
                        // keeps its label even when earlier instalments fall outside the period.
                        foreach (DataRow drTemp in tempTable.Select(" DueDate >= '" + fromDate.ToString() + "' AND DueDate <= '" + toDate.ToString()+"'"))
                        {
                            drRow = portFolioEventTable.NewRow();
                            startDateComp = Convert.ToDateTime(drTemp["DueDate"]);
                            drRow["RecoID"] = portFolioEventTable.Rows.Count + 1;
                            drRow["MembID"] = dr["MembID"];
                            drRow["MembInde"] = dr["MembInde"];
                            drRow["GrouID"] = dr["GrouID"];
                            drRow["GrouName"] = dr["GrouName"];
                            drRow["ScheCode"] = dr["ScheCode"];
                            drRow["DueDate"] =   startDateComp;
                            drRow["InvestmentType"] = dr["InvestmentType"];
                            drRow["Investor"] = dr["Investor"];
                            drRow["Area"] = dr["Area"];
                            drRow["RefNumber"] = dr["RefNumber"];
                            drRow["OtherInfo"] = dr["OtherInfo"];
                            drRow["PayURL"] = dr["PayURL"];
                            // PaymMode in the event row holds the mode's display text from
                            // paymmodeText, not the mode code.
                            drRow["PaymMode"] = dr["paymmodeText"];

                            
                            double basicPrem = Convert.ToDouble(dr["TaxaPrem"]);
                            drRow["BasicPrem"] = basicPrem;

                            if (appDateInpPolicy == startDateComp)
                            {
                                drRow["Event"] = "Last Premium";
                            }
                            else
                            {
                                drRow["Event"] = "Premium";
                            }
                            
                            // Amount is the instalment's own premium from the schedule, not a
                            // premium field on the policy row.
                            drRow["Amount"] = drTemp["InstPrem"];
                            
                          
                            // Remarks combine the policy remarks, the sum assured and the mode
                            // text.
                            drRow["Remarks"] = dr["Remarks"] + " Sum: " + dr["SumAssu"] + "  Mode: " + dr["paymmodeText"];
                            
                            drRow["ConsAddr"] = dr["ConsAddr"];
                            drRow["DefaMobi"] = dr["DefaMobi"];
                            drRow["BusiEmai"] = dr["BusiEmai"];
                            drRow["DefaLandLine"] = dr["DefaLandLine"];
                            drRow["GrouCode"] = dr["GrouCode"];
                            drRow["EventType"] = dr["InsuShorName"] + "-" + drRow["Event"];
                                                       
                            // Each instalment becomes its own event row; several instalments of
                            // the same policy that fall in the period give several rows with the
                            // same RefNumber.
                            portFolioEventTable.Rows.Add(drRow);
                        }

                    }
                }
            }
            catch(Exception errorForLifeInsurancePremiumCalenderEventData)
            {
                ErrorLogging("GetLifeInsurancePremiumCalenderEventData Exception :" + errorForLifeInsurancePremiumCalenderEventData.Message + "Stacktrace :" + errorForLifeInsurancePremiumCalenderEventData.StackTrace);
                throw;
            }
            finally
            {
                dtQuery = null;
                tempTable = null;
            }
        }

        /// <summary>
        /// Appends ",PayBefore=" and a dd/MM/yyyy date to the OtherInfo of each policy in table 0.
        /// The date is 15 days after FUPDate when the product appears in table 1 with ProdGrouID 4
        /// or 3, or when the payment mode is M; otherwise it is 30 days after. Rows are changed in
        /// place and accepted, and the same table is returned.
        /// </summary>
        private DataTable GenerateOtherInfoStringForLifeInsurance(DataSet policyDetails)
        {
            DataTable returnDT = null;
            DataTable tempDT = null;
            DataRow[] tempDrArr = null;
            string newOtherInfo = string.Empty;
            // FUPDate is declared outside the loop. A policy with a null FUPDate therefore reuses
            // the previous policy's date, or today's date for the first policy.
            DateTime FUPDate = DateTime.Today;
            string payBefore = string.Empty;

            try
            {
                returnDT = policyDetails.Tables[0];
                tempDT = policyDetails.Tables[1];

                foreach (DataRow dr in returnDT.Rows)
                {
                    if (dr["FUPDate"] != System.DBNull.Value)
                    {
                        FUPDate = Convert.ToDateTime(dr["FUPDate"]);
                    }

                    // The product lookup is a filter expression on table 1, so table 1 must have
                    // ProdID and ProdGrouID columns.
                    tempDrArr = tempDT.Select("ProdID=" + dr["ProdID"] + " and ProdGrouID in (4,3)");
                    
                    if (tempDrArr != null && tempDrArr.Length > 0)
                    {
                        // For example, a FUPDate on the 20th of a 30-day month plus 15 days gives
                        // the 5th of the next month.
                        payBefore = Convert.ToDateTime(FUPDate.AddDays(15)).ToString("dd/MM/yyyy");
                    }
                    else
                    {
                        if (Convert.ToString(dr["PaymMode"]) == "M")
                        {
                            payBefore = Convert.ToDateTime(FUPDate.AddDays(15)).ToString("dd/MM/yyyy");
                        }
                        else
                        {
                            payBefore = Convert.ToDateTime(FUPDate.AddDays(30)).ToString("dd/MM/yyyy");
                        }

                    }
                    

                    // The text is appended to whatever OtherInfo the policy already holds.
                    dr["OtherInfo"] = dr["OtherInfo"] + ",PayBefore=" + payBefore;
                }

                // AcceptChanges clears the modified state of the rewritten rows before the table
                // is returned for reading.
                returnDT.AcceptChanges();

            }
            catch
            {
                throw;
            }

            return returnDT;
        }


        /// <summary>
        ///for getting Premium Schedule details for a policy
        /// </summary>
        public DataTable PremiumScheduleTableGet(string dbName,int poliKey, IDbTransaction transaction)
        {
            DataTable dt = null;

            try
            {
                // When a transaction is given, the overload that takes it is used so that the read
                // runs inside that transaction; otherwise the read runs on its own.
                if (transaction == null)
                {
                    dt = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spLifePremiumScheduleGet " + poliKey.ToString());
                }
                else
                {
                    dt = dataLibrary.GetDataTable(transaction, dbName + "." + DBSettings.DBObjectOwner + ".spLifePremiumScheduleGet " + poliKey.ToString());
                }
            }
            catch
            {
                throw;
            }
            finally
            {
            }
            return dt;
        }

        /// <summary>
        /// Returns the number of months between payments for a mode code: Y gives 12, H gives 6, Q
        /// gives 3 and M gives 1. S and any other value, including null, give 0.
        /// </summary>
        public int GetModeDiviFact(string premMode)
        {
            int fact = 0;
            switch (premMode)
            {
                case "Y":
                    fact = 12;
                    break;

                case "H":
                    fact = 6;
                    break;

                case "Q":
                    fact = 3;
                    break;

                case "M":
                    fact = 1;
                    break;

                case "S":
                    fact = 0;
                    break;

            }
            return fact;
        }

        /// <summary>
        /// TO Get Bank RD. Investment Event Data
        /// </summary>
        /// <param name="processParameters"></param>
        internal void GetBankRDInvestmentEventData(string dbName, ProcessParameters processParameters)
        {
            DataTable dtable = null;
            int totalInstallments=0;
            int GroupID = 0;
            FixedTermCommon ftCommon = new FixedTermCommon();

            GroupID = Convert.ToInt32(processParameters.Item("GroupID").Value);
            
           

            try
            {
                // A CallFrm parameter, a different key from the CallFrom key that
                // ProcessInvestmentAndPremiumDueData reads, overwrites the field for this query
                // and for later ones. Conversion errors are ignored.
                if (processParameters.Item("CallFrm") != null)
                {
                    CallFrm = Convert.ToInt32(processParameters.Item("CallFrm").Value);
                }
            }
            catch
            {

            }
            int filterBy = Convert.ToInt32(processParameters.Item("FilterBy").Value);
            // Each row from spRDEventList is one deposit account. This method expands each account
            // into installment events in portFolioEventTable, starting at OpenDate and stepping by
            // DepoFreq.
            dtable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spRDEventList " + GroupID.ToString() + "," + CallFrm.ToString() + "," + filterBy.ToString());
            dtable.TableName = "TempRDTable";
            DateTime fromDate = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value);
            DateTime toDate = Convert.ToDateTime(processParameters.Item("PeriodTo").Value);

            foreach (DataRow tableRow in dtable.Rows)
            {
                totalInstallments = 0;
                
                // FixedTermCommon.GetDateDifference fills the count for OpenDate to PeriodTo. The
                // loop then runs for i from 0 to that count inclusive, so i = 0 is OpenDate
                // itself.
                ftCommon.GetDateDifference(Convert.ToString(tableRow["DepoFreq"]), Convert.ToDateTime(tableRow["OpenDate"]), toDate, ref totalInstallments);
                
                DateTime startDate = default(DateTime);
                
                for (int i = 0; i <= totalInstallments; i++)
                {
                    if (Convert.ToDateTime(tableRow["OpenDate"]) <= toDate || Convert.ToDateTime(tableRow["MatuDate"]) >= fromDate)
                    {
                        startDate = Convert.ToDateTime(tableRow["OpenDate"]);
                        DataRow newDr = portFolioEventTable.NewRow();

                        newDr["RecoID"] = portFolioEventTable.Rows.Count + 1;
                        newDr["MembID"] = tableRow["MembID"];
                        newDr["MembInde"] = tableRow["MembInde"];
                        newDr["GrouID"] = tableRow["GrouID"];
                        newDr["GrouName"] = tableRow["GrouName"];
                        newDr["EventType"] = tableRow["InvestmentType"] + "-" + tableRow["Event"];
                        // Each date is OpenDate plus i steps of DepoFreq, measured from OpenDate.
                        // Any code other than D, W, M, Q and H steps by whole years.
                        if (tableRow["DepoFreq"].ToString() == "D")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddDays(i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "W")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddDays(7 * i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "M")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddMonths(i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "Q")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddMonths(3 * i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "H")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddMonths(6 * i);
                        }
                        else  
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddYears(i);
                        }

                        // A date before PeriodFrom builds nothing, and the row object is discarded
                        // without being added.
                        if (startDate >= fromDate)
                        {
                            newDr["ScheCode"] = tableRow["ScheCode"];
                            newDr["DueDate"] = startDate;
                            newDr["OtherInfo"] = tableRow["OtherInfo"] + ",DueDate=" + newDr["DueDate"];
                            newDr["InvestmentType"] = tableRow["InvType"];
                            newDr["Investor"] = tableRow["Investor"];
                            newDr["RefNumber"] = tableRow["RefNumber"];
                            newDr["Area"] = tableRow["Area"];
                            newDr["ConsAddr"] = tableRow["ConsAddr"];
                            newDr["DefaMobi"] = tableRow["DefaMobi"];
                            newDr["BusiEmai"] = tableRow["BusiEmai"];
                            newDr["DefaLandLine"] = tableRow["DefaLandLine"];
                            newDr["GrouCode"] = tableRow["GrouCode"];

                            if (Convert.ToDateTime(tableRow["OpenDate"]) <= startDate || Convert.ToDateTime(tableRow["OpenDate"]) >= startDate)
                            {
                                // The event is "Last Installment" only when MatuDate equals
                                // PeriodTo exactly; otherwise it is "Installment " with a trailing
                                // space.
                                newDr["Event"] = Convert.ToDateTime(tableRow["MatuDate"]) == toDate ? "Last Installment" : "Installment ";
                                newDr["Remarks"] = "Scheme : " + tableRow["InvestmentType"] + " " + tableRow["Remarks"] + "    A/c opened on: " + Convert.ToDateTime(tableRow["opendate"]).ToString("dd/MM/yy");
                                newDr["Amount"] = tableRow["Amount"];
                            }
                            // Only dates on or before PeriodTo are added.
                            if (startDate <= toDate)
                            {
                                // A date on or after the maturity date is not added as an
                                // instalment. The cash-flow methods report the maturity date as a
                                // maturity.
                                if (Convert.ToDateTime(tableRow["MatuDate"]) > startDate)
                                {
                                    portFolioEventTable.Rows.Add(newDr);
                                }
                            }
                        }
                    }
                }
            } 
        }

        /// <summary>
        /// To Get Bank RD. Cash Flow Event Data
        /// </summary>
        /// <param name="processParameters"></param>
        internal void GetBankRDCashFlowEventData(string dbName, ProcessParameters processParameters)
        {
            DataTable dtable = null;
            int totalInstallments = 0;
            int GroupID = 0;

            GroupID = Convert.ToInt32(processParameters.Item("GroupID").Value);

            int filterBy = Convert.ToInt32(processParameters.Item("FilterBy").Value);
            // Reads the same spRDEventList rows as the investment variant but emits maturities
            // only, and writes them into portFolioCashFlowEventTable.
            dtable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spRDEventList " + GroupID.ToString() + "," + CallFrm.ToString() + "," + filterBy.ToString());
            dtable.TableName = "TempRDTable";
            DateTime fromDate = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value);
            DateTime toDate = Convert.ToDateTime(processParameters.Item("PeriodTo").Value);

            foreach (DataRow tableRow in dtable.Rows)
            {
                DateTime startDate = default(DateTime);
                // The step count comes from the TotalInstallments column, not from
                // GetDateDifference.
                totalInstallments = Convert.ToInt32(tableRow["TotalInstallments"]);

                // Passes run for i from 0 to TotalInstallments inclusive, and a row is kept only
                // on the pass whose stepped date equals MatuDate exactly. With monthly deposits
                // and TotalInstallments of 12, a MatuDate twelve months after OpenDate is reported
                // on pass 12. A MatuDate that falls between the stepped dates is never reported.
                for (int i = 0; i <= totalInstallments; i++)
                {
                    if (Convert.ToDateTime(tableRow["OpenDate"]) <= toDate || Convert.ToDateTime(tableRow["MatuDate"]) >= fromDate)
                    {
                        startDate = Convert.ToDateTime(tableRow["OpenDate"]);
                        DataRow newDr = portFolioCashFlowEventTable.NewRow();
                        newDr["RecoID"] = portFolioCashFlowEventTable.Rows.Count + 1;
                        newDr["MembID"] = tableRow["MembID"];
                        newDr["GrouID"] = tableRow["GrouID"];
                        newDr["GrouName"] = tableRow["GrouName"];
                        newDr["EventType"] = tableRow["InvestmentType"] + "-" + tableRow["Event"];


                        if (tableRow["DepoFreq"].ToString() == "D")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddDays(i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "W")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddDays(7 * i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "M")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddMonths(i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "Q")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddMonths(3 * i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "H")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddMonths(6 * i);
                        }
                        else
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddYears(i);
                        }

                        if (startDate >= fromDate)
                        {
                            {
                                newDr["ScheCode"] = tableRow["ScheCode"];
                                newDr["DueDate"] = startDate;
                                newDr["InvestmentType"] = tableRow["InvType"];
                                newDr["Investor"] = tableRow["Investor"];
                                newDr["RefNumber"] = tableRow["RefNumber"];

                                newDr["Area"] = tableRow["Area"];
                                newDr["ConsAddr"] = tableRow["ConsAddr"];
                                newDr["DefaMobi"] = tableRow["DefaMobi"];
                                newDr["BusiEmai"] = tableRow["BusiEmai"];
                                newDr["DefaLandLine"] = tableRow["DefaLandLine"];
                                newDr["GrouCode"] = tableRow["GrouCode"];

                                if (Convert.ToDateTime(tableRow["MatuDate"]) == startDate)
                                {
                                    newDr["OtherInfo"] = tableRow["OtherInfo"] + ",MaturityDate=" + tableRow["MatuDate"];
                                    newDr["Event"] = "Maturity";
                                    newDr["EventType"] = tableRow["InvestmentType"] + "-" + newDr["Event"];
                                    newDr["Remarks"] = "Scheme : " + tableRow["InvestmentType"] + " " + tableRow["Remarks"] + "   Invested on: " + Convert.ToDateTime(tableRow["opendate"]).ToString("dd/MM/yy");
                                    // The amount is the maturity amount, not the deposit amount
                                    // used for installment rows.
                                    newDr["Amount"] = tableRow["MatuAmou"];

                                    // The maturity must also fall between PeriodFrom, checked
                                    // above, and PeriodTo.
                                    if (startDate <= toDate)
                                    {
                                        portFolioCashFlowEventTable.Rows.Add(newDr);
                                    }
                                }
                            }
                        }
                    }
                }
            }  
        }

        /// <summary>
        /// Adds one Maturity row per spRDEventList account, at its MatuDate and with its MatuAmou,
        /// without stepping through installments. The caller's RowFilter is what limits these rows
        /// to the reported dates.
        /// </summary>
        internal void GetBankRDProjectedCashFlowEventData(string dbName, ProcessParameters processParameters)
        {
            DataTable dtable = null;           
            int GroupID = 0;

            GroupID = Convert.ToInt32(processParameters.Item("GroupID").Value);

            int filterBy = Convert.ToInt32(processParameters.Item("FilterBy").Value);
            dtable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spRDEventList " + GroupID.ToString() + "," + CallFrm.ToString() + "," + filterBy.ToString());
            dtable.TableName = "TempRDTable";
            DateTime fromDate = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value);
            DateTime toDate = Convert.ToDateTime(processParameters.Item("PeriodTo").Value);

            foreach (DataRow tableRow in dtable.Rows)
            {
                DateTime startDate = default(DateTime);
                
                if ((Convert.ToDateTime(tableRow["MatuDate"]) <= toDate || Convert.ToDateTime(tableRow["MatuDate"]) >= fromDate))
                {
                    startDate = Convert.ToDateTime(tableRow["MatuDate"]);
                    DataRow newDr = portFolioCashFlowEventTable.NewRow();
                    newDr["RecoID"] = portFolioCashFlowEventTable.Rows.Count + 1;
                    newDr["MembID"] = tableRow["MembID"];
                    newDr["MembInde"] = tableRow["MembInde"];
                    newDr["GrouID"] = tableRow["GrouID"];
                    newDr["GrouName"] = tableRow["GrouName"];
                    newDr["ScheCode"] = tableRow["ScheCode"];
                    newDr["DueDate"] = startDate;
                    newDr["OtherInfo"] = tableRow["OtherInfo"] + ",MaturityDate=" + newDr["DueDate"];
                    newDr["InvestmentType"] = tableRow["InvType"];
                    newDr["Investor"] = tableRow["Investor"];
                    newDr["Area"] = tableRow["Area"];
                    newDr["RefNumber"] = tableRow["RefNumber"];
                    newDr["Event"] = "Maturity";
                    newDr["Remarks"] = "Scheme : " + tableRow["InvestmentType"] + " " + tableRow["Remarks"] + "  A/c opened on: " + Convert.ToDateTime(tableRow["opendate"]).ToString("dd/MM/yy");
                    newDr["Amount"] = tableRow["MatuAmou"];
                    // EventType uses the source row's Event text, while Event itself is fixed to
                    // "Maturity".
                    newDr["EventType"] = tableRow["InvestmentType"] + "-" + tableRow["Event"];
                    portFolioCashFlowEventTable.Rows.Add(newDr);
                }
            }
        }

        /// <summary>
        /// To Get Bank RDScheMast. Investment Event Data
        /// </summary>
        /// <param name="processParameters"></param>
        internal void GetBankRDScheMastInvestmentEventData(string dbName, ProcessParameters processParameters)
        {
            DataTable dtable = null;
            int totalInstallments = 0;
            int GroupID = 0;
            FixedTermCommon ftCommon = new FixedTermCommon();

            GroupID = Convert.ToInt32(processParameters.Item("GroupID").Value);

            

            try
            {
                if (processParameters.Item("CallFrm") != null)
                {
                    CallFrm = Convert.ToInt32(processParameters.Item("CallFrm").Value);
                }
            }
            catch
            {

            }
            int filterBy = Convert.ToInt32(processParameters.Item("FilterBy").Value);
            // This is the same expansion as GetBankRDInvestmentEventData, but it is fed by
            // spRDScheMastEventList instead of spRDEventList.
            dtable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spRDScheMastEventList " + GroupID.ToString() + "," + CallFrm.ToString() + "," + filterBy.ToString());
            dtable.TableName = "TempRDTable";
            DateTime fromDate = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value);
            DateTime toDate = Convert.ToDateTime(processParameters.Item("PeriodTo").Value);

            foreach (DataRow tableRow in dtable.Rows)
            {
                totalInstallments = 0;

                // As in the RD variant, the count fills from OpenDate to PeriodTo, and the loop
                // includes i = 0 for OpenDate itself.
                ftCommon.GetDateDifference(Convert.ToString(tableRow["DepoFreq"]), Convert.ToDateTime(tableRow["OpenDate"]), toDate, ref totalInstallments);

                DateTime startDate = default(DateTime);

                for (int i = 0; i <= totalInstallments; i++)
                {
                    if (Convert.ToDateTime(tableRow["OpenDate"]) <= toDate || Convert.ToDateTime(tableRow["MatuDate"]) >= fromDate)
                    {
                        startDate = Convert.ToDateTime(tableRow["OpenDate"]);
                        DataRow newDr = portFolioEventTable.NewRow();

                        newDr["RecoID"] = portFolioEventTable.Rows.Count + 1;
                        newDr["MembID"] = tableRow["MembID"];
                        newDr["MembInde"] = tableRow["MembInde"];
                        newDr["GrouID"] = tableRow["GrouID"];
                        newDr["GrouName"] = tableRow["GrouName"];
                        newDr["EventType"] = tableRow["InvestmentType"] + "-" + tableRow["Event"];
                        if (tableRow["DepoFreq"].ToString() == "D")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddDays(i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "W")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddDays(7 * i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "M")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddMonths(i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "Q")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddMonths(3 * i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "H")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddMonths(6 * i);
                        }
                        else
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddYears(i);
                        }

                        if (startDate >= fromDate)
                        {
                            newDr["ScheCode"] = tableRow["ScheCode"];
                            newDr["DueDate"] = startDate;
                            newDr["OtherInfo"] = tableRow["OtherInfo"] + ",DueDate=" + newDr["DueDate"];
                            newDr["InvestmentType"] = tableRow["InvType"];
                            newDr["Investor"] = tableRow["Investor"];
                            newDr["RefNumber"] = tableRow["RefNumber"];
                            newDr["ConsAddr"] = tableRow["ConsAddr"];
                            newDr["DefaMobi"] = tableRow["DefaMobi"];
                            newDr["BusiEmai"] = tableRow["BusiEmai"];
                            newDr["DefaLandLine"] = tableRow["DefaLandLine"];
                            newDr["GrouCode"] = tableRow["GrouCode"];
                            newDr["Area"] = tableRow["Area"];

                            if (Convert.ToDateTime(tableRow["OpenDate"]) <= startDate || Convert.ToDateTime(tableRow["OpenDate"]) >= startDate)
                            {
                                newDr["Event"] = Convert.ToDateTime(tableRow["MatuDate"]) == toDate ? "Last Installment" : "Installment ";
                                newDr["Remarks"] = "Scheme : " + tableRow["InvestmentType"] + " " + tableRow["Remarks"] + "  A/c opened on: " + Convert.ToDateTime(tableRow["opendate"]).ToString("dd/MM/yy");
                                newDr["Amount"] = tableRow["Amount"];
                            }
                            if (startDate <= toDate)
                            {
                                // As in the RD variant, a stepped date on or after MatuDate is not
                                // added as an installment.
                                if (Convert.ToDateTime(tableRow["MatuDate"]) > startDate)
                                {
                                    portFolioEventTable.Rows.Add(newDr);
                                }
                            }
                        }
                    }
                }
            }  
        }

        /// <summary>
        /// To Get Bank RDScheMast. Cash Flow Event Data
        /// </summary>
        /// <param name="processParameters"></param>
        internal void GetBankRDScheMastCashFlowEventData(string dbName, ProcessParameters processParameters)
        {
            DataTable dtable = null;
            int totalInstallments = 0;
            int GroupID = 0;

            GroupID = Convert.ToInt32(processParameters.Item("GroupID").Value);

            int filterBy = Convert.ToInt32(processParameters.Item("FilterBy").Value);
            // This is the maturity-only counterpart fed by spRDScheMastEventList.
            // ProcessInvestmentAndPremiumDueData calls it only in its 12-parameter branch.
            dtable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spRDScheMastEventList " + GroupID.ToString() + "," + CallFrm.ToString() + "," + filterBy.ToString());
            dtable.TableName = "TempRDTable";
            DateTime fromDate = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value);
            DateTime toDate = Convert.ToDateTime(processParameters.Item("PeriodTo").Value);

            foreach (DataRow tableRow in dtable.Rows)
            {
                DateTime startDate = default(DateTime);
                totalInstallments = Convert.ToInt32(tableRow["TotalInstallments"]);

                for (int i = 0; i <= totalInstallments; i++)
                {
                    if (Convert.ToDateTime(tableRow["OpenDate"]) <= toDate || Convert.ToDateTime(tableRow["MatuDate"]) >= fromDate)
                    {
                        startDate = Convert.ToDateTime(tableRow["OpenDate"]);
                        DataRow newDr = portFolioCashFlowEventTable.NewRow();
                        newDr["RecoID"] = portFolioCashFlowEventTable.Rows.Count + 1;
                        newDr["MembID"] = tableRow["MembID"];
                        newDr["GrouID"] = tableRow["GrouID"];
                        newDr["GrouName"] = tableRow["GrouName"];
                        newDr["EventType"] = tableRow["InvestmentType"] + "-" + tableRow["Event"];


                        if (tableRow["DepoFreq"].ToString() == "D")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddDays(i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "W")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddDays(7 * i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "M")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddMonths(i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "Q")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddMonths(3 * i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "H")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddMonths(6 * i);
                        }
                        else
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddYears(i);
                        }

                        if (startDate >= fromDate)
                        {
                            {
                                newDr["ScheCode"] = tableRow["ScheCode"];
                                newDr["DueDate"] = startDate;
                                // InvestmentType comes from the InvestmentType column here,
                                // whereas the RD variant reads InvType.
                                newDr["InvestmentType"] = tableRow["InvestmentType"];
                                newDr["Investor"] = tableRow["Investor"];
                                newDr["RefNumber"] = tableRow["RefNumber"];
                                newDr["Area"] = tableRow["Area"];
                                newDr["ConsAddr"] = tableRow["ConsAddr"];
                                newDr["DefaMobi"] = tableRow["DefaMobi"];
                                newDr["BusiEmai"] = tableRow["BusiEmai"];
                                newDr["DefaLandLine"] = tableRow["DefaLandLine"];
                                newDr["GrouCode"] = tableRow["GrouCode"];

                                if (Convert.ToDateTime(tableRow["MatuDate"]) == startDate)
                                {
                                    newDr["OtherInfo"] = tableRow["OtherInfo"] + ",MaturityDate=" + tableRow["MatuDate"];
                                    newDr["Event"] = "Maturity";
                                    newDr["EventType"] = tableRow["InvestmentType"] + "-" + newDr["Event"];
                                    // In this variant Remarks have no "Scheme :" prefix.
                                    newDr["Remarks"] = tableRow["Remarks"] + "   Invested on: " + Convert.ToDateTime(tableRow["opendate"]).ToString("dd/MM/yy");
                                    newDr["Amount"] = tableRow["MatuAmou"];

                                    if (startDate <= toDate)
                                    {
                                        portFolioCashFlowEventTable.Rows.Add(newDr);
                                    }
                                }
                            }
                        }
                    }
                }
            }  
        }

        /// <summary>
        /// To Get Bank. Investment Event Data
        /// </summary>
        /// <param name="processParameters"></param>
        internal void GetBankFDInvestmentEventData(string dbName, ProcessParameters processParameters)
        {
            DataTable dtable = null;
            int totalInstallments = 0;
            int GroupID = 0;
            FixedTermCommon ftCommon = new FixedTermCommon();

            GroupID = Convert.ToInt32(processParameters.Item("GroupID").Value);

            
            try
            {
                if (processParameters.Item("CallFrm") != null)
                {
                    CallFrm = Convert.ToInt32(processParameters.Item("CallFrm").Value);
                }
            }
            catch
            {

            }
            int filterBy = Convert.ToInt32(processParameters.Item("FilterBy").Value);
            // Applies the same stepping as the deposit installment helpers, fed by spFDEventList,
            // and writes to portFolioEventTable.
            dtable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spFDEventList " + GroupID.ToString() + "," + CallFrm.ToString() + "," + filterBy.ToString());
            dtable.TableName = "TempRDTable";
            DateTime fromDate = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value);
            DateTime toDate = Convert.ToDateTime(processParameters.Item("PeriodTo").Value);

            foreach (DataRow tableRow in dtable.Rows)
            {
                totalInstallments = 0;
                
                // The count runs from OpenDate to PeriodTo, and i = 0 again stands for OpenDate
                // itself.
                ftCommon.GetDateDifference(Convert.ToString(tableRow["DepoFreq"]), Convert.ToDateTime(tableRow["OpenDate"]), toDate, ref totalInstallments);
                
                DateTime startDate = default(DateTime);
                
                for (int i = 0; i <= totalInstallments; i++)
                {
                    if (Convert.ToDateTime(tableRow["OpenDate"]) <= toDate || Convert.ToDateTime(tableRow["MatuDate"]) >= fromDate)
                    {
                        startDate = Convert.ToDateTime(tableRow["OpenDate"]);
                        DataRow newDr = portFolioEventTable.NewRow();

                        newDr["RecoID"] = portFolioEventTable.Rows.Count + 1;
                        newDr["MembID"] = tableRow["MembID"];
                        newDr["MembInde"] = tableRow["MembInde"];
                        newDr["GrouID"] = tableRow["GrouID"];
                        newDr["GrouName"] = tableRow["GrouName"];
                        newDr["EventType"] = tableRow["InvestmentType"] + "-" + tableRow["Event"];
                        if (tableRow["DepoFreq"].ToString() == "D")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddDays(i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "W")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddDays(7 * i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "M")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddMonths(i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "Q")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddMonths(3 * i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "H")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddMonths(6 * i);
                        }
                        else
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddYears(i);
                        }

                        if (startDate >= fromDate)
                        {
                            newDr["ScheCode"] = tableRow["ScheCode"];
                            newDr["DueDate"] = startDate;
                            newDr["OtherInfo"] = tableRow["OtherInfo"] + ",DueDate=" + newDr["DueDate"];
                            newDr["InvestmentType"] = tableRow["InvestmentType"];
                            newDr["Investor"] = tableRow["Investor"];
                            newDr["RefNumber"] = tableRow["RefNumber"];
                            newDr["ConsAddr"] = tableRow["ConsAddr"];
                            newDr["DefaMobi"] = tableRow["DefaMobi"];
                            newDr["BusiEmai"] = tableRow["BusiEmai"];
                            newDr["DefaLandLine"] = tableRow["DefaLandLine"];
                            newDr["GrouCode"] = tableRow["GrouCode"];
                            newDr["Area"] = tableRow["Area"];
                            if (Convert.ToDateTime(tableRow["OpenDate"]) <= startDate || Convert.ToDateTime(tableRow["OpenDate"]) >= startDate)
                            {
                                newDr["Event"] = Convert.ToDateTime(tableRow["MatuDate"]) == toDate ? "Maturity" : "Maturity ";
                                newDr["Remarks"] = tableRow["Remarks"] + "    A/c opened on: " + Convert.ToDateTime(tableRow["opendate"]).ToString("dd/MM/yy"); ;
                                newDr["Amount"] = tableRow["Amount"];
                            }
                            if (startDate <= toDate)
                            {
                                if (Convert.ToDateTime(tableRow["MatuDate"]) < startDate)
                                {
                                     portFolioEventTable.Rows.Add(newDr);
                                }
                            }
                        }
                    }
                }
            }  
        }

        /// <summary>
        /// To Get Bank. Cash Flow Event Data
        /// </summary>
        /// <param name="processParameters"></param>
        internal void GetBankFDCashFlowEventData(string dbName, ProcessParameters processParameters)
        {
            DataTable dtable = null;
            int totalInstallments = 0;
            int GroupID = 0;

            GroupID = Convert.ToInt32(processParameters.Item("GroupID").Value);

            int filterBy = Convert.ToInt32(processParameters.Item("FilterBy").Value);
            // This is the maturity-only counterpart fed by spFDEventList. A row is kept when
            // OpenDate plus i steps of DepoFreq lands exactly on MatuDate within the period.
            dtable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spFDEventList " + GroupID.ToString() + "," + CallFrm.ToString() + "," + filterBy.ToString());
            dtable.TableName = "TempRDTable";
            DateTime fromDate = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value);
            DateTime toDate = Convert.ToDateTime(processParameters.Item("PeriodTo").Value);

            foreach (DataRow tableRow in dtable.Rows)
            {
                DateTime startDate = default(DateTime);
                totalInstallments = Convert.ToInt32(tableRow["TotalInstallments"]);

                for (int i = 0; i <= totalInstallments; i++)
                {
                    if (Convert.ToDateTime(tableRow["OpenDate"]) <= toDate || Convert.ToDateTime(tableRow["MatuDate"]) >= fromDate)
                    {
                        startDate = Convert.ToDateTime(tableRow["OpenDate"]);
                        DataRow newDr = portFolioCashFlowEventTable.NewRow();
                        newDr["RecoID"] = portFolioCashFlowEventTable.Rows.Count + 1;
                        newDr["MembID"] = tableRow["MembID"];
                        newDr["GrouID"] = tableRow["GrouID"];
                        newDr["GrouName"] = tableRow["GrouName"];
                        newDr["EventType"] = tableRow["InvestmentType"] + "-" + tableRow["Event"];


                        if (tableRow["DepoFreq"].ToString() == "D")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddDays(i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "W")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddDays(7 * i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "M")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddMonths(i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "Q")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddMonths(3 * i);
                        }
                        else if (tableRow["DepoFreq"].ToString() == "H")
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddMonths(6 * i);
                        }
                        else
                        {
                            startDate = Convert.ToDateTime(tableRow["OpenDate"]).AddYears(i);
                        }

                        if (startDate >= fromDate)
                        {                              
                            newDr["ScheCode"] = tableRow["ScheCode"];
                            newDr["DueDate"] = startDate;
                            newDr["InvestmentType"] = tableRow["InvestmentType"];
                            newDr["Investor"] = tableRow["Investor"];
                            newDr["RefNumber"] = tableRow["RefNumber"];
                            newDr["Area"] = tableRow["Area"];
                            newDr["ConsAddr"] = tableRow["ConsAddr"];
                            newDr["DefaMobi"] = tableRow["DefaMobi"];
                            newDr["BusiEmai"] = tableRow["BusiEmai"];
                            newDr["DefaLandLine"] = tableRow["DefaLandLine"];
                            newDr["GrouCode"] = tableRow["GrouCode"];

                            if (Convert.ToDateTime(tableRow["MatuDate"]) == startDate)
                            {
                                newDr["OtherInfo"] = tableRow["OtherInfo"] + ",MaturityDate=" + tableRow["MatuDate"];
                                newDr["Event"] = "Maturity";
                                newDr["EventType"] = tableRow["InvestmentType"] + "-" + newDr["Event"];

                                newDr["Remarks"] = tableRow["Remarks"] + "   Invested on: " + Convert.ToDateTime(tableRow["opendate"]).ToString("dd/MM/yy"); ;
                                newDr["Amount"] = tableRow["MatuAmou"];
                                if (startDate <= toDate)
                                {
                                    portFolioCashFlowEventTable.Rows.Add(newDr);
                                }
                            }
                        }
                    }
                }
            }  
        }


        /// <summary>
        /// TO Get Misc. CashFlow Event Data
        /// </summary>
        /// <param name="processParameters"></param>
        internal void GetMISCashFlowEventData(string dbName, ProcessParameters processParameters)
        {
            DataTable dtable = null;
            
            int GroupID = 0;

            GroupID = Convert.ToInt32(processParameters.Item("GroupID").Value);

           

            int filterBy = Convert.ToInt32(processParameters.Item("FilterBy").Value);
            // Reads spRDEventList and adds one Maturity row per account at MatuDate, like
            // GetBankRDProjectedCashFlowEventData, but takes InvestmentType from the
            // InvestmentType column.
            dtable = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spRDEventList " + GroupID.ToString() + "," + CallFrm.ToString() + "," + filterBy.ToString());
            dtable.TableName = "TempRDTable";
            DateTime fromDate = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value);
            DateTime toDate = Convert.ToDateTime(processParameters.Item("PeriodTo").Value);

            foreach (DataRow tableRow in dtable.Rows)
            {
                DateTime startDate = default(DateTime);
               
                if (Convert.ToDateTime(tableRow["MatuDate"]) <= toDate || Convert.ToDateTime(tableRow["MatuDate"]) >= fromDate)
                {
                    startDate = Convert.ToDateTime(tableRow["MatuDate"]);
                    DataRow newDr = portFolioCashFlowEventTable.NewRow();
                    newDr["RecoID"] = portFolioCashFlowEventTable.Rows.Count + 1;
                    newDr["MembID"] = tableRow["MembID"];
                    newDr["MembInde"] = tableRow["MembInde"];
                    newDr["GrouID"] = tableRow["GrouID"];
                    newDr["GrouName"] = tableRow["GrouName"];
                    newDr["ScheCode"] = tableRow["ScheCode"];
                    newDr["DueDate"] = startDate;
                    newDr["OtherInfo"] = tableRow["OtherInfo"] + ",MaturityDate=" + newDr["DueDate"];
                    newDr["InvestmentType"] = tableRow["InvestmentType"];
                    newDr["Investor"] = tableRow["Investor"];
                    newDr["Area"] = tableRow["Area"];
                    newDr["RefNumber"] = tableRow["RefNumber"];
                    newDr["Event"] = "Maturity";
                    // A DataRow looks up column names without regard to case when the names are
                    // unique, so "matuamou" finds MatuAmou, just as "opendate" finds OpenDate
                    // elsewhere.
                    newDr["Remarks"] = tableRow["Remarks"] + " Sum assured: " + tableRow["matuamou"];
                    newDr["Amount"] = tableRow["MatuAmou"];
                    newDr["EventType"] = tableRow["InvestmentType"] + "-" + tableRow["Event"];
                    portFolioCashFlowEventTable.Rows.Add(newDr);
                }
            }  
        }

        /// <summary>
        /// Writes a message to the daily log file when debug mode is enabled
        /// </summary>
        /// <param name="logMessage"></param>
        public void ErrorLogging(string logMessage)
        {
            // The file name carries the date as MMddyy, so a new file starts each day, inside an
            // ErrorLog folder under the application's base directory.
            string logFilePath = "ErrorLog\\ErrorCWP-" + DateTime.Now.ToString("MMddyy") + ".log";
            logFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, logFilePath);
            logFilePath = Path.GetFullPath(logFilePath);
            string logDirectory = Path.GetDirectoryName(logFilePath);
            // DebugMode must be present in appSettings and must parse as a boolean. When it is
            // false nothing is written, and the folder is not created.
            string debugMode = ConfigurationManager.AppSettings["DebugMode"].ToString();
            if (Convert.ToBoolean(debugMode))
            {
                if (!Directory.Exists(logDirectory))
                {
                    Directory.CreateDirectory(logDirectory);
                }
                // FileShare.ReadWrite lets other writers and readers keep the file open while this
                // entry is appended. Each entry is the timestamp followed directly by the message,
                // then a dashed separator line.
                using (FileStream fileStream = new FileStream(logFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    using (StreamWriter writer = new StreamWriter(fileStream))
                    {
                        writer.WriteLine(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + logMessage);
                        writer.WriteLine("---------------------");
                        writer.Flush();
                    }
                }
            }
        }


        /// <summary>
        /// Adds the SIP schema's columns to portFolioEventTable and one row per listed due date
        /// within the period. It expects table 0 to hold SIP details and table 1 their due dates
        /// keyed by SIPID.
        /// </summary>
        internal void GetMFSIPData(string dbName, ProcessParameters processParameters)
        {
            int filterBy = Convert.ToInt32(processParameters.Item("FilterBy").Value);
            DataSet sipDataSet = null;
            DataTable sipDueDT = null;
            DataTable sipDueListDT = null;

            DateTime fromDate = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value);
            DateTime toDate = Convert.ToDateTime(processParameters.Item("PeriodTo").Value);
            DateTime matuDate;
            DateTime dueDate;
            int sipid = 0;

                // The arguments are FilterBy, CallFrm, two zeros and the period written as
                // dd-MMM-yyyy text.
                sipDataSet = dataLibrary.ExecuteDataset(CommandType.Text, dbName + "." + DBSettings.DBObjectOwner + ".GetMFSIPDueEventList " + filterBy.ToString() + "," + CallFrm.ToString()+",0,0,'"+fromDate.ToString("dd-MMM-yyyy")+"','"+toDate.ToString("dd-MMM-yyyy")+"'");
                try
                {
                    if (sipDataSet != null)
                    {
                        sipDueDT = sipDataSet.Tables[0];
                        sipDueDT.TableName = "TempSIPTable";

                        sipDueListDT = sipDataSet.Tables[1];

                        ErrorLogging("GetMFSIPData TempSIPData: " + Convert.ToString(sipDueDT.Rows.Count));
                        ErrorLogging("GetMFSIPData dtSIPDueList: " + Convert.ToString(sipDueListDT.Rows.Count));
                        // Merging an empty clone with MissingSchemaAction.Add copies only the
                        // columns that portFolioEventTable lacks, and adds no rows.
                        portFolioEventTable.Merge(sipDueDT.Clone(), false, MissingSchemaAction.Add);
                        if (sipDueDT.Rows.Count > 0)
                        {
                            foreach (DataRow tablerow in sipDueDT.Rows)
                            {
                                // Only consecutive rows with the same SIPID are skipped, because
                                // sipid remembers just the previous one. A first row with SIPID 0
                                // is also skipped, since sipid starts at 0.
                                if (sipid == Convert.ToInt32(tablerow["SIPID"]))
                                    continue;

                                sipid = Convert.ToInt32(tablerow["SIPID"]);
                                ErrorLogging("GetMFSIPData sipID: " + Convert.ToString(sipid));

                                // fromDate is overwritten with the plan's StarDate, so for each
                                // plan the EndDate check below compares against the plan start
                                // rather than PeriodFrom.
                                fromDate = Convert.ToDateTime(tablerow["StarDate"]);
                                matuDate = Convert.ToDateTime(tablerow["EndDate"]);
                                dueDate = Convert.ToDateTime(tablerow["StarDate"]);

                                ErrorLogging("GetMFSIPData matuDate: " + Convert.ToString(matuDate));
                                ErrorLogging("GetMFSIPData dueDate: " + Convert.ToString(dueDate));

                                // The loop walks this plan's due dates from the due list in the
                                // order Select returns them. Select runs again on each pass, once
                                // for the loop bound and once for the current row.
                                for (int i = 0; i < sipDueListDT.Select("SIPID="+sipid).Length; i++)
                                {
                                    ErrorLogging("GetMFSIPData newSIPRow: ");
                                    DataRow newDr = portFolioEventTable.NewRow();

                                    // The two columns are added on first need, in case the merge
                                    // did not supply them.
                                    if (!portFolioEventTable.Columns.Contains("DueDate"))
                                    {
                                        portFolioEventTable.Columns.Add("DueDate", typeof(DateTime));
                                    }
                                    if (!portFolioEventTable.Columns.Contains("EventType"))
                                    {
                                        portFolioEventTable.Columns.Add("EventType", typeof(string));
                                    }

                                    dueDate = Convert.ToDateTime(sipDueListDT.Select("SIPID=" + sipid)[i]["DueDate"]);

                                    ErrorLogging("GetMFSIPData dueDate: " + Convert.ToString(dueDate));

                                    // A row is kept when the plan starts on or before PeriodTo,
                                    // the due date is not before StarDate, and EndDate is not
                                    // before StarDate.
                                    if (Convert.ToDateTime(tablerow["StarDate"]) <= toDate && Convert.ToDateTime(tablerow["StarDate"]) <= dueDate && Convert.ToDateTime(tablerow["EndDate"]) >= fromDate)
                                    {
                                        ErrorLogging("GetMFSIPData portFolioEventTable Count: " + Convert.ToString(portFolioEventTable.Rows.Count));
                                        newDr["RecoID"] = portFolioEventTable.Rows.Count + 1;
                                        newDr["MembID"] = tablerow["MembID"];
                                        newDr["MembInde"] = tablerow["MembInde"];
                                        newDr["GrouName"] = tablerow["GrouName"];
                                        newDr["GrouID"] = tablerow["GrouID"];
                                        newDr["ScheCode"] = tablerow["ScheCode"];
                                        newDr["DueDate"] = dueDate;
                                        newDr["InvestmentType"] = tablerow["InvestmentType"];
                                        newDr["Investor"] = tablerow["Investor"];
                                        newDr["Area"] = tablerow["Area"];
                                        newDr["RefNumber"] = tablerow["RefNumber"];
                                        newDr["ConsAddr"] = tablerow["ConsAddr"];
                                        newDr["DefaMobi"] = tablerow["DefaMobi"];
                                        newDr["BusiEmai"] = tablerow["BusiEmai"];
                                        newDr["DefaLandLine"] = tablerow["DefaLandLine"];
                                        newDr["GrouCode"] = tablerow["GrouCode"];
                                        newDr["OtherInfo"] = tablerow["OtherInfo"] + ",DueDate=" + dueDate.ToString("dd/MM/yyyy");
                                        // A due date before EndDate is labelled as an instalment,
                                        // and one equal to EndDate is labelled "Last SIP".
                                        if (dueDate < matuDate)
                                        {
                                            newDr["Event"] = "SIP Installment";
                                            
                                        }
                                        else if (dueDate == matuDate)
                                        {
                                            newDr["Event"] = "Last SIP";
                                        }
                                        
                                        newDr["Amount"] = tablerow["Amount"];

                                        newDr["Remarks"] = tablerow["Remarks"];
                                        // When the plan has no account number, the folio's bank
                                        // account is used instead. Nothing is appended when both
                                        // are empty.
                                        if (tablerow["AccountNo"] == System.DBNull.Value || Convert.ToString(tablerow["AccountNo"]) == "")
                                        {
                                            newDr["Remarks"] = newDr["Remarks"] + (tablerow["FolioBankAccNo"] == System.DBNull.Value || Convert.ToString(tablerow["FolioBankAccNo"]) == "" ? "" : " Debit Account: " + tablerow["FolioBankAccNo"]);
                                        }
                                        else
                                        {
                                            newDr["Remarks"] = newDr["Remarks"] + (tablerow["AccountNo"] == System.DBNull.Value || Convert.ToString(tablerow["AccountNo"]) == "" ? "" : " Debit Account: " + tablerow["AccountNo"]);

                                        }
                                        if (tablerow["BankName"].ToString() != "")
                                        {
                                            newDr["Remarks"] = newDr["Remarks"] + " (" + (tablerow["BankName"] == System.DBNull.Value || Convert.ToString(tablerow["BankName"]) == "" ? tablerow["FolioBank"] : tablerow["BankName"]) + ")";
                                        }
                                        // EventType is built after Event is set, so it carries the
                                        // SIP label, for example "X-Last SIP".
                                        newDr["EventType"] = newDr["InvestmentType"] + "-" + newDr["Event"];


                                        // Due dates after PeriodTo are not added, and the loop
                                        // ends after the first due date that passes EndDate.
                                        if (dueDate <= toDate)
                                        {
                                            portFolioEventTable.Rows.Add(newDr);
                                        }
                                    }
                                    
                                    ErrorLogging("GetMFSIPData End: ");
                                    if (dueDate > matuDate)
                                    {
                                        break;
                                    }
                                }
                            }

                        }
                    }
                }
                catch (Exception errorForSIPData)
                {
                    ErrorLogging("GetMFSIPData Exception: " + Convert.ToString(errorForSIPData.Message) + "Stacktrace :" + Convert.ToString(errorForSIPData.StackTrace));
                    throw;
                }
            }

        /// <summary>
        /// Expands each row of spGetFDInterestEventList, selected by the GrouID and MembID
        /// parameters, into interest events in a new table with the query's schema. Dates step from
        /// Opendate by Frequency up to PeriodTo and MatuDate, and the opening date itself gets no
        /// row. For monthly interest from an Opendate on the 1st, with PeriodTo three months later
        /// on the 1st, the count is 4 and rows fall at one, two and three months.
        /// </summary>
        internal DataTable GetFDInterestData(string dbName, ProcessParameters processParameters)
        {
            int filterBy = Convert.ToInt32(processParameters.Item("FilterBy").Value);
            int grouid = Convert.ToInt32(processParameters.Item("GrouID").Value);
            int membid = Convert.ToInt32(processParameters.Item("MembID").Value);

            DataTable FDDataTabl = null;
            DataTable fdInterestData = new DataTable();
            DateTime dtpFromDate = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value);
            DateTime dtpToDate = Convert.ToDateTime(processParameters.Item("PeriodTo").Value);
            int NoOfInst = 0;
           
                FDDataTabl = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spGetFDInterestEventList " + grouid.ToString() + "," + membid.ToString());
                FDDataTabl.TableName = "TempSIPTable";
                DataTable dt = FDDataTabl.Copy();
                fdInterestData = FDDataTabl.Clone();
                              
                if (FDDataTabl.Rows.Count > 0)
                {
                    foreach (DataRow tablerow in FDDataTabl.Rows)
                    {
                        // dtpFromDate is replaced by Opendate for each row, so both the count and
                        // the MatuDate check below use the opening date rather than PeriodFrom.
                        dtpFromDate = Convert.ToDateTime(tablerow["Opendate"]);
                        NoOfInst = 0;

                        GetDateDifference(tablerow["Frequency"].ToString(), dtpFromDate, dtpToDate, ref NoOfInst);

                        DateTime startDate;
                        startDate = new DateTime();
                        DateTime endDate;
                        endDate = new DateTime();
                        DateTime statTodate = Convert.ToDateTime(tablerow["Opendate"]);
                        for (int i = 1; i <= NoOfInst; i++)
                        {
                            DataRow newDr = fdInterestData.NewRow();

                            startDate = Convert.ToDateTime(tablerow["Opendate"]);
                            endDate = Convert.ToDateTime(tablerow["MatuDate"]);
                            {
                                if (Convert.ToDateTime(tablerow["Opendate"]) <= dtpToDate && Convert.ToDateTime(tablerow["Opendate"]) <= statTodate && Convert.ToDateTime(tablerow["MatuDate"]) >= dtpFromDate)
                                {
                                    // RecoID numbers rows within this table only. The merge into
                                    // the cash-flow table keeps these values.
                                    newDr["RecoID"] = fdInterestData.Rows.Count + 1;
                                    newDr["MembID"] = tablerow["MembID"];
                                    newDr["MembInde"] = tablerow["MembInde"];
                                    newDr["GrouName"] = tablerow["GrouName"];
                                    newDr["GrouID"] = tablerow["GrouID"];
                                    newDr["ScheCode"] = tablerow["ScheCode"];
                                    newDr["DueDate"] = statTodate;
                                    newDr["InvestmentType"] = tablerow["InvType"];
                                    newDr["MembName"] = tablerow["MembName"];
                                    newDr["Investor"] = tablerow["Investor"];
                                    newDr["Event"] = tablerow["Event"];
                                    newDr["RefNumber"] = tablerow["RefNumber"];
                                    newDr["ConsAddr"] = tablerow["ConsAddr"];
                                    newDr["DefaMobi"] = tablerow["DefaMobi"];
                                    newDr["BusiEmai"] = tablerow["BusiEmai"];
                                    newDr["DefaLandLine"] = tablerow["DefaLandLine"];
                                    newDr["GrouCode"] = tablerow["GrouCode"];


                                    newDr["OtherInfo"] = tablerow["OtherInfo"] + ",DueDate=" + statTodate.ToString("dd/MM/yyyy");

                                    newDr["Amount"] = tablerow["Amount"];

                                    // Remarks name the scheme, the source remarks and the opening
                                    // date as dd/MM/yy.
                                    newDr["Remarks"] = "Scheme : " + tablerow["InvestmentType"] + " " + tablerow["Remarks"] + " Invested on : " + Convert.ToDateTime(tablerow["OpenDate"]).ToString("dd/MM/yy");

                                    if (statTodate <= dtpToDate)
                                    {                                        
                                        // This skips the first pass, whose date is Opendate
                                        // itself.
                                        if (startDate != statTodate)
                                        {
                                            fdInterestData.Rows.Add(newDr);
                                        }
                                    }
                                }
                            }

                            if (tablerow["Frequency"].ToString() == "D")
                            {
                                statTodate = startDate.AddDays(i);
                            }
                            else if (tablerow["Frequency"].ToString() == "W")
                            {
                                statTodate = startDate.AddDays(7 * i);
                            }
                            else if (tablerow["Frequency"].ToString() == "M" || tablerow["Frequency"].ToString() == "S" || tablerow["Frequency"].ToString() == "T")
                            {
                                statTodate = startDate.AddMonths(i);

                            }
                            else if (tablerow["Frequency"].ToString() == "Q")
                            {
                                statTodate = startDate.AddMonths(3 * i);
                            }
                            else if (tablerow["Frequency"].ToString() == "H")
                            {
                                statTodate = startDate.AddMonths(6 * i);
                            }
                            else
                            {
                                statTodate = startDate.AddYears(i);
                            }
                            if (statTodate > endDate)
                            {
                                break;
                            }
                        }
                    }  
                }

            return fdInterestData;
        }


        /// <summary>
        /// Expands each plan from GetMFSWPEventList into withdrawal rows in portFolioEventTable,
        /// stepping from StarDate by Frequency up to PeriodTo and EndDate and including the start
        /// date itself. Dates before PeriodFrom can be produced; the RowFilter in
        /// ProcessInvestmentAndPremiumDueData removes them.
        /// </summary>
        internal void GetMFSWPData(string dbName, ProcessParameters processParameters)
        {
            int filterBy = Convert.ToInt32(processParameters.Item("FilterBy").Value);
            DataTable swpDueDT = null;
            DateTime dtpFromDate = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value);
            DateTime dtpToDate = Convert.ToDateTime(processParameters.Item("PeriodTo").Value);
            DataRow newDr = null;
            string query = string.Empty;
            int sIPCalculationInstallments = 0;


            // The command text is an EXECUTE statement wrapped around the result of
            // DBSettings.AppDBName, and it runs under the table name TempSWPTable.
            query = "EXECUTE " + DBSettings.AppDBName(dbName + "." + DBSettings.DBObjectOwner + ".GetMFSWPEventList " + filterBy.ToString() + ",'" + dtpFromDate.ToString("dd/MMM/yyyy") + "','" + dtpToDate.ToString("dd/MMM/yyyy") + "'," + CallFrm.ToString());
            swpDueDT = dataLibrary.GetDataTable(query, "TempSWPTable");
            if (swpDueDT.Rows.Count > 0)
            {
                foreach (DataRow tablerow in swpDueDT.Rows)
                {
                    sIPCalculationInstallments = 0;
                    // As for FD interest, the count runs from the plan start to PeriodTo.
                    GetDateDifference(tablerow["Frequency"].ToString(), Convert.ToDateTime(tablerow["StarDate"]), dtpToDate, ref sIPCalculationInstallments);
                    DateTime startDate;
                    startDate = new DateTime();
                    DateTime endDate;
                    endDate = new DateTime();
                    DateTime statTodate = Convert.ToDateTime(tablerow["StarDate"]);
                    for (int i = 1; i <= sIPCalculationInstallments; i++)
                    {
                        newDr = portFolioEventTable.NewRow();
                        
                        startDate = Convert.ToDateTime(tablerow["StarDate"]);
                        endDate = Convert.ToDateTime(tablerow["EndDate"]);

                        {
                            if (Convert.ToDateTime(tablerow["StarDate"]) <= dtpToDate && Convert.ToDateTime(tablerow["StarDate"]) <= statTodate && Convert.ToDateTime(tablerow["EndDate"]) >= dtpFromDate)
                            {
                                newDr["RecoID"] = portFolioCashFlowEventTable.Rows.Count + 1;
                                newDr["MembID"] = tablerow["MembID"];
                                newDr["MembInde"] = tablerow["MembInde"];
                                newDr["GrouName"] = tablerow["GrouName"];
                                newDr["GrouID"] = tablerow["GrouID"];
                                newDr["ScheCode"] = tablerow["ScheCode"];
                                newDr["DueDate"] = statTodate;
                                newDr["InvestmentType"] = tablerow["InvestmentType"];
                                newDr["Investor"] = tablerow["Investor"];
                                newDr["Area"] = tablerow["Area"];
                                newDr["RefNumber"] = tablerow["RefNumber"];
                                newDr["ConsAddr"] = tablerow["ConsAddr"];
                                newDr["DefaMobi"] = tablerow["DefaMobi"];
                                newDr["BusiEmai"] = tablerow["BusiEmai"];
                                newDr["DefaLandLine"] = tablerow["DefaLandLine"];
                                newDr["GrouCode"] = tablerow["GrouCode"];
                                newDr["OtherInfo"] = tablerow["OtherInfo"] + ",DueDate=" + Convert.ToDateTime(newDr["DueDate"]).ToString("dd/MM/yyyy");
                                // EventType combines InvestmentType with the source row's Event,
                                // not with the SWP label set below.
                                newDr["EventType"] = newDr["InvestmentType"] + "-" + tablerow["Event"];
                                if (startDate == statTodate)
                                {
                                    newDr["Event"] = "SWP Installment";
                                }
                                else if (startDate > statTodate || startDate < statTodate)
                                {
                                    newDr["Event"] = "SWP Installment";
                                }
                                // A date equal to EndDate is labelled "Last SWP".
                                if (endDate == statTodate)
                                {
                                    newDr["Event"] = "Last SWP";
                                }
                                
                                newDr["Amount"] = tablerow["Amount"];

                                // Remarks end with the credit account, and the bank name follows
                                // in brackets when BankName is not empty.
                                newDr["Remarks"] = tablerow["Remarks"] + " Credit Account: " + tablerow["AccountNo"];
                                if (tablerow["BankName"].ToString() != "")
                                {
                                    newDr["Remarks"] = newDr["Remarks"] + " (" + tablerow["BankName"] + ")";
                                }
                                // IsAmount must already exist on portFolioEventTable;
                                // ProcessInvestmentAndPremiumDueData adds it before calling this
                                // method.
                                newDr["IsAmount"] = tablerow["WithdrawalBasis"];

                                if (statTodate <= dtpToDate)
                                {
                                    portFolioEventTable.Rows.Add(newDr);
                                }
                            }
                        }

                        // Each step is measured from StarDate, so a start on the 31st returns to
                        // the 31st in months that have one.
                        if (tablerow["Frequency"].ToString() == "D")
                        {
                            statTodate = startDate.AddDays(i);
                        }
                        else if (tablerow["Frequency"].ToString() == "W")
                        {
                            statTodate = startDate.AddDays(7 * i);
                        }
                        else if (tablerow["Frequency"].ToString() == "M")
                        {
                            statTodate = startDate.AddMonths(i);

                        }
                        else if (tablerow["Frequency"].ToString() == "Q")
                        {
                            statTodate = startDate.AddMonths(3 * i);
                        }
                        else if (tablerow["Frequency"].ToString() == "H")
                        {
                            statTodate = startDate.AddMonths(6 * i);
                        }
                        else if (tablerow["Frequency"].ToString() == "S" || tablerow["Frequency"].ToString() == "T")
                        {
                            statTodate = startDate.AddMonths(i);
                        }
                        else
                        {
                            statTodate = startDate.AddYears(i);
                        }
                        if (statTodate > endDate)
                        {
                            break;
                        }
                    }


                }

            }



       }



        /// <summary>
        /// Adds one cash-flow row per fund that spREFundMaturityGet returns for the period. Before
        /// the query, it builds a temp lookup table from the member or customer view that FilterBy
        /// selects.
        /// </summary>
        internal void GetMFFMPData(string dbName, ProcessParameters processParameters)
        {
            DataTable dbResults = null;
            IDbConnection connection = null;
            CommonLib reCommonLib = null;
            DateTime dtpFromDate = new DateTime(1900, 1, 1);
            DateTime dtpToDate = new DateTime(1900, 1, 1);

            int filterBy = 0;
            string query = "";
            DataRow newDr = null;
            DataView tempDataViewMemb = null;
            DataView tempDataViewCust = null;

            try
            {
                filterBy = Convert.ToInt32(processParameters.Item("FilterBy").Value);
                reCommonLib = new CommonLib(dataLibrary);
                connection = dataLibrary.GetConnection();
                 dtpFromDate = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value);
                 dtpToDate = Convert.ToDateTime(processParameters.Item("PeriodTo").Value);
                 // TempMembers and TempCustomers must each be a DataView or null, or these casts
                 // throw.
                 tempDataViewMemb = (DataView)processParameters.Item("TempMembers").Value;
                 tempDataViewCust = (DataView)processParameters.Item("TempCustomers").Value;

                // FilterBy 1 builds TempCustomerTable from the TempMembers view, and any other
                // value builds TempGroupTable from TempCustomers. An empty or missing view drops
                // the table instead, which removes any list left by an earlier call.
                if (filterBy == 1)
                {
                    if (tempDataViewMemb != null && tempDataViewMemb.Count > 0)
                    {
                        reCommonLib.CreateTempTable(connection, "TempCustomerTable", tempDataViewMemb, "LookUpID");
                    }
                    else
                    {
                        reCommonLib.DropTempTable(connection, "TempCustomerTable");
                    }
                }
                else
                {
                    if (tempDataViewCust != null && tempDataViewCust.Count > 0)
                    {
                        reCommonLib.CreateTempTable(connection, "TempGroupTable", tempDataViewCust, "LookUpID");
                    }
                    else
                    {
                        reCommonLib.DropTempTable(connection, "TempGroupTable");
                    }
                }

                query = "EXECUTE " + DBSettings.AppDBName(dbName + "." + DBSettings.DBObjectOwner + ".spREFundMaturityGet '" + dtpFromDate.ToString("dd/MMM/yyyy") + "','" + dtpToDate.ToString("dd/MMM/yyyy") + "'");
                // The query runs on the same connection object that the temp table was created or
                // dropped on.
                dbResults = dataLibrary.GetDataTable(connection, query, "FundMaturityTable");
                if (dbResults.Rows.Count > 0)
                {
                    foreach (DataRow tablerow in dbResults.Rows)
                    {
                        newDr = portFolioCashFlowEventTable.NewRow();
                        newDr["RecoID"] = portFolioCashFlowEventTable.Rows.Count + 1;
                        newDr["MembID"] = tablerow["MembID"];
                        newDr["MembInde"] = tablerow["MembInde"];
                        newDr["GrouName"] = tablerow["GrouName"];
                        newDr["GrouID"] = tablerow["GrouID"];
                        newDr["ScheCode"] = tablerow["ScheCode"];
                        // DueDate is the fund's closing date, Amount is its market value, and
                        // Investor is its ShorName.
                        newDr["DueDate"] = tablerow["FundClosDate"];

                        newDr["InvestmentType"] = tablerow["InvestmentType"];
                        newDr["Investor"] = tablerow["ShorName"];
                        newDr["RefNumber"] = tablerow["FoliNumb"];
                        newDr["Event"] = tablerow["Event"];
                        newDr["Amount"] = tablerow["MarketValue"];
                        newDr["Remarks"] = tablerow["FundName"] + " Credit Account: " + tablerow["AccountNo"];
                        if (tablerow["BankName"].ToString() != "")
                        {
                            newDr["Remarks"] = newDr["Remarks"] + " (" + tablerow["BankName"] + ")";
                        }
                        
                        newDr["ConsAddr"] = tablerow["ConsAddr"];
                        newDr["DefaMobi"] = tablerow["DefaMobi"];
                        newDr["BusiEmai"] = tablerow["BusiEmai"];
                        newDr["DefaLandLine"] = tablerow["DefaLandLine"];
                        newDr["GrouCode"] = tablerow["GrouCode"];

                        // InvestmentDate is appended to OtherInfo only when InceDate is present.
                        if (tablerow["InceDate"] == DBNull.Value)
                        {
                            newDr["OtherInfo"] = tablerow["OtherInfo"] + ",DueDate=" + Convert.ToDateTime(newDr["DueDate"]).ToString("dd/MM/yyyy");
                            
                        }
                        else
                        {
                            newDr["OtherInfo"] = tablerow["OtherInfo"] + ",DueDate=" + Convert.ToDateTime(newDr["DueDate"]).ToString("dd/MM/yyyy")+ ",InvestmentDate=" + Convert.ToDateTime(tablerow["InceDate"]).ToString("dd/MM/yyyy"); 
                        }

                        // EventType joins InvestmentType to the Event text that the procedure
                        // returns.
                        newDr["EventType"] = newDr["InvestmentType"] + "-" + newDr["Event"];
                        
                        portFolioCashFlowEventTable.Rows.Add(newDr);

                    }
                }
            }
            catch (System.Data.SqlClient.SqlException)
            {
                throw;
            }
            catch
            {
                throw;
            }
            finally
            {
                reCommonLib = null;
            }
        }

        /// <summary>
        /// Applies the same expansion as GetMFSWPData, fed by GetMFSTPEventList, with STP labels.
        /// The credit account is shown only when AccountNo is not empty.
        /// </summary>
        internal void GetMFSTPData(string dbName, ProcessParameters processParameters)
        {
            int filterBy = Convert.ToInt32(processParameters.Item("FilterBy").Value);
            DataTable swpDueDT = null;
            DateTime dtpFromDate = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value);
            DateTime dtpToDate = Convert.ToDateTime(processParameters.Item("PeriodTo").Value);
            DataRow newDr = null;
            string query = string.Empty;
            int sIPCalculationInstallments = 0;


            query = "EXECUTE " + DBSettings.AppDBName(dbName + "." + DBSettings.DBObjectOwner + ".GetMFSTPEventList " + filterBy.ToString() + ",'" + dtpFromDate.ToString("dd/MMM/yyyy") + "','" + dtpToDate.ToString("dd/MMM/yyyy") + "'," + CallFrm.ToString());
            swpDueDT = dataLibrary.GetDataTable(query, "TempSTPTable");
            if (swpDueDT.Rows.Count > 0)
            {
                foreach (DataRow tablerow in swpDueDT.Rows)
                {
                    sIPCalculationInstallments = 0;

                    GetDateDifference(tablerow["Frequency"].ToString(), Convert.ToDateTime(tablerow["StarDate"]), dtpToDate, ref sIPCalculationInstallments);


                    DateTime startDate;
                    startDate = new DateTime();
                    DateTime endDate;
                    endDate = new DateTime();
                    DateTime statTodate = Convert.ToDateTime(tablerow["StarDate"]);
                    for (int i = 1; i <= sIPCalculationInstallments; i++)
                    {
                        newDr = portFolioEventTable.NewRow();

                        startDate = Convert.ToDateTime(tablerow["StarDate"]);
                        endDate = Convert.ToDateTime(tablerow["EndDate"]);

                        {
                            if (Convert.ToDateTime(tablerow["StarDate"]) <= dtpToDate && Convert.ToDateTime(tablerow["StarDate"]) <= statTodate && Convert.ToDateTime(tablerow["EndDate"]) >= dtpFromDate)
                            {
                                    newDr["RecoID"] = portFolioCashFlowEventTable.Rows.Count + 1;
                                    newDr["MembID"] = tablerow["MembID"];
                                    newDr["MembInde"] = tablerow["MembInde"];
                                    newDr["GrouName"] = tablerow["GrouName"];
                                    newDr["GrouID"] = tablerow["GrouID"];
                                    newDr["ScheCode"] = tablerow["ScheCode"];
                                    newDr["DueDate"] = statTodate;
                                    newDr["InvestmentType"] = tablerow["InvestmentType"];
                                    newDr["Investor"] = tablerow["Investor"];
                                    newDr["Area"] = tablerow["Area"];
                                    newDr["RefNumber"] = tablerow["RefNumber"];
                                    newDr["ConsAddr"] = tablerow["ConsAddr"];
                                    newDr["DefaMobi"] = tablerow["DefaMobi"];
                                    newDr["BusiEmai"] = tablerow["BusiEmai"];
                                    newDr["DefaLandLine"] = tablerow["DefaLandLine"];
                                    newDr["GrouCode"] = tablerow["GrouCode"];
                                    newDr["OtherInfo"] = tablerow["OtherInfo"] + ",DueDate=" + Convert.ToDateTime(newDr["DueDate"]).ToString("dd/MM/yyyy");
                                    // As in the SWP method, EventType uses the source row's Event
                                    // rather than the STP label.
                                    newDr["EventType"] = newDr["InvestmentType"] + "-" + tablerow["Event"];
                                    if (startDate == statTodate)
                                    {
                                        newDr["Event"] = "STP Installment";
                                    }
                                    else if (startDate > statTodate || startDate < statTodate)
                                    {
                                            newDr["Event"] = "STP Installment";
                                    }
                                    if (endDate == statTodate)
                                    {
                                        newDr["Event"] = "Last STP";
                                    }


                                    newDr["Amount"] = tablerow["Amount"];

                                    newDr["Remarks"] = tablerow["Remarks"] + (tablerow["AccountNo"] == System.DBNull.Value || Convert.ToString(tablerow["AccountNo"]) == "" ? "" : " Credit Account: " + tablerow["AccountNo"]);
                                    if (tablerow["BankName"].ToString() != "")
                                    {
                                        newDr["Remarks"] = newDr["Remarks"] + " (" + tablerow["BankName"] + ")";
                                    }
                                    // As in GetMFSWPData, this needs the IsAmount column added by
                                    // ProcessInvestmentAndPremiumDueData.
                                    newDr["IsAmount"] = tablerow["WithdrawalBasis"];
                                    if (statTodate <= dtpToDate)
                                    {
                                        portFolioEventTable.Rows.Add(newDr);
                                    }
                            }
                        }

                        if (tablerow["Frequency"].ToString() == "D")
                        {
                            statTodate = startDate.AddDays(i);
                        }
                        else if (tablerow["Frequency"].ToString() == "W")
                        {
                            statTodate = startDate.AddDays(7 * i);
                        }
                        else if (tablerow["Frequency"].ToString() == "M")
                        {
                            statTodate = startDate.AddMonths(i);

                        }
                        else if (tablerow["Frequency"].ToString() == "Q")
                        {
                            statTodate = startDate.AddMonths(3 * i);
                        }
                        else if (tablerow["Frequency"].ToString() == "H")
                        {
                            statTodate = startDate.AddMonths(6 * i);
                        }
                        else if (tablerow["Frequency"].ToString() == "S" || tablerow["Frequency"].ToString() == "T")
                        {
                            statTodate = startDate.AddMonths(i);
                        }
                        else
                        {
                            statTodate = startDate.AddYears(i);
                        }
                        if (statTodate > endDate)
                        {
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Counts the dates reached by stepping from startDate by the given frequency while they
        /// stay on or before endDate, starting with startDate itself, and adds that count to the
        /// ref argument. M with a start on the 10th and an end three months later on the 10th adds
        /// 4, and a start after the end adds 0. Codes are upper-cased, S and T step one month, and
        /// unknown codes add 0. Each step is one recursive call.
        /// </summary>
        internal void GetDateDifference(string differenceType, DateTime startDate, DateTime endDate, ref int count)
        {
            try
            {
                // Round-tripping through dd/MMM/yyyy text drops the time of day, so two dates on
                // the same day compare as equal.
                if (Convert.ToDateTime(startDate.ToString("dd/MMM/yyyy")) <= Convert.ToDateTime(endDate.ToString("dd/MMM/yyyy")))
                {
                    switch (differenceType.ToUpper())
                    {
                        case "D":
                            // Each step is applied to the previous date, so month-end days drift.
                            // A monthly start on the 31st moves to the 28th or 29th after February
                            // and keeps that day.
                            startDate = startDate.AddDays(1);
                            count = count + 1;
                            GetDateDifference(differenceType, startDate, endDate, ref count);
                            break;
                        case "W":
                            startDate = startDate.AddDays(7);
                            count = count + 1;
                            GetDateDifference(differenceType, startDate, endDate, ref count);
                            break;
                        case "M":
                            startDate = startDate.AddMonths(1);
                            count = count + 1;
                            GetDateDifference(differenceType, startDate, endDate, ref count);
                            break;
                        case "Q":
                            startDate = startDate.AddMonths(3);
                            count = count + 1;
                            GetDateDifference(differenceType, startDate, endDate, ref count);
                            break;
                        case "S":
                        case "T":
                            startDate = startDate.AddMonths(1);
                            count = count + 1;
                            GetDateDifference(differenceType, startDate, endDate, ref count);
                            break;
                        case "H":
                            startDate = startDate.AddMonths(6);
                            count = count + 1;
                            GetDateDifference(differenceType, startDate, endDate, ref count);
                            break;
                        case "Y":
                            startDate = startDate.AddYears(1);
                            count = count + 1;
                            GetDateDifference(differenceType, startDate, endDate, ref count);
                            break;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        
        #endregion

        #region Other Methods

        /// <summary>
        /// Writes the LookUpID values of the given view into a TempMember table through CommonLib,
        /// on a connection from the data library. A null or empty view does nothing.
        /// </summary>
        private void CreateTemporaryTables(string dbName, DataView tempDataView)
        {
            string newDBName = "";
            DataView tempDataViewCust = null;
            CommonLib reCommonLib = null;
            IDbConnection connection = null;
            try
            {
                connection = dataLibrary.GetConnection();
                tempDataViewCust = tempDataView;

                // newDBName is always empty here, so the first branch always runs and dbName is
                // replaced by the application database in use.
                if ((newDBName == null) || (newDBName == ""))
                {
                    reCommonLib = new CommonLib(dataLibrary);
                    dbName = DBSettings.AppDBName(dataLibrary.DBInUse);
                }
                else
                {
                    dbName = newDBName;
                    reCommonLib = new CommonLib(dbName, dataLibrary);
                    connection = dataLibrary.GetConnection();
                }
                if ((tempDataViewCust != null) && (tempDataViewCust.Count > 0))
                {
                    // The temp table is only ever created here, never dropped, so a later call
                    // with an empty view leaves it as it was.
                    reCommonLib.CreateTempTable(connection, "TempMember", tempDataViewCust, "LookUpID");
                }
            }
            catch (System.Data.SqlClient.SqlException createTempTablesSQLError)
            {
                throw createTempTablesSQLError;
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }


        /// <summary>
        /// Appends interest-payable and maturity rows from spGetInterestPayable to
        /// portFolioCashFlowEventTable.
        /// </summary>
        internal DataTable GetInterestPayable(string dbName, ProcessParameters processParameters)
        {
            int filterBy = Convert.ToInt32(processParameters.Item("FilterBy").Value);
            int grouid = Convert.ToInt32(processParameters.Item("GrouID").Value);
            int membid = Convert.ToInt32(processParameters.Item("MembID").Value);

            DataTable FDDataTabl = null;
            DataTable fdDirctRec = new DataTable();
            DateTime dtpFromDate = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value);
            DateTime dtpToDate = Convert.ToDateTime(processParameters.Item("PeriodTo").Value);
            DateTime dtpFromDate1 = Convert.ToDateTime(processParameters.Item("PeriodFrom").Value);
            int NoOfInst = 0;

            // Each row of spGetInterestPayable, selected by GrouID and MembID, is one holding.
            // Rows are written straight into portFolioCashFlowEventTable, and fdDirctRec, the
            // table that is returned, receives only the query's schema.
            FDDataTabl = dataLibrary.GetDataTable(dbName + "." + DBSettings.DBObjectOwner + ".spGetInterestPayable " + grouid.ToString() + "," + membid.ToString());
            FDDataTabl.TableName = "TempSIPTable";
            DataTable dt = FDDataTabl.Copy();
            fdDirctRec = FDDataTabl.Clone();


            if (FDDataTabl.Rows.Count > 0)
            {

                foreach (DataRow tablerow in FDDataTabl.Rows)
                {
                    // dtpFromDate becomes the holding's Opendate, and both the count and the
                    // half-year check for isRBIBond holdings use it.
                    dtpFromDate = Convert.ToDateTime(tablerow["Opendate"]);
                    NoOfInst = 0;

                    // Frequency is trimmed here and in every comparison below, so codes padded
                    // with spaces still match.
                    GetDateDifference(tablerow["Frequency"].ToString().Trim(), dtpFromDate, dtpToDate, ref NoOfInst);


                    DateTime startDate;
                    startDate = new DateTime();
                    DateTime endDate;
                    endDate = new DateTime();
                    DateTime statTodate = Convert.ToDateTime(tablerow["Opendate"]);
                    // These flags track the isRBIBond pay-date schedule and are reset for each
                    // holding. secondsPaid and toMatch1 alternate, and firstHalfPaid and
                    // secondHalfPaid alternate when the first pay date is 01/Jan. toMatch2 marks
                    // an isRBIBond holding, and isFirstRBIUpdate records that its first interest
                    // row has been written.
                    bool toMatch1 = false;
                    bool secondsPaid = false;
                    bool secondHalfPaid = false;
                    bool firstHalfPaid = false;
                    bool toMatch2 = false;
                    bool isFirstRBIUpdate = false;
                    // Frequency A produces a single Maturity row at MatuDate with MatuAmou, with
                    // no period check in this method. GetDateDifference counts 0 for A, so the
                    // loop would not produce rows for it either.
                    if (tablerow["Frequency"] != DBNull.Value && tablerow["Frequency"].ToString().Trim() == "A")
                    {
                        DataRow newDr = portFolioCashFlowEventTable.NewRow();
                        if (portFolioCashFlowEventTable.Rows.Count == 0)
                            newDr["RecoID"] = 1;
                        else
                            newDr["RecoID"] = portFolioCashFlowEventTable.Rows.Count + 1;
                        newDr["MembID"] = tablerow["MembID"];
                        newDr["MembInde"] = tablerow["MembInde"];
                        newDr["GrouName"] = tablerow["GrouName"];
                        newDr["GrouID"] = tablerow["GrouID"];
                        newDr["ScheCode"] = tablerow["ScheCode"];
                        newDr["Event"] = "Maturity";
                        newDr["DueDate"] = Convert.ToDateTime(tablerow["MatuDate"]);
                        newDr["InvestmentType"] = tablerow["InvType"];
                        newDr["MembName"] = tablerow["MembName"];
                        newDr["Investor"] = tablerow["Investor"];
                        newDr["RefNumber"] = tablerow["RefNumber"];
                        newDr["ConsAddr"] = tablerow["ConsAddr"];
                        newDr["DefaMobi"] = tablerow["DefaMobi"];
                        newDr["BusiEmai"] = tablerow["BusiEmai"];
                        newDr["DefaLandLine"] = tablerow["DefaLandLine"];
                        newDr["GrouCode"] = tablerow["GrouCode"];
                        newDr["OtherInfo"] = tablerow["OtherInfo"]+",DueDate="+Convert.ToDateTime(tablerow["MatuDate"]).ToString("dd/MM/yyyy");
                        newDr["Amount"] = Convert.ToDecimal(tablerow["MatuAmou"]);
                        newDr["Remarks"] = "Scheme : " + tablerow["InvestmentType"] + " " + tablerow["Remarks"];
                        portFolioCashFlowEventTable.Rows.Add(newDr);                   
                    }
                    else
                    {
                        // NoOfInst is read on every pass, so raising it inside the loop adds one
                        // more pass.
                        for (int i = 1; i <= NoOfInst; i++)
                        {
                            startDate = Convert.ToDateTime(tablerow["Opendate"]);
                            endDate = Convert.ToDateTime(tablerow["MatuDate"]);

                            DateTime startYearPaydate;
                            DateTime endYearPaydate;

                            // Date1 and Date2 hold day-and-month text that is completed with the
                            // current year. Without them the pay dates default to 31 Mar and 30
                            // Sep of the current year.
                            if (tablerow["Date1"] != DBNull.Value && tablerow["Date2"] != DBNull.Value)
                            {
                                startYearPaydate = Convert.ToDateTime(tablerow["Date1"] + "/" + DateTime.Now.Year);
                                endYearPaydate = Convert.ToDateTime(tablerow["Date2"] + "/" + DateTime.Now.Year);
                            }
                            else
                            {
                                startYearPaydate = Convert.ToDateTime("31/Mar/" + DateTime.Now.Year);
                                endYearPaydate = Convert.ToDateTime("30/Sep/" + DateTime.Now.Year);
                            }
                            // As in GetFDInterestData, a row is built only while the holding
                            // opened on or before PeriodTo and matures no earlier than its own
                            // Opendate.
                            if (Convert.ToDateTime(tablerow["Opendate"]) <= dtpToDate && Convert.ToDateTime(tablerow["Opendate"]) <= statTodate && Convert.ToDateTime(tablerow["MatuDate"]) >= dtpFromDate)
                            {

                                if (tablerow["isRBIBond"] != DBNull.Value)
                                {
                                    if (Convert.ToBoolean(tablerow["isRBIBond"]) == true)
                                    {
                                        // On the first pass of an isRBIBond holding, one extra
                                        // pass is added and the opening month decides which pay
                                        // date comes first. With the defaults of 31 Mar and 30
                                        // Sep, an Opendate in June falls between the two, sets
                                        // toMatch1 and makes dtpFromDate1 30 Sep of the opening
                                        // year. An Opendate in November sets secondsPaid and makes
                                        // it 31 Mar of the next year.
                                        if (i == 1)
                                        {
                                            dtpFromDate1 = startDate;

                                            NoOfInst = NoOfInst + 1;
                                            toMatch2 = true;
                                            DateTime checkDate = dtpFromDate;
                                            int checkMonth = checkDate.Month;
                                            // When the first pay date is 01/Jan, the half is
                                            // chosen by month alone. A month up to the second pay
                                            // date's month counts as the first half, and any later
                                            // month as the second half.
                                            if (startYearPaydate.ToString("dd/MMM").Trim() == "01/Jan")
                                            {
                                                if (checkMonth <= endYearPaydate.Month)
                                                {
                                                    toMatch1 = true;
                                                    firstHalfPaid = true;
                                                }
                                                else
                                                {
                                                    secondsPaid = true;
                                                    secondHalfPaid = true;
                                                }
                                            }
                                            else
                                            {
                                                if (checkMonth > startYearPaydate.Month && checkMonth <= endYearPaydate.Month)
                                                    toMatch1 = true;
                                                else
                                                    secondsPaid = true;
                                            }

                                            if (secondsPaid)
                                                dtpFromDate1 = Convert.ToDateTime(startYearPaydate.ToString("dd/MMM") + "/" + dtpFromDate1.AddYears(1).ToString("yyyy"));
                                            else
                                                dtpFromDate1 = Convert.ToDateTime(endYearPaydate.ToString("dd/MMM") + "/" + dtpFromDate1.ToString("yyyy"));
                                        }
                                    }
                                }



                                if (statTodate <= dtpToDate)
                                {
                                    // No row is written for the opening date itself, which is the
                                    // value of statTodate on the first pass.
                                    if (startDate != statTodate)
                                    {
                                        DataRow newDr = portFolioCashFlowEventTable.NewRow();
                                        if (portFolioCashFlowEventTable.Rows.Count == 0)
                                            newDr["RecoID"] = 1;
                                        else
                                            newDr["RecoID"] = portFolioCashFlowEventTable.Rows.Count + 1;
                                        newDr["MembID"] = tablerow["MembID"];
                                        newDr["MembInde"] = tablerow["MembInde"];
                                        newDr["GrouName"] = tablerow["GrouName"];
                                        newDr["GrouID"] = tablerow["GrouID"];
                                        newDr["ScheCode"] = tablerow["ScheCode"];
                                        // isRBIBond rows are named by month; under an English
                                        // culture a date in September gives "Sep Interest". Other
                                        // holdings keep the source Event.
                                        if (toMatch2)
                                        {
                                            newDr["Event"] = (statTodate.ToString("MMM") + " Interest");
                                        }
                                        else
                                            newDr["Event"] = tablerow["Event"];
                                        newDr["DueDate"] = statTodate;
                                        newDr["InvestmentType"] = tablerow["InvType"];
                                        newDr["MembName"] = tablerow["MembName"];
                                        newDr["Investor"] = tablerow["Investor"];
                                        newDr["RefNumber"] = tablerow["RefNumber"];
                                        newDr["ConsAddr"] = tablerow["ConsAddr"];
                                        newDr["DefaMobi"] = tablerow["DefaMobi"];
                                        newDr["BusiEmai"] = tablerow["BusiEmai"];
                                        newDr["DefaLandLine"] = tablerow["DefaLandLine"];
                                        newDr["GrouCode"] = tablerow["GrouCode"];

                                        newDr["OtherInfo"] = tablerow["OtherInfo"] + ",DueDate=" + statTodate.ToString("dd/MM/yyyy"); 

                                        // The first isRBIBond row pays RBIAmount when dtpFromDate1
                                        // is on or after its date, and Amount otherwise. Every
                                        // later row pays Amount.
                                        if (toMatch2 && !(isFirstRBIUpdate))
                                        {
                                            if (dtpFromDate1 >= statTodate)
                                                newDr["Amount"] = tablerow["RBIAmount"];
                                            else
                                                newDr["Amount"] = tablerow["Amount"];
                                            isFirstRBIUpdate = true;
                                        }
                                        else
                                            newDr["Amount"] = tablerow["Amount"];
                                        newDr["Remarks"] = "Scheme : " + tablerow["InvestmentType"] + " " + tablerow["Remarks"];
                                        
                                        portFolioCashFlowEventTable.Rows.Add(newDr);
                                    }

                                    if (statTodate == endDate && (Convert.ToString(tablerow["ScheType"]) == "B" || Convert.ToString(tablerow["ScheType"]) == "D" || Convert.ToString(tablerow["ScheType"]) == "F" || Convert.ToString(tablerow["ScheType"]) == "I"))
                                    {
                                        DataRow newDr = portFolioCashFlowEventTable.NewRow();
                                        if (portFolioCashFlowEventTable.Rows.Count == 0)
                                            newDr["RecoID"] = 1;
                                        else
                                        {
                                            newDr["RecoID"] = portFolioCashFlowEventTable.Rows.Count + 1;
                                        }
                                        newDr["MembID"] = tablerow["MembID"];
                                        newDr["MembInde"] = tablerow["MembInde"];
                                        newDr["GrouName"] = tablerow["GrouName"];
                                        newDr["GrouID"] = tablerow["GrouID"];
                                        newDr["ScheCode"] = tablerow["ScheCode"];
                                        newDr["Event"] = "Maturity";
                                        newDr["DueDate"] = statTodate;
                                        newDr["InvestmentType"] = tablerow["InvType"];
                                        newDr["MembName"] = tablerow["MembName"];
                                        newDr["Investor"] = tablerow["Investor"];
                                        newDr["RefNumber"] = tablerow["RefNumber"];
                                        newDr["ConsAddr"] = tablerow["ConsAddr"];
                                        newDr["DefaMobi"] = tablerow["DefaMobi"];
                                        newDr["BusiEmai"] = tablerow["BusiEmai"];
                                        newDr["DefaLandLine"] = tablerow["DefaLandLine"];
                                        newDr["GrouCode"] = tablerow["GrouCode"];
                                        newDr["OtherInfo"] = tablerow["OtherInfo"] + ",DueDate=" + statTodate.ToString("dd/MM/yyyy");
                                        if (toMatch2 && !(isFirstRBIUpdate))
                                        {
                                            if (dtpFromDate1 >= statTodate)
                                                newDr["Amount"] = tablerow["RBIAmount"];
                                            else
                                                newDr["Amount"] = tablerow["Amount"];
                                            isFirstRBIUpdate = true;
                                        }
                                        else 
                                            newDr["Amount"] = tablerow["PrinAmount"];
                                        newDr["Remarks"] = "Scheme : " + tablerow["InvestmentType"] + " " + tablerow["Remarks"];
                                        
                                        portFolioCashFlowEventTable.Rows.Add(newDr);
                                    }
                                }
                            }

                            // Outside the H branch, each step is measured from Opendate, and S and
                            // T step monthly, as in GetFDInterestData.
                            if (tablerow["Frequency"].ToString().Trim() == "D")
                            {
                                statTodate = startDate.AddDays(i);
                            }
                            else if (tablerow["Frequency"].ToString().Trim() == "W")
                            {
                                statTodate = startDate.AddDays(7 * i);
                            }
                            else if (tablerow["Frequency"].ToString().Trim() == "M" || tablerow["Frequency"].ToString().Trim() == "S" || tablerow["Frequency"].ToString().Trim() == "T")
                            {
                                statTodate = startDate.AddMonths(i);

                            }
                            else if (tablerow["Frequency"].ToString().Trim() == "Q")
                            {
                                statTodate = startDate.AddMonths(3 * i);
                            }
                            else if (tablerow["Frequency"].ToString().Trim() == "H")
                            {
                                // Half-yearly holdings that are not isRBIBond step six months from
                                // Opendate; isRBIBond holdings instead move between the two pay
                                // dates.
                                if (!toMatch2)
                                    statTodate = startDate.AddMonths(6 * i);
                                else
                                {
                                    // Until the first isRBIBond row is written, the next date is
                                    // chosen from dtpFromDate1's position relative to the current
                                    // clock and the flags set on the first pass.
                                    if (!isFirstRBIUpdate)
                                    {
                                        if (dtpFromDate1 > DateTime.Now)
                                        {

                                            if (secondHalfPaid || firstHalfPaid)
                                            {
                                                if (secondHalfPaid)                                                    
                                                    statTodate = Convert.ToDateTime(startYearPaydate.ToString("dd/MMM") + "/" + statTodate.AddYears(1).ToString("yyyy"));
                                                else
                                                {
                                                    statTodate = Convert.ToDateTime(endYearPaydate.ToString("dd/MMM") + "/" + statTodate.ToString("yyyy"));
                                                }
                                            }
                                            else
                                            {
                                                if (secondsPaid == true)
                                                {
                                                    toMatch1 = true;
                                                    statTodate = Convert.ToDateTime(startYearPaydate.ToString("dd/MMM") + "/" + statTodate.ToString("yyyy"));
                                                }
                                                else
                                                {
                                                    statTodate = Convert.ToDateTime(endYearPaydate.ToString("dd/MMM") + "/" + statTodate.ToString("yyyy"));
                                                    secondsPaid = true;
                                                }
                                            }

                                        }
                                        else
                                        {
                                            if (secondHalfPaid || firstHalfPaid)
                                            {
                                                if (secondHalfPaid)
                                                {
                                                    statTodate = Convert.ToDateTime(endYearPaydate.ToString("dd/MMM") + "/" + dtpFromDate1.ToString("yyyy"));
                                                }
                                                else
                                                {
                                                    statTodate = Convert.ToDateTime(startYearPaydate.ToString("dd/MMM") + "/" + dtpFromDate1.AddYears(1).ToString("yyyy"));

                                                }
                                            }
                                            else
                                            {
                                                if (secondsPaid == true)
                                                {
                                                    toMatch1 = true;
                                                    statTodate = Convert.ToDateTime(endYearPaydate.ToString("dd/MMM") + "/" + dtpFromDate1.ToString("yyyy"));
                                                }
                                                else
                                                {
                                                    statTodate = Convert.ToDateTime(startYearPaydate.ToString("dd/MMM") + "/" + dtpFromDate1.AddYears(1).ToString("yyyy"));
                                                    secondsPaid = true;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Once rows are being written, each pass flips the flags
                                        // and alternates the date: from the first pay date to the
                                        // second pay date in the same year, then to the first pay
                                        // date of the next year. With the defaults the dates run
                                        // 30 Sep, then 31 Mar of the next year, then 30 Sep of
                                        // that year.
                                        if (secondHalfPaid || firstHalfPaid)
                                        {
                                            if (secondHalfPaid)
                                            {
                                                firstHalfPaid = true;
                                                secondHalfPaid = false;
                                            }
                                            else
                                            {
                                                secondHalfPaid = true;
                                                firstHalfPaid = false;
                                            }

                                            if (secondHalfPaid)
                                            {
                                                statTodate = Convert.ToDateTime(endYearPaydate.ToString("dd/MMM") + "/" + statTodate.ToString("yyyy"));
                                            }
                                            else
                                                statTodate = Convert.ToDateTime(startYearPaydate.ToString("dd/MMM") + "/" + statTodate.AddYears(1).ToString("yyyy"));

                                        }
                                        else
                                        {
                                            if (secondsPaid == true)
                                            {
                                                toMatch1 = true;
                                                secondsPaid = false;
                                            }
                                            else
                                            {
                                                secondsPaid = true;
                                                toMatch1 = false;
                                            }

                                            if (secondsPaid)
                                            {
                                                statTodate = Convert.ToDateTime(endYearPaydate.ToString("dd/MMM") + "/" + statTodate.ToString("yyyy"));
                                            }
                                            else
                                                statTodate = Convert.ToDateTime(startYearPaydate.ToString("dd/MMM") + "/" + statTodate.AddYears(1).ToString("yyyy"));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                statTodate = startDate.AddYears(i);
                            }

                            // The loop stops once the next date passes MatuDate.
                            if (statTodate > endDate)
                            {
                                break;
                            }
                        }
                    }
                   
                }

          }

            return fdDirctRec;
        }

        #endregion

    }
}
