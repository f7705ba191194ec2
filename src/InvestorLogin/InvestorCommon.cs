/*
 * Declares the numbers for asset classes and investment types in the investor login namespace.
 */
using System;
using Bralerio.Shared.VMGold.WM;

namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.WM.InvestorLogin
{
    #region AssetClassID Enum
    enum AssetClassID
    {
        Stock = 1,
        MutualFund,
        ULIPPolicies,
        Bullion,
        FDANDBonds,
        RecurringDeposit,
        OtherInvestment,
        LifeInsurance,
        HealthInsuranceCover,
        OtherInsurance,
        PPF,
        PMS
	}
    #endregion

    #region InvestmentType Enum
    /// <summary>
    /// Enum to hold the Investment Type 
    /// </summary>
    public enum InvestmentType
    {
        /// <summary>
        /// Members are numbered implicitly from 1, so RecurringDeposits is 2 and PPF is 3, and
        /// reordering them changes these numbers.
        /// </summary>
        FixedDepositAndBonds = 1,
        RecurringDeposits,
        PPF
    }
    #endregion
}
