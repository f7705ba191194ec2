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
