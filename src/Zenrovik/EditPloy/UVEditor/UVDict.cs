/*
 * Records, for a UV selection, every mesh vertex slot that shares each selected UV, together with
 * that UV's starting position, so that edits are computed from the start values instead of adding
 * up over repeated calls. One of the Init overloads must run first. It fills dict_ with
 * (VertexInfo, start UV) pairs, keeps the live selection in selectedElements_ and a snapshot in
 * initSelection_. Transform, Flip, Collapse and Align then write new UVs into the VertexInfo keys
 * and into the live selection's elements, and invalidate the island manager and the selection.
 * RefreshInitUVs makes the current positions the new start values after an edit.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy.UVEditor
{
	public class UVDict
	{
		public UVDict()
		{
		}

		/// <summary>
		/// Builds from the editor's shared selection set, which the UVElementSet overload then uses
		/// directly as the live selection.
		/// </summary>
		public void Init(bool separate = false)
		{
			Init(UVEditor.selectedElements, separate);
		}

		/// <summary>
		/// Builds from whole islands: a new element set is filled with each island, and every UV of
		/// every element is looked up. dict_ is not cleared here, so entries from an earlier Init
		/// remain. Unlike the other overload, the live selection becomes a clone of the built
		/// snapshot.
		/// </summary>
		public void Init(List<UVIsland> uvislands, bool separate = false)
		{
			initSelection_ = ScriptableObject.CreateInstance<UVElementSet>();
			for (int n = 0; n < uvislands.Count; ++n)
			{
				initSelection_.AddIsland(uvislands[n]);
			}

			for (int n = 0; n < initSelection_.GetElementCount(); ++n)
			{
				UVElement element = initSelection_.GetElement(n);
				for (int m = 0; m < element.uvs.Count; ++m)
				{
					// With separate, matching is limited to the element's own island, so vertices
					// in other islands with the same UV stay where they are.
					var token = separate ? FindAllUVs(element.uvisland, element.uvs[m].uv) : FindAllUVs(element.uvs[m].uv);
					// A UV that matches no vertex slot yields null and is skipped, so dict_ can
					// hold fewer entries than there are selected UVs.
					if (token != null)
						dict_.Add(new KeyValuePair<VertexInfo, Vector4>(token, new Vector4(element.uvs[m].uv.x, element.uvs[m].uv.y, 0f, 1f)));
				}
			}

			selectedElements_ = initSelection_.Clone();
		}

		/// <summary>
		/// Builds from an existing element set, which becomes the live selection; a clone is kept
		/// as the snapshot of start positions. Without separate, each selected UV is matched to
		/// every vertex slot sharing it in any island. With separate, islands and polygons get one
		/// entry per vertex of their own polygons, and edges and single UVs get only the first
		/// matching slot. Selected polygons are then regrouped into new islands.
		/// </summary>
		public void Init(UVElementSet selectedElements, bool separate = false)
		{
			// Clearing first makes repeated calls start fresh, unlike the island-list overload.
			dict_.Clear();
			selectedElements_ = selectedElements;
			initSelection_ = selectedElements_.Clone();
			if (separate)
			{
				List<SimplePolygon> polygons = new List<SimplePolygon>();
				// Edges already handled, stored as (first, second) UV pairs, so an edge seen in
				// the reverse direction from the neighbouring polygon is processed only once.
				List<KeyValuePair<Vector2, Vector2>> issuedEdge = new List<KeyValuePair<Vector2, Vector2>>();
				for (int n = 0; n < selectedElements_.GetElementCount(); ++n)
				{
					UVElement element = selectedElements_.GetElement(n);
					if (element.type == UVElementType.Island)
					{
						for (int m = 0; m < element.uvisland.GetPolygonCount(); ++m)
						{
							AddPolygonVerticesToDict(element.uvisland.GetPolygon(m));
						}
					}
					else if (element.type == UVElementType.Polygon)
					{
						AddPolygonVerticesToDict(element.polygon);
						polygons.Add(element.polygon);
					}
					else if (element.type == UVElementType.Edge)
					{
						// The polygon that owns this edge under the current material filter; it
						// steers FindOnlyFirstUV so both ends resolve to slots of that same
						// polygon.
						SimplePolygon origin = UVEditor.uvIslandManager.FindPolygon(element.uvs[0].uv, element.uvs[1].uv, UVEditorSettings.matID);
						// Example: edge A→B is stored as (A,B), and a later edge B→A finds (A,B)
						// as its reverse and is skipped. The check looks only for the reversed
						// pair, so the entry just added matches itself only when both ends are
						// equivalent.
						issuedEdge.Add(new KeyValuePair<Vector2, Vector2>(element.uvs[0].uv, element.uvs[1].uv));

						bool haveToProcess = true;
						for (int k = 0; k < issuedEdge.Count; ++k)
						{
							if (Comparer.IsEquivalent(element.uvs[1].uv, issuedEdge[k].Key) && Comparer.IsEquivalent(element.uvs[0].uv, issuedEdge[k].Value))
							{
								haveToProcess = false;
								break;
							}
						}

						if (haveToProcess)
						{
							for (int m = 0; m < element.uvs.Count; ++m)
							{
								var token = FindOnlyFirstUV(element.uvs[m].uv, element, origin);
								if (token != null)
								{
									dict_.Add(new KeyValuePair<VertexInfo, Vector4>(token, new Vector4(element.uvs[m].uv.x, element.uvs[m].uv.y, 0f, 1f)));
									// When no owning polygon was found, the polygon of the first
									// end's slot is adopted, so the second end is matched within
									// that same polygon.
									if (origin == null)
										origin = token.tokens[0].polygon;
								}
							}
						}
					}
					else if (element.type == UVElementType.UV)
					{
						// A single UV is bound only to the first matching slot in the first island
						// that has one, so that vertex moves apart from its neighbours.
						var token = FindOnlyFirstUV(element.uvs[0].uv, element);
						if (token != null)
						{
							dict_.Add(new KeyValuePair<VertexInfo, Vector4>(token, new Vector4(element.uvs[0].uv.x, element.uvs[0].uv.y, 0f, 1f)));
						}
					}
				}
				// Runs after all entries are recorded; only polygons selected directly as Polygon
				// elements are regrouped into new islands.
				SeparateFromUVIsland(polygons);
			}
			else
			{
				for (int n = 0; n < selectedElements_.GetElementCount(); ++n)
				{
					UVElement element = selectedElements_.GetElement(n);
					for (int m = 0; m < element.uvs.Count; ++m)
					{
						var token = FindAllUVs(element.uvs[m].uv);
						if (token != null)
							dict_.Add(new KeyValuePair<VertexInfo, Vector4>(token, new Vector4(element.uvs[m].uv.x, element.uvs[m].uv.y, 0f, 1f)));
					}
				}
			}
		}

		/// <summary>
		/// Makes each key's current UV its new start value and re-snapshots the live selection, so
		/// the next edit starts where the last one ended; the keys themselves are kept.
		/// </summary>
		public void RefreshInitUVs()
		{
			List<KeyValuePair<VertexInfo, Vector4>> newOne = new List<KeyValuePair<VertexInfo, Vector4>>();
			foreach (var kv in dict_)
			{
				// uv이동 -> origin uv 리프레쉬 -> uv이동: 이런 순차대로 계속하면 이미 위치가 변경된 uv가 계속 따라가는 오류가 발생하여 리프레쉬로 직전 이동값을 리셋해준다.
				newOne.Add(new KeyValuePair<VertexInfo, Vector4>(kv.Key, new Vector4(kv.Key.uv.x, kv.Key.uv.y, 0f, 1f)));
			}
			// A new list is built because KeyValuePair values cannot be changed in place during
			// foreach.
			dict_ = newOne;
			initSelection_ = selectedElements_.Clone();
		}

		/// <summary>
		/// Adds one entry per polygon vertex, each with a single slot, without searching other
		/// polygons that share the UV; this is what lets separate mode move polygons on their own.
		/// </summary>
		public void AddPolygonVerticesToDict(SimplePolygon polygon)
		{
			for (int n = 0; n < polygon.GetVertexCount(); ++n)
			{
				var token = new VertexInfo();
				var vertex = polygon.GetVertex(n);
				token.AddToken(new Token(polygon, n));
				// w is 1 so that multiplying by the TRS matrix in Transform applies its
				// translation.
				dict_.Add(new KeyValuePair<VertexInfo, Vector4>(token, new Vector4(vertex.uv.x, vertex.uv.y, 0f, 1f)));
			}
		}

		/// <summary>
		/// Applies one TRS matrix built from the offsets to every start value, so repeated calls
		/// during a drag replace rather than accumulate. With a non-zero move, the matrix is
		/// applied to the raw start UV, so any rotation and scale act about the UV origin.
		/// Otherwise the UV is taken relative to pivot with w=0, transformed and shifted back.
		/// Example: pivot (0.5,0.5), start (1,0.5), scale (2,2,1) and no move give origin (0.5,0),
		/// scaled (1,0), result (1.5,0.5).
		/// </summary>
		public void Transform(Vector2 pivot, Vector3 moveOffset, Quaternion rotOffset, Vector3 scaleOffset, bool snap = true)
		{
			// Snapping applies only to the translation.
			var matrix = Matrix4x4.TRS(snap ? UVSnapSettings.Snap(moveOffset) : moveOffset, rotOffset, scaleOffset);
			foreach (var kv in dict_)
			{
				if (moveOffset != Vector3.zero)
				{
					kv.Key.uv = matrix * kv.Value;
				}
				else
				{
					var origin = new Vector4(kv.Value.x - pivot.x, kv.Value.y - pivot.y, 0f, 0f);
					kv.Key.uv = matrix * origin;
					kv.Key.uv += pivot;
				}
			}

			// The live selection's UVs are rewritten from the snapshot only when both sets hold
			// the same element count, since elements are paired by index.
			if (initSelection_.GetElementCount() == selectedElements_.GetElementCount())
			{
				for (int n = 0; n < selectedElements_.GetElementCount(); ++n)
				{
					UVElement element = initSelection_.GetElement(n);
					UVElement selectedElement = selectedElements_.GetElement(n);
					for (int m = 0; m < selectedElement.uvs.Count; ++m)
					{
						if (moveOffset != Vector3.zero)
						{
							selectedElement.uvs[m].uv = matrix * new Vector4(element.uvs[m].uv.x, element.uvs[m].uv.y, 0f, 1f);
						}
						else
						{
							var origin = new Vector4(element.uvs[m].uv.x - pivot.x, element.uvs[m].uv.y - pivot.y, 0f, 0f);
							selectedElement.uvs[m].uv = matrix * origin;
							selectedElement.uvs[m].uv += pivot;
						}
					}
				}
			}

			UVEditor.uvIslandManager.Invalidate();
			selectedElements_.Invalidate();
		}

		/// <summary>
		/// Mirrors each start value across line; the live selection is paired by index with the
		/// snapshot, so both must hold the same elements in the same order.
		/// </summary>
		public void Flip(Line2D line)
		{
			foreach (var kv in dict_)
			{
				kv.Key.uv = line.MirrorPos(kv.Value);
			}

			for (int n = 0; n < selectedElements_.GetElementCount(); ++n)
			{
				UVElement element = initSelection_.GetElement(n);
				UVElement selectedElement = selectedElements_.GetElement(n);
				for (int m = 0; m < selectedElement.uvs.Count; ++m)
				{
					selectedElement.uvs[m].uv = line.MirrorPos(element.uvs[m].uv);
				}
			}

			UVEditor.uvIslandManager.Invalidate();
			selectedElements_.Invalidate();
		}

		/// <summary>
		/// Moves every recorded slot and selected UV to the first UV of the snapshot's last
		/// element; the snapshot must hold at least one element, or the index becomes -1.
		/// </summary>
		public void Collapse()
		{
			var centerPoint = initSelection_.GetElement(initSelection_.GetElementCount() - 1).uvs[0].uv;
			foreach (var kv in dict_)
			{
				kv.Key.uv = centerPoint;
			}
			for (int n = 0; n < selectedElements_.GetElementCount(); ++n)
			{
				UVElement selectedElement = selectedElements_.GetElement(n);
				for (int m = 0; m < selectedElement.uvs.Count; ++m)
				{
					selectedElement.uvs[m].uv = centerPoint;
				}
			}

			UVEditor.uvIslandManager.Invalidate();
			selectedElements_.Invalidate();
		}

		/// <summary>
		/// Only entries whose start value matches sourceUV within Comparer's tolerance are moved,
		/// so matching uses positions from before any Transform. The selection is neither changed
		/// nor invalidated here.
		/// </summary>
		public void Sew(Vector2 sourceUV, Vector2 targetUV)
		{
			foreach (var kv in dict_)
			{
				if (Comparer.IsEquivalent(sourceUV, kv.Value))
				{
					kv.Key.uv = targetUV;
				}
			}
		}

		/// <summary>
		/// Transform runs with snapping. Sew then overwrites the slots that started at sourceUV, so
		/// they end exactly at targetUV whatever the offset was.
		/// </summary>
		public void MoveSew(Vector2 sourceUV, Vector2 targetUV, Vector2 pivot, Vector3 moveOffset, Quaternion rotOffset, Vector3 scaleOffset)
		{
			// Move uv selection
			Transform(pivot, moveOffset, rotOffset, scaleOffset);

			// Sewing process
			Sew(sourceUV, targetUV);
		}

		/// <summary>
		/// Target values come from the snapshot, so alignment uses the selection's bounds from
		/// before the edit. Example: Top with a snapshot max y of 0.8 sets every slot and selected
		/// UV to y=0.8 and keeps x. Other types do nothing.
		/// </summary>
		public void Align(EAlignType type)
		{
			if (type == EAlignType.Top)
			{
				AssignValueToY(initSelection_.FindMax().y);
			}
			else if (type == EAlignType.Bottom)
			{
				AssignValueToY(initSelection_.FindMin().y);
			}
			else if (type == EAlignType.Left)
			{
				AssignValueToX(initSelection_.FindMin().x);
			}
			else if (type == EAlignType.Right)
			{
				AssignValueToX(initSelection_.FindMax().x);
			}
			else if (type == EAlignType.HoriCenter)
			{
				AssignValueToY(initSelection_.ComputeCenterPos().y);
			}
			else if (type == EAlignType.VertCenter)
			{
				AssignValueToX(initSelection_.ComputeCenterPos().x);
			}
		}

		/// <summary>
		/// Slots keep their start y, while selection elements keep their current y; only x is
		/// replaced.
		/// </summary>
		void AssignValueToX(float x)
		{
			foreach (var kv in dict_)
			{
				kv.Key.uv = new Vector2(x, kv.Value.y);
			}
			for (int n = 0; n < selectedElements_.GetElementCount(); ++n)
			{
				UVElement element = selectedElements_.GetElement(n);
				for (int m = 0; m < element.uvs.Count; ++m)
				{
					element.uvs[m].uv = new Vector2(x, element.uvs[m].uv.y);
				}
			}

			UVEditor.uvIslandManager.Invalidate();
			selectedElements_.Invalidate();
		}

		void AssignValueToY(float y)
		{
			foreach (var kv in dict_)
			{
				kv.Key.uv = new Vector2(kv.Value.x, y);
			}
			for (int n = 0; n < selectedElements_.GetElementCount(); ++n)
			{
				UVElement element = selectedElements_.GetElement(n);
				for (int m = 0; m < element.uvs.Count; ++m)
				{
					element.uvs[m].uv = new Vector2(element.uvs[m].uv.x, y);
				}
			}

			UVEditor.uvIslandManager.Invalidate();
			selectedElements_.Invalidate();
		}

		/// <summary>
		/// Gathers the matching slots from every island into one VertexInfo; returns null when
		/// nothing matches, so callers test for null rather than for an empty token.
		/// </summary>
		VertexInfo FindAllUVs(Vector2 uv)
		{
			var token = new VertexInfo();
			for (int n = 0; n < UVEditor.uvIslandManager.GetUVIslandCount(); ++n)
			{
				UVIsland uvIsland = UVEditor.uvIslandManager.GetUVIsland(n);
				var found = FindAllUVs(uvIsland, uv);
				if (found != null)
					token.tokens.AddRange(found.tokens);
			}

			return token.tokens.Count > 0 ? token : null;
		}

		/// <summary>
		/// Returns the slot from the first island, in manager order, that yields a match.
		/// </summary>
		VertexInfo FindOnlyFirstUV(Vector2 uv, UVElement element, SimplePolygon preferablePolygon = null)
		{
			var token = new VertexInfo();

			for (int n = 0; n < UVEditor.uvIslandManager.GetUVIslandCount(); ++n)
			{
				UVIsland uvIsland = UVEditor.uvIslandManager.GetUVIsland(n);
				var found = FindOnlyFirstUV(uvIsland, uv, preferablePolygon);
				if (found != null)
				{
					token.tokens.AddRange(found.tokens);
					return token;
				}
			}

			return null;
		}

		VertexInfo FindAllUVs(UVIsland island, Vector2 uv)
		{
			var token = new VertexInfo();
			for (int n = 0; n < island.GetPolygonCount(); ++n)
			{
				SimplePolygon poly = island.GetPolygon(n);
				for (int m = 0; m < poly.GetVertexCount(); ++m)
				{
					if (Comparer.IsEquivalent(poly.GetVertex(m).uv, uv))
					{
						token.AddToken(new Token(poly, m));
					}
				}
			}

			return token.tokens.Count > 0 ? token : null;
		}

		/// <summary>
		/// Scans polygons until one slot is found. When preferablePolygon is set, a match in
		/// another polygon ends that polygon's scan and the search moves on, so only a slot of the
		/// preferred polygon can be returned.
		/// </summary>
		VertexInfo FindOnlyFirstUV(UVIsland island, Vector2 uv, SimplePolygon preferablePolygon)
		{
			var token = new VertexInfo();

			for (int n = 0; token.tokens.Count < 1 && n < island.GetPolygonCount(); ++n)
			{
				SimplePolygon poly = island.GetPolygon(n);
				for (int m = 0; m < poly.GetVertexCount(); ++m)
				{
					if (Comparer.IsEquivalent(poly.GetVertex(m).uv, uv))
					{
						if (preferablePolygon != null && preferablePolygon != poly)
						{
							break;
						}

						token.AddToken(new Token(poly, m));
						break;
					}
				}
			}

			return token.tokens.Count > 0 ? token : null;
		}

		/// <summary>
		/// Groups the given polygons into islands by flood fill. It takes the first unassigned
		/// polygon, then keeps sweeping the list and adds any unassigned polygon that is
		/// UV-adjacent to the growing island, until a sweep adds none. Then it registers the
		/// island. Example: A adjacent to B, with C apart, gives islands {A,B} and {C}. The
		/// dictionary serves as the set of assigned polygons.
		/// </summary>
		public void SeparateFromUVIsland(List<SimplePolygon> polygons)
		{
			var separated = new Dictionary<SimplePolygon, SimplePolygon>();
			while (separated.Count < polygons.Count)
			{
				UVIsland newIsland = new UVIsland();
				for (int n = 0; n < polygons.Count; ++n)
				{
					if (!separated.ContainsKey(polygons[n]))
					{
						newIsland.AddPolygon(polygons[n]);
						separated.Add(polygons[n], polygons[n]);
						break;
					}
				}

				// A polygon listed twice is counted once by the dictionary, so the outer condition
				// never fails and the loop ends here instead.
				if (newIsland.GetPolygonCount() == 0)
				{
					break;
				}

				bool find = true;
				while (find)
				{
					find = false;
					for (int n = 0; n < polygons.Count; ++n)
					{
						SimplePolygon poly = polygons[n];
						if (!separated.ContainsKey(poly) && newIsland.IsUVAdjacent(poly))
						{
							newIsland.AddPolygon(poly);
							separated.Add(poly, poly);
							find = true;
						}
					}
				}

				UVEditor.uvIslandManager.AddUVIsland(newIsland);
			}
		}


		/// <summary>
		/// Snapshot of the selection taken at Init or refresh; the source of old positions for
		/// edits.
		/// </summary>
		UVElementSet initSelection_;
		/// <summary>
		/// Live selection whose element UVs are rewritten by each edit.
		/// </summary>
		UVElementSet selectedElements_;
		/// <summary>
		/// Each entry pairs the vertex slots sharing one UV with that UV's start position as (u, v,
		/// 0, 1).
		/// </summary>
		List<KeyValuePair<VertexInfo, Vector4>> dict_ = new List<KeyValuePair<VertexInfo, Vector4>>();
	}
}
