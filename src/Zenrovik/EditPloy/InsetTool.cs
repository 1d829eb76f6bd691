using System.Collections.Generic;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    // Inset tool. The typed distance is in thousandths of a unit, and the stage machine runs
    // Select or MultipleSelect, then Scale while dragging, then Done or AssignProperties until it
    // is confirmed or cancelled.
    [Tool(EToolGroup.Add, true, "", shortcutKeycode = KeyCode.I, desc = "This tool creates a slightly smaller or bigger polygon of the selected one.\n\n" +
        "<b>Multiple Inset</b> - If several polygons are already selected when Inset Tool is activated, Inset will be applied to them at once.\n\n" +
        "<b>Repeat the previous</b> - SHIFT + LMB on a desired polygon repeats the previous inset.\n\n" +

        "<b>Steps - Single Inset</b>\n" +
        "1. Select Inset Tool with no selection.\n" +
        "2. Click on a polygon you want to apply Inset to.\n" +
        "3. Drag the cursor to define thickness.\n" +
        "4. Release LMB.\n" +
        "5. Adjust Thickness properties if necessary.\n" +
        "6. Press SPACE or start another inset action to confirm.\n\n" +

        "<b>Steps - Multiple Inset</b>\n" +
        "1. Select Inset Tool with some polygons selected using Polygon Tool.\n" +
        "2. Start to drag the mouse from a polygon or adjust Thickness property directly.\n" +
        "3. If necessary, adjust Thickness property in Properties to give the precise value.\n" +
        "4. Press SPACE to complete or Press ESC to cancel.\n\n" +

        "<b>Interface</b>\n" +
        "• <b>LMB Drag</b> - Creates an inset of the selected polygon.\n" +
        "• <b>SHIFT + LMB</b> - Duplicates the previous inset.\n" +
        "• <b>SPACE</b> - Confirms the current inset.\n" +
        "• <b>ESC</b> - Cancels the current inset or exit Inset tool.",
    docwebsite = "https://tool-docs.example/addtools.html#inset-tool",
    priority = 1002)]
	public partial class InsetTool : BaseTool
	{
		// Parallel lists: scaledPolygons_[i] is always rebuilt from originalPolygons_[i], so both
		// must keep the same order and count.
		List<SimplePolygon> scaledPolygons_;
		List<SimplePolygon> originalPolygons_;
		/// <summary>
		/// Original holes of each original polygon
		/// </summary>
		Dictionary<SimplePolygon, List<SimplePolygon>> originalHoles_;

		// Select means nothing is picked yet, and MultipleSelect means polygons were already
		// selected when the tool started.
		EInsetStage stage_ = EInsetStage.Select;
		// The plane passes through the hit edge and the face normal, so a signed distance to it is
		// the inset thickness measured across that edge.
		PlaneEx planeToMeasureDist_;
		Edge hitEdge_;
		// Stays -1 until the clicked polygon is found in originalPolygons_, and dragging does not
		// scale while it is -1.
		int hitPolygonIdx_ = -1;

		Vector3 destPos_;
		Vector3 startPos_;
		// Stored so that a SHIFT+click repeat can reuse the last drag direction.
		Vector3 previousDir_ = Vector3.zero;
		float previousScale_ = 0;
		// This is true for a SHIFT+click repeat, and it stops the repeat from overwriting
		// previousScale_ and previousDir_.
		bool repeated_ = false;

		// Used only in Group mode. A false entry means that edge is shared with another selected
		// polygon, so it stays in place.
		Dictionary<SimplePolygon, bool[]> scaleEdgeFlags_;

		//-------------------------------------------------------------------
		// Overrides..
		//-------------------------------------------------------------------
		public InsetTool()
		{
		}

		public void OnEnable()
		{
			SetProperties(typeof(InsetToolProperties), typeof(InsetToolPropertiesNoValidate));
		}

		public override List<RulerEdge> GetRulerEdges()
		{
			if( stage_ == EInsetStage.Scale || stage_ == EInsetStage.Done || stage_ == EInsetStage.AssignProperties )
			{
				List<RulerEdge> rulerEdges = new List<RulerEdge>();
				rulerEdges.Add( new RulerEdge( startPos_, destPos_, ColorSet.orange ) );
				return rulerEdges;
			}

			return null;
		}

		// A non-null polygon list means the multiple-inset path. Otherwise any vertex or edge
		// selection is cleared so that only polygons are picked.
		public override void Start()
		{
			base.Start();

			stage_ = EInsetStage.Select;
			originalPolygons_ = EditPolyEx.SelectedElements.GetPolygonList();
			if( originalPolygons_ == null )
				EditPolyEx.SelectedElements.Clear();

			InsetToolProperties properties = Properties<InsetToolProperties>();
			stage_ = originalPolygons_ == null ? EInsetStage.Select : EInsetStage.MultipleSelect;
			properties.thickness = 0;	// Initialization is required because thickness properties uses previous value.

			EditPolyEx.SelectedElements.Compile();

			CursorCtr.Apply(Enums.CursorStyle.Offset);
		}

		public override void End()
		{
			Done();
			EditPolyEx.SelectedElements.Clear();

			base.End();

			CursorCtr.Apply(null);
			UInput.SetActiveAll(false);
		}

		// The cached polygons may no longer be in the mesh after an undo, so they are dropped
		// instead of being reused.
		public override void JobsAfterUndo()
		{
			base.JobsAfterUndo();
			scaledPolygons_ = originalPolygons_ = null;
			stage_ = EInsetStage.Select;
		}

		// In MultipleSelect there has been no click yet, so the scale is set up from the first
		// edge of the last selected polygon, taking its centre as the start point.
		public override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();

			// Initializes parameters for property handling because properties can be handled after inset is done.
			if( stage_ == EInsetStage.Done || stage_ == EInsetStage.MultipleSelect )
			{
				if( stage_ == EInsetStage.MultipleSelect )
				{
					// Prepares a scale calculation.
					// ===========================================================================================================
					EditorUndo.RecordScene(UndoFlag.CompactScene);

					var targetPolygon = originalPolygons_[ originalPolygons_.Count - 1 ];
					ClosestEdge closestEdge = new ClosestEdge();
					closestEdge.edge = targetPolygon.GetPureEdge(0);
					closestEdge.posOnEdge = closestEdge.edge.GetCenter();
					closestEdge.polygon = targetPolygon;

					PrepareScale( closestEdge );
				}

				stage_ = EInsetStage.AssignProperties;
			}

			// Apply thickness properties.
			// ===========================================================================================================
			if( stage_ == EInsetStage.AssignProperties )
			{
				InsetToolProperties properties = Properties<InsetToolProperties>();
				// The stored thickness has the opposite sign to the scale value, so it is negated
				// here.
				Scale( false, -properties.thickness );
			}
		}

		// With nothing in progress, ESC leaves the tool. Otherwise it drops the preview without
		// registering it.
		protected override void Cancel()
		{
			// Cancel inset tool.
			// ===========================================================================================================
			if( stage_ == EInsetStage.Select || stage_ == EInsetStage.MultipleSelect )
			{
				EditPolyEx.SwitchToolToDefault();
				return;
			}
			else if( stage_ == EInsetStage.Done || stage_ == EInsetStage.AssignProperties )
				Init();
		}

		// Commits the previews into the mesh. It runs again at the start of every click, so
		// starting a new inset confirms the previous one.
		protected override void Done()
		{
			if( stage_ == EInsetStage.Done || stage_ == EInsetStage.AssignProperties )
			{
				// Completes a current inset.
				// ===========================================================================================================
				for( int i=0; scaledPolygons_ != null && i<scaledPolygons_.Count; ++i )
				{
					// Keeps the unwrapped UVs unless thickness is zero.
					// Thickness should be zero or some other polygons can be scaled to no exact 0 since they depends on UVs...
					if(originalPolygons_[i].IsUnwrapped())
                    {
						for( int j = 0; j < scaledPolygons_[ i ].GetVertexCount(); ++j )
						{
							var vertex = scaledPolygons_[ i ].GetVertex(j);
							// Unwrapped UVs are sampled from the original face at each new
							// position, so the inset keeps the texture layout.
							vertex.uv = originalPolygons_[ i ].FindInterpolatedUV(vertex.pos);
						}
						scaledPolygons_[ i ].EnableUnwrapped(true);
					}
					RegisterScaledPolygon( originalPolygons_[ i ], scaledPolygons_[ i ] );
				}

				Init();
			}
		}

		/// <summary>
		/// Initializes everything.
		/// </summary>
		void Init()
		{
			// Rebuilds the mesh caches after the split polygons are added or the preview is
			// dropped.
			EditPolyEx.Context.CompileAll();
			scaledPolygons_ = originalPolygons_ = null;
			originalHoles_ = null;
			hitPolygonIdx_ = -1;

			// A repeat keeps the direction of the first inset, so chained SHIFT+clicks do not
			// drift.
			if( !repeated_ && planeToMeasureDist_ != null )
				previousDir_ = planeToMeasureDist_.Normal;

			stage_ = EInsetStage.Select;
		}

		//-------------------------------------------------------------------
		// Event Handlers
		// - Functions below are handling events sent by BaseTool class.
		//-------------------------------------------------------------------
		public override void OnLMBDown()
		{
			// Any pending inset is committed first, so a new click starts from the updated mesh.
			Done();

			// Performs a scale.
			// ===========================================================================================================
			if( stage_ == EInsetStage.Select || stage_ == EInsetStage.MultipleSelect )
			{
				EditorUndo.RecordScene(UndoFlag.CompactScene);

				// SHIFT is read before PrepareScale because PrepareScale uses repeated_ to decide
				// whether to keep previousDir_.
				repeated_ = EditorUtil.IsShiftDown();
				SelectPolygon();
				PrepareScale(null);
				if( repeated_ )
				{
					// A repeat with no earlier non-zero scale does nothing and leaves the stage
					// unchanged.
					if( !previousScale_.IsEquivalent(0) )
					{
						// Repeats the last scale. - Rect.
						// ===========================================================================================================
						for( int i=0; scaledPolygons_ != null && i<scaledPolygons_.Count; ++i )
							Scale( previousScale_, i );

						stage_ = EInsetStage.Done;

						// UUM-23144 - Show dragging's effect.
						destPos_ = startPos_ + planeToMeasureDist_.Normal * previousScale_;
					}
				}
				else
				{
					Scale( false );
					stage_ = EInsetStage.Scale;
				}
			}
			else if( stage_ == EInsetStage.Scale )
			{
				// Finishes a scale.
				// ===========================================================================================================
				stage_ = EInsetStage.Done;
			}
		}

		// The incoming string is in thousandths of a unit. A drag that is still in progress is
		// finished first, so the typed value applies to a settled inset.
		public override void SetPropertie( string str_ )
		{
			if( stage_ == EInsetStage.Scale )
				OnLMBDown();

            properties_ = new InsetToolProperties();
            InsetToolProperties properties = properties_ as InsetToolProperties;
			if( properties.SetProperties( str_ ) )
				OnPropertiesChanged();
        }

        // The drag ends on the second click, handled in OnLMBDown, not on release.
        public override void OnLMBUp()
		{
		}

		public override void OnMouseDrag()
		{
		}

		public override void OnMouseMove()
		{
			if( stage_ == EInsetStage.Select )
				base.OnMouseMove();

			if( stage_ == EInsetStage.Select || stage_ == EInsetStage.Done || stage_ == EInsetStage.AssignProperties )
			{
				// Finds the polygons to scale.
				// ===========================================================================================================
				SelectPolygon();
			}
			else if( stage_ == EInsetStage.Scale )
			{
				// Scales the polygon.
				// ===========================================================================================================
				if( hitPolygonIdx_ != -1 )
					Scale( true );
			}
		}

		// Mirrored polygons cannot be picked. A click inside the current selection keeps it, so a
		// multi-polygon inset is not reduced to one face.
		void SelectPolygon()
		{
			float p = 0;
			SimplePolygon polygon = EditPolyEx.Context.EditableMesh.FindPolygon( EditPolyEx.LocalRay, out p, EditPolyEx.Context.LocalToWorldMatrix );
			if (polygon != null && MirrorHelper.IsMirrored(polygon))
				return;

			if( polygon == null || EditPolyEx.SelectedElements.PolygonCount == 0 || !EditPolyEx.SelectedElements.ContainsPolygon( polygon ) )
				EditPolyEx.SelectedElements.SetPolygon( polygon );
		}

		//-------------------------------------------------------------------
		// Internal classes
		// - Where a main functions is defined.
		//-------------------------------------------------------------------
		void PrepareScale( ClosestEdge closestEdge )
		{
			if( closestEdge == null )
			{
				closestEdge = EditPolyEx.Context.EditableMesh.FindClosestEdge( EditPolyEx.LocalRay, EditPolyEx.Context.LocalToWorldMatrix, true );
				if( closestEdge == null )
					return;
			}

			var hitPolygon = closestEdge.polygon;

			// Gets the polyogns to be scaled.
			if( originalPolygons_ == null )
				originalPolygons_ = EditPolyEx.SelectedElements.GetPolygonList();
			// The clicked polygon joins the inset set even when it was not selected beforehand.
			if( originalPolygons_ != null && !originalPolygons_.Contains( hitPolygon ) )
			{
				// Make sure hitPolygon is in SelectedElements.
				if( !EditPolyEx.SelectedElements.ContainsPolygon( hitPolygon ) )
				{
					EditPolyEx.SelectedElements.AddPolygon( hitPolygon );
					EditPolyEx.SelectedElements.Compile();
				}
				originalPolygons_.Add( hitPolygon );
			}

			if( originalPolygons_ == null )
				return;

			if(hitPolygon != null)
			{
				// Backups the original holes so that they can be attached to inset polygons.
				// ===========================================================================================================
				originalHoles_ = new Dictionary<SimplePolygon, List<SimplePolygon>>();
				for( int i=0; i<originalPolygons_.Count; ++i )
				{
					List<SimplePolygon> holes = new List<SimplePolygon>();
					var segments = originalPolygons_[ i ].Segments;

					for( int j=0; j<segments.GetHoleCount(); ++j )
						holes.Add( segments.GetHolePolygon( j ) );

					if(holes.Count > 0)
						originalHoles_.Add( originalPolygons_[ i ], holes );

					// Holes and link edges are removed from the originals before cloning, so the
					// scaled shapes are plain outlines. The holes are put back on commit.
					originalPolygons_[ i ].RemoveLinkEdges();
					originalPolygons_[ i ].RemoveHoles();
				}

				hitPolygonIdx_ = -1;
				for( int i=0; i<originalPolygons_.Count; ++i )
				{
					if( hitPolygon == originalPolygons_[ i ] )
					{
						hitPolygonIdx_ = i;
						break;
					}
				}

				hitEdge_ = closestEdge.edge;
				planeToMeasureDist_ = new PlaneEx(hitEdge_.p0, hitEdge_.p1, hitEdge_.p0 + hitPolygon.Plane.Normal);
				startPos_ = destPos_ = closestEdge.posOnEdge;

				if(previousDir_.IsEquivalent(Vector3.zero) || !repeated_)
					previousDir_ = planeToMeasureDist_.Normal;

				// Prepares the scaled polygons.
				// ===========================================================================================================
				scaledPolygons_ = new List<SimplePolygon>();
				for( int i=0; i<originalPolygons_.Count; ++i )
				{
					// Faces that are not unwrapped get fresh UVs. Unwrapped ones are resampled on
					// commit.
					SimplePolygon clone = originalPolygons_[ i ].Clone();
					if( !clone.IsUnwrapped() )
						clone.ResetUVs();
					scaledPolygons_.Add( clone );
				}
			}

			// Multiple inset input flags
			// ===========================================================================================================
			scaleEdgeFlags_ = null;
			InsetToolPropertiesNoValidate properties = PropertiesNoValidate<InsetToolPropertiesNoValidate>();
			if( originalPolygons_ != null && properties.type == InsetType.Group )
			{
				scaleEdgeFlags_ = new Dictionary<SimplePolygon, bool[]>();
				for( int i=0; i<originalPolygons_.Count; ++i )
				{
					// All edges start as movable. Only in Group mode are the edges shared between
					// selected polygons cleared below.
					bool[] flags = new bool[ originalPolygons_[ i ].GetEdgeCount() ];
					for( int j=0; j<flags.Length; ++j )
						flags[ j ] = true;

					scaleEdgeFlags_.Add( originalPolygons_[ i ], flags );
				}

				// UUM-23817 - Keeps external edges only. Remove edges that are shared by the other polygons..
				for( int i =0; i<originalPolygons_.Count; ++i )
				{
					for( int j=i+1; j<originalPolygons_.Count; ++j )
					{
						KeyValuePair<int, int> make;
						// Only one shared edge pair is cleared for each pair of polygons.
						if( FindPairEdges( originalPolygons_[ i ], originalPolygons_[ j ], out make ) )
						{
							scaleEdgeFlags_[ originalPolygons_[ i ] ][ make.Key ] = false;
							scaleEdgeFlags_[ originalPolygons_[ j ] ][ make.Value ] = false;
						}
					}
				}
			}
		}

		// With update_thickness set, the thickness comes from the cursor distance on the hit
		// polygon's plane. Otherwise the given thickness is used as a scale value.
		void Scale( bool update_thickness, float thickness = 0 )
		{
			if( planeToMeasureDist_ == null )
				return;

			InsetToolProperties properties = Properties<InsetToolProperties>();
			if( update_thickness )
			{
				Ray ray = EditPolyEx.LocalRay;
				float t = 0;
				
				// UUM-12934 - Click and drag doesn't work if the cursor is over non-planar polygons.
				originalPolygons_[ hitPolygonIdx_ ].Plane.RayHit(ray.origin, ray.direction, out t);
				Vector3 pos = ray.origin + ray.direction * t;
				// The result is the scale actually achieved after any fallback, so the property
				// shows the value that was reachable, not the raw cursor distance.
				properties.thickness = -Scale( Snapper.Snap(planeToMeasureDist_.GetDistanceToPoint(pos)), hitPolygonIdx_ );

				thickness = -properties.thickness;
			}

			float showThicknessForEditPanel = thickness;
			// Shown in thousandths. For example, a thickness of -0.025 shows as "25".
			var distanceStr = ((int)System.Math.Round(1000f * -thickness)).ToString();
			UInput.SetText(new InputPair[] { new InputPair("距离", distanceStr) });

			// Preforms a scale and Gets the previous thickness value.
			for( int i=0; originalPolygons_ != null && i<originalPolygons_.Count; ++i )
			{
				// If it's started from properties, scaled polygon thickness is automatically updated.
				// In this case, properties should't be updated.
				if( update_thickness && i == hitPolygonIdx_ )
					continue;

				// A polygon that cannot reach the requested scale lowers it, and later polygons
				// then use that reduced value.
				thickness = Scale( thickness, i );
				if( i == hitPolygonIdx_ )
					showThicknessForEditPanel = thickness;
			}

			// UUM-23144 - Show dragging's effect.
			destPos_ = startPos_ + planeToMeasureDist_.Normal * showThicknessForEditPanel;

			// UUM-23342 - Enables to fix the values from previous inset..
			if(!repeated_)
				previousScale_ = -properties.thickness;
		}

		/// <summary>
		/// Copies UV and registers a new splitted polygon.
		/// </summary>
		/// <param name="originalPolygon"></param>
		/// <param name="scaledPolygon"></param>
		void RegisterScaledPolygon( SimplePolygon originalPolygon, SimplePolygon scaledPolygon )
		{
			InsetToolPropertiesNoValidate properties = PropertiesNoValidate<InsetToolPropertiesNoValidate>();

			// Makes sure scaled polygon is valid before registering it.
			if(scaledPolygon.IsValid(false))
			{
				// Scaled polygon should be splitted..
				SimplePolygon clone = scaledPolygon.Clone();

				// Data cleaning should be performed after the scaled polygon is validated.
				// Can be a loop is scaled so that polygon becomes open..
				if (clone.IsOpen())
				{
					for( int i=0; i<clone.Segments.GetLoopCount(); ++i )
					{
						var polygon = new SimplePolygon( clone.Segments.GetLoop(i).vertices, clone.Plane, true, EPolygonFlag.None );
						EditPolyEx.Context.EditableMesh.AddSplitPolygon( polygon );
					}
				}
				else
				{
					clone.Optimize();		// Remove coplanar edges, Make sure holes are in valid position using data in segments.

					// Adds the previous holes back.
					List<SimplePolygon> holes = (originalHoles_ != null && originalHoles_.ContainsKey( originalPolygon )) ? 
						originalHoles_[ originalPolygon ] : null;
					for( int i=0; holes != null && i<holes.Count; ++i )
					{
						// A hole is restored only if it still lies within the inset outline.
						if( clone.AllEdgesIncluded( holes[ i ] ) )
							clone.Attach( holes[ i ].Invert() );
					}

					// If all polygon edges(make sure to include interior edges) are included in the scaled polygon, scaled polygon is just copied.
					// Otherwise, intersection is calculated.
					if( scaledPolygon.AllEdgesIncluded( originalPolygon ) )
					{
						clone.ResetUVs();

						EditPolyEx.Context.EditableMesh.AddSplitPolygon( clone );

						// If the old polygon with a different smoothing group exists there.. it should be replaced by the original polygon.
						SimplePolygon old = EditPolyEx.Context.EditableMesh.FindEquivalentPolygon( originalPolygon );
						if( old != null )
						{
							EditPolyEx.Context.EditableMesh.RemovePolygon( old );
							EditPolyEx.Context.EditableMesh.AddPolygon( originalPolygon );
							EditPolyEx.Context.UvIslandManager.AddPolygon( originalPolygon );
						}
					}
					else
					{
						List<SimplePolygon> intersectionList = new List<SimplePolygon>();
						for( int i=0; i<EditPolyEx.Context.EditableMesh.GetPolygonCount(); ++i )
						{
							SimplePolygon intersection, polygon = EditPolyEx.Context.EditableMesh.GetPolygon(i);
							if( polygon.Plane.IsEquivalent(clone.Plane) )
							{
								intersection = clone.Clone();
								intersection.Intersect( polygon );
								if( !intersection.IsEmpty() && !intersection.IsOpen() )
									intersectionList.Add( intersection );
							}
						}

						// This workaround is for to solve intersection issue after a polygon moving with pulling.
						// If some polygon edges are locked, there can be sevearl loops and they should be registered respectively..
						for( int i=0; i<intersectionList.Count; ++i )
							EditPolyEx.Context.EditableMesh.AddSplitPolygon( intersectionList[ i ] );
					}
				}

				// Adds bridge edges between the scaled polygon and the original polygon.
				if(properties.bridgeEdges)
				{
					// Edge i of the scaled polygon matches edge i of the original, because the
					// scaled one is a clone. Each pair forms one quad, which gives the link faces.
					for( int i=0; i<scaledPolygon.GetEdgeCount(); ++i )
					{
						Edge scaledEdge = scaledPolygon.GetPureEdge( i );
						Edge originEdge = originalPolygon.GetPureEdge( i );
						List<Vertex> polygonVertices = new List<Vertex> {
							new Vertex(scaledEdge.p1, scaledEdge.Uv1),
							new Vertex(scaledEdge.p0, scaledEdge.Uv0),
							new Vertex(originEdge.p0, originEdge.Uv0),
							new Vertex(originEdge.p1, originEdge.Uv1) };

						EditPolyEx.Context.EditableMesh.AddSplitPolygon( new SimplePolygon( polygonVertices, originalPolygon.Plane, false, originalPolygon.Flags ) );
					}
				}
			}
		}

		// Returns the scale that was actually applied. That is 0 if even a small inset fails, and
		// then the original outline is restored.
		float Scale( float scale, int idx )
		{
			scaledPolygons_[ idx ] = originalPolygons_[ idx ].Clone();
			scaledPolygons_[ idx ].ResetUVs();

			var edgeFlags = scaleEdgeFlags_ == null ? null : scaleEdgeFlags_[ originalPolygons_[ idx ] ];
			if( scaledPolygons_[ idx ].Scale(scale, edgeFlags) == null || !scaledPolygons_[ idx ].IsValid(true) )
			{
				// If scale failed, tries again with modified scale values.
				SimplePolygon p = FindOptimalScale( originalPolygons_[ idx ], 0, scale, 0, edgeFlags, out scale );

				if(p != null)
					scaledPolygons_[idx] = p;
				else
					scaledPolygons_[ idx ] = originalPolygons_[ idx ].Clone();
			}

			return scale;
		}

		/// <summary>
		/// Finds the optimal scale between 'start_scale' and 'end_scale' with a special binary search.
		/// </summary>
		/// <param name="polygon"></param>
		/// <param name="start_scale"></param>
		/// <param name="end_scale"></param>
		/// <param name="count"></param>
		/// <param name="scale_flags"></param>
		/// <param name="optimized_scale"></param>
		/// <returns></returns>
		SimplePolygon FindOptimalScale( SimplePolygon polygon, float start_scale, float end_scale, int count, bool[] scale_flags, out float optimized_scale )
		{
			// It moves toward end_scale while the result stays valid and back toward start_scale
			// when it fails. There are at most 32 halvings, or it stops within 0.001 of end_scale.
			float middle = (start_scale + end_scale) * 0.5f;

			SimplePolygon clone = polygon.Clone();
			clone.AllowOptimization = false;		// Otherwise, while checking validity, optimization can change it to a valid one.
			SimplePolygon result = clone.Scale( middle, scale_flags );
			clone.AllowOptimization = true;

			if(result != null && result.IsValid(true))
			{
				Debug.Log("1");

				// UUM-31601 - Improved the accuracy by making binary search more specialized.
				// If the diffenece between end_scale and middle is less than 0.001, it returns middle right away.
				// Otherwise, it scales between middle and end_scale again.
				if (count >= 32 || Mathf.Abs(end_scale - middle) < 0.001f )
				{
					optimized_scale = middle;
					return result;
				}
				else
					return FindOptimalScale( polygon, middle, end_scale, count+1, scale_flags, out optimized_scale );
			}
			else
			{
				Debug.Log("2");

				// If the max iteration count is reached, it returns null.
				// UUM-25912 - Returns 'start_scale' instead of middle..
				if(count >= 32)
				{
					// This returns null while still reporting the last valid lower bound, and the
					// caller then keeps the original outline.
					optimized_scale = start_scale;
					return null;
				}
				else
					return FindOptimalScale( polygon, start_scale, middle, count+1, scale_flags, out optimized_scale );
			}
		}

		public override void Display()
		{
			GLUtil.Begin(Enums.GLType.LINES, false);
			{
				GL.MultMatrix( EditablePoly.ActiveObj.transform.localToWorldMatrix );

				// Draws edges for scaling.
				// ===========================================================================================================
				for( int i=0; scaledPolygons_ != null && i<scaledPolygons_.Count; ++i )
				{
					DrawingUtil.SetColor(Color.red);
					for( int j=0; j<scaledPolygons_[ i ].GetEdgeCount(); ++j )
					{
						var edge = scaledPolygons_[ i ].GetPureEdge(j);
						DrawingUtil.DrawLine(edge.p0, edge.p1);
					}

					DrawingUtil.SetColor(Color.gray);

					// UUM-23144 - Enables to show dragging's effect for plane-to-measure-distance edge.
					DrawingUtil.DrawLine( startPos_, destPos_ );
				}
			}
			GLUtil.End();
		}
	}
}
