/*
 * Checks the fixed-term deposit masters and reports against seeded procedure results and the
 * commands they send. It covers reading, saving and deleting a deposit with its transactions and
 * certificates, and the duplicate check. It also covers the fixed-term report that turns recurring
 * deposits into amounts paid, the investment scheme master, and the maturity report with its paged
 * table view. Saves are checked through Sent, which lists the calls recorded for a procedure name,
 * and SentValue, which reads one parameter of such a call.
 */
using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM;
using Bralerio.Shared;
using Xunit;

namespace Backend.Tests
{
    public class FixedTermTests : DalTest
    {
        /// <summary>
        /// Row 2 is the case that needs counting: monthly from 1 January with PaidUpto 1 March 2024
        /// is three instalments of 1000, so 3000 is reported where the FD keeps 50000.
        /// </summary>
        private static DataTable Investments()
        {
            // an FD, and a monthly RD of 1000 from January, paid up to March
            return Table("InveID,MembID,MembInde,ScheCode,InveScheType,DepoFreq,Invested On,Maturity Date,PaidUpto,Amount Invested",
                1, 12, "A", 3, "F", "", new DateTime(2024, 1, 1), new DateTime(2026, 1, 1), new DateTime(2024, 1, 1), 50000.0,
                2, 12, "A", 7, "R", "M", new DateTime(2024, 1, 1), new DateTime(2025, 1, 1), new DateTime(2024, 3, 1), 1000.0);
        }

