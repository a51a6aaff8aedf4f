/*
 * Numeric codes for the web protocol: message identifiers and result codes exchanged with the web
 * server. Values are implicit except where explicitly set, so each name's number depends on its
 * position after the last explicit value, and inserting or reordering members renumbers everything
 * that follows on the wire.
 */
namespace WebServer
{
	/// <summary>
	/// Message ids fall into three blocks: 1–6 for account setup, connection error and disconnect;
	/// 100–164 for game requests and responses; and 200–227 for admin and test operations.
	/// </summary>
	internal enum _WebProtocol
	{
		/// <summary>
		/// _Web_Error is 5 and _Web_Disconnected follows as 6, numerically right after
		/// _Web_ResLoginAccount (4) even though declared earlier.
		/// </summary>
		_Web_Error = 5,
		_Web_Disconnected,
		/// <summary>
		/// Counting from 100, _Web_ReqBuyItem is 110 and _Web_ResSetServer is 164; adding 36 more
		/// entries to this run would reach 200 and duplicate _Web_ReqSetTestValue's value, which C#
		/// allows without error.
		/// </summary>
		_Web_ReqAccountData = 100,
		_Web_ResAccountData,
		_Web_ReqMailList,
		_Web_ResMailList,
		_Web_ReqNickName,
		_Web_ResNickName,
		_Web_ReqWarReward,
		_Web_ResWarReward,
		_Web_ReqShopList,
		_Web_ResShopList,
		_Web_ReqBuyItem,
		_Web_ReqConnectReward,
		_Web_ReqOpenBox,
		_Web_UpdateInventory,
		_Web_CardLevelUp,
		_Web_UpdateCardList,
		_Web_OpenCardSlot,
		_Web_ReqOpenBoxWarReward,
		_Web_ResOpenBoxWarReward,
		_Web_UpdateWarReward,
		_Web_ReqAchievementList,
		_Web_ResAchievementList,
		_Web_ReqAchievementReward,
		_Web_ResAchievementReward,
		_Web_ReqRankList,
		_Web_ResRankList,
		_Web_ReqAdmission,
		_Web_AdminUpdateAccountData,
		_Web_UpdateMobKillCount,
		_Web_AccountDataBackUp,
		_Web_ReLoadAccountDataBackUp,
		_Web_ReqReviveGold,
		_Web_ReqBuyGold,
		_Web_ReqBuyDiamon,
		_Web_ResLimitedGoods,
		_Web_ResReviveGold,
		_Web_ResBuyGold,
		_Web_ResBuyDiamon,
		_Web_FacebookLogin,
		_Web_FacebookLoginResult,
		_Web_GoogleLogin,
		_Web_GoogleLoginResult,
		_Web_ReqServerState,
		_Web_ResServerState,
		_Web_ReqAttendance,
		_Web_ResAttendance,
		_Web_ReqCheckNation,
		_Web_ResCheckNation,
		_WEB_ReqWebMailItem,
		_WEB_ResWebMailItem,
		_Web_ReqAdReward,
		_Web_ResAdReward,
		_Web_ReqMonsterKillReward,
		_Web_ResMonsterKillReward,
		_Web_LoginGoogle,
		_Web_LoginFacebook,
		_Web_ReqLaunchingEvent,
		_Web_ResLaunchingEvent,
		_Web_ReqPrimiumBoostGetBox,
		_Web_ResPrimiumBoostGetBox,
		_Web_ReqPrimiumBoostBoxOpen,
		_Web_ResPrimiumBoostBoxOpen,
		_Web_ResUpdatePrimiumBoostTime,
		_Web_ReqSetServer,
		_Web_ResSetServer,
		/// <summary>
		/// Explicitly restarts at 1, so these four account messages take 1–4, just below _Web_Error
		/// (5).
		/// </summary>
		_Web_ReqNewAccount = 1,
		_Web_ReqLoginAccount,
		_Web_ResNewAccount,
		_Web_ResLoginAccount,
		/// <summary>
		/// Admin block runs from 200 up to _Web_ReqAdminMatchingDataUpdate at 227.
		/// </summary>
		_Web_ReqSetTestValue = 200,
		_Web_AdminReqFindUser,
		_Web_AdminResFindUser,
		_Web_AdminReqNotice,
		_Web_AdminReqUpdateNotice,
		_Web_AdminResUpdateNotice,
		_Web_AdminReqUpdateEvent,
		_Web_AdminResUpdateEvent,
		_Web_ReqAdminMaillTiem,
		_Web_ResAdminMaillTiem,
		_Web_ReqAdminMaillLog,
		_Web_ResAdminMaillLog,
		_Web_ReqAdminFindBlockUser,
		_Web_ResAdminFindBlockUser,
		_Web_ReqAdminSetBlockUser,
		_Web_ResAdminSetBlockUser,
		_Web_ReqAdminSetBlockUserCancel,
		_Web_ResAdminSetBlockUserCancel,
		_Web_ReqAdminBlocklLog,
		_Web_ResAdminBlocklLog,
		_Web_ReqAdminUserEdit,
		_Web_ReqAdminBillingLog,
		_Web_ResAdminBillingLog,
		_Web_ReqAdminMaillUserLog,
		_Web_ResAdminMaillUserLog,
		_Web_ReqAdminMatchingData,
		_Web_ResAdminMatchingData,
		_Web_ReqAdminMatchingDataUpdate
	}
	/// <summary>
	/// Result codes: 0 means success, 1–14 are general failures ending with _Web_Error_ServerDB,
	/// and 1000–1021 are content-specific failures.
	/// </summary>
	internal enum _Web_Error_Code
	{
		_Web_Error_Success,
		_Web_Error_NormalError,
		_Web_Error_Invalid_ParamData,
		_Web_Error_NoAccount,
		_Web_Error_Invalid_Pwd,
		_Web_Error_NoLogin,
		_Web_Error_AlreadyLogin,
		_Web_Error_Overlap_Logouted,
		_Web_Error_NotAvailableName,
		_Web_Error_LowVersion,
		_Web_Error_NotAvailable,
		_Web_Error_NotReqMatch,
		_Web_Error_InvalidType,
		_Web_Error_Invalid_Data,
		_Web_Error_ServerDB,
		/// <summary>
		/// Jumps to 1000; the following members continue from 1001 (_Web_Error_ShopListNeed)
		/// through 1021 (_Web_Error_GoogleLnkFail).
		/// </summary>
		_Web_Error_Contents = 1000,
		_Web_Error_ShopListNeed,
		_Web_Error_ShopListTimeLate,
		_Web_Error_NotEnough_Gold,
		_Web_Error_NotEnough_Diamond,
		_Web_Error_NotEnough_Trophy,
		_Web_Error_NeedMoreSameItem,
		_Web_Error_GoogleFail1,
		_Web_Error_GoogleFail2,
		_Web_Error_GoogleFail3,
		_Web_Error_GoogleFail4,
		_Web_Error_FacebookFail1,
		_Web_Error_FacebookFail2,
		_Web_Error_FacebookFail3,
		_Web_Error_FacebookFail4,
		_Web_Error_GoogleInApp1,
		_Web_Error_GoogleInApp2,
		_Web_Error_GoogleInApp3,
		_Web_Error_GoogleInApp4,
		_Web_Error_GoogleInApp5,
		_Web_Error_ReJoin,
		_Web_Error_GoogleLnkFail
	}
}
