// ###########################
// SDK整合 #
// ###########################

using System;
using System.Text;
using System.Linq;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// DorteRelMgr 
/// </summary>
namespace DorteRel
{
    /// <summary>
    /// Singleton client for a billing and account HTTP service. Each public request starts a
    /// coroutine on the MonoBehaviour given to Init, posts a form signed by GetMd5String and polls
    /// until the request is done. Failures go to the shared CallBack; successes go to the delegate
    /// passed with that call.
    /// </summary>
    public class DorteRelMgr{

            
        /// <summary>
        /// Together with appKey and platformid, this is concatenated with the timestamp in
        /// GetMd5String to build the "sign" field of every request; appKey itself is never posted
        /// as a field.
        /// </summary>
        string appId;
        string appKey;

        // 外部的 MonoBehaviour 调用者
        MonoBehaviour GameGlobleCaller;
        /// <summary>
        /// Receives only failures, either network errors or a status whose last digit is non-zero,
        /// through DoCallBack; successful results go to each call's own delegate.
        /// </summary>
        Action<CALL_BACK_TYPE,string> CallBack;

        /* 以 old1_7 为例, goodsList 包包括内容

        {
           goodsId : "goodsId1",
           goodsName :"黄金",
           goodsRegisterId : "1",
           goodsPrice : 100.00,//元
           goodsNumber : 10
        }
      */
        List<GoodsInfo> goodsList = new List<GoodsInfo>();
        /// <summary>
        /// These three URLs are the POST targets of the three requests, and all are set by Init.
        /// </summary>
        string GetGoodsListUrl;
        string CheckOrderStatusUrl;
        string LoginUrl;
        string platformid ;
        OREDER_STATUS_TYPE orederStatusType;

        /// <summary>
        /// Login_private sets this as soon as it starts, whether or not the login succeeds, and
        /// checkOrderStatus_private posts it; it stays null until Login has been called.
        /// </summary>
        string accountid;
        /// <summary>
        /// The private constructor and the eager static instance make GetInstance the only entry
        /// point, so all callers share the fields set by Init.
        /// </summary>
        private DorteRelMgr() { }
        private static readonly DorteRelMgr  instance = new DorteRelMgr();


        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <returns>The instance.</returns>
        public static DorteRelMgr GetInstance()
        {
            return instance;
        }


        /// <summary>
        /// Must run before any request, because the coroutines start on setting.caller and sign
        /// with these values. It also calls StatusCode.Init, which adds to a static dictionary, so
        /// a second call throws on duplicate keys.
        /// </summary>
        public void Init(InitSetting setting){


            this.appId  = setting.appId;
            this.appKey = setting.appKey;
            this.GameGlobleCaller = setting.caller;
            this.CallBack = setting.callback;
            this.platformid = setting.platformid;
            GetGoodsListUrl = setting.GetGoodsListUrl;
            CheckOrderStatusUrl = setting.CheckOrderStatusUrl;
            LoginUrl = setting.LoginUrl;

            // 初始化状态 码
            StatusCode.Init();
        }


        /// <summary>
        /// Gets the goods list.
        /// </summary>
        public void GetGoodsList( Action< List<GoodsInfo> > getGoodsListCallback)
        {
            //清空 goodsList
            goodsList.Clear();
            // The list is cleared before the request starts and then refilled in place, so anyone
            // still holding the list from an earlier callback sees it emptied and rebuilt.
            GameGlobleCaller.StartCoroutine(GetGoodsList_private(getGoodsListCallback));
        }

