/*
 * Checks the portfolio event report, the projected cash flows of the investor dashboard and the
 * outstanding event list against rows seeded under the procedure names each report reads. Most
 * tests first call SeedNoEvents so that every event source gives rows outside the quarter or no
 * rows at all. They then reseed only the source under test with a few dated rows. Each runs the
 * quarter from 1 January to 31 March 2025 for member 12 and compares the event names, dates and
 * amounts that come back. The projected cash flow test switches the thread culture and restores it
 * in a finally block.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM;
using Xunit;

namespace Backend.Tests
{
    public class EventTests : DalTest
    {
        /// <summary>
        /// Table takes its values in this column order, one row after another, so each event row
        /// below carries 21 values and the cash-flow seed appends InvType as a 22nd.
        /// </summary>
        private const string EventColumns = "RecoID,MembID,MembInde,GrouID,GrouName,ScheCode,DueDate,InvestmentType,Investor,RefNumber,Event,EventType,Amount,Remarks,OtherInfo,Area,ConsAddr,DefaMobi,BusiEmai,DefaLandLine,GrouCode";
        /// <summary>
        /// Recurring deposit columns, 25 values a row; the report expands one such row by DepoFreq
        /// from its opening date into several instalment events.
        /// </summary>
        private const string DepositColumns = "MembID,MembInde,GrouID,GrouName,ScheCode,DepoFreq,OpenDate,opendate,MatuDate,InvestmentType,InvType,Event,Investor,RefNumber,Area,ConsAddr,DefaMobi,BusiEmai,DefaLandLine,GrouCode,OtherInfo,Remarks,Amount,TotalInstallments,MatuAmou";

        /// <summary>
        /// Leaves every source with nothing inside the quarter: the interest on 10 June and the
        /// maturity on 1 June 2025 fall after 31 March, and the life insurance and SIP sources get
        /// tables with columns but no rows.
        /// </summary>
        private void SeedNoEvents()
        {
            // one event and one cash flow, both after the period
            Database.Seed("sp_EventListData", Table(EventColumns,
                2, 12, "A", 1, "Group", 3, new DateTime(2025, 6, 10), "FD", "Asha", "FD-9", "Interest", "FD-Interest", 500.0, "", "", "", "", "", "", "", ""));
            Database.Seed("sp_CashFlowEventListData", Table(EventColumns + ",InvType",
                1, 12, "A", 1, "Group", 3, new DateTime(2025, 6, 1), "x", "Asha", "FD-9", "Maturity", "FD-Maturity", 50000.0, "", "", "", "", "", "", "", "", "FD"));
            // Two result tables: the policy list and a product group table, both empty.
            Database.Seed("spLifeInsuranceEventList", Table("PoliKey,FUPDate,ProdID,PaymMode,OtherInfo"), Table("ProdID,ProdGrouID"));
            Database.Seed("GetMFSIPDueEventList", Table("SIPID"), Table("SIPID,DueDate"));
        }

        /// <summary>The events from 1 January to 31 March 2025 of member 12.</summary>
        private DataTable EventsInTheQuarter()
        {
            // FilterBy 1 with GroupID 0 and MembID 12 asks for member 12; the lookup views carry
            // customer 1 and member 12, and only the first table of the result is read.
            return new PortfolioEventReportMaster(DataLib).ProcessReportData(Parameters("PeriodFrom", new DateTime(2025, 1, 1), "PeriodTo", new DateTime(2025, 3, 31),
                "FilterBy", 1, "GroupID", 0, "MembID", 12, "TempCustomers", Table("LookUpID", 1).DefaultView, "TempMembers", Table("LookUpID", 12).DefaultView)).Tables[0];
        }

        [Fact]
        public void PortfolioEventReportListsTheEventsInThePeriod()
        {
            SeedNoEvents();
            // Reseeding sp_EventListData repeats the June row, so the February interest must come
            // back and the June one must be dropped.
            Database.Seed("sp_EventListData", Table(EventColumns,
                1, 12, "A", 1, "Group", 3, new DateTime(2025, 2, 10), "FD", "Asha", "FD-9", "Interest", "FD-Interest", 500.0, "", "", "", "", "", "", "", "",
                2, 12, "A", 1, "Group", 3, new DateTime(2025, 6, 10), "FD", "Asha", "FD-9", "Interest", "FD-Interest", 500.0, "", "", "", "", "", "", "", ""));
            Database.Seed("sp_CashFlowEventListData", Table(EventColumns + ",InvType",
                1, 12, "A", 1, "Group", 3, new DateTime(2025, 3, 1), "x", "Asha", "FD-9", "Maturity", "FD-Maturity", 50000.0, "", "", "", "", "", "", "", "", "FD"));
            // a monthly RD opened in November: its January to March instalments fall in the period
            Database.Seed("spRDEventList", Table(DepositColumns,
                12, "A", 1, "Group", 7, "M", new DateTime(2024, 11, 5), new DateTime(2024, 11, 5), new DateTime(2025, 11, 5), "RD", "RD", "Installment", "Asha", "RD-1", "", "", "", "", "", "", "", "", 1000.0, 12, 12800.0));
            DataTable table = EventsInTheQuarter();
            // The 1 March maturity comes after the 5 March instalment, so the cash-flow event
            // follows the others rather than being merged by date. The instalment name keeps a
            // trailing space, and the match must keep it too.
            Assert.Equal(new[] { "Installment ", "Installment ", "Interest", "Installment ", "Maturity" }, table.Rows.Cast<DataRow>().Select(r => (string)r["Event"]));
            // Monthly from 5 November 2024, 5 December falls before the quarter, so 5 January is
            // the first row.
            Assert.Equal(new DateTime(2025, 1, 5), table.Rows[0]["DueDate"]);
        }

        [Fact]
        public void PortfolioEventReportEndsRecurringInstalmentsAtMaturity()
        {
            SeedNoEvents();
            // a monthly RD opened 5 December 2024 that matures on 20 February 2025
            Database.Seed("spRDEventList", Table(DepositColumns,
                12, "A", 1, "Group", 7, "M", new DateTime(2024, 12, 5), new DateTime(2024, 12, 5), new DateTime(2025, 2, 20), "RD", "RD", "Installment", "Asha", "RD-2", "", "", "", "", "", "", "", "", 1000.0, 3, 3050.0));
            // Only two dates come back: 5 December falls before the quarter and 5 March after the
            // maturity on 20 February, though TotalInstallments says 3.
            DateTime[] instalments = { new DateTime(2025, 1, 5), new DateTime(2025, 2, 5) };
            Assert.Equal(instalments, EventsInTheQuarter().Select("Event = 'Installment '").Select(r => (DateTime)r["DueDate"]));
        }

        [Fact]
        public void PortfolioEventReportListsLifePremiumsDueInThePeriod()
        {
            SeedNoEvents();
            Database.Seed("spLifeInsuranceEventList", Table("PoliKey,FUPDate,ProdID,PaymMode,paymmodeText,OtherInfo,MembID,MembInde,GrouID,GrouName,ScheCode,InvestmentType,Investor,Area,RefNumber,PayURL,TaxaPrem,Remarks,SumAssu,"
                + "ConsAddr,DefaMobi,BusiEmai,DefaLandLine,GrouCode,InsuShorName,AnnuStartDate,MiniAnnuEndDate,AnnuMode,AnnuAmou",
                8, new DateTime(2025, 2, 1), 1, "Y", "Yearly", "", 12, "A", 1, "Group", 5, "Life", "Asha", "", "P-1", "https://pay", 2000.0, "", 100000, "", "", "", "", "", "LIC", null, null, null, null), Table("ProdID,ProdGrouID"));
            Database.Seed("spLifePremiumScheduleGet", Table("DueDate,InstPrem", new DateTime(2025, 2, 1), 2400.0, new DateTime(2026, 2, 1), 2400.0));
            Database.Seed("spPolicyCashFlowGet", Table("CashFlowDate,CashFlowDesc,CashFlowAmou", new DateTime(2025, 2, 15), "SB", 5000.0, new DateTime(2025, 3, 15), "SB", 6000.0));

            DataTable events = EventsInTheQuarter();
            // Single, because the 2026 schedule row lies outside the quarter.
            DataRow premium = events.Select("Event = 'Premium'").Single();
            // Amount comes from the schedule's InstPrem of 2400 and BasicPrem from the policy's
            // TaxaPrem of 2000. PaymMode shows the text Yearly, not the code Y.
            Assert.Equal(new object[] { "Premium", 2400.0, "https://pay", "Yearly", 2000.0 }, new[] { premium["Event"], premium["Amount"], premium["PayURL"], premium["PaymMode"], premium["BasicPrem"] });
            // each survival benefit carries its own amount and number only
            DataRow[] benefits = events.Select("Event = 'SB'", "DueDate");
            // Splitting on the key and subtracting one counts how often it appears, so 1 for each
            // row means no benefit carries another's amount.
            Assert.Equal(new[] { 1, 1 }, benefits.Select(r => ((string)r["OtherInfo"]).Split(new[] { "CashFlowAmount=" }, StringSplitOptions.None).Length - 1));
            // The 15 March benefit, second by DueDate, is numbered 2 and carries its own 6000.
            Assert.Contains(",CashFlowAmount=6000,InstallmentNo=2,", (string)benefits[1]["OtherInfo"]);
        }

        [Fact]
        public void PortfolioEventReportListsSystematicPlansBegunBeforeThePeriod()
        {
            SeedNoEvents();
            // a monthly SWP and a monthly STP, both running since 15 November 2024
            string plans = "MembID,MembInde,GrouName,GrouID,ScheCode,InvestmentType,Investor,Area,RefNumber,ConsAddr,DefaMobi,BusiEmai,DefaLandLine,GrouCode,OtherInfo,Event,Frequency,StarDate,EndDate,Amount,Remarks,AccountNo,BankName,WithdrawalBasis";
            // This column list puts GrouName before GrouID, unlike EventColumns, and the values
            // follow that order.
            Database.Seed("GetMFSWPEventList", Table(plans, 12, "A", "Group", 1, 9, "MF", "Asha", "", "F-1", "", "", "", "", "", "", "SWP", "M", new DateTime(2024, 11, 15), new DateTime(2026, 11, 15), 500.0, "", "", "", "1"));
            Database.Seed("GetMFSTPEventList", Table(plans, 12, "A", "Group", 1, 9, "MF", "Asha", "", "F-1", "", "", "", "", "", "", "STP", "M", new DateTime(2024, 11, 15), new DateTime(2026, 11, 15), 700.0, "", "", "", "1"));

            DataTable events = EventsInTheQuarter();
            // Stepping monthly from 15 November 2024 passes 15 December before the quarter, then
            // gives 15 January, February and March; the 2026 end date cuts nothing.
            DateTime[] months = { new DateTime(2025, 1, 15), new DateTime(2025, 2, 15), new DateTime(2025, 3, 15) };
            Assert.Equal(months, events.Select("Event = 'SWP Installment'").Select(r => (DateTime)r["DueDate"]));
            Assert.Equal(months, events.Select("Event = 'STP Installment'").Select(r => (DateTime)r["DueDate"]));
        }
    

        [Fact]
        public void ProjectedCashFlowsStartInTheFinancialYearHoldingPeriodFrom()
        {
            // Saved first so that the finally block can put it back; later tests on the same
            // thread would otherwise run under en-IN.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // the product reads the financial-year bounds as dd/MM/yyyy, as the Indian culture does
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-IN");
            try
            {
                SeedDashboard();
                // The 10 February 2025 flow falls in the year from April 2024 to March 2025 and
                // the 10 June 2025 flow in the next, giving one row each.
                Database.Seed("sp_CashFlowEventListData", Table("DueDate,Investor,GrouName,InvestmentType,InvType",
                    new DateTime(2025, 2, 10), "Asha", "Group", "x", "FD", new DateTime(2025, 6, 10), "Asha", "Group", "x", "FD"));
                DataTable projected = new InvestorLoginReportMaster(DataLib).ProcessReportData(Dashboard()).Tables["ProjectedCashFlowEventTable"];
                Assert.Equal(new[] { "2024-25", "2025-26" }, projected.Rows.Cast<DataRow>().Select(r => (string)r["FinancialYear"]));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void OutstandingEventsIncludeOutstandingPremiums()
        {
            Database.Seed("sp_EventListData", Table(EventColumns,
                1, 12, "A", 1, "Group", 3, new DateTime(2025, 2, 10), "FD", "Asha", "FD-9", "Interest", "FD-Interest", 500.0, "", "", "", "", "", "", "", ""));
            // The due date carries a time of 15:00, and TaxaPrem differs from Premium so that
            // BasicPrem shows which one is taken.
            Database.Seed("spLIPremiumOutstandingGet", Table("MembID,MembInde,GrouName,GrouID,DueDate,InsuShorName,MembName,PoliNumb,Premium,Product,OtherInfo,PayURL,Payment,TaxaPrem",
                12, "A", "Group", 1, new DateTime(2025, 1, 20, 15, 0, 0), "LIC", "Asha", "P-1", 2400.0, "Endowment", "", "", "Cheque", 2000.0));
            DataTable events = new OutstandingEventMaster(DataLib).ProcessReportData(Parameters("PeriodFrom", new DateTime(2025, 1, 1), "PeriodTo", new DateTime(2025, 3, 31),
                "FilterBy", 1, "TempCustomers", Table("LookUpID", 12).DefaultView)).Tables[0];
            // This test does not call SeedNoEvents; the premium row comes first, then the February
            // interest.
            Assert.Equal(new[] { "Premium Outstanding", "Interest" }, events.Rows.Cast<DataRow>().Select(r => (string)r["Event"]));
            DataRow premium = events.Rows[0];
            // EventType joins InsuShorName and the event name with a hyphen.
            Assert.Equal("LIC-Premium Outstanding", premium["EventType"]);
            // The 15:00 time of the seeded due date is dropped.
            Assert.Equal(new DateTime(2025, 1, 20), premium["DueDate"]);
            Assert.Equal(2000.0, premium["BasicPrem"]);
        }
    }
}
