/*
 * Unity test screen for the SDK. Start configures the DorteRelMgr singleton with this component as
 * coroutine host and sets up the iPay listener. OnGUI draws buttons that fetch the goods list, buy
 * the selected item, log in and register. DoGoodsList copies the fetched list into goodsList, and
 * GetGoodsInfo searches that copy when buying.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Test2.创建类
/// </summary>
using DorteRel;

public class Test2 : MonoBehaviour {

    /* 以 old1_7 为例, goodsList 包包括内容
     * {
     * goodsId : "goodsId1",
     * goodsName :"黄金",
     * goodsRegisterId : "1",
     * goodsPrice : 100.00,//元
     * goodsNumber : 10
     * }
     */
    List<GoodsInfo> goodsList = new List<GoodsInfo>();

    /* 在 hgAgentUrlInfo_old1_7 中 就有对应的 ID 值
     * goodsId
     * goodsRegisterId
     */
    string myGoodsId = "185";

    //登陆参数
    string userName = "test_user";
    string userPassword = "<password>";

    /// <summary>
    /// Returns the first item with a matching id, or a fresh GoodsInfo with null strings and zero
    /// numbers when none matches, so the result is never null.
    /// </summary>
    public GoodsInfo GetGoodsInfo(string goodsId)
    {

        Debug.Log("GetGoodsInfo  <--- " + goodsId);
		GoodsInfo goodsInfo = new GoodsInfo();
        
        foreach (GoodsInfo info in goodsList)
        {
            if (goodsId.Equals(info.goodsId))
            {
                goodsInfo = info;
                break;
            }
        }

        return goodsInfo;
    }

    /// <summary>
    /// Looks up goodsId by register id and returns an empty string when nothing matches.
    /// </summary>
    public string GetGoodsId(string RegisterId)
    {
        string result = string.Empty;
        

        foreach (GoodsInfo info in goodsList )
        {
            
            if(RegisterId.Equals( info.goodsRegisterId))
            {
                result = info.goodsId;
                break;
            }
        }
        return result;
    }
// ---------------------------- private property -----
	void Start()
    {
        // Setting caller = this makes this component host every request coroutine, and the
        // callback receives only failures.
        InitSetting setting = new InitSetting
        {
            appId = "<app_id>",
            appKey = "<app_key>",
            caller = this,
            callback = this.WelmeRiaCallback,
            platformid = "welmeria",
            GetGoodsListUrl = "http://s2.agent.example/hgagent/billing/goodsList",
            CheckOrderStatusUrl = "http://s2.agent.example/hgagent/billing/checkOrderStatus",
            LoginUrl = "https://s2.agent.example/hgagent/account/login"

        };

        // Must run before any button is used, because every request reads these settings.
        DorteRelMgr.GetInstance().Init(setting);

        //--------- iPayPlugin  只支持 IOS

        GameObject listenerObject = new GameObject("iPayListener");
        iPayListener listenerClass = listenerObject.AddComponent<iPayListener>();
        //暂时保留的功能
        listenerClass.SetTestObj(this);

        // Keeps the listener object alive across scene loads.
        DontDestroyOnLoad(listenerObject);

        //暂时保留的功能 调用
        listenerClass.RegisterCallback = DoRegisterCallback;

        iPayPlugin.Init();

    }

    void DoRegisterCallback(string account)
    {

        Debug.Log("DoRegisterCallback() account : " + account);

    }

    /// <summary>
    /// Copies the list because the manager clears and refills the same instance on its next fetch.
    /// </summary>
    private void DoGoodsList( List<GoodsInfo> goodsList)
    {
        this.goodsList.Clear();
        this.goodsList = new List<GoodsInfo>(goodsList);
    }


    private void DoLogin(LoginResultInfo loginResultInfo)
    {
        Debug.Log("sessionId : " + loginResultInfo.sessionId );
        Debug.Log("serverIp : " + loginResultInfo.serverIp);
    }

    private void WelmeRiaCallback(DorteRel.CALL_BACK_TYPE callback, string tipInfo)
    {
        Debug.Log("CALL_BACK_TYPE :  " + callback);
        Debug.Log("CALL_BACK_TYPE :  " + tipInfo);
    }

    /// <summary>
    /// OnGUI can run several times per frame, but GUI.Button returns true only for the click event,
    /// so each click sends one request.
    /// </summary>
    void OnGUI()
    {
        if (GUI.Button(new Rect(30, 30, 100, 100), "GetGoodsList"))
        {
            DorteRelMgr.GetInstance().GetGoodsList(DoGoodsList);

            // The fetch is asynchronous, so this loop logs the list from the previous fetch, or
            // nothing on the first click.
            foreach (GoodsInfo info in goodsList)
            {
                Debug.Log("goodsId : " + info.goodsId + " goodsName: " 
                    + info.goodsName + "  goodsNumber: " + info.goodsNumber 
                    + " goodsPrice: " + info.goodsPrice + " goodsRegisterId: " 
                    + info.goodsRegisterId);
            }

        }

        myGoodsId = GUI.TextField(new Rect(30, 400, 300, 100), myGoodsId);
        if (GUI.Button(new Rect(200, 30, 100, 100), "buy"))
        {
            // Buying needs a fetched list to look up the selected id.
            if(goodsList.Count == 0)
            {
                Debug.Log("Please GetGoodsList .......");
                return;
            }

            
            GoodsInfo info = GetGoodsInfo(myGoodsId);

            Debug.Log("buy  -->  info.goodsId : " + info.goodsId );
            Debug.Log("buy  -->  info.goodsRegisterId : " + info.goodsRegisterId);
            // Convert.ToInt32 returns 0 for a null goodsRegisterId, as on the empty GoodsInfo from
            // a failed lookup, and throws FormatException for non-numeric text.
            Debug.Log("Convert.ToInt32(nfo.goodsRegisterId) " + Convert.ToInt32(info.goodsRegisterId));
            Debug.Log("info.goodsPrice " + info.goodsPrice );
            Debug.Log("info.goodsNumber " + info.goodsNumber );


            iPayPlugin.Buy(Convert.ToInt32(info.goodsRegisterId), info.goodsPrice,info.goodsNumber);
        }

        userName = GUI.TextField(new Rect(30, 600, 300, 100), userName);
        userPassword = GUI.TextField(new Rect(30, 800, 300, 100), userPassword);
        if (GUI.Button(new Rect(30, 200, 100, 100), "Login"))
        {
            // This also sets the account used by later order checks, and DoLogin runs only when
            // the login succeeds.
            DorteRelMgr.GetInstance().Login(userName, userPassword, DoLogin);
        }

        if (GUI.Button(new Rect(200, 200, 100, 100), "Register"))
        {            
            iPayPlugin.Register();
        }

    }

}
