/*
 * Fetches a URL in a coroutine started through SystemEvt and parses the reply as JSON. A code of
 * "100" sends IsPopupNull with arg_ison false, and any other code sends the reply's data field as
 * IsArgData. A request that fails dispatches nothing.
 */
using LitJson;
using System.Collections;
using UnityEngine;

public class SearchList
{
    public static void Brand_Serach(string url)
    {
        SystemEvt.StartCoroutineAction(OnSearch(url));
    }
    public static IEnumerator OnSearch(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone && www.error == null)
        {
            JsonData bd = JsonMapper.ToObject(www.text);
            www.Dispose();
            if (bd["code"]+""=="100")
            {
                MessageInterface<MessageDef.IsPopupNull>.Dispatch(new MessageDef.IsPopupNull
                {
                    arg_ison = false
                });
            }
            else
            {
                JsonData j= bd["data"];
                MessageInterface<MessageDef.IsArgData>.Dispatch(new MessageDef.IsArgData
                {
                    arg_jsonData = j
                });
            }
            
        }
        SystemEvt.StopCorouttineAction(OnSearch(url));
        yield return null;
    }
}
