/*
 * Checks the investor dashboard report against seeded totals. The single-member dashboard gives
 * summary rows, a member list and event tables. The consolidated dashboard, asked for with
 * CallFrom Reports, gives each member's amount for each asset class. Every test calls
 * SeedDashboard first and builds its parameters with Dashboard from name and value pairs.
 * ConsolidatedSummary also seeds members 12 and 13 of group 1 and sets TempCustomers to them
 * before running the report.
 */
using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM;
using Bralerio.Shared.Report;
using Xunit;

namespace Backend.Tests
{
    public class InvestorLoginTests : DalTest
    {
        [Fact]
        public void InvestorDashboardSumsTheMembersPortfolio()
        {
            SeedDashboard();
            ProcessParameters parameters = Dashboard();
            DataSet report = new InvestorLoginReportMaster(DataLib).ProcessReportData(parameters);
            DataRow stocks = report.Tables["SummaryData"].Rows[0];
            // The as-on date is written as text in the form (as on dd-MMM-yyyy).
            Assert.Equal("(as on 31-Jan-2025)", stocks["AsOn"]);
            Assert.Equal("Asha", report.Tables["MembersData"].Rows[0]["ShorName"]);
            foreach (string table in new[] { "InsuranceData", "MemberWisePortfolioSummary", "PortFolioEventTable", "CashFlowEventTable", "ProjectedCashFlowEventTable" })
            {
                Assert.NotNull(report.Tables[table]);
            }
            // the members of the group are handed on to the event lists
            Assert.Equal(12, ((DataView)parameters.Item("TempMembers").Value)[0]["LookUpID"]);
        }
    

        [Fact]
        public void InvestorDashboardLeavesOutHiddenStocks()
        {
            SeedDashboard();
            DataTable summary = new InvestorLoginReportMaster(DataLib).ProcessReportData(Dashboard("IsShowStock", false)).Tables["SummaryData"];
            // With IsShowStock false, no summary row has the Type Stocks.
            Assert.DoesNotContain(summary.Rows.Cast<DataRow>(), r => Equals(r["Type"], "Stocks"));
        }

        [Fact]
        public void InvestorDashboardTakesAPPFTotalWithNoDateOrAmountAndNoGroupWiseFlag()
        {
            SeedDashboard();
            Database.Seed("spPPFTotalGet", Table("Total,AsOn", 0.0, DBNull.Value));
            ProcessParameters parameters = new ProcessParameters();
            // Copies every parameter but IsGroupWise, so the report runs without that flag.
            foreach (ProcessParameter parameter in Dashboard())
            {
                if (parameter.Name != "IsGroupWise")
                {
                    parameters.Add(parameter);
                }
            }
            DataTable summary = new InvestorLoginReportMaster(DataLib).ProcessReportData(parameters).Tables["SummaryData"];
            DataRow ppf = summary.Select("Type LIKE 'PPF*'").Single();
            // A PPF total of 0 with no date still gives a row, with AsOn left DBNull.
            Assert.Equal(new object[] { 0.0, DBNull.Value }, new[] { ppf["Amount"], ppf["AsOn"] });

            // a PPF total with no amount is left out
            Database.Seed("spPPFTotalGet", Table("Total,AsOn", DBNull.Value, new DateTime(2025, 1, 31)));
            summary = new InvestorLoginReportMaster(DataLib).ProcessReportData(Dashboard()).Tables["SummaryData"];
            // No row here: the amount is DBNull, though a date is given.
            Assert.Empty(summary.Select("Type LIKE 'PPF*'"));
        }

        /// <summary>The consolidated dashboard's summary, member-wise, for members 12 and 13 of group 1.</summary>
        private DataTable ConsolidatedSummary(params object[] more)
        {
            Database.Seed("spLookUpMembDeta", Table("MembID,GrouID,ShorName,FullName,MembInde", 12, 1, "Asha", "Asha Rao", 1, 13, 1, "Ravi", "Ravi Rao", 2));
            // Extra pairs are appended after CallFrom Reports.
            ProcessParameters parameters = Dashboard(new object[] { "CallFrom", "Reports" }.Concat(more).ToArray());
            // Replaced after Dashboard builds the set, so that both members are named.
            parameters.Item("TempCustomers").Value = Table("LookUpID", 12, 13).DefaultView;
            return new InvestorLoginReportMaster(DataLib).ProcessReportData(parameters).Tables["SummaryData"];
        }

        // the AssetClassID values of the summary rows
        private const int FDsAndBonds = 5, RecurringDeposits = 6, LifeInsurance = 8, Pms = 12, PPF = 11, Bullion = 4, HealthInsurance = 9;

        private static object[] AmountsOf(DataTable summary, int assetClassID)
        {
            // Sorted by MembID, so element 0 is member 12 and element 1 is member 13.
            return summary.Select("AssetClassID = " + assetClassID, "MembID").Select(r => r["Amount"]).ToArray();
        }

