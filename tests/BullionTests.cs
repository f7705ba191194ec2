using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM;
using Bralerio.Shared;
using Xunit;

namespace Backend.Tests
{
    public class BullionTests : DalTest
    {
        /// <summary>
        /// Builds a DocumentTable from DocuID, RowStatus, TempDocuPath triples and fills the other
        /// columns with fixed values; for example, (DBNull.Value, 1, path) gives one new row that
        /// has no id yet.
        /// </summary>
        private static DataTable Documents(params object[] docuIdsAndStatus)
        {
            // The prototype row only fixes the column types (DocuID, RowStatus and ModiBy int,
            // DocuDate DateTime, the rest string), so an int or a DBNull can later go into DocuID;
            // the row is removed straight after.
            DataTable documents = Table("DocuID,RowStatus,TempDocuPath,DocuDate,RefeNumb,DocuDesc,Document,MainFolderID,ParentFolderID,FileID,ModiBy", 0, 0, "", DateTime.Today, "", "", "", "", "", "", 1);
            documents.Rows.Clear();
            // An argument count that is not a multiple of three throws on the last, short triple.
            for (int i = 0; i < docuIdsAndStatus.Length; i += 3)
            {
                documents.Rows.Add(docuIdsAndStatus[i], docuIdsAndStatus[i + 1], docuIdsAndStatus[i + 2], DateTime.Today, "R1", "Bill", "bill.pdf", "", "", "", 1);
            }
            documents.TableName = "DocumentTable";
            return documents;
        }

        [Fact]
        public void BullionMasterReadsHoldingsAndDeletes()
        {
            Database.Seed("spBullionsGet", Table("BullionID,MembID,AsseClas", 5, 12, "Gold", 6, 12, "Silver"));
            Database.Seed("spBullionDocuDetaGet", Table("bullionID,DocuID", 5, 31, 6, 32));
            Database.Seed("spInveBullionsGet", Table("GrouID,MembID,UnitGram", 1, 12, 10.0, 1, 13, 4.0));
            Database.Seed("spBullionDataGet", Table("MembID,UnitGram", 12, 10.0), Table("MembID,DocuID", 12, 31));
            BullionMaster bullion = new BullionMaster(DataLib);

            // Only the row with BullionID 6 holds Silver, so this passes only if 6 reaches
            // spBullionsGet under a name that matches that column.
            Assert.Equal("Silver", bullion.GetMasterRow(Keys("BullionID", 6))["AsseClas"]);
            // Of the seeded documents 31 and 32, only 32 belongs to holding 6; the lower-case
            // bullionID column still matches, because DataTable column lookup ignores case.
            Assert.Equal(32, bullion.GetDetailData(Keys("BullionID", 6)).Tables["DocumentTable"].Rows.Cast<DataRow>().Single()["DocuID"]);
            // Member 13 picks the 4.0 row out of the two seeded for group 1, and the returned
            // table is expected to be renamed InvestorBullionData.
            DataTable portfolio = bullion.GetPortfolioData(Parameters("GroupID", 1, "MembID", 13));
            Assert.Equal("InvestorBullionData", portfolio.TableName);
            Assert.Equal(4.0, portfolio.Rows.Cast<DataRow>().Single()["UnitGram"]);
            // spBullionDataGet was seeded with two result sets, hence the two tables expected
            // below.
            DataSet details = bullion.GetDetailsData(Parameters("GroupID", 1, "MembID", 12, "CallFrom", "Reports", "LookupType", 1));
            Assert.Equal(2, details.Tables.Count);
            Assert.Equal("Reports", SentValue("spBullionDataGet", "@callFrom"));

            // The id is expected to go to the delete as an int: Assert.Equal compares boxed
            // values, so a string "6" would fail.
            Assert.True(bullion.DeleteMasterDetail(Keys("BullionID", 6)));
            Assert.Equal(6, SentValue("spBullionDelete", "@bullionID"));
        }

        [Fact]
        public void BullionMasterSavesTheHoldingAndCopiesItsDocuments()
        {
            // The file gets a unique name so that the copy check below finds the file from this
            // run.
            string source = Path.Combine(Path.GetTempPath(), "bill-" + Guid.NewGuid() + ".pdf");
            File.WriteAllText(source, "bill");
            DataTable master = Table("BullionID,MembID,AsseClas,PurcDate,Vendor,PuriID,UnitGram,CostPerGram,OtheCost,TotaCost,ShorRema,BillNo",
                0, 12, "Gold", DateTime.Today, "Jeweller", "1", "10", "6000", "0", "60000", "", "B1");
            DataSet detail = new DataSet();
            detail.Tables.Add(Documents(DBNull.Value, 1, source));

            Assert.True(new BullionMaster(DataLib).SaveMasterDetail(master.Rows[0], detail));

            // a new holding takes the id the procedure gives, and its new document is mapped to it
            int bullionID = Convert.ToInt32(master.Rows[0]["BullionID"]);
            Assert.NotEqual(0, bullionID);
            Assert.Equal(bullionID, SentValue("spBullionDocuMappSave", "@BullionID"));
            // The expected stored path is member 12's folder, then the new holding id, then the
            // file's own name.
            string relative = "\\Documents\\Customer Docs\\WMData_12\\" + bullionID + "\\" + Path.GetFileName(source);
            Assert.Equal(relative, SentValue("spBullionDocuMastSave", "@DocuPath"));
            // Turning backslashes into slashes and collapsing doubled slashes lets the check run
            // where the separator is '/' and ApplicationFolder ends in a separator.
            string copied = ConfigurationManager.AppSettings["ApplicationFolder"] + relative;
            Assert.True(File.Exists(copied.Replace('\\', '/').Replace("//", "/")));

            // saved again with one new and one stored document: only the new one is mapped
            Database.Commands.Clear();
            detail.Tables.Clear();
            // A new document (no id, status 1) and stored document 40 with status 2; neither has a
            // file path to copy.
            detail.Tables.Add(Documents(DBNull.Value, 1, "", 40, 2, ""));
            new BullionMaster(DataLib).SaveMasterDetail(master.Rows[0], detail);
            // The first save wrote the new id into the master row, so this save must send that id
            // and not 0.
            Assert.Equal(bullionID, SentValue("spBullionsSave", "@BullionID"));
            Assert.Single(Sent("spBullionDocuMappSave"));
        }
    

