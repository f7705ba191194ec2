using System;
using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM;
using Xunit;

namespace Backend.Tests
{
    public class NLPolicyTests : DalTest
    {
        /// <summary>
        /// The three detail tables come in order: insured members, documents, notes. A DBNull id
        /// marks a new member or document.
        /// </summary>
        private static DataSet Detail(object poliMembID, object docuID)
        {
            DataSet detail = new DataSet();
            detail.Tables.Add(Table("PoliMembID,RowStatus,Name,DOB,Age,SumInsu,Premium,Remarks,ModiBy", poliMembID, 1, "Asha", new DateTime(1980, 1, 1), 44, 500000m, 9000m, "", 1));
            detail.Tables.Add(Table("DocuID,RowStatus,TempDocuPath,DocuDate,RefeNumb,DocuDesc,Document,MainFolderID,ParentFolderID,FileID,ModiBy", docuID, 1, "", DateTime.Today, "", "", "", "", "", "", 1));
            detail.Tables.Add(Table("Notes,ModiBy,NoteID", "Renew early", 1, 0));
            return detail;
        }

        private static DataRow Policy()
        {
            DataTable table = new DataTable();
            // PoliID and NoteID are typed so the save can write the new ids back. The other
            // columns hold strings.
            table.Columns.Add("PoliID", typeof(int));
            table.Columns.Add("NoteID", typeof(int));
            foreach (string column in "MembID,PoliNumb,RecoType,PropNumb,PropDate,ProdID,PrevPoliID,RiskDate,ExpiDate,SumInsu,Premium,Discount,Loading,ServTax,NettPrem,ShorRema,BrokID,SubBrokID,StafID,ModeOfPaym,PaymDate,PaymRefeNumb,BankName,ReceNumb,PoliRece,ModiBy".Split(','))
            {
                table.Columns.Add(column);
            }
            DataRow row = table.Rows.Add();
            row["MembID"] = 12;
            row["PoliNumb"] = "HP-77";
            return row;
        }

        [Fact]
        public void NLPolicyMasterReadsSavesValidatesAndDeletes()
        {
            Database.Seed("spNLPolicyGet", Table("PoliID,PoliNumb", 8, "HP-77"));
            Database.Seed("spNLHPoliDetaGet", Table("PoliMembID,Name", 1, "Asha"), Table("DocuID", 2), Table("NoteID,Notes", 3, "n"));
            NLPolicyMaster policies = new NLPolicyMaster(DataLib);
            Assert.Equal("HP-77", policies.GetMasterRow(8)["PoliNumb"]);
            // The key goes out as text.
            Assert.Equal("8", Sent("spNLPolicyGet").Single().Parameters.Single().Value);
            // The detail procedure's three result sets become three tables.
            Assert.Equal(3, policies.GetDetailData(8).Tables.Count);

            // Both save methods must behave alike on new and on stored members and documents.
            foreach (Func<DataRow, DataSet, bool> save in new Func<DataRow, DataSet, bool>[] { policies.SaveMasterDetail, policies.SaveUNPolicyDetail })
            {
                // Cleared so that Sent sees this save only.
                Database.Commands.Clear();
                DataRow policy = Policy();
                Assert.True(save(policy, Detail(DBNull.Value, DBNull.Value)));
                // the note is saved first and its id goes with the policy; the new member and
                // document are mapped to the new policy
                Assert.Equal(policy["NoteID"], SentValue("spNLHPolicySave", "@NoteID"));
                Assert.Equal(policy["PoliID"], SentValue("spNLHPoliFloaMembSave", "@PoliID"));
                Assert.Equal(policy["PoliID"], SentValue("spPoliDocuMappSave", "@PoliID"));

                Database.Commands.Clear();
                // With stored ids 5 and 6, nothing new is mapped to the policy.
                Assert.True(save(policy, Detail(5, 6)));
                Assert.Empty(Sent("spNLHPoliFloaMembSave"));
                Assert.Empty(Sent("spPoliDocuMappSave"));
            }

            Database.Seed("spNLPoliNumbValidate", Table("Valid", 1));
            // The policy number check passes only when the procedure returns Valid 1.
            Assert.True(policies.ValidateMasterDetail(Policy()));
            Database.Seed("spNLPoliNumbValidate", Table("Valid", 0));
            Assert.False(policies.ValidateMasterDetail(Policy()));

            Assert.True(policies.DeleteMasterDetail(8));
            Assert.Equal(8, SentValue("spNLPolicyDelete", "@PoliID"));
        }

