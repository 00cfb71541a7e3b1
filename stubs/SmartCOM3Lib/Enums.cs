// Stand-in for the SmartCOM3 COM library (SmartCOM3Lib): the enumerations 037 uses.
namespace SmartCOM3Lib
{
	public enum StOrder_Action
	{
		StOrder_Action_Buy = 1,
		StOrder_Action_Sell,
		StOrder_Action_Short,
		StOrder_Action_Cover,
	}

	public enum StOrder_Type
	{
		StOrder_Type_Market = 1,
		StOrder_Type_Limit,
		StOrder_Type_Stop,
		StOrder_Type_StopLimit,
	}

	public enum StOrder_Validity
	{
		StOrder_Validity_Day = 1,
		StOrder_Validity_Gtc,
	}

	public enum StOrder_State
	{
		StOrder_State_ContragentReject,
		StOrder_State_Submited,
		StOrder_State_Pending,
		StOrder_State_Open,
		StOrder_State_Expired,
		StOrder_State_Cancel,
		StOrder_State_Filled,
		StOrder_State_Partial,
		StOrder_State_ContragentCancel,
		StOrder_State_SystemReject,
		StOrder_State_SystemCancel,
	}

	public enum StPortfolioStatus
	{
		StPortfolioStatus_Broker,
		StPortfolioStatus_TrustedManagement,
		StPortfolioStatus_ReadOnly,
		StPortfolioStatus_Blocked,
		StPortfolioStatus_Restricted,
	}
}
