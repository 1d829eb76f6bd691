/*
 * Places doors, windows and wall holes on the wall edges of a drawn house plan, either from a live
 * pointer drag or by rebuilding saved records. CreateDW builds a holder object under a shared
 * parent, loads a preview prefab and attaches a DWinfo. Interactive creation then runs FixDW,
 * which snaps the opening every frame, alongside DownLoadObj, which fetches the model; restoring
 * instead snaps once and downloads with the saved values. The static fields parObj, corouFixDw and
 * corouDownL act as a lock, so only one interactive placement can run at a time. SaveData and
 * SaveHoleData turn the registered openings back into records, and DWPointDrag resizes an attached
 * opening by dragging its end handles along the wall.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using AnalyticGeometry2D;
using Object = UnityEngine.Object;

/// <summary>
/// All state is static, so there is a single placement session and a single registry of openings
/// for the whole scene.
/// </summary>
public class DWMng
{

	/// <summary>
	/// Handle of the running FixDW coroutine. While it is set, CreateDW refuses to start another
	/// opening; it is cleared when FixDW ends or when TemUpdate cancels.
	/// </summary>
	private static IEnumerator corouFixDw;
	/// <summary>
	/// Handle of the interactive download coroutine, cleared on every exit path of DownLoadObj.
	/// </summary>
	private static IEnumerator corouDownL;
	/// <summary> 父物体(配合墙体) </summary>
	public static Transform parent = null;
	/// <summary>
	/// Holder of the opening being placed. TemUpdate destroys it on cancel and clears it on
	/// confirm; restore clears it right after creation.
	/// </summary>
	private static GameObject parObj;
	/// <summary> 瞬时射线碰撞的物体 </summary>
	private static RaycastHit hit;
	/// <summary> 所有门窗 </summary> 
	public static HashSet<DWinfo> dwObjs = new HashSet<DWinfo>();
	/// <summary>
	/// Becomes true in FixDW once the pointer is at least 0.01 away from where the press began;
	/// only a real drag is validated when FixDW ends.
	/// </summary>
	public static bool drag;
	/// <summary> FixDW()状态 </summary>
	private static bool moveing = false;
	/// <summary> 吸附法则: DH内墙线 </summary>
	public static float attachDis = 0.4f;
	/// <summary>
	/// Edge snapped to on the previous FixDW frame, handed to CalcHole as the old edge so the hole
	/// can move from it to the new edge.
	/// </summary>
	private static DHEdge lastEdge = null; //门窗FixDw不清, 截获的洞是错误的
	/// <summary> 直体找与中心最近的墙体 </summary>
	private static Dictionary<Transform, V3AndDis> minDisVet3 = new Dictionary<Transform, V3AndDis>(1);
	/// <summary> 吸附的墙上的垂足 </summary>
	private static Point footP;

	/// <summary>
	/// Plain string record of one opening, used for saving and for rebuilding it later.
	/// </summary>
	public class Info
	{
		/// <summary> 物体所在坐标 </summary>
		public string x, heightFG, z;
		/// <summary> 门窗 角度</summary>
		public string rotY;
		/// <summary> 门窗 缩放</summary>
		public string scaleX;
		/// <summary> 物体名 </summary>
		public string name0;
		public string goodID, height, halfLentgh;
		public string isDW = string.Empty;

		/// <summary>
		/// Position, rotation and scale are read from the holder parent, because Attath and
		/// DownLoadObj move and rotate the parent, not the model.
		/// </summary>
		public Info(DWinfo info)
		{
			x = info.transform.parent.position.x.ToString();
			heightFG = info.heightFromGround.ToString();
			z = info.transform.parent.position.z.ToString();
			rotY = info.transform.parent.eulerAngles.y.ToString();
			scaleX = info.transform.parent.localScale.x.ToString();
			name0 = info.name0;
			goodID = info.goodID.ToString();
			height = info.Height.ToString();
			halfLentgh = info.HalfLentgh.ToString();
		}
		/// <summary>
		/// rotY and scaleX are optional and stay null when absent, and DownLoadObj applies them
		/// only when they are non-null; every other key must exist.
		/// </summary>
		public Info(LitJson.JsonData json)
		{
			x = json["x"].ToString();
			heightFG = json["heightFG"].ToString();
			z = json["z"].ToString();
			rotY = ReadJSON.ContainsKey(json, "rotY") ? json["rotY"].ToString() : null;
			scaleX = ReadJSON.ContainsKey(json, "scaleX") ? json["scaleX"].ToString() : null;
			name0 = json["name0"].ToString();
			goodID = json["goodID"].ToString();
			height = json["height"].ToString();
			halfLentgh = json["halfLentgh"].ToString();
		}
	}


	/// <summary> 创建门窗 </summary>
	/// <param name="name0">门窗类型 </param>
	/// <param name="regainInfo">有数据依照数据 施工 没有默认初始化数据</param>
	private static void CreateDW(string name0, int goodID, Info regainInfo = null)
	{
		// A leftover holder or a running coroutine makes the call return silently.
		if (parObj != null || corouFixDw != null || corouDownL != null)
			return;
		DrawHouseUnit.SetActive(false);
		if (EnumList.viewMode != Enums.ViewType.TwoD)
			Mess.OnViewState(Enums.ViewType.TwoD);

		if (parent == null)
		{
			// The shared parent is created lazily under HouseMng.Root; Clean destroys it along
			// with every holder.
			parent = new GameObject("Door&Window").transform;
			parent.SetParent(HouseMng.Root);
		}

		// Named goodID-count, for example "397-3" when three openings are already registered. The
		// name is passed to Init and later appended to the model's name.
		parObj = new GameObject(goodID + "-" + dwObjs.Count);
		parObj.transform.SetParent(parent);
		// Starts far off the plan until the first snap moves it.
		parObj.transform.Translate(-1000, 0, 1000);
		Transform o = Object.Instantiate(Resources.Load<GameObject>("DoorWindow/" + name0)).transform;
		o.SetParent(parObj.transform, false);
		// Lifts the preview 0.1 above the wall height.
		o.Translate(0, DHConfig.WallHeight + 0.1f, 0);
		DWinfo info = o.gameObject.AddComponent<DWinfo>().Init(name0, goodID, DefaultHeight(name0), parObj.name);
		if (regainInfo == null)
		{
			// Interactive path: TemUpdate watches each frame for cancel or confirm, and moveing
			// keeps the FixDW loop alive.
			InputEvt.updateEvt += TemUpdate;
			moveing = true;
			corouFixDw = FixDW(info);
			corouDownL = DownLoadObj(goodID, parObj.transform, info);
			// The two coroutines run side by side, so the model downloads while the user is still
			// placing it.
			SystemEvt.StartCoroutineAction(corouFixDw);//与 下载物体协程 并行
			SystemEvt.StartCoroutineAction(corouDownL);
		}
		else
		{
			// Restore path: the preview is hidden and the opening is snapped once at the saved x
			// and z. If no edge is close enough, the wall is taken as gone and the opening is
			// destroyed, but the progress count still advances so the restore can finish.
			o.gameObject.SetActive(false);
			Point point = new Point(float.Parse(regainInfo.x), float.Parse(regainInfo.z));
			parObj.transform.position = new Vector3(point.x, 0, point.y);
			DHEdge edge = Attath(info, point);
			if (edge != null)
			{
				info.wall = edge;
				SystemEvt.StartCoroutineAction(DownLoadObj(goodID, parObj.transform, info, regainInfo));
			}
			else//墙被删除--不还原此门窗
			{
				Object.DestroyImmediate(info.transform.parent.gameObject);
				if (Alchemy.UFrame.IsWaitForProgressEvt != null)
					Alchemy.UFrame.IsWaitForProgressEvt(++RegainHouseMgr.count, RegainHouseMgr.toltal);
				RegainHouseMgr.dwCount--;
			}
		}
		// Clearing parObj here lets the next RestoreDW record pass the guard, because the restore
		// path never sets the coroutine fields.
		if (regainInfo != null) parObj = null;
	}
	/// <summary>
	/// A right click or Escape cancels: CalcHole is called on lastEdge with a null new edge, the
	/// opening is unregistered, FixDW is stopped and the holder is destroyed. A left press or
	/// release confirms by clearing moveing. Clicks over UI are ignored in both cases.
	/// </summary>
	private static void TemUpdate()
	{
		//当rightMouceDown || esc 时停止FixDw方法并且Destroy(parent)
		if (Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Escape))
		{
			if (EventSystem.current.IsPointerOverGameObject()) return;
			moveing = false;
			InputEvt.updateEvt -= TemUpdate;
			if (lastEdge != null) parObj.GetComponentInChildren<DWinfo>().CalcHole(lastEdge, null);
			dwObjs.Remove(parObj.GetComponentInChildren<DWinfo>());
			SystemEvt.StopCorouttineAction.Invoke(corouFixDw);
			corouFixDw = null;
			drag = false;
			Object.Destroy(parObj);
			parObj = null;
			Debug.Log("释放门窗");
		}
		// Confirming only ends moveing; FixDW keeps looping until the left button is released.
		if (WaitMouseDwon())
		{
			if (EventSystem.current.IsPointerOverGameObject()) return;
			moveing = false;
			InputEvt.updateEvt -= TemUpdate;
			parObj = null;
		}
	}
	private static bool WaitMouseDwon()
	{
		return Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0);
	}
	/// <summary> 吸附至墙体 </summary>
	/// <param name="dwInfo">门窗的数据结构</param>
	public static IEnumerator FixDW(DWinfo dwInfo, Point offset = null)
	{
		// holeSucsess keeps the last CalcHole result and stays true if only SetWidth has run.
		lastEdge = null; bool holeSucsess = true;
		//防误触
		Point firstHitPos = null;
		// Records where the pointer is if the button is already held, so a click that does not
		// move does not count as a drag.
		if (Input.GetMouseButton(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, float.PositiveInfinity))
		{
			firstHitPos = new Point(hit.point.x, hit.point.z);
		}
		// Equivalent to moveing or the left button being held, so after confirmation the opening
		// can still be dragged until release.
		while (moveing || (!moveing && Input.GetMouseButton(0)))
		{
			// Waits for any camera animation to finish, then freezes the camera on every frame.
			while (Cam.InAnimation) { yield return Message_Deal.IEwaitForEndOfFrame; }
			Cam.freezeCam = true;
			yield return Message_Deal.IEwaitForEndOfFrame;
			if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, float.PositiveInfinity))
			{
				if (firstHitPos != null && firstHitPos.Distance(hit.point.x, hit.point.z) < 0.01f) drag = false;
				else drag = true;
				if (drag)
				{
					Point hitPoint;
					// offset keeps the grab point at a fixed distance from the opening's centre.
					if (offset == null)
						hitPoint = new Point(hit.point.x, hit.point.z);
					else
						hitPoint = new Point(hit.point.x + offset.x, hit.point.z + offset.y);
					DHEdge curEdge = Attath(dwInfo, hitPoint);
					// Once there is a previous edge, CalcHole moves the hole and its result
					// decides validity. The first snap onto an edge only sets the width. When no
					// edge is hit, the rotation is reset.
					if (lastEdge != null) { holeSucsess = false; holeSucsess = dwInfo.CalcHole(lastEdge, curEdge); }
					else if (curEdge != null) dwInfo.SetWidth(curEdge);
					else if (dwInfo.transform.parent.localRotation != Quaternion.Euler(Vector3.zero))
						dwInfo.transform.parent.localRotation = Quaternion.Euler(Vector3.zero);
					lastEdge = curEdge;
				}
			}
		}
		// After a drag, an opening that ends off every wall or whose last hole failed is cleared,
		// unregistered and destroyed; otherwise lastEdge becomes its wall. A click without
		// movement skips this check.
		if (drag) { if (lastEdge == null || !holeSucsess) { DWinfo.hole_frame.Clear(); dwObjs.Remove(dwInfo); Object.DestroyImmediate(dwInfo.transform.parent.gameObject); } else if (lastEdge != null) dwInfo.wall = lastEdge; }
		drag = false;
		// Clears its own handle so CreateDW will accept a new opening.
		SystemEvt.StopCorouttineAction.Invoke(corouFixDw);
		corouFixDw = null;
		yield return null;
	}
	//门窗间天生吸附
	private static Dictionary<Transform, V3AndDis> MinDisPoint(DWinfo dwInfo)
	{
		// For each neighbour point in otherWDv3s, the distance to the nearer end (p0 or p1) is
		// taken, and the smallest overall is kept. An offset along the opening's axis is then
		// built: the distance plus 1.2 gaps when the point lies inward from that end, or minus 1.2
		// gaps when it lies outward. fot is the centre plus that offset. The method returns null
		// when there are no points.
		minDisVet3.Clear();
		Vector3 v = Vector3.zero;//门窗离得最近的平行墙上点
		Transform parWD = null;
		Vector3 offSetFootP = Vector3.zero;
		Vector3 footPointOfV3 = Vector3.zero;
		float dis = 0;//门窗离得最近的平行墙上点距离
		for (int j = 0; j < dwInfo.otherWDv3s.Count; j++)
		{
			float disp0 = Vector3.Distance(dwInfo.p0.transform.position, dwInfo.otherWDv3s[j]);
			float disp1 = Vector3.Distance(dwInfo.p1.transform.position, dwInfo.otherWDv3s[j]);
			if (disp0 >= disp1)
			{
				// A distance of 0 means no candidate yet, so a point at exactly zero distance is
				// replaced by any later one.
				if (dis == 0f || dis > disp1)
				{
					dis = disp1;
					v = dwInfo.otherWDv3s[j];
					Vector3 temOffSetFP = (dwInfo.otherWDv3s[j] - dwInfo.p1.transform.position).normalized;
					Vector3 tem_p1P0 = (dwInfo.p0.transform.position - dwInfo.p1.transform.position).normalized;
					// A dot product beyond ±0.99 accepts only points almost on the opening's own
					// line. Otherwise the offset keeps the value left by an earlier candidate, or
					// zero.
					if (Vector3.Dot(temOffSetFP, tem_p1P0) > 0.99f)
						offSetFootP = temOffSetFP * (dis + DWinfo.gap * 1.2f);
					else if (Vector3.Dot(temOffSetFP, tem_p1P0) < -0.99f)
						offSetFootP = temOffSetFP * (dis - DWinfo.gap * 1.2f);
					footPointOfV3 = dwInfo.transform.position + offSetFootP;
					parWD = dwInfo.p1.transform;
				}
			}
			else
			{
				if (dis == 0f || dis > disp0)
				{
					dis = disp0;
					v = dwInfo.otherWDv3s[j];
					Vector3 temOffSetFP = (dwInfo.otherWDv3s[j] - dwInfo.p0.transform.position).normalized;
					Vector3 tem_p1P0 = (dwInfo.p1.transform.position - dwInfo.p0.transform.position).normalized;
					if (Vector3.Dot(temOffSetFP, tem_p1P0) > 0.99f)
						offSetFootP = temOffSetFP * (dis + DWinfo.gap * 1.2f);
					else if (Vector3.Dot(temOffSetFP, tem_p1P0) < -0.99f)
						offSetFootP = temOffSetFP * (dis - DWinfo.gap * 1.2f);
					footPointOfV3 = dwInfo.transform.position + offSetFootP;
					parWD = dwInfo.p0.transform;
				}
			}
		}
		if (parWD != null)
		{
			minDisVet3.Add(parWD, new V3AndDis() { v3 = v, dist = dis, norm = offSetFootP, fot = footPointOfV3 });
			return minDisVet3;
		}
		return null;
	}
	/// <summary> 门窗吸附至附近墙体 </summary>
	/// <param name="dwInfo">门窗的数据结构</param>
	/// <param name="p">当前鼠标的片碰撞点</param>
	public static DHEdge Attath(DWinfo dwInfo, Point p)
	{
		//墙线dh
		foreach (KeyValuePair<Edge, Edge> item in DrawHouseUnit.unique.allEdges)
		{
			//1 靠近线
			if (Mathf.Abs(item.Value.DisToPoint(p)) < attachDis)
			{
				//1 是线段上的垂足
				Point footPoint = item.Value.FootPoint(p);
				// An edge qualifies only if it is within attachDis and its perpendicular foot lies
				// on the segment. The first qualifying edge in allEdges wins, even if a later one
				// is closer.
				if (item.Value.PointOnEdge(footPoint))
				{
					//2 变换朝向
					if (dwInfo.curAttach == null || !dwInfo.curAttach.Equals(item.Value))
					{
						// The yaw is the signed angle from the edge direction to the right, so an
						// edge along +x gives 0. Names containing "pw" get an extra -180 to face
						// the other way.
						if (dwInfo.name.Contains("pw"))
							dwInfo.transform.parent.localRotation = Quaternion.Euler(0, Vector2.SignedAngle(new Vector2(item.Value.p2.x - item.Value.p1.x, item.Value.p2.y - item.Value.p1.y), Vector2.right) - 180, 0);
						else
							dwInfo.transform.parent.localRotation = Quaternion.Euler(0, Vector2.SignedAngle(new Vector2(item.Value.p2.x - item.Value.p1.x, item.Value.p2.y - item.Value.p1.y), Vector2.right), 0);
					}
					//3 变换位置
					dwInfo.curAttach = item.Value as DHEdge;

					#region 更改门窗吸附点
					// If the nearest neighbour point is more than one gap away but under twelve,
					// and the centre is within 1.25 × attachDis of the pointer, the foot becomes
					// MinDisPoint's fot. It is cached on the first lock and reused after that; in
					// every other case isAttchP is reset.
					Dictionary<Transform, V3AndDis> dicVD = MinDisPoint(dwInfo);
					if (dicVD != null)
					{
						foreach (KeyValuePair<Transform, V3AndDis> kpV3 in dicVD)
						{
							if (kpV3.Value.dist < DWinfo.gap * 12)
							{
								if (kpV3.Value.dist > DWinfo.gap)
								{
									if (Vector3.Distance(dwInfo.transform.position, new Vector3(p.x, dwInfo.transform.position.y, p.y)) < attachDis * 1.25f)
									{
										if (!dwInfo.isAttchP)
										{
											dwInfo.isAttchP = true;
											footPoint = new Point(kpV3.Value.fot.x, kpV3.Value.fot.z);
											footP = footPoint;
										}
										else
											footPoint = footP;
										continue;
									}
								}
							}
							dwInfo.isAttchP = false;
						}
					}
					#endregion

					// The holder stays at floor level; the heights come from its children.
					dwInfo.transform.parent.position = new Vector3(footPoint.x, 0, footPoint.y);
					return dwInfo.curAttach;
				}
			}
		}
		//没吸附中
		dwInfo.curAttach = null;
		// With no edge in range, the opening just follows the pointer.
		dwInfo.transform.parent.position = new Vector3(p.x, 0, p.y);
		return null;
	}
	/// <summary> 默认高度 </summary>
	public static float DefaultHeight(string name0)
	{
		// Default passed to Init as the height argument: 1 for "nw", 0.5 for "pw", 0.01 for door
		// types and "ld", and 0 for anything else, including "wallHole".
		switch (name0)
		{
			case "nw": return 1;
			case "pw": return 0.5f;
			case "skm":
			case "dkm":
			case "ld":
			case "ym":
				return 0.01f;
		}
		return 0;
	}
	/// <summary> 保存门窗数据 </summary>
	/// <param name="str">初始值</param>
	public static string SaveData(string str)
	{
		// Appends one ";goodID|count|json" group per goodID, skipping wall holes, which
		// SaveHoleData handles. When str starts null or empty, the leading ';' is removed, so two
		// 397 openings and one 6154 give "397|2|[..];6154|1|[..]".
		if (dwObjs.Count == 0) return str;
		bool notempty = false;
		if (str == null || str.Length == 0) notempty = true;
		//同类型整合
		Dictionary<int, List<Info>> dic = new Dictionary<int, List<Info>>();
		foreach (DWinfo item in dwObjs)
		{
			if (item.name0 == "wallHole") continue;
			if (dic.ContainsKey(item.goodID))
				dic[item.goodID].Add(new Info(item));
			else
				dic.Add(item.goodID, new List<Info>() { new Info(item) });
		}
		foreach (KeyValuePair<int, List<Info>> keyValuePair in dic)
		{
			str += ";" + keyValuePair.Key.ToString() + "|" + keyValuePair.Value.Count + "|"
				+ LitJson.JsonMapper.ToJson(keyValuePair.Value);
		}
		if (notempty && str != null && str.Length > 0) str = str.Remove(0, 1);
		return str;
	}
	public static List<Info> SaveHoleData()
	{
		// Collects only "wallHole" records, the exact opposite of SaveData.
		List<Info> infos = new List<Info>();
		foreach (DWinfo item in dwObjs)
		{
			if (item.name0 != "wallHole") continue;
			infos.Add(new Info(item));
		}
		return infos;
	}
	/// <summary>
	///  还原门窗
	/// </summary>
	/// <param name="infos"></param>
	public static void RestoreDW(List<Info> infos)
	{
		// Each record goes through the restore path of CreateDW.
		for (int i = 0; i < infos.Count; i++)
		{
			CreateDW(infos[i].name0, int.Parse(infos[i].goodID), infos[i]);
		}
	}

	#region 引用自DecoratingUtility.Get_DWModel()
	/// <summary>
	/// 在目标位置尝试下载模型, 显示进度条, 下到完怼上去
	/// </summary>
	/// <param name="ID"> 门或窗ID  </param>
	/// <param name="parTrans">被怼的父物体</param>
	/// <param name="dwinfo">被怼的父物体的info</param>
	/// <param name="regainInfo"> 数据info </param>
	/// <param name="pBar">临时预览门窗</param>
	/// <returns>成功或失败判定抉择</returns>
	public static IEnumerator DownLoadObj(int ID, Transform parTrans, DWinfo dwinfo, Info regainInfo = null, GameObject pBar = null)
	{
		// ID 0 marks a wall hole: no model is downloaded, and a disabled box collider becomes
		// dwOBJ instead. Any other ID shows an optional preview bar sized to the opening and then
		// fetches the model.
		if (ID != 0)
		{
			//临时显示
			if (pBar != null)
			{
				pBar.SetActive(true);
				pBar.transform.position = new Vector3(parTrans.position.x, dwinfo.heightFromGround + dwinfo.Height / 2, parTrans.position.z);
				pBar.transform.localScale = new Vector3(dwinfo.HalfLentgh * 2, dwinfo.Height, dwinfo.Width);
				pBar.transform.localRotation = dwinfo.transform.parent.localRotation;
			}

			//模型
			IEnumerator Ie = Model.Get(ID, pBar);
			// Steps Model.Get by hand, one end of frame per step; its final Current is the result.
			while (Ie.MoveNext()) { yield return Message_Deal.IEwaitForEndOfFrame; }
			Model.DownModel model = Ie.Current as Model.DownModel;

			// A failed download still advances the progress count and dwCount, so restore
			// completion stays balanced.
			if (model == null)
			{
				if (Alchemy.UFrame.IsWaitForProgressEvt != null)
					Alchemy.UFrame.IsWaitForProgressEvt(++RegainHouseMgr.count, RegainHouseMgr.toltal);
				RegainHouseMgr.dwCount--;
				SystemEvt.StopCorouttineAction.Invoke(corouDownL);
				corouDownL = null;
				yield break;
			}
			GameObject model0 = model.gameObject;

			//层级
			ShareFunction.SetLayer(model0, LyMgr.L_Jiaju_wall);

			model0 = AxisConversion.ResetCenterPosition(model0, model.json["layer"].ToString());
			model0.transform.GetChild(0).localScale = new Vector3(1, 1, 1.25f);

			// An opening removed while downloading, whether cancelled or failed in FixDW, has its
			// model discarded.
			if (!dwObjs.Contains(dwinfo)) { Object.Destroy(model0); SystemEvt.StopCorouttineAction.Invoke(corouDownL); corouDownL = null; yield break; }
			Vector3 v = model0.GetComponent<BoxCollider>().size;
			dwinfo.dwOBJ = model0;
			// The length comes from the collider's x size.
			dwinfo.InitLength(v.x);
			// On restore, the wall from CreateDW is used, or the opening is snapped again at the
			// holder's position. Saved rotation and scale then override the snap, and the length
			// is twice halfLentgh, so "0.45" gives 0.9.
			if (regainInfo != null)
			{
				if (dwinfo.wall != null) dwinfo.SetWidth(dwinfo.wall);
				else { DHEdge temEdge = Attath(dwinfo, new Point(parTrans.position.x, parTrans.position.z)); dwinfo.wall = temEdge; if (dwinfo.wall != null) { dwinfo.SetWidth(dwinfo.wall); } }
				if (regainInfo.rotY != null)
					parTrans.eulerAngles = new Vector3(0, float.Parse(regainInfo.rotY), 0);
				if (regainInfo.scaleX != null)
					parTrans.localScale = new Vector3(float.Parse(regainInfo.scaleX), 1, 1);
				dwinfo.SetLength(float.Parse(regainInfo.halfLentgh) * 2);
			}
			dwinfo.SetHeight(v.y * model0.transform.localScale.y);
			dwinfo.json = model.json;
			// Models stay hidden while the 2D view is active.
			if (EnumList.viewMode == Enums.ViewType.TwoD) model0.SetActive(false);

			//释放
			if (parTrans == null)
			{
				Object.Destroy(model0);
				SystemEvt.StopCorouttineAction.Invoke(corouDownL);
				corouDownL = null;
				yield break;
			}
			// The model is parented to and aligned with the holder, raised to heightFromGround,
			// and named GUID&holderName.
			model0.transform.SetParent(parTrans);
			model0.transform.position = new Vector3(parTrans.position.x, dwinfo.heightFromGround, parTrans.position.z);
			model0.transform.eulerAngles = parTrans.eulerAngles;
			model0.name = ShareFunction.GetGUID() + "&" + parTrans.name;
			model0.tag = "model";
			model0.layer = LyMgr.L_Jiaju_wall;
			ModelInfo modelInfo = model0.AddComponent<ModelInfo>();
			SystemEvt.StartCoroutineAction(LitPic(modelInfo, model.json));
			modelInfo.info.json = model.json;
			if(pBar) Object.Destroy(pBar);
			//附属UI (协程)
			model0.AddComponent<TuoDongWindow>();
			// Progress and dwCount are updated here for every successful model, interactive or
			// restored.
			if (Alchemy.UFrame.IsWaitForProgressEvt != null)
				Alchemy.UFrame.IsWaitForProgressEvt(++RegainHouseMgr.count, RegainHouseMgr.toltal);
			RegainHouseMgr.dwCount--;
		}
		else
		{
			if (dwinfo.wall != null) dwinfo.SetWidth(dwinfo.wall);
			//碰撞体 (协程)
			GameObject col = new GameObject(ShareFunction.GetGUID() + "&" + parTrans.name);
			BoxCollider _col = col.AddComponent<BoxCollider>();
			// A box 1 wide, 2.4 tall and 0.2 deep, centred 1.2 up so its base sits at the holder's
			// origin.
			_col.size = new Vector3(1, 2.4f, 0.2f);
			_col.center = new Vector3(0, 1.2f, 0);
			_col.enabled = false;
			if (regainInfo != null)
			{
				if (regainInfo.rotY != null)
					parTrans.eulerAngles = new Vector3(0, float.Parse(regainInfo.rotY), 0);
				dwinfo.SetLength(float.Parse(regainInfo.halfLentgh) * 2);
			}

			Vector3 v = col.GetComponent<BoxCollider>().size;
			dwinfo.dwOBJ = col;
			col.transform.SetParent(parTrans);
			col.transform.localPosition = Vector3.zero;
		}
		// Passing the same edge as old and new recuts the hole at the final size.
		if (dwinfo.wall != null) dwinfo.CalcHole(dwinfo.wall, dwinfo.wall);
		SystemEvt.StopCorouttineAction.Invoke(corouDownL);
		corouDownL = null;
		yield return true;
	}
	/// <summary>
	/// 获取门窗图片
	/// </summary>
	/// <param name="info"></param>
	/// <param name="json"></param>
	/// <returns></returns>
	static IEnumerator LitPic(ModelInfo info, LitJson.JsonData json)
	{
		// Fetches the image named in json["img"] frame by frame and stores it on the ModelInfo.
		IEnumerator ie = TexsData.GetTextur(json["img"].ToString());
		while (ie.MoveNext())
		{
			yield return Message_Deal.IEwaitForEndOfFrame;
		}
		info.info.m_texture = ie.Current as Texture;
	}

	#endregion

	/// <summary>
	/// Result of MinDisPoint: v3 is the nearest neighbour point, dist its distance to the nearer
	/// end, norm the offset and fot the candidate centre.
	/// </summary>
	private struct V3AndDis
	{
		public Vector3 v3;
		public float dist;
		public Vector3 norm;
		public Vector3 fot;
		public DWinfo dWinfo;
	}

	/// <summary>
	/// Children tagged DH_UI take the value of b and every other child takes its opposite.
	/// </summary>
	public static void UI_Visible(bool b)//根据编辑切换
	{
		foreach (DWinfo item in dwObjs)
		{
			for (int i = 0; i < item.transform.parent.childCount; i++)
			{
				GameObject ui = item.transform.parent.GetChild(i).gameObject;
				if (ui.CompareTag("DH_UI"))
				{
					ui.SetActive(b);
				}
				else
				{
					ui.SetActive(!b);
				}
			}
		}
	}

	#region 业务逗比端 新增门窗
	/// <summary>
	/// Maps a type code to a prefab name; unknown codes do nothing.
	/// </summary>
	public static void CreateDW(int GoodID, string type)
	{
		switch (type)
		{
			case "41": CreateDW("dkm", GoodID, null); break;//单扣门
			case "42": CreateDW("skm", GoodID, null); break;//双扣门
			case "43": CreateDW("ym", GoodID, null); break;//推拉门
			case "51": CreateDW("nw", GoodID, null);  break;//矩形窗
			case "52": CreateDW("pw", GoodID, null);  break;//飘窗
			case "53": CreateDW("ld", GoodID, null); break;//落地窗
		}
	}
	/// <summary>
	/// Each button handler passes a fixed goodID with its prefab name and ignores the event data.
	/// </summary>
	public static void DanKdoor(BaseEventData data)
	{
		CreateDW("dkm", 397, null);
	}
	public static void ShuangKdoor(BaseEventData data)
	{
		CreateDW("skm", 7260, null);
	}
	public static void TuiLadoor(BaseEventData data)
	{
		CreateDW("ym", 54310, null);
	}
	public static void RectWindow(BaseEventData data)
	{
		CreateDW("nw", 6154, null);
	}
	public static void LuoDiWindow(BaseEventData data)
	{
		CreateDW("ld", 6048, null);
	}
	public static void PiaoWindow(BaseEventData data)
	{
		CreateDW("pw", 53476, null);
	}
	/// <summary>
	/// goodID 0 sends DownLoadObj down the collider-only branch.
	/// </summary>
	public static void WallHole()
	{
		CreateDW("wallHole", 0, null);
	}
	#endregion

	public static void Clean()
	{
		if (parent != null) Object.Destroy(parent.gameObject);
		dwObjs.Clear();
	}
}
/// <summary>
/// End handle of an attached opening. Dragging it projects the pointer onto the wall edge and
/// resizes the opening while the opposite end stays fixed.
/// </summary>
public class DWPointDrag : MonoBehaviour
{
	/// <summary> 保存组件关联 </summary>
	[HideInInspector] public DWinfo dWinfo;
	/// <summary>
	/// Gap between the handle and the hit point, taken on mouse down so the handle does not jump.
	/// </summary>
	private Point offset;
	private RaycastHit hit;
	/// <summary>
	/// Result of the last CalcHole during a drag; false on release deletes the opening.
	/// </summary>
	private bool legal = true;

	private void OnMouseDown()
	{
		Cam.freezeCam = true;
		legal = true;
		if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out this.hit, float.PositiveInfinity))
		{
			offset = new Point(transform.position.x - this.hit.point.x, transform.position.z - this.hit.point.z);
		}
	}

	private void OnMouseDrag()
	{
		Cam.freezeCam = true;
		if (offset != null && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out this.hit, float.PositiveInfinity))
		{
			// Only works while attached. With p1 at (0,0) and the projected point at (2,0), the
			// centre becomes (1,0) and the length 2.
			if (dWinfo != null && dWinfo.curAttach != null)
			{
				Point _p = new Point(this.hit.point.x + offset.x, this.hit.point.z + offset.y);
				Point footP = dWinfo.curAttach.FootPoint(_p);
				Point centre = null; float dis = 0;
				// A handle named "p0" measures against p1; any other name measures against p0.
				if (name == "p0")
				{
					centre = new Point((footP.x + dWinfo.p1.position.x) / 2, (footP.y + dWinfo.p1.position.z) / 2);
					dis = footP.Distance(dWinfo.p1.position.x, dWinfo.p1.position.z);
					if (dWinfo.p2 != null && dWinfo.p3 != null)
						Polygon.DengBiLi(dWinfo, dWinfo.name0, dis); //同体门窗等比线控
				}
				else
				{
					centre = new Point((footP.x + dWinfo.p0.position.x) / 2, (footP.y + dWinfo.p0.position.z) / 2);
					dis = footP.Distance(dWinfo.p0.position.x, dWinfo.p0.position.z);
					if (dWinfo.p2 != null && dWinfo.p3 != null)
						Polygon.DengBiLi(dWinfo, dWinfo.name0, dis);
				}
				// The change is applied only when the new length is below the current one, so
				// dragging can only shorten the opening.
				if (Check(dWinfo.GetLength(), dis))
				{
					dWinfo.transform.parent.position = new Vector3(centre.x, dWinfo.transform.parent.position.y, centre.y);
					dWinfo.SetLength(dis);
					legal = dWinfo.CalcHole(dWinfo.curAttach, dWinfo.curAttach);
				}
			}
		}
	}
	/// <summary>
	/// An opening whose hole failed during the drag is deleted on release.
	/// </summary>
	private void OnMouseUp()
	{
		if (!legal)
			dWinfo.Delete();
	}

	/// <summary>  检验拖动超出界限，门长与墙角点距离相比较 </summary>
	/// <param name="limit">门的长度</param>
	/// <param name="dis">物块间最小距离</param>
	/// <returns></returns>
	public static bool Check(float limit, float dis)
	{
		// An equal length counts as beyond the limit.
		if (dis < limit)
			return true;
		else
			return false;
	}
}


public class HoleOperater
{

}