        [Fact]
        public void NLPolicyPortfolioGoesByPolicyTypeAndCallFrom()
        {
            NLPolicyMaster policies = new NLPolicyMaster(DataLib);
            Database.Seed("spNLCRMHealthPolicyGet", Table("PoliNumb", "HP-77"));
            Assert.Equal("HP-77", policies.GetPortfolioData(Parameters("GroupID", 1, "MembID", 12, "PolicyType", 0)).Rows[0]["PoliNumb"]);
            policies.GetPortfolioData(Parameters("GroupID", 1, "MembID", 12, "PolicyType", 0, "CallFrom", "Reports", "LookupType", 1));
            // All four values go out as text, in this order.
            Assert.Equal(new object[] { "1", "12", "Reports", "1" }, Sent("spNLCRMHealthPolicyGet").Last().Parameters.Select(p => p.Value));
            policies.GetPortfolioData(Parameters("GroupID", 1, "MembID", 12, "PolicyType", 1, "CallFrom", "Reports", "LookupType", 1));
            // Other insurance takes only group and member; CallFrom and LookupType are not sent.
            Assert.Equal(2, Sent("spOtherInsuranceGet").Single().Parameters.Count);
            policies.GetPortfolioData(Parameters("GroupID", 1, "MembID", 12, "PolicyType", 2, "LicenseType", "O'Neil"));
            // The apostrophe reaches the procedure unchanged, as part of the parameter value.
            Assert.Equal("O'Neil", Sent("spNLPolicyRegisterGet").Single().Parameters.Last().Value);

            Database.Seed("spNLPolicyDetailsGet", Table("PoliID,Name", 8, "Asha"), Table("PoliID,Cover", 8, "Floater"));
            Assert.Equal(2, policies.GetDetailsData(Parameters("PoliKey", 8)).Tables.Count);
        }

        [Fact]
        public void NLPolicyReportPagesByPeriodAndFilter()
        {
            Database.Seed("spNLRenewalListGet", Table("PoliNumb,ExpiDate", "HP-77", new DateTime(2025, 2, 1)));
            NLPolicyReportMaster report = new NLPolicyReportMaster(DataLib);
            DataSet result = report.ProcessReportData(Parameters("FromDate", new DateTime(2025, 1, 1), "ToDate", new DateTime(2025, 3, 31), "FilterType", 1, "PolicyType", 0,
                "PageNumber", 2, "PageSize", 20, "TempCustomer", Table("LookUpID", 12).DefaultView));
            Assert.Equal("HP-77", result.Tables["REGeneralInsuranceTable"].Rows[0]["PoliNumb"]);
            Assert.Equal(2, SentValue("spNLRenewalListGet", "@PageNumber"));
            // FilterType 1 makes the #TempMember table for the chosen customers.
            Assert.Contains(Database.Commands, c => c.Text == "CREATE TABLE #TempMember( IDFld int )");

            // with no filter no member table is made
            Database.Commands.Clear();
            report.ProcessReportData(Parameters("FromDate", DateTime.Today, "ToDate", DateTime.Today, "FilterType", 0, "PolicyType", 0, "PageNumber", 1, "PageSize", 20));
            // Only the report procedure itself is run.
            Assert.Single(Database.Commands);
        }
    }
}