        [Fact]
        public void FixedTermMasterReadsSavesDeletesAndChecksDuplicates()
        {
            Database.Seed("spFixedIncomeScheGet", Table("inveID,RefeNumb", 1, "FD-9"));
            Database.Seed("spFixedIncomeDepositsGet", Table("inveID,InveTranID", 1, 70));
            FixedTermMaster fixedTerm = new FixedTermMaster(DataLib);
            Assert.Equal("FD-9", fixedTerm.GetMasterRow(Keys("InveID", 1))["RefeNumb"]);
            DataSet stored = fixedTerm.GetDetailData(Keys("InveID", 1));
            // GetDetailData names its four tables in this order, though only the deposits source
            // is seeded here.
            Assert.Equal(new[] { "DepositsTable", "WithdrawalsTable", "DocumentTable", "CertificateTable" }, stored.Tables.Cast<DataTable>().Select(t => t.TableName));
            Assert.Equal(70, stored.Tables["DepositsTable"].Rows[0]["InveTranID"]);

            DataTable master = new DataTable();
            // InveID is typed int so that the cast after the save works; every other column is
            // added as a string.
            master.Columns.Add("InveID", typeof(int));
            foreach (string column in "MembID,ScheCode,Amount,DepoFreq,InveDesc,OpenDate,Term,TermUnit,InteRateType,InteRate,IncoMode,CompMode,MatuDate,MatuAmou,ShorRema,RefeNumb,DemaAccoID,HoldType,JoinHold,Nominee,InveStat,BrokerName,Addr1,Addr2,Addr3,Addr4,TeleNumb,ContName,ContMobi,EmaiID,PaidUpto,RegiNo,ContMobi2,NoOfDays,SaleChanID,BankBran,ChequeNo,MonthlyIncome,PaymentMode,AccoNumb,IncomeScheBankBran,GuarName,InterestPayable,RBIfirstInterestPayable,Ext10,ExtOpt,MatuDate5,MatuAmou5,InterestPayableDate,JoinHold2".Split(','))
            {
                master.Columns.Add(column);
            }
            DataRow row = master.Rows.Add();
            row["MembID"] = 12;
            DataSet detail = new DataSet();
            string transactionColumns = "InveTranID,RowStatus,TranType,TranDate,Amount,TranModeID,TranRefeNumb,BankName,BankAccountNo,ReceTypeID,ShorRema";
            DataTable deposits = detail.Tables.Add("DepositsTable");
            DataTable withdrawals = detail.Tables.Add("WithdrawalsTable");
            foreach (string column in transactionColumns.Split(','))
            {
                deposits.Columns.Add(column);
                withdrawals.Columns.Add(column);
            }
            // A new deposit: no InveTranID yet and RowStatus 1.
            deposits.Rows.Add(DBNull.Value, 1, "D", DateTime.Today, 50000, 2, "CHQ", "Bank", "11", "9", "");
            // Deposit 71 has RowStatus 0 and must not be sent.
            deposits.Rows.Add(71, 0, "D", DateTime.Today, 10, 2, "", "", "", "", "");
            // Withdrawal 72 has RowStatus 3 and receipt type 4, which the delete and the second
            // save below check.
            withdrawals.Rows.Add(72, 3, "W", DateTime.Today, 500, 2, "", "", "", "4", "");
            DataTable certificates = detail.Tables.Add("CertificateTable");
            foreach (string column in "InveID,RowStatus,RegiNumb,NoOfCertificates,CertNumbFrom,CertNumbUpto,Denomination,FISchID".Split(','))
            {
                certificates.Columns.Add(column);
            }
            certificates.Rows.Add(DBNull.Value, 1, 5, 2, "C1", "C2", "1000", 3);
            // added and deleted before the save: not saved
            certificates.Rows.Add(DBNull.Value, 3, 6, 1, "C3", "C3", "1000", 3);

            Assert.True(fixedTerm.SaveMasterDetail(row, detail));
            // The save writes the new key back into the master row, so it is nonzero afterwards.
            int inveID = (int)row["InveID"];
            Assert.NotEqual(0, inveID);
            // the unchanged deposit is not sent; the deposit sends its mode and no receipt type
            var deposit = Sent("spFixedIncomeScheTranSave").First();
            // Detail rows go out with the master's new key, so the master must be saved before
            // them.
            Assert.Equal(inveID, deposit.Parameters.Single(p => p.Key == "@inveID").Value);
            Assert.Equal("2", deposit.Parameters.Single(p => p.Key == "@tranMode").Value);
            Assert.Equal(DBNull.Value, deposit.Parameters.Single(p => p.Key == "@receType").Value);
            // SentValue reads a different save than First does: that one sends no mode but receipt
            // type 4, the reverse of the deposit.
            Assert.Equal(DBNull.Value, SentValue("spFixedIncomeScheTranSave", "@tranMode"));
            Assert.Equal("4", SentValue("spFixedIncomeScheTranSave", "@receType"));
            // Two saves in all; unchanged deposit 71 adds none.
            Assert.Equal(2, Sent("spFixedIncomeScheTranSave").Count);
            Assert.Equal(72, SentValue("spFixedIncomeScheTranDelete", "@invTranID"));
            // The new deposit's InveTranID is written back into the detail table after the save.
            Assert.NotEqual(DBNull.Value, deposits.Rows[0]["InveTranID"]);
            // Of the certificate calls, the one sent with RowStatus 0 carries the new InveID.
            Assert.Equal(inveID, Sent("spSaveCertDetaPostInvest").Single(c => Equals(c.Parameters.Single(p => p.Key == "@RowStatus").Value, 0)).Parameters.Single(p => p.Key == "@InveID").Value);

            Assert.True(fixedTerm.DeleteMasterDetail(Keys("InveID", inveID)));
            Assert.Equal(inveID, SentValue("spDeleteFixedIncoInve", "@inveID"));

            // the count handed back through the output parameter (the stand-in's next number) marks a duplicate
            Assert.True(fixedTerm.CheckDuplicate(inveID, "FD-9"));
            // The reference number is sent as @refeNumb.
            Assert.Equal("FD-9", SentValue("spCheckCertificateNo", "@refeNumb"));

        }

