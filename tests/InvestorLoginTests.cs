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
            Assert.DoesNotContain(summary.Rows.Cast<DataRow>(), r => Equals(r["Type"], "Stocks"));
        }

        /// <summary>The consolidated dashboard's summary, member-wise, for members 12 and 13 of group 1.</summary>
        private DataTable ConsolidatedSummary(params object[] more)
        {
            Database.Seed("spLookUpMembDeta", Table("MembID,GrouID,ShorName,FullName,MembInde", 12, 1, "Asha", "Asha Rao", 1, 13, 1, "Ravi", "Ravi Rao", 2));
            ProcessParameters parameters = Dashboard(new object[] { "CallFrom", "Reports" }.Concat(more).ToArray());
            parameters.Item("TempCustomers").Value = Table("LookUpID", 12, 13).DefaultView;
            return new InvestorLoginReportMaster(DataLib).ProcessReportData(parameters).Tables["SummaryData"];
        }

        // the AssetClassID values of the summary rows
        private const int FDsAndBonds = 5, RecurringDeposits = 6, LifeInsurance = 8, Pms = 12;

        private static object[] AmountsOf(DataTable summary, int assetClassID)
        {
            return summary.Select("AssetClassID = " + assetClassID, "MembID").Select(r => r["Amount"]).ToArray();
        }

        [Fact]
        public void ConsolidatedDashboardGivesEachMemberItsOwnDepositsAndPremiums()
        {
            SeedDashboard();
            Database.Seed("spOtherInvestmentTypeWiseTotalGet", Table("Total,MembID,GrouID", 10000.0, 12, 1, 5000.0, 13, 1));
            Database.Seed("spReportFixTermInvestment", Table("InveID,MembID,GrouID,ScheCode,InveScheType,DepoFreq,Invested On,Maturity Date,PaidUpto,Amount Invested",
                1, 12, 1, 7, "R", "M", new DateTime(2024, 1, 1), new DateTime(2026, 1, 1), new DateTime(2024, 3, 1), 1000.0,
                2, 13, 1, 7, "R", "M", new DateTime(2024, 1, 1), new DateTime(2026, 1, 1), new DateTime(2024, 3, 1), 2000.0));
            Database.Seed("spGetLifeInsuPolicyTotalPremPaid", Table("PremPaid,MembID,GrouID", 2400.0, 12, 1, 3600.0, 13, 1));

            DataTable summary = ConsolidatedSummary();
            Assert.Equal(new object[] { 10000.0, 5000.0 }, AmountsOf(summary, FDsAndBonds));
            // three monthly instalments each
            Assert.Equal(new object[] { 3000.0, 6000.0 }, AmountsOf(summary, RecurringDeposits));
            Assert.Equal(new object[] { 2400.0, 3600.0 }, AmountsOf(summary, LifeInsurance));
        }

        [Fact]
        public void ConsolidatedDashboardListsThePMSOfEachMember()
        {
            SeedDashboard();
            Database.Seed("spPMSMarketValueGet", Table("Amount,Units,AsOn,GrouID,MembID", 5000.0, 10.0, new DateTime(2025, 1, 31), 1, 12, 7000.0, 20.0, new DateTime(2025, 1, 31), 1, 13));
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
            Assert.Equal(new object[] { "Value of Stocks", "(as on 31-Jan-2025)", 1, 12 }, new[] { stocks["AssetClassDesc"], stocks["AsOn"], stocks["GroupID"], stocks["MembID"] });
            Assert.NotNull(report.Tables["MemberWisePortfolioSummary"]);
            Assert.Equal("Asha", report.Tables["MembersData"].Rows[0]["ShorName"]);
        }
    }
}
