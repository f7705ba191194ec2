using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM;
using Xunit;

namespace Backend.Tests
{
    public class EventTests : DalTest
    {
        private const string EventColumns = "RecoID,MembID,MembInde,GrouID,GrouName,ScheCode,DueDate,InvestmentType,Investor,RefNumber,Event,EventType,Amount,Remarks,OtherInfo,Area,ConsAddr,DefaMobi,BusiEmai,DefaLandLine,GrouCode";

        [Fact]
        public void PortfolioEventReportListsTheEventsInThePeriod()
        {
            Database.Seed("sp_EventListData", Table(EventColumns,
                1, 12, "A", 1, "Group", 3, new DateTime(2025, 2, 10), "FD", "Asha", "FD-9", "Interest", "FD-Interest", 500.0, "", "", "", "", "", "", "", "",
                2, 12, "A", 1, "Group", 3, new DateTime(2025, 6, 10), "FD", "Asha", "FD-9", "Interest", "FD-Interest", 500.0, "", "", "", "", "", "", "", ""));
            Database.Seed("sp_CashFlowEventListData", Table(EventColumns + ",InvType",
                1, 12, "A", 1, "Group", 3, new DateTime(2025, 3, 1), "x", "Asha", "FD-9", "Maturity", "FD-Maturity", 50000.0, "", "", "", "", "", "", "", "", "FD"));
            Database.Seed("spLifeInsuranceEventList", Table("PoliKey,FUPDate,ProdID,PaymMode,OtherInfo"), Table("ProdID,ProdGrouID"));
            Database.Seed("GetMFSIPDueEventList", Table("SIPID"), Table("SIPID,DueDate"));
            // a monthly RD opened in November: its January to March instalments fall in the period
            Database.Seed("spRDEventList", Table("MembID,MembInde,GrouID,GrouName,ScheCode,DepoFreq,OpenDate,opendate,MatuDate,InvestmentType,InvType,Event,Investor,RefNumber,Area,ConsAddr,DefaMobi,BusiEmai,DefaLandLine,GrouCode,OtherInfo,Remarks,Amount,TotalInstallments,MatuAmou",
                12, "A", 1, "Group", 7, "M", new DateTime(2024, 11, 5), new DateTime(2024, 11, 5), new DateTime(2025, 11, 5), "RD", "RD", "Installment", "Asha", "RD-1", "", "", "", "", "", "", "", "", 1000.0, 12, 12800.0));
            DataSet events = new PortfolioEventReportMaster(DataLib).ProcessReportData(Parameters("PeriodFrom", new DateTime(2025, 1, 1), "PeriodTo", new DateTime(2025, 3, 31),
                "FilterBy", 1, "GroupID", 0, "MembID", 12, "TempCustomers", Table("LookUpID", 1).DefaultView, "TempMembers", Table("LookUpID", 12).DefaultView));
            DataTable table = events.Tables[0];
            Assert.Equal(new[] { "Installment ", "Installment ", "Interest", "Installment ", "Maturity" }, table.Rows.Cast<DataRow>().Select(r => (string)r["Event"]));
            Assert.Equal(new DateTime(2025, 1, 5), table.Rows[0]["DueDate"]);
        }
    

        [Fact]
        public void OutstandingEventsIncludeOutstandingPremiums()
        {
            Database.Seed("sp_EventListData", Table(EventColumns,
                1, 12, "A", 1, "Group", 3, new DateTime(2025, 2, 10), "FD", "Asha", "FD-9", "Interest", "FD-Interest", 500.0, "", "", "", "", "", "", "", ""));
            Database.Seed("spLIPremiumOutstandingGet", Table("MembID,MembInde,GrouName,GrouID,DueDate,InsuShorName,MembName,PoliNumb,Premium,Product,OtherInfo,PayURL,Payment,TaxaPrem",
                12, "A", "Group", 1, new DateTime(2025, 1, 20, 15, 0, 0), "LIC", "Asha", "P-1", 2400.0, "Endowment", "", "", "Cheque", 2000.0));
            DataTable events = new OutstandingEventMaster(DataLib).ProcessReportData(Parameters("PeriodFrom", new DateTime(2025, 1, 1), "PeriodTo", new DateTime(2025, 3, 31),
                "FilterBy", 1, "TempCustomers", Table("LookUpID", 12).DefaultView)).Tables[0];
            Assert.Equal(new[] { "Premium Outstanding", "Interest" }, events.Rows.Cast<DataRow>().Select(r => (string)r["Event"]));
            DataRow premium = events.Rows[0];
            Assert.Equal("LIC-Premium Outstanding", premium["EventType"]);
            Assert.Equal(new DateTime(2025, 1, 20), premium["DueDate"]);
            Assert.Equal(2000.0, premium["BasicPrem"]);
        }
    }
}
