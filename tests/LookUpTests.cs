using System.Data;
using System.Linq;
using Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM;
using Bralerio.Shared;
using Bralerio.Shared.VMGold.WM;
using Xunit;

namespace Backend.Tests
{
    public class LookUpTests : DalTest
    {
        [Fact]
        public void LookUpMasterServesFixedProcedureAndParameterisedTypes()
        {
            LookUpMaster lookUps = new LookUpMaster(DataLib);

            // No procedure is seeded here; these five statuses come back in this fixed order.
            DataTable status = lookUps.GetLookUp(CommonLookUpType.InvestmentStatus);
            Assert.Equal(new[] { "A", "I", "M", "S", "P" }, status.Rows.Cast<DataRow>().Select(r => (string)r["LookUpID"]));

            Database.Seed("spLookupInvestType", Table("LookUpID,LookUpDescription", 1, "Fixed Deposit", 2, "Bond"));
            DataTable types = lookUps.GetLookUp(CommonLookUpType.InvestmentType);
            Assert.Equal("Bond", types.Rows[1]["LookUpDescription"]);

            Database.Seed("spLookUpNLInsuWiseProdType", Table("Param0,LookUpDescription", "5", "Motor", "6", "Health"));
            DataTable products = lookUps.GetLookUp(CommonLookUpType.NLInsurerWisePolypType, Keys("InsurerID", 6));
            // Of the two rows seeded, only the one whose Param0 matches InsurerID 6 comes back.
            Assert.Equal("Health", products.Rows.Cast<DataRow>().Single()["LookUpDescription"]);
            // This type goes out as a text command, not as a stored procedure call.
            Assert.Equal(CommandType.Text, Sent("spLookUpNLInsuWiseProdType").Single().CommandType);

            // a procedure that returns nothing gives an empty list
            Assert.Equal(0, lookUps.GetLookUp(CommonLookUpType.PaymentModes).Rows.Count);
        }
    }
}
