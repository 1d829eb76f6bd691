/*
 * Keeps one shared CabinetInfo record per cabinet name in a static dictionary and reads or writes
 * single fields by that name. Getters fall back to defaults when the name is missing: 1 for
 * fixedScale, "0" for layer, empty strings, 0, None or null. Setters change only existing entries
 * and otherwise do nothing. Nothing here adds entries, so the public dictionary has to be filled
 * directly. Integer codes for datum and adapt axes are decoded into enums, and requested sizes are
 * clamped to each cabinet's limits.
 */
using System.CodeDom;
using System.Collections.Generic;
using UnityEngine;

public class CabinetData
{
	/// <summary>
	/// Every lookup first calls ContainsKey, so a null name throws ArgumentNullException instead of
	/// taking a fallback branch.
	/// </summary>
	public static Dictionary<string, CabinetInfo> CabinetObjsDic = new Dictionary<string, CabinetInfo>();

	/// <summary>
	/// Removing a name that is not present does nothing.
	/// </summary>
	public static void RemoveValue(string name)
	{
		if(CabinetObjsDic.ContainsKey(name)) CabinetObjsDic.Remove(name);
	}

	public static CabinetInfo GetCabinetInfo(string name)
	{
		if (CabinetObjsDic.ContainsKey(name)) return CabinetObjsDic[name];
		else return null;
	}

	/// <summary>
	/// An unknown name gives 1, not 0.
	/// </summary>
	public static int GetFixedScale(string name)
	{
		if (CabinetObjsDic.ContainsKey(name)) return CabinetObjsDic[name].fixedScale;
		else return 1;
	}

	/// <summary>
	/// The int layer is returned as a decimal string, for example 3 gives "3"; an unknown name
	/// gives "0".
	/// </summary>
	public static string GetLayer(string name)
	{
		if (CabinetObjsDic.ContainsKey(name)) return CabinetObjsDic[name].layer.ToString();
		else return "0";
	}

	public static string GetOrigionID(string name)
	{
		if (CabinetObjsDic.ContainsKey(name)) return CabinetObjsDic[name].origionID;
		else return string.Empty;
	}

	public static string GetPCAddress(string name)
	{
		if (CabinetObjsDic.ContainsKey(name)) return CabinetObjsDic[name].pc;
		else return string.Empty;
	}
	public static string GetWEBAddress(string name)
	{
		if (CabinetObjsDic.ContainsKey(name)) return CabinetObjsDic[name].web;
		else return string.Empty;
	}
	public static string GetIOSAddress(string name)
	{
		if (CabinetObjsDic.ContainsKey(name)) return CabinetObjsDic[name].ios;
		else return string.Empty;
	}
	public static string GetAndroidAddress(string name)
	{
		if (CabinetObjsDic.ContainsKey(name)) return CabinetObjsDic[name].android;
		else return string.Empty;
	}

	/// <summary>
	/// An unknown name is ignored without logging, unlike SetDatumPoint.
	/// </summary>
	public static void SetOffGround(string name, float og)
	{
		if (CabinetObjsDic.ContainsKey(name)) CabinetObjsDic[name].offground = og;
	}
	public static float GetOffground(string name)
	{
		if (CabinetObjsDic.ContainsKey(name)) return CabinetObjsDic[name].offground;
		else return 0;
	}

	public static void SetAutoFixed(string name, bool flag)
	{
		if(CabinetObjsDic.ContainsKey(name)) CabinetObjsDic[name].isAutoFixed = flag;
	}

	/// <summary>
	/// index picks the axis: 0 is left/right, 1 is front/back, 2 is up/down. Any other index
	/// changes nothing, and m_index is stored without checking its range.
	/// </summary>
	public static void SetDatumPoint(string name ,int index, int m_index)
	{
		if (CabinetObjsDic.ContainsKey(name))
		{
			CabinetInfo cabInfo = CabinetObjsDic[name];

			if (index == 0) cabInfo.LRdatum = m_index;
			else if (index == 1) cabInfo.FBdatum = m_index;
			else if (index == 2) cabInfo.UDdatum = m_index;
		}
		else Debug.Log("当前柜体不存在");
	}