        [Fact]
        public void FixedTermReportCountsRecurringInstalmentsPaid()
        {
            Database.Seed("spReportFixTermInvestment", Investments());
            DataTable report = new FixedTermInvestmentReportMaster(DataLib).ProcessReportData(
                Parameters("FilterType", 1, "TempCustomers", Table("LookUpID", 12).DefaultView, "StartDate", new DateTime(2024, 1, 1))).Tables[0];
            // three monthly instalments, January to March
            Assert.Equal(new[] { 50000.0, 3000.0 }, report.Rows.Cast<DataRow>().Select(r => (double)r["Amount Invested"]));
            // The start date is sent as dd/MMM/yyyy text and the missing end date as an empty
            // string.
            Assert.Equal("01/Jan/2024", SentValue("spReportFixTermInvestment", "@MatuDateFrom"));
            Assert.Equal("", SentValue("spReportFixTermInvestment", "@MatuDateTo"));
            // The customer lookup is inserted into a temporary table, with the id passed as the
            // string 12.
            Assert.Equal("12", Database.Commands.Single(c => c.Text.StartsWith("INSERT INTO #TempFixedTermTable")).Parameters[0].Value);

            // the investor's portfolio: FDs and bonds for InvestorType 1, recurring deposits otherwise
            FixedTermMaster fixedTerm = new FixedTermMaster(DataLib);
            // InvestorType 1 gives the FD, deposit 1, first.
            Assert.Equal(1, fixedTerm.GetPortfolioData(Parameters("GroupID", 0, "MembID", 12, "InvestorType", 1, "IsGroupWise", 0)).Rows[0]["InveID"]);
            // Single: with InvestorType 2 only the RD, deposit 2, is returned.
            Assert.Equal(2, fixedTerm.GetPortfolioData(Parameters("GroupID", 0, "MembID", 12, "InvestorType", 2)).Rows.Cast<DataRow>().Single()["InveID"]);
        }

        [Fact]
        public void FixedTermReportCountsDailyInstalmentsAtBothEndsAndFrequenciesInAnyCase()
        {
            // a monthly RD written in lower case, paid January to March: three instalments;
            // a daily RD of 100 paid 1 to 5 March: five, whatever the times of day
            Database.Seed("spReportFixTermInvestment", Table("InveID,ScheCode,InveScheType,DepoFreq,Invested On,Maturity Date,PaidUpto,Amount Invested",
                5, 7, "R", "m", new DateTime(2024, 1, 1), new DateTime(2025, 1, 1), new DateTime(2024, 3, 1), 1000.0,
                3, 7, "R", "D", new DateTime(2024, 3, 1), new DateTime(2025, 3, 1), new DateTime(2024, 3, 5), 100.0,
                4, 7, "R", "D", new DateTime(2024, 3, 1, 20, 0, 0), new DateTime(2025, 3, 1), new DateTime(2024, 3, 5, 6, 0, 0), 100.0));
            DataTable report = new FixedTermInvestmentReportMaster(DataLib).ProcessReportData(
                Parameters("FilterType", 1, "TempCustomers", Table("LookUpID", 12).DefaultView, "StartDate", new DateTime(2024, 1, 1))).Tables[0];
            // Lower-case m still counts as monthly: January to March is 3 × 1000 = 3000. Daily
            // from 1 to 5 March counts both ends, 5 × 100 = 500. Deposit 4 runs from 20:00 on 1
            // March to 06:00 on 5 March, which is only 3 days and 10 hours, yet it also gives 500
            // because the times of day are ignored.
            Assert.Equal(new[] { 3000.0, 500.0, 500.0 }, report.Rows.Cast<DataRow>().Select(r => (double)r["Amount Invested"]));
        }

