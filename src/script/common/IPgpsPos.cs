/*
 * Requests the user's location by IP from a map web service and reads the province and city names
 * from the JSON fields content.address_detail.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Security.Cryptography;

namespace script.common
{
    public class IPgpsPos
    {

        protected static string url = "http://api.map.baidu.com/location/ip?ak=YOUR_BAIDU_AK&coor=bd09ll";
        /// <summary>
        /// 获取用户的IP定位位置
        /// </summary>
        /// <returns></returns>
        public static IEnumerator GetInfo(string province, string city)
        {

            WWW www = new WWW(url);
            yield return www;
            // A request error leaves province and city as they were passed in.
            if (www.isDone && www.error == null)
            {
                JsonData json = JsonMapper.ToObject(www.text);
                province = json["content"]["address_detail"]["province"].ToString();
                city = json["content"]["address_detail"]["city"].ToString();
            }

        }


    }
}
