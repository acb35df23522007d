/*
 * Holds the text for server status codes, plus one local network-error code, in a static
 * dictionary. DorteRelMgr.Init fills it through Init, and the request coroutines read it when
 * reporting failures. Both lookups depend on Init having run first.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace DorteRel
{
    /// <summary>
    /// Status code.
    /// </summary>
    public class StatusCode
    {
		/// <summary>
		/// Not a server code; it serves only as the key for the network-failure text.
		/// </summary>
		public const int NET_ERROR = -10001;

        private static Dictionary<int, string> codeDescribeDic = new Dictionary<int, string>();


		// 获取登陆失败的描述信息, 如果登陆失败的话 ， 登陆失败就是网络错误
		public static string GetNetErrorDes()
		{

			// Throws KeyNotFoundException if Init has not run yet.
			return codeDescribeDic[NET_ERROR];
			
		}



		/// <summary>
		/// Init the status code descriptions.
		/// </summary>
		public static void Init()
		{
            // Dictionary.Add rejects duplicate keys, so this must run only once while the static
            // dictionary lives; DorteRelMgr.Init is the caller.
            codeDescribeDic.Add(0,      "处理成功");
            codeDescribeDic.Add(1,      "无权限访问");
            codeDescribeDic.Add(2,      "签名不合法");
            codeDescribeDic.Add(3,      "过期");
            codeDescribeDic.Add(4,      "appid不存在");
            codeDescribeDic.Add(5,      "platformid异常");
            codeDescribeDic.Add(9,      "服务器异常");
            codeDescribeDic.Add(10101,  "账号系统异常");
            codeDescribeDic.Add(10112,  "参数不完整");
            codeDescribeDic.Add(10113,  "用户不存在");
            codeDescribeDic.Add(10114,  "密码错误");
            codeDescribeDic.Add(10121,  "参数不完整");
            codeDescribeDic.Add(10122,  "用户名已存在");
            codeDescribeDic.Add(10123,  "该ip地址禁止注册（黑名单）");
            codeDescribeDic.Add(10124,  "同ip注册间隔必须大于3分钟，3分钟不得超过6个");
            codeDescribeDic.Add(10125,  "该ip今天不能注册账号");
            codeDescribeDic.Add(10126,  "用户名长度非5-16位");
            codeDescribeDic.Add(10127,  "用户名首字母必须为字母或数字");
            codeDescribeDic.Add(10128,  "用户名只能使用英文字母或数字以及”_”");
            codeDescribeDic.Add(10129,  "禁用词(密码不合法)");
            codeDescribeDic.Add(10131,  "查询接口失败");
            codeDescribeDic.Add(20110,  "订单验证成功");
            codeDescribeDic.Add(20111,  "订单验证失败");
            codeDescribeDic.Add(20112,  "平台错误下单暂时不成功,押后重试");
            codeDescribeDic.Add(20113,  "重复订单,已加钱");
            codeDescribeDic.Add(20114,  "参数不完整");
            codeDescribeDic.Add(20121,  "服务器异常");
            codeDescribeDic.Add(20124,  "参数不完整");
            codeDescribeDic.Add(NET_ERROR,  "请检查网络");


        }


		//按错误码 获取 描述信息
		public static string GetDescrib(int code)
		{
			// An unknown code such as 7, or any code before Init, returns an empty string instead
			// of throwing.
			if (codeDescribeDic.ContainsKey(code) && !string.IsNullOrEmpty(codeDescribeDic[code]))
			{
			
				return codeDescribeDic[code];
			}
			return string.Empty;
		}

    }
}