        IEnumerator GetGoodsList_private( Action<List<GoodsInfo>> getGoodsListCallback)
        {
            string unixTime = GetUnixTime();
            WWWForm wf = new WWWForm();
            wf.AddField("appid", appId);
            // The sign is the MD5 of appId+appKey+platformid+ts with no separators, so the server
            // must rebuild the same string from the "ts" value posted below.
            wf.AddField("sign", GetMd5String(appId, appKey, platformid, unixTime));
            wf.AddField("platformid", platformid);
            wf.AddField("ts", unixTime);

            Debug.Log("GetGoodsListUrl : " + GetGoodsListUrl );
            using WWW www = new WWW(GetGoodsListUrl, wf);

            
            // Polls every half second instead of yielding the WWW, so a finished response is
            // noticed only at the next check, up to 0.5 s later.
            while (!www.isDone)
            {
                Debug.Log("GetGoodsList...");
                yield return new WaitForSeconds(0.5f);
            }

            Debug.Log("www.error : " + www.error);
            Debug.Log("www.text : " + www.text);

            // A network error and an empty body are handled alike and reported with the NET_ERROR
            // text.
            if (www.error != null || string.IsNullOrEmpty(www.text))
            {
                Debug.Log("GetGoodsList Error 2 !!!");
                DoCallBack(CALL_BACK_TYPE.GET_GOODS_LIST_FAIL, StatusCode.GetNetErrorDes());
            }
            else
            {
                Debug.Log("GetGoodsList Result : " + www.text);
                BackResult backResult = ParseResoultJson(www.text);
                // Only the last decimal digit decides success: 20110 % 10 = 0 passes, while 20111
                // % 10 = 1 fails, and the full code is then looked up for the message.
                int tmpStatus = backResult.status % 10;

                // backResul.data 为null表示调用是失败的。
                if (tmpStatus != 0)
                {
                    DoCallBack(CALL_BACK_TYPE.GET_GOODS_LIST_FAIL, StatusCode.GetDescrib(backResult.status));
                }
                else if (backResult.data != null)
                {
                    // With a success status but null data, neither delegate runs.
                    ParseGoodsListData(backResult.data);
                    // An empty list never reaches the delegate, so a caller cannot tell "no goods"
                    // from a request that is still pending.
                    if (getGoodsListCallback != null && goodsList.Count > 0)
                    {
                        getGoodsListCallback(goodsList);
                    }
                }

            }
        }



        /// <summary>
        /// check the orderID result
        /// </summary>
        public void CheckOrderStatus(string orederNum , CheckOrderParams ParamsObj,Action<OREDER_STATUS_TYPE> checkOrderStatusCallback)
        {
            
            GameGlobleCaller.StartCoroutine(checkOrderStatus_private(orederNum , ParamsObj, checkOrderStatusCallback));
        }

        /// <summary>
        /// Posts the accountid left by the most recent Login. ParamsObj must be non-null because
        /// its fields are read directly.
        /// </summary>
        IEnumerator checkOrderStatus_private(string orderNum , CheckOrderParams  ParamsObj,Action<OREDER_STATUS_TYPE> checkOrderStatusCallback)
        {

            string unixTime = GetUnixTime();
            WWWForm wf = new WWWForm();
            wf.AddField("appid", appId);
            wf.AddField("sign", GetMd5String(appId, appKey, platformid, unixTime));
            wf.AddField("platformid", platformid);
            wf.AddField("orderNum", orderNum);
            wf.AddField("goodsId", ParamsObj.goodsId );
            wf.AddField("goodsRegisterId", ParamsObj.goodsRegisterId );
            wf.AddField("accountid", accountid);
            wf.AddField("version", ParamsObj.version);
            wf.AddField("areaId", ParamsObj.areaId);
            wf.AddField("ts", unixTime);

            using WWW www = new WWW(CheckOrderStatusUrl, wf);

            while (!www.isDone)
            {
                Debug.Log("checkOrderStatus...");
                yield return new WaitForSeconds(0.5f);
            }

            if (www.error != null || string.IsNullOrEmpty(www.text))
            {
                //invoke the error CallBack
                Debug.Log("checkOrderStatus Error!!!");
                DoCallBack(CALL_BACK_TYPE.CHECK_ORDER_STATUS_FAIL, StatusCode.GetNetErrorDes());
            }
            else
            {
                //invoke the  CallBack with the order status
                Debug.Log("checkOrderStatus Result : " + www.text);
                BackResult backResult = ParseResoultJson(www.text);

                int tmpStatus = backResult.status % 10;

                if (tmpStatus != 0)
                {
                    DoCallBack(CALL_BACK_TYPE.CHECK_ORDER_STATUS_FAIL, StatusCode.GetDescrib(backResult.status));
                }
                else if (backResult.data != null)
                {
                    // The delegate is invoked without a null check, so passing null throws here
                    // once a valid result arrives.
                    checkOrderStatusCallback( ParseCheckOrderStatusData(backResult.data));
                }
            }
        }