	/// <summary>
	/// Each of the three axis codes must be 0 or 1. For example UD=1, LR=0, FB=1 gives
	/// UpLeftForward. If any code is outside 0 and 1, the result is None. The stored datumPoint
	/// field is neither read nor updated.
	/// </summary>
	public static DatumPoint GetDatumPoint(string name)
	{
		if (CabinetObjsDic.ContainsKey(name))
		{
			CabinetInfo cabInfo = CabinetObjsDic[name];

			DatumPoint dp = DatumPoint.None;

			if (cabInfo.UDdatum == 0 && cabInfo.LRdatum == 0 && cabInfo.FBdatum == 0) dp = DatumPoint.DownLeftBack;
			else if (cabInfo.UDdatum == 1 && cabInfo.LRdatum == 0 && cabInfo.FBdatum == 0) dp = DatumPoint.UpLeftBack;
			else if (cabInfo.UDdatum == 0 && cabInfo.LRdatum == 1 && cabInfo.FBdatum == 0) dp = DatumPoint.DownRightBack;
			else if (cabInfo.UDdatum == 1 && cabInfo.LRdatum == 1 && cabInfo.FBdatum == 0) dp = DatumPoint.UpRightBack;
			else if (cabInfo.UDdatum == 0 && cabInfo.LRdatum == 0 && cabInfo.FBdatum == 1) dp = DatumPoint.DownLeftForward;
			else if (cabInfo.UDdatum == 0 && cabInfo.LRdatum == 1 && cabInfo.FBdatum == 1) dp = DatumPoint.DownRihtForward;
			else if (cabInfo.UDdatum == 1 && cabInfo.LRdatum == 0 && cabInfo.FBdatum == 1) dp = DatumPoint.UpLeftForward;
			else if (cabInfo.UDdatum == 1 && cabInfo.LRdatum == 1 && cabInfo.FBdatum == 1) dp = DatumPoint.UpRightForward;

			return dp;
		}
		else
		{
			Debug.Log("当前柜体不存在");
			return DatumPoint.None;
		}
	}

	/// <summary>
	/// Always returns three values in the order width, depth, height. For an unknown name the
	/// inputs come back unchanged. For each axis, equal min and max force that value; otherwise the
	/// value is clamped. For example, with wMin=300 and wMax=900, a width of 0 becomes 300 and a
	/// width of 1000 becomes 900.
	/// </summary>
	public static List<float> GetCabinetScaleLimit(string name, float width = 0, float depth = 0, float height = 0)
	{
		List<float> tempSclae = new List<float>();

		if (CabinetObjsDic.ContainsKey(name))
		{
			CabinetInfo cabInfo = CabinetObjsDic[name];

			if (cabInfo.wMin == cabInfo.wMax) width = cabInfo.wMin;
			else
			{
				if (width < cabInfo.wMin) width = cabInfo.wMin;
				if (width > cabInfo.wMax) width = cabInfo.wMax;
			}

			if (cabInfo.dMin == cabInfo.dMax)
			{
				depth = cabInfo.dMin;
			}
			else
			{
				if (depth < cabInfo.dMin) depth = cabInfo.dMin;
				if (depth > cabInfo.dMax) depth = cabInfo.dMax;
			}

			if (cabInfo.hMin == cabInfo.hMax) height = cabInfo.hMin;
			else
			{
				if (height < cabInfo.hMin) height = cabInfo.hMin;
				if (height > cabInfo.hMax) height = cabInfo.hMax;
			}
		}

		tempSclae.Add(width);
		tempSclae.Add(depth);
		tempSclae.Add(height);

		return tempSclae;
	}

	/// <summary>
	/// An unknown name gives 0.
	/// </summary>
	public static int GetPlaceMethod(string name)
	{
		int result = 0;
		if (CabinetObjsDic.ContainsKey(name)) result = CabinetObjsDic[name].placeMethod;

		return result;
	}

	/// <summary>
	/// Each axis uses its own marker instead of 1: wAdapt 1 means x, hAdapt 3 means y, dAdapt 2
	/// means z. For example w=1, d=0, h=3 gives xy_Axis. All zeros, or any other combination, leave
	/// the result as None.
	/// </summary>
	public static AutoAdaptAxis GetAutoAdaptAxis(string name)
	{
		AutoAdaptAxis result = AutoAdaptAxis.None;

		if (CabinetObjsDic.ContainsKey(name))
		{
			CabinetInfo cabInfo = CabinetObjsDic[name];

			if (cabInfo.wAdapt == 1 && cabInfo.dAdapt == 0 && cabInfo.hAdapt == 0) result = AutoAdaptAxis.x_Axis;

			else if (cabInfo.wAdapt == 0 && cabInfo.dAdapt == 0 && cabInfo.hAdapt == 3) result = AutoAdaptAxis.y_Axis;
			else if (cabInfo.wAdapt == 0 && cabInfo.dAdapt == 2 && cabInfo.hAdapt == 0) result = AutoAdaptAxis.z_Axis;
			else if (cabInfo.wAdapt == 1 && cabInfo.dAdapt == 0 && cabInfo.hAdapt == 3) result = AutoAdaptAxis.xy_Axis;

			else if (cabInfo.wAdapt == 1 && cabInfo.dAdapt == 2 && cabInfo.hAdapt == 0) result = AutoAdaptAxis.xz_Axis;
			else if (cabInfo.wAdapt == 0 && cabInfo.dAdapt == 2 && cabInfo.hAdapt == 3) result = AutoAdaptAxis.yz_Axis;
			else if (cabInfo.wAdapt == 1 && cabInfo.dAdapt == 2 && cabInfo.hAdapt == 3) result = AutoAdaptAxis.xyz_Axis;
		}

		return result;
	}

