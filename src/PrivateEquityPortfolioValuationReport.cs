/*
 * Builds the private equity portfolio valuation dataset. ProcessData first calls
 * ProcessReportData, which runs the valuation stored procedure for one MembID and GrouID, names
 * its three result tables, and fills CostAmount and AVGCost on each holding row from the matching
 * buy and sell rows. ProcessData then walks the holding rows and writes a per-fund absolute return
 * and XIRR. It also writes group and member figures, which are computed only when the group or
 * member id differs from the previous row and are otherwise copied forward. Every XIRR comes from
 * GetXIRRFund, which loads cash flows through GetXIRR and turns them into signed, dated amounts in
 * CalculateXIRR.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bralerio.Shared;
using Bralerio.Shared.Report.DataAccess;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.Report.RWData;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF;
using Bralerio.Shared.VMGold.Common;
using Bralerio.Shared.VMGold.WM.CommonLibrary;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM
{
    /// <summary>
    /// Holds a DataLib for all database calls. It keeps no state between report runs apart from the
    /// database name that GetXIRR writes into appDBNamenew.
    /// </summary>
    public class PrivateEquityPortfolioValuationReport
    {
        private DataLib dataLibrary;
        /// <summary>
        /// Overwritten with the application database name on every GetXIRR call before the query
        /// string is built.
        /// </summary>
        private string appDBNamenew = "";
        #region "Constructor"

        public PrivateEquityPortfolioValuationReport(DataLib dataLibrary)
        {
            this.dataLibrary = dataLibrary;
        }
        #endregion


        /// <summary>
        /// Returns the dataset from ProcessReportData with AbsReturn, XIRR, GroupXirr, GrpAbsRet,
        /// MembXirr and MembAbsRet filled on every PMSTransaction row. If that table is missing or
        /// empty, the dataset comes back unchanged. Group and member totals are summed over the
        /// whole table with DataTable.Compute, not over the rows seen so far. Rows of one group
        /// that are not adjacent are therefore recomputed to the same value rather than mixed up.
        /// </summary>
        internal DataSet ProcessData(ProcessParameters processParameters)
        {
            DataSet OrgDataSet = null;
            DataRowCollection drc = null;
            int nMembID = 0, nGrouID = 0, nProdID = 0;
            double GroupWiseXirr = 0, MemberWiseXirr = 0;
            double marketValue = 0, lastSellPrice = 0, costPrice = 0;
            DateTime lastWithdrawalDate;
            // Ids of the last row whose group or member figures were computed. Because both start
            // at 0, a first row whose GrouID or MembID is 0 takes the copy branch and gets 0 for
            // that level's XIRR and absolute return.
            int prevGroupId = 0, prevMemberId = 0;
            double groupMarketValue = 0, memberMarketValue = 0;
            double grpMarValue = 0, grpSellingValue = 0, grpCostValue = 0;
            double membMarValue = 0, membSellingValue = 0, membCostValue = 0;
            double grpAbsoluteReturn = 0, membAbsoluteReturn = 0;
            
            // Calling Process Report
            OrgDataSet = ProcessReportData(processParameters);
            // update xirr and absolute values
            if (OrgDataSet.Tables["PMSTransaction"] != null)
                if (OrgDataSet.Tables["PMSTransaction"].Rows.Count > 0)
                {
                    drc = OrgDataSet.Tables["PMSTransaction"].Rows;

                    foreach (DataRow dr in drc)
                    {
                        nMembID = Convert.ToInt32(dr["MembID"]);
                        nGrouID = Convert.ToInt32(dr["GrouID"]);
                        // The cut-off date comes from the transactionUptoDate parameter, is the
                        // same for every row, and is handed to each XIRR call.
                        lastWithdrawalDate = Convert.ToDateTime(processParameters.Item("transactionUptoDate").Value.ToString());
                        lastWithdrawalDate = Convert.ToDateTime(processParameters.Item("transactionUptoDate").Value.ToString());

                        // When an Investor parameter is present, 0 is passed to GetXIRRFund
                        // instead of this row's PrivEquiID.
                        if (processParameters.Item("Investor") != null)
                            nProdID = 0;
                        else
                            nProdID = Convert.ToInt32(dr["PrivEquiID"]);

                        // A null MarketValue counts as 0. SellingPrice and CostPrice are converted
                        // directly, so a DBNull in either throws InvalidCastException.
                        marketValue = dr["MarketValue"] != System.DBNull.Value ? Convert.ToDouble(dr["MarketValue"]) : 0;
                        lastSellPrice = Convert.ToDouble(dr["SellingPrice"]);
                        costPrice = Convert.ToDouble(dr["CostPrice"]);

                        // Calculate Abs & XIRR per Fund
                        dr["AbsReturn"] = GetAbsoluteReturns(marketValue, lastSellPrice, costPrice);
                        dr["XIRR"] = GetXIRRFund(nMembID, nGrouID, nProdID, marketValue, lastWithdrawalDate);




                        // Group figures are computed once per run of equal GrouID values. For
                        // GrouID values 5, 5, 7, the first row computes group 5, the second copies
                        // it, and the third computes group 7. Compute returns DBNull when no row
                        // has a MarketValue for the group, so that case is mapped to 0.
                        if (prevGroupId != Convert.ToInt32(dr["GrouID"]))
                        {
                            //--sum--
                            groupMarketValue = OrgDataSet.Tables["PMSTransaction"].Compute("SUM(MarketValue)", "GrouID=" + Convert.ToInt32(dr["GrouID"])) == DBNull.Value ? 0 : Convert.ToDouble(OrgDataSet.Tables["PMSTransaction"].Compute("SUM(MarketValue)", "GrouID=" + Convert.ToInt32(dr["GrouID"])));
                            prevGroupId = Convert.ToInt32(dr["GrouID"]);
                            //--GroupXIRR--
                            dr["GroupXirr"] = GetXIRRFund(0, prevGroupId, 0, groupMarketValue, lastWithdrawalDate);
                            GroupWiseXirr = Convert.ToDouble(dr["GroupXirr"]);
                            grpMarValue = groupMarketValue;
                            // Group selling and cost totals are summed over all rows of the group
                            // and feed the same formula as the per-fund absolute return.
                            grpSellingValue = Convert.ToDouble(OrgDataSet.Tables["PMSTransaction"].Compute("SUM(SellingPrice)", "GrouID=" + Convert.ToInt32(dr["GrouID"])));
                            grpCostValue = Convert.ToDouble(OrgDataSet.Tables["PMSTransaction"].Compute("SUM(CostPrice)", "GrouID=" + Convert.ToInt32(dr["GrouID"])));
                            //--Group Absolute --
                            dr["GrpAbsRet"] = grpAbsoluteReturn = GetAbsoluteReturns(grpMarValue, grpSellingValue, grpCostValue);
                        }
                        else
                        {
                            // Reuses the figures cached from the first row of this group.
                            dr["GroupXirr"] = GroupWiseXirr;
                            dr["GrpAbsRet"] = grpAbsoluteReturn;
                        }
                        //
                        if (prevMemberId != Convert.ToInt32(dr["MembID"]))
                        {
                            //--sum--
                            memberMarketValue = OrgDataSet.Tables["PMSTransaction"].Compute("SUM(MarketValue)", "MembID=" + Convert.ToInt32(dr["MembID"])) == DBNull.Value ? 0 : Convert.ToDouble(OrgDataSet.Tables["PMSTransaction"].Compute("SUM(MarketValue)", "MembID=" + Convert.ToInt32(dr["MembID"])));
                            prevMemberId = Convert.ToInt32(dr["MembID"]);
                            //--MembXIRR--
                            dr["MembXirr"] = GetXIRRFund(prevMemberId, 0, 0, memberMarketValue, lastWithdrawalDate);
                            MemberWiseXirr = Convert.ToDouble(dr["MembXirr"]);
                            membMarValue = memberMarketValue;
                            // Member selling and cost totals are summed over all rows of the
                            // member, regardless of group.
                            membSellingValue = Convert.ToDouble(OrgDataSet.Tables["PMSTransaction"].Compute("SUM(SellingPrice)", "MembID=" + Convert.ToInt32(dr["MembID"])));
                            membCostValue = Convert.ToDouble(OrgDataSet.Tables["PMSTransaction"].Compute("SUM(CostPrice)", "MembID=" + Convert.ToInt32(dr["MembID"])));
                            //--Memb Absolute --
                            dr["MembAbsRet"] = membAbsoluteReturn = GetAbsoluteReturns(membMarValue, membSellingValue, membCostValue);
                        }
                        else
                        {
                            // Reuses the figures cached from the first row of this member.
                            dr["MembXirr"] = MemberWiseXirr;
                            dr["MembAbsRet"] = membAbsoluteReturn;
                        }
                    }
                }
            return OrgDataSet;
        }

        /// <summary>
        /// Runs spPMSXIRRTransGet in the application database with the three ids written inline.
        /// For example, member 12 alone gives the argument text "12,0 ,0". Returns whatever single
        /// table the call yields.
        /// </summary>
        internal DataTable GetXIRR(int MembID, int GrouID, int PrivEquiID)
        {
            DataTable dataTable = null;
            string strquery="";

            appDBNamenew = Bralerio.Shared.VMGold.DBSettings.AppDBName(dataLibrary.DBInUse);
            strquery = "EXECUTE " + appDBNamenew + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spPMSXIRRTransGet " + MembID + "," + GrouID + " ," + PrivEquiID;
            dataTable = dataLibrary.GetDataTable(strquery);
            return dataTable;
        }

        internal DataSet ProcessReportData(ProcessParameters processParameters)
        {
            string packageName = "";
            IDbDataParameter[] parameters = null;
            DataSet processData = null;
            decimal PurchaseAmt = 0;
            decimal Units = 0;
            decimal SellAmt = 0;
            decimal CurUnits = 0;
            decimal NetUnits = 0;
            try
            {
                processData = new DataSet("PortfolioValuationDataSet");
                parameters = new IDbDataParameter[2];
                parameters[0] = dataLibrary.CreateParameter("@MembID", DbType.Int32, processParameters.Item("MembID").Value);
                parameters[1] = dataLibrary.CreateParameter("@GrouID", DbType.Int32, processParameters.Item("GrouID").Value);
                
                packageName = Bralerio.Shared.VMGold.DBSettings.CommonDBName(dataLibrary.DBInUse) + "." + Bralerio.Shared.VMGold.DBSettings.DBObjectOwner + ".spPMSValuation";

                processData = dataLibrary.ExecuteDataset(CommandType.StoredProcedure, packageName, parameters);

                // ProcessData and the report layout look these tables up by name, so the renaming
                // must follow the call.
                processData.Tables[0].TableName = "PMSTransaction";
                processData.Tables[1].TableName = "BuyAmt";
                processData.Tables[2].TableName = "SellAmt";

                DataRowCollection drc = processData.Tables["PMSTransaction"].Rows;
                foreach (DataRow dr in drc)
                {
                    DataTable dtBuy = null;
                    DataTable dtSell = null;

                    dtBuy = processData.Tables[1];
                    dtSell = processData.Tables[2];

                    

                    // Buy and sell rows are matched on both PrivEquiID and MembID. Only the first
                    // match in each table is read below.
                    DataRow[] drBuyTrans = dtBuy.Select("PrivEquiID = " + Convert.ToInt32(dr["PrivEquiID"]) + " and MembID = " + Convert.ToInt32(dr["MembID"]));

                    DataRow[] drSellTrans = dtSell.Select("PrivEquiID = " + Convert.ToInt32(dr["PrivEquiID"]) + " and MembID = " + Convert.ToInt32(dr["MembID"]));


                    if (drBuyTrans.Length > 0)
                    {
                        // CopyToDataTable throws on an empty row array, which is why the length is
                        // checked first.
                        DataTable dtTempBuyTrans = System.Data.DataTableExtensions.CopyToDataTable<DataRow>(drBuyTrans);

                       

                        PurchaseAmt = Convert.ToDecimal(dtTempBuyTrans.Rows[0]["PurchaseAmt"]);
                        Units = Convert.ToDecimal(dtTempBuyTrans.Rows[0]["Units"]);
                        // SellAmt and CurUnits are reset here and set again by the sell branch, so
                        // no value from the previous holding row carries over.
                        SellAmt = 0;
                        CurUnits = 0;
                    }
                    else
                    {
                        PurchaseAmt = 0;
                        Units = 0;
                        SellAmt = 0;
                        CurUnits = 0;
                    }

                    if (drSellTrans.Length > 0)
                    {
                        DataTable dtTempSellTrans = System.Data.DataTableExtensions.CopyToDataTable<DataRow>(drSellTrans);

                        SellAmt = Convert.ToDecimal(dtTempSellTrans.Rows[0]["SellAmt"]);
                        CurUnits = Convert.ToDecimal(dtTempSellTrans.Rows[0]["Units"]);
                    }
                    else
                    {
                        SellAmt = 0;
                        CurUnits = 0;
                    }

                    // Sold units may arrive signed either way, and either way their size is taken
                    // off the bought units. With 100 bought, both -30 and 30 give 70 net units.
                    if(CurUnits < 0)
                        NetUnits = Units + CurUnits; //Sold units are taken away from the bought units
                    else
                        NetUnits = Units - CurUnits; //Sold units are taken away from the bought units


                    //Calculate the Cost Amount
                    dr["CostAmount"] = GetCostAmount(GetAVGCost(PurchaseAmt, 0, Units), NetUnits);
                    // SellAmt is passed as 0, so the average cost is PurchaseAmt divided by bought
                    // units only. For example, 10000 over 100 units gives 100. CostAmount is that
                    // average times the net units, so 100 × 70 = 7000.
                    dr["AVGCost"] = GetAVGCost(PurchaseAmt, 0, Units);
                }
                return processData;

            }
            catch (SqlException sqlException)
            {
                throw sqlException;
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Average cost per unit after taking SellAmt off the purchase amount. Zero or negative
        /// units return 0 rather than dividing.
        /// </summary>
        internal decimal GetAVGCost(decimal PurchaseAmt, decimal SellAmt, int Units)
        {
            decimal Cost = 0;
            try
            {
                if (Units > 0)
                {
                    Cost = (PurchaseAmt - SellAmt) / Units;
                }
            }
            catch
            {
                throw;
            }

            return Cost;
        }

        /// <summary>
        /// Same as the int overload, but with decimal units. For example, (5000 - 1000) / 40 gives
        /// 100. Units of 0 or less give 0.
        /// </summary>
        internal decimal GetAVGCost(decimal PurchaseAmt, decimal SellAmt, decimal Units)
        {
            decimal Cost = 0;
            try
            {
                if (Units > 0)
                {
                    Cost = (PurchaseAmt - SellAmt) / Units;
                }
            }
            catch
            {
                throw;
            }

            return Cost;
        }

        /// <summary>
        /// Percentage return counting both current value and money already received from sales. For
        /// example, market value 1200, selling 300 and cost 1000 give (1500 - 1000) / 1000 × 100 =
        /// 50. A cost of 0 or less returns 0.
        /// </summary>
        internal Double GetAbsoluteReturns(double MarketValue, double SellingPrice, double CostPrice)
        {
            Double AbsReturn = 0.0;

            try
            {
                if (CostPrice > 0)
                {
                    AbsReturn = ((MarketValue + SellingPrice) - CostPrice) / CostPrice * 100;
                }
            }
            catch
            {
                throw;
            }

            return AbsReturn;
        }

        /// <summary>
        /// The caller picks the scope through the ids: fund level passes all three, group level
        /// passes only GrouID, and member level passes only MembID. Zeros fill the rest. The flows
        /// come from GetXIRR and are rated by CalculateXIRR.
        /// </summary>
        internal Double GetXIRRFund(int MembID, int GrouID, int PrivEquiID, double marketValue, DateTime lastwithdrawlDate)
        {
            Double xirrFund = 0.0;
            DataTable xIrrData = null;
            XIRR xirr = null;
            try
            {
                xirr = new XIRR("", dataLibrary);
                xIrrData = GetXIRR(MembID, GrouID, PrivEquiID);
                xirrFund = CalculateXIRR(xIrrData, marketValue, lastwithdrawlDate);
            }
            catch (SqlException sqlException)
            {
                throw sqlException;
            }
            catch
            {
                throw;
            }
            finally
            {
                xirr = null;
            }
            return xirrFund;
        }

        /// <summary>
        /// Turns each cash flow row into signed, dated amounts for the XIRR solver. A row with
        /// Trans "B" is a purchase: its Amount goes in as an outflow on Date, and its MarketValue
        /// as an inflow on MVdate. Any other Trans is treated the opposite way round. Amounts or
        /// market values of 0 or less add nothing.
        /// </summary>
        internal double CalculateXIRR(DataTable xIRRData, double marketValue, DateTime lastWithdrawalDate)
        {
            double xirrValue = 0.0;
            double amountVal = 0.0;
            XIRRValues xirrValues = null;

            Financial financialLib = new Financial();

            try
            {
                if (xIRRData.Rows.Count != 0)
                {
                    xirrValues = new XIRRValues();
                    foreach (DataRow dr in xIRRData.Rows)
                    {
                        if (Convert.ToString(dr["Trans"]) == "B")//Purchase
                        {
                            //If Amount is not zero 
                            if (Convert.ToDouble(dr["Amount"]) > 0)
                            {
                                //Amount should be -ve
                                amountVal = Convert.ToDouble(dr["Amount"]) * -1;
                                xirrValues.Add(new Bralerio.Shared.XIRRValue(Convert.ToDateTime(dr["Date"].ToString()), amountVal));
                            }

                            //If market value is not zero
                            if (Convert.ToDouble(dr["MarketValue"]) > 0)
                            {
                                //Make MarketValue as positive -- hence taken from db as such
                                amountVal = Convert.ToDouble(dr["MarketValue"]);
                                xirrValues.Add(new Bralerio.Shared.XIRRValue(Convert.ToDateTime(dr["MVdate"].ToString()), amountVal));
                            }
                        }
                        else
                        {
                            //If Amount is not zero 
                            if (Convert.ToDouble(dr["Amount"]) > 0)
                            {
                                //Amount should be +ve
                                amountVal = Convert.ToDouble(dr["Amount"]);
                                xirrValues.Add(new Bralerio.Shared.XIRRValue(Convert.ToDateTime(dr["Date"].ToString()), amountVal));
                            }

                            //If market value is not zero
                            if (Convert.ToDouble(dr["MarketValue"]) > 0)
                            {
                                //Make MarketValue as negative
                                amountVal = Convert.ToDouble(dr["MarketValue"])*-1;
                                xirrValues.Add(new Bralerio.Shared.XIRRValue(Convert.ToDateTime(dr["MVdate"].ToString()), amountVal));
                            }
                        }
                    }
                }

                // The XIRR solver receives every flow collected above, so a table whose rows have
                // no positive amounts yields an empty list.
                xirrValue = financialLib.XIRR(xirrValues);
            }
            catch (SqlException sqlException)
            {
                throw sqlException;
            }
            catch
            {
                throw;
            }

            return xirrValue;
        }

        /// <summary>
        /// Total cost for the given units. For example, an average price of 100 and 70 units give
        /// 7000. Zero or negative units give 0.
        /// </summary>
        internal decimal GetCostAmount(decimal AvgPrice, decimal Units)
        {
            decimal CostAmount = 0;
            try
            {
                if(Units>0)
                {
                    CostAmount = AvgPrice * Units;
                }
            }
            catch
            {
                throw;
            }
            return CostAmount;
        }
    }
}
