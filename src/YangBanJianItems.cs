/*
 * Holds inspector references to an item's icon, description text and use button, with no
 * behaviour.
 */
using script.common;
using UnityEngine;
using UnityEngine.UI;
using script;

using System.Net.NetworkInformation;
using System.Collections.Concurrent;
using System.Net.Sockets;
using Newtonsoft.Json;
using script.loginRegister;
public class YangBanJianItems : MonoBehaviour
{
    public Image headIcon;
    public Text describeLab;
    public Button useBtn;
}
