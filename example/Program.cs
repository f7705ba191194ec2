// The start: does the caller's part for a few jobs of the DAL over the SQL Server stand-in.
using System;
using System.Data;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Bralerio.Shared.VMGold.WM;
using SqlServerStandIn;

namespace Backend.Example
{
    public static class Program
    {
        public static void Main()
        {
            StandInDatabase database = new StandInDatabase();
            // The DataLib runs every command through the factory built over database; "WMData" is
            // the database in use, so names qualified through DBSettings.AppDBName or CommonDBName
            // begin with WMData.dbo.
            DataLib dataLib = new DataLib(new StandInFactory(database), "Server=stand-in", "WMData");

            DataTable investmentTypes = new DataTable();
            investmentTypes.Columns.Add("LookUpID", typeof(int));
            investmentTypes.Columns.Add("LookUpDescription", typeof(string));
            investmentTypes.Rows.Add(1, "Fixed Deposit");
            investmentTypes.Rows.Add(2, "Bond");
            // Registers investmentTypes on database under the name spLookupInvestType; nothing is
            // seeded for the investment-status lookup that follows.
            database.Seed("spLookupInvestType", investmentTypes);

            LookUpMaster lookUps = new LookUpMaster(dataLib);
            Print("Investment status (fixed list)", lookUps.GetLookUp(CommonLookUpType.InvestmentStatus));
            Print("Investment type (spLookupInvestType)", lookUps.GetLookUp(CommonLookUpType.InvestmentType));

            DataTable accounts = new DataTable();
            foreach (string column in new[] { "DemaAccoID", "MembId", "DemaAccoNumb", "DemaAccoOpenDate", "BankName", "BankBran", "BankAccountNo", "MICRNo", "AccountType", "BrokerName", "DematAcno", "membid" })
            {
                accounts.Columns.Add(column);
            }
            // The columns were added without a type, so they are string columns and each number
            // here is stored as its text, for example 7 as "7".
            accounts.Rows.Add(7, 12, "IN3000001", "2020-04-01", "State Bank", "Fort", "001122", "400002001", "Savings", "Broker One", "IN3000001", 12);
            database.Seed("spGetDematAccountDetails", accounts);
            database.Seed("spGetDematAccountRow", accounts);

            DematAccountMaster demat = new DematAccountMaster(dataLib);
            DBParameters byMember = new DBParameters();
            byMember.Add(new DBParameter("MembID", 12));
            DataRow account = demat.GetMasterRow(byMember);
            // The fetched row is changed in place before saving: its id is cleared to DBNull and
            // its number becomes IN3000002. The next line prints whatever DemaAccoID holds after
            // SaveMaster.
            account["DemaAccoID"] = DBNull.Value;
            account["DemaAccoNumb"] = "IN3000002";
            demat.SaveMaster(account);
            // Reads the latest entry of database.Commands, taken right after SaveMaster.
            Console.WriteLine("Saved demat account {0} as id {1} through {2}", account["DemaAccoNumb"], account["DemaAccoID"], database.Commands[database.Commands.Count - 1].Name);
            // This lookup reads the account number and member from the entries' names.
            DBParameters byNumber = new DBParameters();
            byNumber.Add(new DBParameter("IN3000001", null));
            byNumber.Add(new DBParameter("12", null));
            DataRow stored = demat.GetMasterRow(byNumber);
            Console.WriteLine("Demat account IN3000001 of member 12: id {0}, bank {1}", stored["DemaAccoID"], stored["BankName"]);

            DataTable passbook = new DataTable();
            passbook.Columns.Add("AccoNumb", typeof(string));
            passbook.Columns.Add("TranDate", typeof(DateTime));
            passbook.Columns.Add("Amount", typeof(double));
            passbook.Rows.Add("PPF-001", new DateTime(2024, 4, 5), 150000.0);
            passbook.Rows.Add("PPF-001", new DateTime(2025, 4, 3), 150000.0);
            database.Seed("spREPPFPassbook", passbook);
            DataTable members = new DataTable();
            members.Columns.Add("LookUpID", typeof(int));
            members.Rows.Add(12);
            // tempCustomer carries a DataView over members, whose single LookUpID column holds the
            // member id 12. fromDate and toDate bound the period; the second passbook entry falls
            // after toDate.
            ProcessParameters report = new ProcessParameters();
            report.Add(new ProcessParameter("fromDate", new DateTime(2024, 4, 1)));
            report.Add(new ProcessParameter("toDate", new DateTime(2025, 3, 31)));
            report.Add(new ProcessParameter("tempCustomer", members.DefaultView));
            // A DataSet's string indexer gives null for an absent table name, so the result must
            // hold a table named PPFPassBook for Print to work.
            DataSet result = new PPFPassbookReportMaster(dataLib).ProcessReportData(report);
            Print("PPF passbook 2024-25", result.Tables["PPFPassBook"]);
        }

        /// <summary>
        /// Writes the title, then one line per row with its values joined by " | ". A DBNull value
        /// prints as nothing, and a table with no rows prints only the title.
        /// </summary>
        private static void Print(string title, DataTable table)
        {
            Console.WriteLine(title + ":");
            foreach (DataRow row in table.Rows)
            {
                Console.WriteLine("  " + string.Join(" | ", row.ItemArray));
            }
        }
    }
}
