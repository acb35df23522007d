// Plain stand-in for the iOS pay/account SDK (a native billing and sign-in service, not to be had here): it answers
// the GameObject "iPayListener" as the native side would. Buy answers unpaid; only a test's own call to AnswerPaid
// makes the next Buy answer paid.
using System;
using UnityEngine;

public static class iPayPlugin
{
    static string paidOrderNum;

    public static void AnswerPaid(string orderNum)
    {
        paidOrderNum = orderNum;
    }

    public static void Init()
    {
        Debug.Log("iPayPlugin.Init (stand-in)");
    }

    public static void Buy(int goodsRegisterId, int goodsPrice, int goodsNumber)
    {
        string answer = paidOrderNum == null ? "{\"paid\": false}"
            : "{\"paid\": true, \"orderNum\": \"" + paidOrderNum + "\", \"goodsRegisterId\": \"" + goodsRegisterId + "\"}";
        paidOrderNum = null;
        GameObject.Find("iPayListener").SendMessage("OnBuyResult", answer);
    }

    public static void Register()
    {
        GameObject.Find("iPayListener").SendMessage("OnRegisterResult", "user_" + Guid.NewGuid().ToString("N").Substring(0, 8));
    }
}
