using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM;
using Bralerio.Shared;
using SqlServerStandIn;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// Tests for PPF accounts, their transactions and their reports.
    /// </summary>
    public class PPFTests : DalTest
    {
        /// <summary>
        /// The table is built from a sample row, then emptied, leaving a document table with its
        /// columns and no rows.
        /// </summary>
        private static DataSet NoDocuments()
        {
            DataSet detail = new DataSet();
            detail.Tables.Add(Table("DocuID,RowStatus,TempDocuPath", 1, 3, ""));
            detail.Tables[0].Rows.Clear();
            return detail;
        }

        [Fact]
        public void PPFAccountMasterReadsValidatesSavesAndDeletes()
        {
            Database.Seed("spPPFMastGet", Table("PPFID,AccoID,AccoNumb", 4, 12, "PPF-001"));
            Database.Seed("spPPFAccoDocuDetaGet", Table("PPFID,DocuID", 4, 30, 5, 31));
            Database.Seed("spPPFAccoValidate", Table("membID", 12));
            PPFAccountMaster accounts = new PPFAccountMaster(DataLib);

            DataRow account = accounts.GetMasterRow(4);
            Assert.Equal("PPF-001", account["AccoNumb"]);
            // The account key goes out as text.
            Assert.Equal("4", Sent("spPPFMastGet").Single().Parameters.Single().Value);
            // Of the two documents seeded, only account 4's comes back.
            Assert.Equal(30, accounts.GetDetailData(Keys("PPFID", 4)).Tables["DocumentTable"].Rows.Cast<DataRow>().Single()["DocuID"]);

            DataRow status = Table("AccountStatus,AccoID,PPFID,AccoNumb", "0", 12, 4, "PPF-001").Rows[0];
            // Status "0" with an AccoID equal to the membID returned is valid. Any other AccoID is
            // not.
            Assert.True(accounts.ValidateMasterDetail(status));
            status["AccoID"] = 13;
            Assert.False(accounts.ValidateMasterDetail(status));
            // the duplicate check answers through its status output; 1 (the stand-in's first number) marks a duplicate
            status["AccountStatus"] = "1";
            Assert.False(accounts.ValidateMasterDetail(status));

            DataTable master = new DataTable();
            foreach (string column in "PPFID,AccoID,InveDesc,Addr1,Addr2,Addr3,Addr4,TeleNumb,ContName,ContMobi,EmaiID,BrokName,AccoOpenDate,AccoNumb,Nominee,Guardian,MatuDate,OpenBalaDate,OpenBalaAmou,ClosBalaDate,ClosBalaAmou,InveStat,ShorRema,ModiBy".Split(','))
            {
                master.Columns.Add(column);
            }
            // PPFID is a long so the new id can be written back. Delete takes a long too.
            master.Columns["PPFID"].DataType = typeof(long);
            DataRow row = master.Rows.Add();
            row["AccoID"] = 12;
            Assert.True(accounts.SaveMasterDetail(row, NoDocuments()));
            Assert.NotEqual(DBNull.Value, row["PPFID"]);

            Assert.True(accounts.DeleteMasterDetail(4L));
            Assert.Equal(4L, SentValue("spPPFMastDelete", "@PPFID"));
        }

        /// <summary>
        /// Builds one transaction row. RowStatus 1 is a new row, 2 a changed one and 3 a deleted
        /// one.
        /// </summary>
        private DataRow Transaction(object ppfTranID, string tranType, double amount, int rowStatus)
        {
            DataTable table = Table("PPFTranID,PPFID,MembID,tranType,TranDate,Amount,TranModeID,TranRefeNumb,BankAccountNo,BankName,ShorRema,PPFAccount,ClosBala,RowStatus",
                0, 4, 12, "D", new DateTime(2024, 5, 1), 0.0, 1, "", "", "", "", "PPF-001", 0.0, 1);
            DataRow row = table.Rows[0];
            row["PPFTranID"] = ppfTranID;
            row["tranType"] = tranType;
            row["Amount"] = amount;
            row["RowStatus"] = rowStatus;
            return row;
        }

        [Fact]
        public void PPFTransactionMasterValidatesTheBalanceSavesAndDeletes()
        {
            Database.Seed("spPPFGetAllTran", Table("PPFTranID,PPFID,TranDate,TranType,Amount", 1, 4, new DateTime(2024, 4, 5), "D", 1000.0, 2, 4, new DateTime(2024, 4, 20), "W", 400.0));
            Database.Seed("spPPFGetMastTran", Table("OpenBala", 100.0));
            PPFTransactionMaster transactions = new PPFTransactionMaster(DataLib);

            // opening 100 + 1000 - 400 = 700 held: a withdrawal of 700 is allowed, 701 is not
            Assert.True(transactions.ValidateMasterDetail(Transaction(0, "W", 700, 1)));
            Assert.False(transactions.ValidateMasterDetail(Transaction(0, "W", 701, 1)));
            // changing the deposit to 200 leaves the later withdrawal uncovered
            Assert.False(transactions.ValidateMasterDetail(Transaction(1, "D", 200, 2)));
            // Deleting a withdrawal only raises the balance, so it is allowed.
            Assert.True(transactions.ValidateMasterDetail(Transaction(2, "W", 0, 3)));

            DataRow saved = Transaction(DBNull.Value, "D", 500, 1);
            Assert.True(transactions.SaveMasterDetail(saved, NoDocuments()));
            // The saved row gets its new PPFTranID.
            Assert.NotEqual(0, Convert.ToInt32(saved["PPFTranID"]));
            // After the save, the closing balance update runs for account 4.
            Assert.Equal(4, SentValue("spPPFClosingBalanceUpdate", "@ppfID"));

            Database.Seed("spPPFGetTranRow", Table("PPFTranID,PPFID,TranDate,tranType,Amount,RowStatus", 1, 4, new DateTime(2024, 4, 5), "D", 1000.0, 0));
            // removing the deposit would leave the withdrawal uncovered
            Assert.False(transactions.DeleteMasterDetail(Keys("PPFTranID", 1)));
            Assert.Empty(Sent("spPPFDeleteTrans"));
            Database.Seed("spPPFGetTranRow", Table("PPFTranID,PPFID,TranDate,tranType,Amount,RowStatus", 2, 4, new DateTime(2024, 4, 20), "W", 400.0, 0));
            Assert.True(transactions.DeleteMasterDetail(Keys("PPFTranID", 2)));
            Assert.Equal(2, SentValue("spPPFDeleteTrans", "@ppfTranID"));

            Database.Seed("spPPFIDGet", Table("membID,PPFID", 12, 4));
            // The account is looked up by member.
            Assert.Equal(4, transactions.GetMasterRow(Keys("MembID", 12))["PPFID"]);
            Database.Seed("spPPFDataGet", Table("MembID,Balance", 12, 700.0));
            Assert.Equal(700.0, transactions.GetDetailsData(Parameters("GroupID", 0, "MembID", 12)).Tables[0].Rows[0]["Balance"]);
        }

        [Fact]
        public void PPFTransactionReplayTakesEditedDatesAndWithdrawalsFromAccountsWithoutTransactions()
        {
            Database.Seed("spPPFGetAllTran", Table("PPFTranID,PPFID,TranDate,TranType,Amount", 1, 4, new DateTime(2024, 4, 5), "D", 1000.0, 2, 4, new DateTime(2024, 4, 20), "W", 400.0));
            Database.Seed("spPPFGetMastTran", Table("OpenBala,PPFID", 100.0, 4, 2500.0, 5));
            PPFTransactionMaster transactions = new PPFTransactionMaster(DataLib);

            // the withdrawal of 400 moved before the deposit that covers it
            DataRow moved = Transaction(2, "W", 400, 2);
            // On 1 April only the opening 100 is held. So the 400 withdrawal fails, even though
            // the final 700 stays covered.
            moved["TranDate"] = new DateTime(2024, 4, 1);
            Assert.False(transactions.ValidateMasterDetail(moved));

            // account 5: opening balance 2500 and no transactions
            DataRow withdrawal = Transaction(0, "W", 4000, 1);
            withdrawal["PPFID"] = 5;
            // 4000 is more than the 2500 opening balance. A withdrawal of exactly 2500 is allowed.
            Assert.False(transactions.ValidateMasterDetail(withdrawal));
            withdrawal["Amount"] = 2500.0;
            Assert.True(transactions.ValidateMasterDetail(withdrawal));
        }

        [Fact]
        public void PPFReportsRunForThePeriodFilterAndMembers()
        {
            DataView members = Table("LookUpID", 12).DefaultView;
            Database.Seed("spREPPFPassbook", Table("AccoNumb,Amount", "PPF-001", 1000.0));
            DataSet passbook = new PPFPassbookReportMaster(DataLib).ProcessReportData(Parameters("fromDate", new DateTime(2024, 4, 1), "toDate", new DateTime(2025, 3, 31), "IsGroupWise", 1, "tempCustomer", members));
            Assert.Equal(1000.0, passbook.Tables["PPFPassBook"].Rows[0]["Amount"]);
            // IsGroupWise 1 is passed on as the number 1. With no IsGroupWise, "0" goes as text.
            Assert.Equal(1, SentValue("spREPPFPassbook", "@IsGroup"));
            new PPFPassbookReportMaster(DataLib).ProcessReportData(Parameters("fromDate", DateTime.Today, "toDate", DateTime.Today, "tempCustomer", members));
            Assert.Equal("0", SentValue("spREPPFPassbook", "@IsGroup"));

            Database.Seed("spREPPFChallan", Table("AccoNumb,Amount", "PPF-001", 500.0));
            DataSet challan = new PPFChallanReportMaster(DataLib).ProcessReportData(Parameters("FilterType", 2, "tempCustomer", members));
            Assert.Equal(500.0, challan.Tables["PPFChallan"].Rows[0]["Amount"]);
            // The challan procedure takes FilterType alone, as text.
            Assert.Equal("2", Sent("spREPPFChallan").Single().Parameters.Single().Value);
            // Members reach #TempMember one parameterised insert at a time.
            Assert.Contains(Database.Commands, c => c.Text == "INSERT INTO #TempMember VALUES (@IDValue)");

            PPFTransactionReportMaster transactions = new PPFTransactionReportMaster(DataLib);
            Database.Seed("spPPFTranReportView", Table("Membid,TranDate,Amount", 12, new DateTime(2024, 4, 5), 1000.0, 13, new DateTime(2024, 4, 6), 50.0));
            // Of the two seeded rows, only member 12's comes back.
            Assert.Equal(1000.0, transactions.GetPPFDetailTrans(Keys("membid", 12, "ScriptID", 0)).Rows.Cast<DataRow>().Single()["Amount"]);
            Database.Seed("spPPFPassbookRPTView", Table("AccoNumb,Amount", "PPF-001", 1000.0));
            Assert.Equal("PPFPassBook", transactions.ProcessData(Keys("fromDate", DateTime.Today, "toDate", DateTime.Today, "tempCustomer", members)).TableName);
        }

        [Fact]
        public void PPFPassbookRunsOnTheConnectionHoldingItsTempMembers()
        {
            new PPFPassbookReportMaster(DataLib).ProcessReportData(Parameters("fromDate", DateTime.Today, "toDate", DateTime.Today, "tempCustomer", Table("LookUpID", 12, 13).DefaultView));

            // A #TempMember table lives only in the session that made it. So the create, the
            // inserts and the procedure must share one connection.
            int procedure = Sent("spREPPFPassbook").Single().Connection;
            Assert.Equal(procedure, Database.Commands.Single(c => c.Text.StartsWith("CREATE TABLE #TempMember")).Connection);
            RecordedCommand[] inserts = Database.Commands.Where(c => c.Text.StartsWith("INSERT INTO #TempMember")).ToArray();
            Assert.Equal(new[] { "12", "13" }, inserts.Select(c => Convert.ToString(c.Parameters.Single().Value)));
            Assert.All(inserts, c => Assert.Equal(procedure, c.Connection));
        }

        [Fact]
        public void PPFAccountMaturityReportBuildsPagedQueriesForTheTableView()
        {
            Database.Seed("spGetTableViewDetails", Table("PPFID,AccoNumb", 4, "PPF-001"));
            PPFAccountMaturityReportMaster maturity = new PPFAccountMaturityReportMaster(DataLib);
            DBParameters page = Keys("CurrentPage", 2, "PageSize", 10, "FilterCriteria_1", "MatuDate < '2030-01-01'", "FilterCriteria_2", "",
                "OrderBy", "MatuDate", "Sort", "DESC", "IsJoin", true, "FilterType", 1, "TempCustomer", Table("LookUpID", 12).DefaultView);

            // For page 2 of 10, the inner query keeps 20 rows and the outer ones keep rows 11 to
            // 20. The empty FilterCriteria_2 adds nothing.
            Assert.Equal("PPF-001", maturity.GetPPFAccountMaturityDetails(page).Rows[0]["AccoNumb"]);
            string query = (string)Sent("spGetTableViewDetails").Last().Parameters.Single().Value;
            Assert.Equal("SELECT TOP 10 PPFID,AccoOpenDate,FullName,GrouCode,AccoNumb,BankName,OpenBalaAmou,MatuDate FROM (SELECT TOP 10 PPFID,AccoOpenDate,FullName,GrouCode,AccoNumb,BankName,OpenBalaAmou,MatuDate "
                + "FROM ( SELECT TOP 20 PPFID,AccoOpenDate,FullName,GrouCode,AccoNumb,BankName,OpenBalaAmou,MatuDate, ROW_NUMBER() OVER (ORDER BY [MatuDate] DESC , PPFID DESC ) AS RowNumb FROM WMData.dbo.vwPPFNewAccounts A  INNER JOIN #TempMember TM ON A.AccoID = TM.IDFld  "
                + "WHERE MatuDate < '2030-01-01' ORDER BY [MatuDate] DESC , PPFID DESC  ) As T1 WHERE RowNumb > 10 ORDER BY [MatuDate] ASC , PPFID ASC  ) As T2 ORDER BY [MatuDate] DESC , PPFID DESC ", query);

            // FilterType 2 joins the members on GrouID instead of AccoID, and the report query is
            // not paged.
            page.Item("FilterType").Value = 2;
            maturity.GetPPFAccountMaturityReportDetails(page);
            query = (string)Sent("spGetTableViewDetails").Last().Parameters.Single().Value;
            Assert.StartsWith("SELECT PPFID,AccoOpenDate,FullName,GrouCode,AccoNumb,BankName,OpenBalaAmou,MatuDate,GrouName,Shorname FROM WMData.dbo.vwPPFNewAccounts A  INNER JOIN #TempMember TM ON A.GrouID = TM.IDFld", query);

            // The count is the first value of the first row returned.
            Assert.Equal(4, maturity.GetPPFAccountMaturityRecordCount(page));
            // Without IsJoin, the count runs on the view alone.
            page.Item("IsJoin").Value = false;
            maturity.GetPPFAccountMaturityRecordCount(page);
            Assert.Equal("SELECT Count(PPFID) FROM WMData.dbo.vwPPFNewAccounts A  WHERE MatuDate < '2030-01-01'", Sent("spGetTableViewDetails").Last().Parameters.Single().Value);
        }
    }
}
