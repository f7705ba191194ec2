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
        private ProcessParameters Dashboard(params object[] more)
        {
            ProcessParameters parameters = Parameters("DBName", "WMData", "IsGroupWise", 0, "GroupID", 1, "GrouID", 1, "MembID", 12,
                "TempMembers", null, "TempCustomers", Table("LookUpID", 12).DefaultView, "IconTable", Table("AssetID,ImageInByteArr", 1, new byte[] { 1 }),
                "PeriodFrom", new DateTime(2025, 1, 1), "PeriodTo", new DateTime(2025, 3, 31), "FilterBy", 1);
            for (int i = 0; i < more.Length; i += 2)
            {
                parameters.Add(new ProcessParameter((string)more[i], more[i + 1]));
            }
            return parameters;
        }

        private void SeedDashboard()
        {
            Database.Seed("spLookUpMembDeta", Table("MembID,GrouID,ShorName", 12, 1, "Asha"));
            Database.Seed("spStockTotalMarketValueGet", Table("MarketValue,AsOn,GrouID,MembID", 0.0, new DateTime(2025, 1, 31), 1, 12));
            Database.Seed("spReportFixTermInvestment", Table("InveID,MembID,GrouID,ScheCode,InveScheType,DepoFreq,Invested On,Maturity Date,PaidUpto,Amount Invested"));
            Database.Seed("sp_EventListData", Table("DueDate,Investor,GrouName,Event"));
            Database.Seed("sp_CashFlowEventListData", Table("DueDate,Investor,GrouName,InvestmentType,InvType"));
            Database.Seed("spLifeInsuranceEventList", Table("PoliKey"), Table("ProdID,ProdGrouID"));
            Database.Seed("GetMFSIPDueEventList", Table("SIPID"), Table("SIPID,DueDate"));
        }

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