	/// <summary>
	/// Writes only when the cabinet exists and its attrDic already holds the key; a new key is
	/// never added.
	/// </summary>
	public static void SetCabAdvParameter(string name, MessageDef.AdvParameters advPara, int value)
	{
		if (CabinetObjsDic.ContainsKey(name) && CabinetObjsDic[name].paraAttribute.attrDic.ContainsKey(advPara))
		{
			CabinetObjsDic[name].paraAttribute.attrDic[advPara].arg_value = value;
		}
	}

	/// <summary>
	/// The stored arg_value is cast to AdvParameters, so the result is the stored number read as an
	/// enum value, not the key passed in.
	/// </summary>
	public static MessageDef.AdvParameters GetCabAdvParameter(string name, MessageDef.AdvParameters adv)
	{
		if (CabinetObjsDic.ContainsKey(name) && CabinetObjsDic[name].paraAttribute.attrDic.ContainsKey(adv))
			return (MessageDef.AdvParameters)CabinetObjsDic[name].paraAttribute.attrDic[adv].arg_value;
		else
		{
			return MessageDef.AdvParameters.None;
		}
	}

	/// <summary>
	/// ParaAttr is a reference type, so changes made through the returned object change the
	/// registry entry.
	/// </summary>
	public static MessageDef.ParaAttr GetCabParaAttr(string name)
	{
		if (CabinetObjsDic.ContainsKey(name)) return CabinetObjsDic[name].paraAttribute;
		else return null;
	}

}
/// <summary>
/// Mutable record for one cabinet. The datum ints are decoded by GetDatumPoint, the adapt ints by
/// GetAutoAdaptAxis, and the min/max pairs by GetCabinetScaleLimit. oriChildScale and paraAttribute
/// start as empty objects, never null.
/// </summary>
public class CabinetInfo
{
	public DatumPoint datumPoint;

	public GameObject thisObj;
	public Vector3 bc_size;
	public Vector3 bc_center;

	public bool isAutoFixed;

	public string pc;
	public string web;
	public string ios;
	public string android;

	public string origionID;

	public int FBdatum;
	public int LRdatum;
	public int UDdatum;

	public int wAdapt;
	public int dAdapt;
	public int hAdapt;
	public int layer;

	public int placeMethod;
	public int fixedScale;


	public float xScale;
	public float yScale;
	public float zScale;

	public float angle;
	public float height;
	public float offground;

	public float wMin;
	public float wMax;

	public float dMin;
	public float dMax;

	public float hMin;
	public float hMax;

	public float lowerCabHeight;

	public Dictionary<int, Vector3> oriChildScale = new Dictionary<int, Vector3>();

	public MessageDef.ParaAttr paraAttribute = new MessageDef.ParaAttr();
}

/// <summary>
/// Holds most CabinetInfo values as strings, with the vectors as Alchemy.Vector_3D. It has no
/// GameObject, platform address strings, lowerCabHeight, oriChildScale or paraAttribute.
/// </summary>
public class CabInfoFSaveAndRegain
{
	public DatumPoint datumPoint;

	public Alchemy.Vector_3D bc_size;
	public Alchemy.Vector_3D bc_center;

	public bool isAutoFixed;

	public string origionID;

	/// <summary>
	/// The datum and adapt strings default to "0", while the other strings start as null.
	/// </summary>
	public string FBdatum = "0";
	public string LRdatum = "0";
	public string UDdatum = "0";


	public string wAdapt = "0";
	public string dAdapt = "0";
	public string hAdapt = "0";
	public string layer;

	public string placeMethod;
	public string fixedScale;

	public string xScale;
	public string yScale;
	public string zScale;

	public string angle;
	public string height;
	public string offground;

	public string wMin;
	public string wMax;

	public string dMin;
	public string dMax;

	public string hMin;
	public string hMax;
}
