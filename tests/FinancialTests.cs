/*
 * Checks that Financial.XIRR gives the annual rate of dated cash flows in percent, in any date
 * order, and gives zero for a null set or one without flows of both signs.
 */
using System;
using Bralerio.Shared;
using Xunit;

namespace Backend.Tests
{
    public class FinancialTests
    {
        [Fact]
        public void XIRRGivesTheAnnualRateInPercent()
        {
            XIRRValues flows = new XIRRValues();
            flows.Add(new XIRRValue(new DateTime(2021, 1, 1), -1000));
            flows.Add(new XIRRValue(new DateTime(2022, 1, 1), 1100));
            // 1000 out and 1100 back a year later is 10 percent, checked to six decimals.
            Assert.Equal(10, new Financial().XIRR(flows), 6);

            // a loss, and flows given out of date order
            flows = new XIRRValues();
            flows.Add(new XIRRValue(new DateTime(2023, 1, 1), 810));
            flows.Add(new XIRRValue(new DateTime(2021, 1, 1), -1000));
            Assert.Equal(-10, new Financial().XIRR(flows), 2);
        }

        [Fact]
        public void XIRRIsZeroWithoutFlowsOfBothSigns()
        {
            XIRRValues flows = new XIRRValues();
            flows.Add(new XIRRValue(new DateTime(2021, 1, 1), 1000));
            Assert.Equal(0, new Financial().XIRR(flows));
            Assert.Equal(0, new Financial().XIRR(null));
        }
    }
}
