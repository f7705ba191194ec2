/*
 * Base class for the data tests. It gives each test a DataLib whose connections all go to one
 * fresh StandInDatabase, plus helpers that build seed tables and parameter lists and that read
 * back the commands the database recorded. A test seeds result sets through Database, calls a data
 * class built on DataLib, then checks Sent or SentValue. xUnit builds a new instance for each
 * test, so no seed or recorded command is shared between tests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Bralerio.Shared;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using SqlServerStandIn;

namespace Backend.Tests
{
    /// <summary>A DataLib over a fresh stand-in database, and helpers to seed and read it.</summary>
    public abstract class DalTest
    {
        protected readonly StandInDatabase Database = new StandInDatabase();
        protected readonly DataLib DataLib;

        protected DalTest()
        {
            DataLib = new DataLib(new StandInFactory(Database), "Server=stand-in", "WMData");
        }

        /// <summary>A table of the given comma-separated columns, typed by the first row, filled row by row.</summary>
        protected static DataTable Table(string columns, params object[] values)
        {
            string[] names = columns.Split(',');
            DataTable table = new DataTable();
            // Each column takes the type of its value in the first row, or string when that value
            // is null, DBNull or absent; for example, Table("LookUpID", 12, 13) gives one int
            // column, and a call with no values gives string columns with no rows, an empty result
            // set.
            for (int i = 0; i < names.Length; i++)
            {
                object first = values.Length > i ? values[i] : null;
                table.Columns.Add(names[i].Trim(), first == null || first == DBNull.Value ? typeof(string) : first.GetType());
            }
            // Values fill rows in groups of the column count; for a three-column table, six values
            // make two rows.
            for (int i = 0; i < values.Length; i += names.Length)
            {
                table.Rows.Add(values.Skip(i).Take(names.Length).ToArray());
            }
            return table;
        }

        /// <summary>
        /// Takes name, value pairs in order; an odd count throws on the missing last value.
        /// </summary>
        protected static DBParameters Keys(params object[] namesAndValues)
        {
            DBParameters parameters = new DBParameters();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                parameters.Add(new DBParameter((string)namesAndValues[i], namesAndValues[i + 1]));
            }
            return parameters;
        }

        protected static ProcessParameters Parameters(params object[] namesAndValues)
        {
            ProcessParameters parameters = new ProcessParameters();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                parameters.Add(new ProcessParameter((string)namesAndValues[i], namesAndValues[i + 1]));
            }
            return parameters;
        }

        /// <summary>The investor dashboard's parameters for member 12 of group 1, 1 January to 31 March 2025.</summary>
        protected ProcessParameters Dashboard(params object[] more)
        {
            // GroupID and GrouID are both 1 and TempMembers is null; pairs in more are appended
            // after these defaults.
            ProcessParameters parameters = Parameters("DBName", "WMData", "IsGroupWise", 0, "GroupID", 1, "GrouID", 1, "MembID", 12,
                "TempMembers", null, "TempCustomers", Table("LookUpID", 12).DefaultView, "IconTable", Table("AssetID,ImageInByteArr", 1, new byte[] { 1 }),
                "PeriodFrom", new DateTime(2025, 1, 1), "PeriodTo", new DateTime(2025, 3, 31), "FilterBy", 1);
            for (int i = 0; i < more.Length; i += 2)
            {
                parameters.Add(new ProcessParameter((string)more[i], more[i + 1]));
            }
            return parameters;
        }

        /// <summary>Seeds the dashboard's procedures with the member and no holdings.</summary>
        protected void SeedDashboard()
        {
            // Every seed has its columns, but only the member and the market value have a row, so
            // the dashboard reads empty lists; the last two procedures return two result sets
            // each.
            Database.Seed("spLookUpMembDeta", Table("MembID,GrouID,ShorName", 12, 1, "Asha"));
            Database.Seed("spStockTotalMarketValueGet", Table("MarketValue,AsOn,GrouID,MembID", 0.0, new DateTime(2025, 1, 31), 1, 12));
            Database.Seed("spReportFixTermInvestment", Table("InveID,MembID,GrouID,ScheCode,InveScheType,DepoFreq,Invested On,Maturity Date,PaidUpto,Amount Invested"));
            Database.Seed("sp_EventListData", Table("DueDate,Investor,GrouName,Event"));
            Database.Seed("sp_CashFlowEventListData", Table("DueDate,Investor,GrouName,InvestmentType,InvType"));
            Database.Seed("spLifeInsuranceEventList", Table("PoliKey"), Table("ProdID,ProdGrouID"));
            Database.Seed("GetMFSIPDueEventList", Table("SIPID"), Table("SIPID,DueDate"));
        }

        /// <summary>The commands sent to the named object, oldest first.</summary>
        protected List<RecordedCommand> Sent(string name)
        {
            return Database.Commands.Where(command => command.Name == name).ToList();
        }

        /// <summary>The value the last command to the named object sent under the parameter name.</summary>
        protected object SentValue(string name, string parameter)
        {
            // Throws if the object got no command, or if its last command does not hold the
            // parameter name exactly once; the name must match in case, and inline EXECUTE
            // arguments have null names.
            return Sent(name).Last().Parameters.Single(p => p.Key == parameter).Value;
        }
    }
}