        //-------------------- htmlResult  格式---
        /*

        {
          status: 处理结果状态码
          data: {
            description
          }
          message : 相关消息
        }

          */
        BackResult ParseResoultJson(String json)
        {
            
            BackResult backResult = new BackResult();

            // The result of Json.Deserialize is used as a dictionary. A body that is not a JSON
            // object, or one missing "status" or "message", throws here, which ends the coroutine
            // without any callback.
            Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;
            int status = Convert.ToInt32(dict["status"]);

            backResult.status = status;

            // Data is copied only for success codes, so a failed result always carries null data.
            if ( (status % 10 ) == 0) 
            {
                backResult.data = dict["data"];

            }

            backResult.message = Convert.ToString(dict["message"]);

            return backResult;
        }


        LoginResultInfo ParseLoginData(System.Object data)
        {
            // Fields read with a (string) cast must already be strings in the JSON; serverPort
            // goes through Convert, so a number works there.
            Dictionary<string, object> dict = data as Dictionary<string, object>;

            LoginResultInfo loginResultInfo  = new LoginResultInfo
            {
                serverStatus = (string)dict["serverStatus"],
                sessionId = (string)dict["sessionId"],
                serverPort = Convert.ToInt32(dict["serverPort"]),
                expiretime = (string)dict["expiretime"],
                serverIp = (string)dict["serverIp"]
            };

            return loginResultInfo;
        }


        OREDER_STATUS_TYPE ParseCheckOrderStatusData(System.Object data)
        {
            Dictionary<string, object> dict = data as Dictionary<string, object>;

            // An orderStatus of 0 maps to COMPLETED; every other value, such as 1 or 2, maps to
            // ORDER_EXIST_BUT_NOT_ADD_MONEY.
            int tmpOrderStatus = Convert.ToInt32(dict["orderStatus"]);

            //ORDER_COMPLETED = 0, ORDER_PROCESSING = 1, ORDER_ERROR = 2,
            if (tmpOrderStatus == 0)
            {
                return OREDER_STATUS_TYPE.COMPLETED;
            }
            else
            {
                return OREDER_STATUS_TYPE.ORDER_EXIST_BUT_NOT_ADD_MONEY;
            }
        }

        void ParseGoodsListData(System.Object data)
        {
            // Data must be a JSON array of objects, and each item is appended to the shared
            // goodsList in server order.
            List<object> goodStrsList = data as List<object>;

            foreach (System.Object item in goodStrsList)
            {
				Dictionary<string, object> dict = item as Dictionary<string, object>;

                // A fractional goodsPrice is rounded by Convert.ToInt32 to the nearest integer, so
                // 100.00 becomes 100 and 12.6 becomes 13.
                GoodsInfo goodsInfo = new GoodsInfo
                {
                    goodsId = Convert.ToString(dict["goodsId"]),
                    goodsName = Convert.ToString(dict["goodsName"]),
                    goodsRegisterId = Convert.ToString(dict["goodsRegisterId"]),
                    goodsPrice = Convert.ToInt32(dict["goodsPrice"]),
                    goodsNumber = Convert.ToInt32(dict["goodsNumber"])
                };

                goodsList.Add(goodsInfo);
            }


        }
        /// <summary>
        /// Login the specified name and password.
        /// </summary>
        public void Login(string name, string password , Action<LoginResultInfo> loginCallback)
        {
            GameGlobleCaller.StartCoroutine(Login_private(name, password,loginCallback));
        }

