using System;
using System.Collections.Generic;
using UnityEngine;
using DorteRel;

/// <summary>
/// iPayListener 接收 iPayPlugin 的回调 (GameObject "iPayListener")
/// </summary>
public class iPayListener : MonoBehaviour {

    Test2 testObj;

    public Action<string> RegisterCallback;

    public void SetTestObj(Test2 testObj)
    {
        this.testObj = testObj;
    }

    // 注册结果 : 新账号
    void OnRegisterResult(string account)
    {
        // With no callback set, the new account is dropped.
        if (RegisterCallback != null)
        {
            RegisterCallback(account);
        }
    }

    // 购买结果 : {"paid": false} 或 {"paid": true, "orderNum": "...", "goodsRegisterId": "..."}
    void OnBuyResult(string result)
    {
        // The result must be a JSON object with a boolean "paid"; any other input makes the cast
        // or the indexer throw here.
        Dictionary<string, object> dict = Json.Deserialize(result) as Dictionary<string, object>;
        if (!(bool)dict["paid"])
        {
            Debug.Log("Buy : the purchase was not paid");
            return;
        }

        // This is read only on the paid path, so SetTestObj must have been called before a paid
        // result arrives.
        string goodsRegisterId = Convert.ToString(dict["goodsRegisterId"]);
        CheckOrderParams paramsObj = new CheckOrderParams
        {
            goodsId = testObj.GetGoodsId(goodsRegisterId),
            goodsRegisterId = goodsRegisterId,
            version = "",
            areaId = ""
        };
        DorteRelMgr.GetInstance().CheckOrderStatus(Convert.ToString(dict["orderNum"]), paramsObj, DoCheckOrderStatus);
    }

    void DoCheckOrderStatus(OREDER_STATUS_TYPE orderStatus)
    {
        Debug.Log("OREDER_STATUS_TYPE : " + orderStatus);
    }
}