        [Fact]
        public void ConsolidatedDashboardGivesEachMemberItsOwnDepositsAndPremiums()
        {
            SeedDashboard();
            // Totals carry MembID and GrouID, so each member gets only its own amount.
            Database.Seed("spOtherInvestmentTypeWiseTotalGet", Table("Total,MembID,GrouID", 10000.0, 12, 1, 5000.0, 13, 1));
            Database.Seed("spReportFixTermInvestment", Table("InveID,MembID,GrouID,ScheCode,InveScheType,DepoFreq,Invested On,Maturity Date,PaidUpto,Amount Invested",
                1, 12, 1, 7, "R", "M", new DateTime(2024, 1, 1), new DateTime(2026, 1, 1), new DateTime(2024, 3, 1), 1000.0,
                2, 13, 1, 7, "R", "M", new DateTime(2024, 1, 1), new DateTime(2026, 1, 1), new DateTime(2024, 3, 1), 2000.0));
            Database.Seed("spGetLifeInsuPolicyTotalPremPaid", Table("PremPaid,MembID,GrouID", 2400.0, 12, 1, 3600.0, 13, 1));

            DataTable summary = ConsolidatedSummary();
            Assert.Equal(new object[] { 10000.0, 5000.0 }, AmountsOf(summary, FDsAndBonds));
            // three monthly instalments each
            Assert.Equal(new object[] { 3000.0, 6000.0 }, AmountsOf(summary, RecurringDeposits));
            // Premiums paid come from their own source, per member.
            Assert.Equal(new object[] { 2400.0, 3600.0 }, AmountsOf(summary, LifeInsurance));
        }

        [Fact]
        public void ConsolidatedDashboardLeavesOutBlankAmountsAndRDsOfNoGroup()
        {
            SeedDashboard();
            Database.Seed("spPPFTotalGet", Table("Total,AsOn,GrouID,MembID", DBNull.Value, new DateTime(2025, 1, 31), 1, 13));
            Database.Seed("spBullionTotalGet", Table("Total,AsOn,GrouID,MembID", DBNull.Value, new DateTime(2025, 1, 31), 1, 13));
            // an RD of group 1, and one that names no group
            DataTable deposits = Table("InveID,MembID,GrouID,ScheCode,InveScheType,DepoFreq,Invested On,Maturity Date,PaidUpto,Amount Invested",
                1, 12, 1, 7, "R", "M", new DateTime(2024, 1, 1), new DateTime(2026, 1, 1), new DateTime(2024, 3, 1), 1000.0,
                2, 13, 1, 7, "F", "M", new DateTime(2024, 1, 1), new DateTime(2026, 1, 1), new DateTime(2024, 3, 1), 2000.0);
            // Deposit 2 of member 13 is left with no group.
            deposits.Rows[1]["GrouID"] = DBNull.Value;
            Database.Seed("spReportFixTermInvestment", deposits);
            // cover with other-insurance premiums only: the health premium sums to 0
            DataTable cover = Table("SumAssu,HPremium,OIPremium,GrouID,MembID", 100000.0, 0.0, 1200.0, 1, 12);
            cover.Rows[0]["HPremium"] = DBNull.Value;
            Database.Seed("spInsuranceCoverGet", cover);

            DataTable summary = ConsolidatedSummary();
            // DBNull totals give no row at all.
            Assert.Empty(AmountsOf(summary, PPF));
            Assert.Empty(AmountsOf(summary, Bullion));
            // Only member 12's deposit remains, 3 × 1000.
            Assert.Equal(new object[] { 3000.0 }, AmountsOf(summary, RecurringDeposits));
            // The DBNull HPremium sums to 0, and the row is still listed for member 12.
            Assert.Equal(new object[] { 0.0 }, AmountsOf(summary, HealthInsurance));
        }

        [Fact]
        public void ConsolidatedDashboardWithNoHoldingsAndNoCustomers()
        {
            SeedDashboard();
            // A stock table with columns but no rows.
            Database.Seed("spStockTotalMarketValueGet", Table("MarketValue,AsOn,GrouID,MembID"));
            ProcessParameters parameters = Dashboard("CallFrom", "Reports");
            parameters.Item("TempCustomers").Value = Table("LookUpID").DefaultView;
            DataSet report = new InvestorLoginReportMaster(DataLib).ProcessReportData(parameters);
            // With an empty customer view, both the summary and the member list come back empty.
            Assert.Empty(report.Tables["SummaryData"].Rows);
            Assert.Empty(report.Tables["MembersData"].Rows);
        }

        [Fact]
        public void ConsolidatedDashboardListsThePMSOfEachMember()
        {
            SeedDashboard();
            Database.Seed("spPMSMarketValueGet", Table("Amount,Units,AsOn,GrouID,MembID", 5000.0, 10.0, new DateTime(2025, 1, 31), 1, 12, 7000.0, 20.0, new DateTime(2025, 1, 31), 1, 13));
            // Each member's PMS Amount is listed in its own row.
            Assert.Equal(new object[] { 5000.0, 7000.0 }, AmountsOf(ConsolidatedSummary(), Pms));
        }

        [Fact]
        public void ConsolidatedDashboardAddsTheProjectedCashFlows()
        {
            SeedDashboard();
            ProcessParameters parameters = Dashboard("CallFrom", "Reports", "IsProjectedCashFlow", true);
            Assert.NotNull(new InvestorLoginReportMaster(DataLib).ProcessReportData(parameters).Tables["ProjectedCashFlowEventTable"]);
        }

        [Fact]
        public void ConsolidatedDashboardFromTheReportsScreen()
        {
            SeedDashboard();
            ProcessParameters parameters = Dashboard("CallFrom", "Reports", "LookupType", 1);
            DataSet report = new InvestorLoginReportMaster(DataLib).ProcessReportData(parameters);
            DataRow stocks = report.Tables["SummaryData"].Rows[0];
            // From the reports screen, the first summary row is the stocks row of member 12 in
            // group 1.
            Assert.Equal(new object[] { "Value of Stocks", "(as on 31-Jan-2025)", 1, 12 }, new[] { stocks["AssetClassDesc"], stocks["AsOn"], stocks["GroupID"], stocks["MembID"] });
            Assert.NotNull(report.Tables["MemberWisePortfolioSummary"]);
            Assert.Equal("Asha", report.Tables["MembersData"].Rows[0]["ShorName"]);
        }
    }
}
