/*
 * Plain data types passed between callers and DorteRelMgr. InitSetting goes into Init, while
 * GoodsInfo, LoginResultInfo and OREDER_STATUS_TYPE come back through the success delegates.
 * CALL_BACK_TYPE labels failures, and BackResult holds one parsed response internally.
 */
using System;
using UnityEngine;

namespace DorteRel
{
	//登陆 的结果信息
	public class LoginResultInfo
	{
		public string serverStatus;
		public string sessionId;
		public int serverPort;
		public string expiretime;
		public string serverIp;
	}



	/*
	购买 物品的信息
*/
	public class GoodsInfo 
	{
		public string goodsId;
		public string goodsName;
		public string goodsRegisterId;
		/// <summary>
		/// Holds whole units only, because a fractional JSON price is rounded when parsed.
		/// </summary>
		public int  goodsPrice;
		public int goodsNumber;
	}
	/*
	请求 订单状态业的 参数
*/
	public class CheckOrderParams
	{
		public string goodsId;
		public string goodsRegisterId;
		public string version;
		public string areaId;
	}


	//初始化配置
	public class  InitSetting
	{
		public string appId;
		public string appKey;
		public string platformid;
		// 外部的 MonoBehaviour 调用者
		public MonoBehaviour caller;
		/// <summary>
		/// Receives only failures, which is why every CALL_BACK_TYPE value is a *_FAIL.
		/// </summary>
		public Action<CALL_BACK_TYPE ,string> callback;

		public string GetGoodsListUrl;
		public string CheckOrderStatusUrl;
		public string LoginUrl;
	}



	// 回调的 类型
	public enum CALL_BACK_TYPE
	{
		GET_GOODS_LIST_FAIL,
		CHECK_ORDER_STATUS_FAIL,
		LOGIN_FAIL
	}

	// 订单 状态
	public enum OREDER_STATUS_TYPE
	{
		COMPLETED,
		/// <summary>
		/// Covers every non-zero orderStatus the server returns.
		/// </summary>
		ORDER_EXIST_BUT_NOT_ADD_MONEY
	}


	// ---------------------


	//后台返回的 状态，信息
	class BackResult
	{
		// 错误码
		public int status;
		//返回的  业务数据
		public System.Object data;
		public string message;
	}
}
