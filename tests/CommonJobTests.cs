using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM;
using Bralerio.Shared;
using Bralerio.Shared.VMGold.WM;
using Xunit;

namespace Backend.Tests
{
    public class CommonJobTests : DalTest
    {
        [Fact]
        public void WMLookUpMasterServesListsWithAndWithoutParameters()
        {
            WMLookUpMaster lookUps = new WMLookUpMaster(DataLib);
            Database.Seed("spGoldPurity", Table("LookUpID,LookUpDescription", 1, "24 carat", 2, "22 carat"));
            Assert.Equal(2, lookUps.GetLookUp(WMLookUpType.GoldPurity).Rows.Count);

            Database.Seed("spGetDematBankAccounts", Table("membId,BankName", 4, "First Bank", 5, "Second Bank"));
            // Member 5 keeps only the Second Bank row; the seeded column is membId, and it matches
            // the sent parameter whatever the case.
            Assert.Equal("Second Bank", lookUps.GetLookUp(WMLookUpType.DematBankAccount, Keys("MembID", 5)).Rows.Cast<DataRow>().Single()["BankName"]);
            // an empty member id goes as 0
            lookUps.GetLookUp(WMLookUpType.DematBankAccount, Keys("MembID", DBNull.Value));
            // The DBNull member id must reach the procedure as the int 0.
            Assert.Equal(0, SentValue("spGetDematBankAccounts", "@membId"));

            // Nothing is seeded for this list, and an unseeded name reads as an empty table, so
            // the rows 1 to 3 for Termupto 3 are expected to be built without the database.
            DataTable terms = lookUps.GetLookUp(WMLookUpType.Term, Keys("Termupto", 3));
            Assert.Equal(new[] { "1", "2", "3" }, terms.Rows.Cast<DataRow>().Select(r => (string)r["LookUpID"]));

            Database.Seed("spLookUpTableSummaryView", Table("FormType,ColumnName", 3, "Maturity Date"));
            Assert.Equal("Maturity Date", lookUps.GetLookUp((TableSummaryViewFormType)3).Rows[0]["ColumnName"]);
        }

        [Fact]
        public void ScripCodesSearchWithoutAccountOnlyForTwoParametersOfBondOrStock()
        {
            WMLookUpMaster lookUps = new WMLookUpMaster(DataLib);
            // Two entries with trantype IsBond make the search that runs without a demat account.
            lookUps.GetLookUp(WMLookUpType.ScripCodes, Keys("SearchStr", "INF", "trantype", "IsBond"));
            lookUps.GetLookUp(WMLookUpType.ScripCodes, Keys("SearchStr", "INF", "trantype", "IsMF", "DematAccoID", 8));
            Assert.Single(Sent("spSTNSEScripCodes"));
            // Names are compared with ==, so this upper-case name must match the case the code
            // sends.
            Assert.Equal(8, SentValue("SPSTNSEGetScripCodes", "@DematAccoID"));
        }

        [Fact]
        public void CommonMethodsCountsCalculatesAndListsSchemeTransactions()
        {
            CommonMethods common = new CommonMethods(DataLib);
            Database.Seed("spGetScheTransCount", Table("TranCount,scheCode", 3, 5));
            Assert.Equal(3, common.GetSchemeTransactionsCount(Parameters("ScheCode", 5)));
            // a missing scheme code is asked for as 0, and no row counts as none
            Assert.Equal(0, common.GetSchemeTransactionsCount(Parameters()));
            // Trace: the seed has scheCode 5 and the sent 0 matches no row, so the count comes
            // from an empty result and is 0.
            Assert.Equal(0, SentValue("spGetScheTransCount", "@scheCode"));

            Database.Seed("spCalculateMaturityAmount", Table("MaturityAmount", 11025m));
            Assert.Equal(11025m, common.CalculateMaturityAmount(Parameters("InvtAmt", 10000, "IntRate", 5, "Term", 2, "TermMode", "Y")).Rows[0][0]);
            // The int 10000 is expected to be sent as the decimal 10000m, and the absent
            // compounding mode as an empty string.
            Assert.Equal(10000m, SentValue("spCalculateMaturityAmount", "@invtAmt"));
            Assert.Equal("", SentValue("spCalculateMaturityAmount", "@compoundingMode"));

            Database.Seed("spGetInvestmentSchemeTransactions", Table("scheCode,InveID", 5, 20, 6, 21));
            // Scheme 5 keeps investment 20 and drops 21.
            Assert.Equal(20, common.GetInvestmentSchemeTransactions(5).Rows.Cast<DataRow>().Single()["InveID"]);
        }

        [Fact]
        public void FISingleInvestmentMasterReadsTheRateOnADate()
        {
            Database.Seed("spFixedIncomeScheRateGet", Table("scheCode,IntRate", 9, 7.5));
            FISingleInvestmentMaster rates = new FISingleInvestmentMaster(DataLib);
            Assert.Equal(7.5, rates.GetFISingleInvestmentRate(9, new DateTime(2024, 6, 1))["IntRate"]);
            // Scheme 10 matches no seeded row, and the method is expected to give a row whose
            // IntRate is DBNull rather than no row.
            Assert.Equal(DBNull.Value, rates.GetFISingleInvestmentRate(10, new DateTime(2024, 6, 1))["IntRate"]);
        }

        [Fact]
        public void DematAccountMasterReadsInsertsThenUpdates()
        {
            // DemaAccoID 0 in the seeded row marks an account that has not been saved yet.
            Database.Seed("spGetDematAccountRow", Table("DemaAccoID,MembId,DemaAccoNumb,DemaAccoOpenDate,BankName,BankBran,BankAccountNo,MICRNo,AccountType,BrokerName",
                0, 12, "IN30001", new DateTime(2020, 1, 1), "Bank", "Fort", "11", "22", "Savings", "Broker"));
            Database.Seed("spGetDematAccountDetails", Table("DematAcno,membid,DemaAccoID", "IN30001", 12, 7));
            DematAccountMaster demat = new DematAccountMaster(DataLib);

            // by account number and member: both are taken from the entries' names
            Assert.Equal(7, demat.GetMasterRow(Keys("IN30001", null, "12", null))["DemaAccoID"]);

            DataRow account = demat.GetMasterRow(Keys("MembID", 12));
            Assert.True(demat.SaveMaster(account));
            int id = Convert.ToInt32(account["DemaAccoID"]);
            Assert.Single(Sent("spSaveDematAccounts"));
            Assert.NotEqual(0, id);

            account["BankName"] = "Other Bank";
            // With a nonzero id, the same method is expected to switch to the update procedure.
            demat.SaveMaster(account);
            Assert.Equal(id, SentValue("spUpdateDematAccounts", "@DematAccountID"));
            Assert.Equal("Other Bank", SentValue("spUpdateDematAccounts", "@BankName"));
        }
    }
}
