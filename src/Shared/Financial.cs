namespace Bralerio.Shared
{
    #region References
    using System;
    using System.Collections.Generic;
    #endregion

    /// <summary>One dated cash flow: money paid out is negative, money received positive.</summary>
    public class XIRRValue
    {
        public XIRRValue(DateTime date, double amount)
        {
            Date = date;
            Amount = amount;
        }

        public DateTime Date { get; private set; }

        public double Amount { get; private set; }
    }

    /// <summary>The cash flows of one XIRR.</summary>
    public class XIRRValues : List<XIRRValue>
    {
    }

    /// <summary>
    /// Financial calculations.
    /// </summary>
    public class Financial
    {
        /// <summary>
        /// The annual rate, in percent, at which the flows' present values on the first flow's
        /// date sum to zero, with days counted over a 365-day year: 1000 paid out and 1100 back
        /// 365 days later gives 10. Gives 0 when the flows are missing, or have no rate because
        /// they are all of one sign.
        /// </summary>
        public double XIRR(XIRRValues values)
        {
            if (values == null || !values.Exists(v => v.Amount < 0) || !values.Exists(v => v.Amount > 0))
            {
                return 0;
            }
            DateTime firstDate = values[0].Date;
            foreach (XIRRValue value in values)
            {
                if (value.Date < firstDate)
                {
                    firstDate = value.Date;
                }
            }
            // The root is found by halving a bracket whose ends give net present values of
            // opposite signs.
            double low = -0.999999, high = 1;
            bool lowSign = NetPresentValue(values, firstDate, low) > 0;
            while ((NetPresentValue(values, firstDate, high) > 0) == lowSign && high < 1e9)
            {
                high *= 2;
            }
            for (int i = 0; i < 200; i++)
            {
                double middle = (low + high) / 2;
                if ((NetPresentValue(values, firstDate, middle) > 0) == lowSign)
                {
                    low = middle;
                }
                else
                {
                    high = middle;
                }
            }
            return (low + high) / 2 * 100;
        }

        private static double NetPresentValue(XIRRValues values, DateTime firstDate, double rate)
        {
            double sum = 0;
            foreach (XIRRValue value in values)
            {
                sum += value.Amount / Math.Pow(1 + rate, (value.Date - firstDate).TotalDays / 365.0);
            }
            return sum;
        }
    }
}