        [Fact]
        public void InvestmentSchemeMasterReadsSavesAndDeletes()
        {
            Database.Seed("spInvestmentSchemeGet", Table("scheID,ScheName", 3, "Tax Saver FD"));
            InvestmentSchemeMaster schemes = new InvestmentSchemeMaster(DataLib);
            DataRow scheme = schemes.GetMasterRow(3);
            Assert.Equal("Tax Saver FD", scheme["ScheName"]);

            DataTable table = new DataTable();
            foreach (string column in "ScheID,ScheName,ScheShorName,ScheType,ScheTerm,ScheTermUnit,ScheRecuMode,ScheInteRate,ScheCompMode,SchePayaOn,ScheIsTaxFree,ScheIsInde,ScheIsTaxSave,ScheMinInveAmou,ScheIncoFreq,ScheIncoAmou,ScheMatuAmou,ScheDocuType,ScheAvaiFrom,ScheAvaiTo,ScheTermDays,isRBIBond,RBIBondMonth".Split(','))
            {
                table.Columns.Add(column);
            }
            DataRow row = table.Rows.Add();
            row["ScheName"] = "New Bond";
            // The bond flag as the text false, as a form would give it.
            row["isRBIBond"] = "false";
            Assert.True(schemes.SaveMasterDetail(row, null));
            Assert.Equal("New Bond", SentValue("spInvestSchemeSave", "@ScheName"));
            // a bond flag never set goes as DBNull, as the other columns do
            row["isRBIBond"] = DBNull.Value;
            Assert.True(schemes.SaveMasterDetail(row, null));
            Assert.Equal(DBNull.Value, SentValue("spInvestSchemeSave", "@isRBIBond"));
            Assert.True(schemes.DeleteMasterDetail(Keys("ScheID", 3)));
            Assert.Equal(3, SentValue("spInvestmentSchemeDelete", "@scheID"));
            // The scheme master has no detail data and throws if asked for it.
            Assert.Throws<NotSupportedException>(() => schemes.GetDetailData(null));
        }

        [Fact]
        public void FixedTermMaturityReportAndTableView()
        {
            Database.Seed("spREFixedTermInvestmentMaturity", Table("InveID", 1));
            // The maturity report hands back the seeded rows as its first table.
            Assert.Equal(1, new FTInvestmentMaturityReportMaster(DataLib).ProcessReportData(Parameters("fromDate", DateTime.Today, "toDate", DateTime.Today)).Tables[0].Rows[0]["InveID"]);

            FTInvestmentMaturityTableViewMaster view = new FTInvestmentMaturityTableViewMaster(DataLib);
            Database.Seed("spFTInvestmentMaturityCount", Table("Total", 7));
            // The count procedure's Total comes back unchanged as the table view record.
            Assert.Equal(7, view.GetTableViewRecord(Keys("fromDate", DateTime.Today, "toDate", DateTime.Today)).Rows[0]["Total"]);
            Database.Seed("spGetTableViewDetails", Table("InveID", 1));
            view.GetTableViewPageData(Keys("fromDate", new DateTime(2025, 1, 1), "toDate", new DateTime(2025, 3, 31), "OrderByColumn", "", "OrderBy", "ASC", "filterCriteria", "MembID = 12", "pageSize", 5, "CurrentPage", 3));
            string columns = "InveID,MembID,ScheCode,GrouID,GrouCode,FullName,[Investment Type],CertificateNo,[Invested On],[Amount Invested],[Maturity Date],ShorRema,DepoFreq,PaidUpto";
            // Page 3 of size 5 takes the TOP 15 rows, keeps those numbered above 10, and takes TOP
            // 5 of them in reverse order before sorting them back. An empty OrderByColumn sorts by
            // [Invested On] with InveID as tiebreak. The dates go as yyyyMMdd, and the filter
            // criteria is appended with And.
            Assert.Equal("SELECT TOP 5 " + columns + " FROM (SELECT TOP 5 " + columns + " FROM ( SELECT TOP 15 " + columns + ", ROW_NUMBER() OVER (ORDER BY [Invested On] ASC , InveID ASC ) AS RowNumb FROM WMData.dbo.vwFixedTermInvestment  WHERE [Maturity Date]  BETWEEN '20250101' AND '20250331' And MembID = 12 "
                + "ORDER BY [Invested On] ASC , InveID ASC  ) As T1 WHERE RowNumb > 10 ORDER BY [Invested On] DESC , InveID DESC  ) As T2 ORDER BY [Invested On] ASC , InveID ASC ", Sent("spGetTableViewDetails").Single().Parameters.Single().Value);
        }
    }
}