        IEnumerator Login_private(string name, string password, Action<LoginResultInfo> loginCallback)
        {
            // This is stored before the request is sent, so even a failed login replaces the
            // account used by later order checks.
            accountid = name;
            Debug.Log("name : " + name);
            Debug.Log("password : ******");

            string unixTime = GetUnixTime();
            WWWForm wf = new WWWForm();
            wf.AddField("appid", appId);
            wf.AddField("sign", GetMd5String(appId, appKey, platformid, unixTime));
            wf.AddField("platformid", platformid);
            wf.AddField("username", name);
            // The sign covers only appId, appKey, platformid and ts; username and password are
            // posted as plain form fields.
            wf.AddField("password", password);
            wf.AddField("ts", unixTime);
            Debug.Log("URL : " + LoginUrl );
            using WWW www = new WWW( LoginUrl , wf );
            
            while (!www.isDone)
            {
                Debug.Log("Login...");
                yield return new WaitForSeconds(0.5f);
            }

            Debug.Log("www.error : " + www.error);
            Debug.Log("www.text : " + www.text);

            if (www.error != null || string.IsNullOrEmpty(www.text))
            {
                // 网络错误
                Debug.Log("Login Error!!!");
                DoCallBack(CALL_BACK_TYPE.LOGIN_FAIL, StatusCode.GetNetErrorDes());
            }
            else
            {
                BackResult backResul = ParseResoultJson(www.text);
                int tmpStatus = backResul.status % 10;

                // backResul.data 为null表示调用是失败的。
                if (tmpStatus != 0)
                {
                    Debug.Log("Login Error2 !!!");
                    DoCallBack(CALL_BACK_TYPE.LOGIN_FAIL, StatusCode.GetDescrib(backResul.status));
                }
                else if (backResul.data != null)
                {
                    //成过登陆的话， 返回LoginResultInfo， 否则返回null
                    loginCallback(ParseLoginData(backResul.data));
                }

            }
        }



        /// <summary>
        /// 根据参数 集合生成 Sign
        /// </summary>
        /// <param name="originalParams">The original.</param>
        /// <returns>The md5 string.</returns>
        string GetMd5String(params string[] originalParams)
        {
            // Parameters are joined in argument order with no separator, so ("ab","c") and
            // ("a","bc") hash the same, and reordering the arguments changes the sign.
            StringBuilder sb = new StringBuilder();
            foreach (string param in originalParams)
            {
                sb.Append(param);
            }

            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            // Uses Encoding.Default, so the bytes for non-ASCII input depend on the runtime's
            // default encoding.
            byte[] code = System.Text.Encoding.Default.GetBytes(sb.ToString());
            byte[] encryptedBytes = md5.ComputeHash(code);
            // BitConverter yields uppercase pairs joined by dashes; removing the dashes and
            // lowercasing gives a 32-character lowercase hex string.
            string res = BitConverter.ToString(encryptedBytes).Replace("-", String.Empty);
            return res.ToLower();
        }


        string GetUnixTime()
        {
            // The epoch is converted to local time so that both ends of the subtraction are local
            // and the difference counts seconds since the epoch.
            DateTime start = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            // Round-tripping Now through its default string form drops the fraction of a second.
            DateTime REALTIMEval = DateTime.Parse(DateTime.Now.ToString());
            TimeSpan TS = REALTIMEval.Subtract(start);
            string ti = TS.Ticks.ToString();
            // Ticks are 100 ns, so dropping the last 7 digits divides by 10,000,000. For example,
            // a span of 1,234,567,890 s is 12345678900000000 ticks and yields "1234567890".
            ti = ti.Substring(0, (ti.Length - 7));
            return ti;
        }



        void DoCallBack(CALL_BACK_TYPE callType , string tipInfo)
        {
            // Without a global callback, failures are only logged.
            if (CallBack != null)
            {
                Debug.Log("CallBack");
                CallBack(callType , tipInfo);
            }
            else
            {
                Debug.Log("CallBack is null!! ");
            }
        }
    }
}