        [Fact]
        public void BullionSaleMasterReadsAndSavesSalesPaymentsAndDocuments()
        {
            Database.Seed("spBullionsGet", Table("BullionID,MembID", 5, 12));
            Database.Seed("spBullionsSalesGet", Table("BullionID,BullSaleID", 5, 50, 6, 60));
            BullionSaleMaster sales = new BullionSaleMaster(DataLib);
            Assert.Equal(12, sales.GetMasterRow(Keys("BullionID", 5))["MembID"]);
            DataSet stored = sales.GetDetailData(Keys("BullionID", 5));
            // Expects exactly these three tables, in this order.
            Assert.Equal(new[] { "SalesTable", "SalesPaymentTable", "DocumentTable" }, stored.Tables.Cast<DataTable>().Select(t => t.TableName));
            // Sale 60 belongs to holding 6 and is filtered out.
            Assert.Equal(50, stored.Tables["SalesTable"].Rows.Cast<DataRow>().Single()["BullSaleID"]);

            DataSet detail = new DataSet();
            // Columns added without a type are strings, so ids sent from these rows come back as
            // "49" and "48", not as ints.
            DataTable sale = detail.Tables.Add("SalesTable");
            foreach (string column in "BullSaleID,RowStatus,SoldDate,SoldTo,Qty,CostPerGram,OtherCharges,Total".Split(','))
            {
                sale.Columns.Add(column);
            }
            // RowStatus 1 marks the new sale, which has no id yet; sale 49 with RowStatus 3 is the
            // one expected to be deleted.
            sale.Rows.Add(DBNull.Value, 1, DateTime.Today, "Buyer", 5, 6500, 0, 32500);
            sale.Rows.Add(49, 3, DateTime.Today, "Old buyer", 1, 6000, 0, 6000);
            DataTable payments = detail.Tables.Add("SalesPaymentTable");
            foreach (string column in "BullionTranID,RowStatus,TranDate,TranType,Amount,TranModeID,BankName,BankAccountNo,TranRefeNumb,ShorRema,BullionSaleID".Split(','))
            {
                payments.Columns.Add(column);
            }
            // Payment 80 (RowStatus 2) is stored and tied to sale 48; the second payment is new
            // and has no sale yet.
            payments.Rows.Add(80, 2, DateTime.Today, "R", 6000, 1, "Bank", "11", "CHQ0", "", 48);
            payments.Rows.Add(DBNull.Value, 1, DateTime.Today, "R", 32500, 1, "Bank", "11", "CHQ1", "", DBNull.Value);
            detail.Tables.Add(Documents(DBNull.Value, 1, ""));

            DataRow master = Table("BullionID,MembID", 5, 12).Rows[0];
            Assert.True(sales.SaveMasterDetail(master, detail));
            // The holding id comes from the master row's int column, so it is compared as the int
            // 5.
            Assert.Equal(5, SentValue("spBullionsSales", "@BullionID"));
            Assert.Equal("49", SentValue("spBullionsSalesDelete", "@BullSaleID"));
            // a stored payment keeps its sale; the new one goes to the sale just created
            Assert.Equal(new object[] { "48", Convert.ToInt32(sale.Rows[0]["BullSaleID"]) }, Sent("spBullionsPayment").Select(c => c.Parameters.Single(p => p.Key == "@BullionSaleID").Value));
            // The document mapping is expected to carry the holding's id 5, although the parameter
            // is named for a sale.
            Assert.Equal(5, SentValue("spBullionSaleDocuMappSave", "@BullionSaleID"));
        }

        [Fact]
        public void BullionTransactionReportRunsForTheFilterAndMembers()
        {
            Database.Seed("spREBullionTransaction", Table("MembID,AsseClas,UnitGram", 12, "Gold", 10.0));
            // TempCustomers is a DataView of member ids 12 and 13.
            DataSet report = new BullionTransactionReportMaster(DataLib).ProcessReportData(
                Parameters("FilterType", 2, "TempCustomers", Table("LookUpID", 12, 13).DefaultView));
            Assert.Equal(10.0, report.Tables["bullionTransTable"].Rows[0]["UnitGram"]);
            // The procedure is expected to get exactly one parameter, the filter type, as the
            // string "2".
            Assert.Equal("2", Sent("spREBullionTransaction").Single().Parameters.Single().Value);
            Assert.Equal(new object[] { "12", "13" }, Database.Commands.Where(c => c.Text.StartsWith("INSERT INTO #TempMember")).Select(c => c.Parameters[0].Value));
        }
    }
}
