/*
 * Push/pull extrusion of one mesh polygon, driven by a stage machine kept in stage_. While
 * hovering, the tool highlights a closed, non-mirrored polygon. A click picks it, and heightHelper
 * turns the mouse ray into a height along the polygon's normal. BeginPushPull moves the polygon
 * and its perpendicular neighbours (plus opposite faces when borderCheck is on) onto canvas 1
 * inside a PushPullContext, and PushPull rebuilds the cap, side and neighbour faces there whenever
 * the height changes. A second click freezes the result and typed heights rebuild it; the next
 * click or End commits through Done, which moves shelf 1 to shelf 0, while Cancel puts the saved
 * neighbours back.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenrovik.EditPloy
{
    [Tool(EToolGroup.Add, true, "",
        shortcutModifiers = EventModifiers.Alt,
        shortcutKeycode = KeyCode.E,
        desc = "Extrudes a polygon in a normal direction of it. You can push/pull any type of polygon, including circular, rectangular, and abstract polygons.\n\n<b>Steps</b>\n1. Go to PushPull Tool with no selection.\n2. Move the mouse cursor to a polygon you want to extrude.\n3. Start to drag from the polygon in a normal direction of it.\n4. Release LMB when you finish the extrusion.\n5. If you need the precise height, fill Height field out in Properties.\n6. Press SPACE to confirm or press ESC to cancel.\n\n<b>Interface</b>\n• <b>LMB Drag</b> - Pushes or pulls a polygon in a normal direction of the polygon.\n• <b>CTRL + LMB Drag</b> - Pushes or pulls a polygon at a time so that its height will be aligned to the other parallel polygon where the mouse points.\n• <b>SHIFT + LMB</b> - Repeats the previous extrusion to double the size of the extrusion or create a separate but identical extrusion.\n• <b>SPACE</b> - Confirms Push / Pull.\n• <b>ESC</b> - Cancels Push / Pull or exit Push / Pull.\n\n<b>Tip</b>\nIf you want a uniform size of height in PushPull Tool, enable Snap in Settings > Snap.",
        docwebsite = "https://docs.example/pushpulltools.html#pushpull-tool"
    )]
    public class PushPullTool : BaseTool
    {
        /// <summary>
        /// Context of the current or most recent extrusion. Done never clears it, so Cancel,
        /// JobsAfterUndo and the SetHeight call in Start still see it after a commit.
        /// </summary>
        private PushPullContext pushpullContext_ = null;
        /// <summary>
        /// Height of the last committed extrusion, read from the properties in Done. OnLMBDown
        /// replays it when repeat-previous behaviour is enabled.
        /// </summary>
        private float prevHeight_ = 0;

        /// <summary>
        /// Polygon picked by the last click in Select stage. BeginPushPull extrudes it, and its
        /// plane is used for height alignment.
        /// </summary>
        private SimplePolygon polygon_ = null;

        /// <summary>
        /// Usual path: Select, then ReadyForPushPull after a pick, PushPull once the drag height is
        /// nonzero, Done after the second click, and AssignProperties after a properties edit.
        /// Done() brings it back to Select.
        /// </summary>
        private EPushPullStage stage_ = EPushPullStage.Select;

        /// <summary>
        /// Turns the mouse ray into a signed height along the picked polygon's normal, measured
        /// from the click's hit point. Its pivot and plane also place the ruler edge.
        /// </summary>
        private HeightHelper heightHelper = new HeightHelper();

        public PushPullTool() : base()
        {
            prevHeight_ = 0;
        }

        public void OnEnable()
        {
            // Registers both property types. The NoValidate one carries the borderCheck and
            // continuous flags that are passed into BeginPushPull.
            SetProperties(typeof(PushPullToolProperties), typeof(PushPullToolPropertiesNoValidate));
        }

        /// <summary>
        /// Applies a height typed as text. If a drag is live, OnLMBDown is called first and moves
        /// the stage to Done. That matters because OnPropertiesChanged only rebuilds in Done or
        /// AssignProperties, so the typed height then replaces the dragged one.
        /// </summary>
        public override void SetPropertie(string str_)
        {
            if (stage_ == EPushPullStage.PushPull)
            {
                OnLMBDown();
            }

            properties_ = new PushPullToolProperties();
            // A failed parse leaves height at 0 and skips the rebuild entirely.
            if (((PushPullToolProperties)properties_).SetProperties(str_))
            {
                OnPropertiesChanged();
            }
        }

        public override void Start()
        {
            // No branch in this class acts on ToolStarted, so anything reached during base.Start
            // finds an inert stage.
            stage_ = EPushPullStage.ToolStarted;

            base.Start();

            stage_ = EPushPullStage.Select;

            polygon_ = null;

            EditPolyEx.SelectedElements.Clear();

            // Resets the height of a context left over from earlier use; SetHeight returns at once
            // when there is none.
            SetHeight(pushpullContext_, 0);

            CursorCtr.Apply(Enums.CursorStyle.Extrude, 0, 0);
        }

        public override void End()
        {
            // Commits a finished or still-dragged extrusion that is pending, so switching tools
            // does not lose it.
            if (stage_ == EPushPullStage.PushPull)
            {
                stage_ = EPushPullStage.Done;
            }
            // Done only commits in Done or AssignProperties stage; in every other stage this call
            // changes nothing.
            Done();

            stage_ = EPushPullStage.Select;

            EditPolyEx.SelectedElements.Clear();

            base.End();

            CursorCtr.Apply(null, 0, 0);
        }

        private bool IsMultiplePolygonPushPull()
        {
            return EditPolyEx.SelectedElements.GetPolygonList() != null;
        }

        public override void JobsAfterUndo()
        {
            base.JobsAfterUndo();

            if (pushpullContext_ != null)
            {
                pushpullContext_.Invalidate();
            }
        }

        protected override void Done()
        {
            // Commits only a frozen or property-edited extrusion. In Select, ReadyForPushPull or
            // PushPull the call does nothing, which is why OnLMBDown can call it unconditionally.
            if (stage_ == EPushPullStage.AssignProperties ||
                stage_ == EPushPullStage.Done)
            {
                if (stage_ == EPushPullStage.AssignProperties)
                {
                    // Only an extrusion edited through properties records the scene here. The
                    // click in Select stage already recorded it before the mesh was changed.
                    EditorUndo.RecordScene(UndoFlag.Scene);
                }

                if (pushpullContext_ != null)
                {
                    // The UV and neighbour fix-up must happen while the result is still on canvas
                    // 1, before the shelves are moved.
                    UpdateUVIsland(pushpullContext_);
                }

                EditPolyEx.Context.EditableMesh.MovePolygonsBetweenShelves(1, 0);

                prevHeight_ = this.Properties<PushPullToolProperties>().height;

                EditPolyEx.Context.CompileAll();

                stage_ = EPushPullStage.Select;

                UInput.SetActiveAll(false);
            }
        }

        protected override void Cancel()
        {
            // With nothing extruded yet, ESC leaves for the default tool. Otherwise only the live
            // extrusion is undone and the tool stays active.
            if (stage_ == EPushPullStage.Select ||
                pushpullContext_ == null)
            {
                EditPolyEx.SwitchToolToDefault();
            }
            else if (stage_ == EPushPullStage.Done ||
                     stage_ == EPushPullStage.AssignProperties ||
                     stage_ == EPushPullStage.PushPull)
            {
                // Drops everything built on canvas 1, then re-adds the stored neighbour and source
                // polygon objects that BeginPushPull took out of the mesh.
                EditPolyEx.Context.EditableMesh.Clear(1);

                if (pushpullContext_.candidatePolygonsAndIDs != null)
                {
                    for (int i = 0; i < pushpullContext_.candidatePolygonsAndIDs.Count; i++)
                    {
                        EditPolyEx.Context.EditableMesh.AddPolygon(pushpullContext_.candidatePolygonsAndIDs[i].Polygon);
                    }
                }

                if (pushpullContext_.selectedPolygonAndID != null)
                {
                    EditPolyEx.SelectedElements.SetPolygon(pushpullContext_.selectedPolygonAndID.Polygon);
                    EditPolyEx.Context.EditableMesh.AddPolygon(pushpullContext_.selectedPolygonAndID.Polygon);
                }
                else
                {
                    EditPolyEx.SelectedElements.Clear();
                }

                stage_ = EPushPullStage.Select;

                EditPolyEx.Context.CompileAll();
            }

            // Reset on every cancel, including when the tool switches away.
            heightHelper.Init();
        }

        public override void OnLMBDown()
        {
            // Committing first sets the stage to Select, so the same click can go straight on to
            // pick the next polygon.
            Done();

            if (stage_ == EPushPullStage.Select)
            {
                Vector3 hitPos;
                polygon_ = FindIntersectedPolygon(out hitPos);
                // On a miss the selection becomes null and the stage stays Select.
                EditPolyEx.SelectedElements.SetPolygon(polygon_);

                heightHelper.Init();

                if (polygon_ != null)
                {
                    // The scene is recorded before BeginPushPull alters the mesh.
                    EditorUndo.RecordScene(UndoFlag.CompactScene);

                    heightHelper.Init(polygon_.Plane.Normal, hitPos);

                    // Repeat mode extrudes immediately by prevHeight_ and skips the drag. For
                    // example, if the last commit was 0.5, one click extrudes the new pick by 0.5.
                    // If prevHeight_ is 0, PushPull returns without building anything, yet the
                    // stage still becomes Done.
                    if (EditorUtil.EnabledRepeatPreviousBehaviour())
                    {
                        pushpullContext_ = BeginPushPull(polygon_, this.Properties<PushPullToolProperties>(), this.PropertiesNoValidate<PushPullToolPropertiesNoValidate>());
                        SetHeight(pushpullContext_, prevHeight_);
                        PushPull(pushpullContext_, prevHeight_, EditPolyEx.Context.EditableMesh);
                        stage_ = EPushPullStage.Done;
                    }
                    else
                    {
                        stage_ = EPushPullStage.ReadyForPushPull;
                    }
                }
            }
            else if (stage_ == EPushPullStage.PushPull)
            {
                if (stage_ == EPushPullStage.ReadyForPushPull)
                {
                    pushpullContext_ = BeginPushPull(polygon_, this.Properties<PushPullToolProperties>(), this.PropertiesNoValidate<PushPullToolPropertiesNoValidate>());
                    SetHeight(pushpullContext_, 0);
                }

                // A click during a drag freezes the current height. Stage Done stops OnMouseMove
                // from rebuilding, and the next click commits.
                stage_ = EPushPullStage.Done;

                UInput.Switch(0);
            }
        }

        public override void OnLMBUp()
        {

        }

        public override void OnMouseMove()
        {
            if (stage_ == EPushPullStage.Select)
            {
                base.OnMouseMove();

                float distOnRay = 0;
                // Open and mirrored hits are discarded below, so they are never highlighted.
                SimplePolygon polygon = EditorUtil.FindPolygonInEdMesh(-1, EditPolyEx.Context.EditableMesh, EditPolyEx.LocalRay, out distOnRay);

                if (polygon != null)
                {
                    if (polygon.IsOpen() || MirrorHelper.IsMirrored(polygon))
                    {
                        polygon = null;
                    }
                }

                EditPolyEx.SelectedElements.SetPolygon(polygon);
            }
            else if (stage_ == EPushPullStage.ReadyForPushPull ||
                stage_ == EPushPullStage.PushPull)
            {
                PushPullToolProperties properties = this.Properties<PushPullToolProperties>();

                if (stage_ == EPushPullStage.ReadyForPushPull ||
                    stage_ == EPushPullStage.PushPull)
                {
                    float height = heightHelper.CalculateHeight(EditPolyEx.LocalRay);
                    // The extrusion only begins once the drag moves at least 0.0001 off the plane.
                    // A click with no movement therefore leaves the mesh untouched.
                    if (stage_ == EPushPullStage.ReadyForPushPull &&
                        Mathf.Abs(height) >= 0.0001f)
                    {
                        pushpullContext_ = BeginPushPull(polygon_, this.Properties<PushPullToolProperties>(), this.PropertiesNoValidate<PushPullToolPropertiesNoValidate>());
                        stage_ = EPushPullStage.PushPull;
                    }
                    if (stage_ == EPushPullStage.PushPull)
                    {
                        if (EditorUtil.EnabledHeightAlignment())
                        {
                            height = ElevationHelper.AlignHeight(EditPolyEx.LocalRay, polygon_.Plane, height);
                        }
                        // SetHeight writes the value into the properties, and PushPull reads
                        // properties.height back. Passing the mesh makes PushPull clear it and
                        // recompile canvas 1 itself.
                        SetHeight(pushpullContext_, height);
                        PushPull(pushpullContext_, properties.height, EditPolyEx.Context.EditableMesh);
                    }
                }
            }
        }

        public override void OnMouseDrag()
        {

        }

        public override List<RulerEdge> GetRulerEdges()
        {
            PushPullToolProperties properties = this.Properties<PushPullToolProperties>();

            // Defaults to a zero-length edge at the origin, so exactly one ruler edge is returned
            // even when nothing is extruded.
            Edge edge = new Edge(Vector3.zero, Vector3.zero);

            if (stage_ == EPushPullStage.PushPull ||
                stage_ == EPushPullStage.Done ||
                stage_ == EPushPullStage.AssignProperties)
            {
                if (heightHelper.plane != null)
                {
                    edge.p0 = heightHelper.pivot;
                    // Runs from the hit point along the normal by the current height; a height of
                    // -0.2 draws it 0.2 against the normal.
                    edge.p1 = heightHelper.pivot + heightHelper.plane.Normal * properties.height;
                }
            }

            List<RulerEdge> rulerEdges = new List<RulerEdge>();
            rulerEdges.Add(new RulerEdge(edge, ColorSet.orange));

            return rulerEdges;
        }

        public override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();

            // Only a frozen or already-edited extrusion is rebuilt here; during a drag the mouse
            // drives the height.
            if (stage_ == EPushPullStage.Done ||
                stage_ == EPushPullStage.AssignProperties)
            {
                stage_ = EPushPullStage.AssignProperties;

                PushPullToolProperties properties = this.Properties<PushPullToolProperties>();
                // Heights within 0.0005 of zero are ignored, and the previous build stays on
                // canvas 1 because nothing is cleared.
                if (Mathf.Abs(properties.height) > 0.0005f)
                {
                    SetHeight(pushpullContext_, properties.height);
                    // No mesh is passed to PushPull, so canvas 1 is cleared and compiled here
                    // instead of inside it.
                    EditPolyEx.Context.EditableMesh.Clear(1);
                    PushPull(pushpullContext_, properties.height);
                    EditPolyEx.Context.CompileModel(1);
                }
            }
        }

        /// <summary>
        /// Prepares an extrusion of polygon. Perpendicular neighbour faces, and the opposite faces
        /// found by PushPullBorderChecker when borderCheck is on, are removed from the mesh and
        /// kept as candidates. The polygon then moves from canvas 0 to canvas 1 together with every
        /// candidate, and PushPullHelper is built from both. Missing property objects are replaced
        /// by fresh ScriptableObject instances with their default values.
        /// </summary>
        public static PushPullContext BeginPushPull(SimplePolygon polygon, PushPullToolProperties properties = null, PushPullToolPropertiesNoValidate properties1 = null)
        {
            PushPullContext ppc = new PushPullContext();
            {
                ppc.selectedPolygonAndID = new PolygonAndID(polygon);
                // A non-null adjacency result marks the polygon as connected. PushPull adds an
                // inverted copy of it as a base only for an unconnected polygon.
                ppc.isPolygonAdjacent = (EditPolyEx.Context.EditableMesh.FindAdjacentPolygons(polygon) != null);

                List<SimplePolygon> adjacentPolygons = EditPolyEx.Context.EditableMesh.FindNeighborPerpendicularPolygons(polygon);
                ppc.candidatePolygonsAndIDs = new List<PolygonAndID>();

                if (adjacentPolygons != null)
                {
                    for (int i = 0; i < adjacentPolygons.Count; i++)
                    {
                        ppc.candidatePolygonsAndIDs.Add(new PolygonAndID(adjacentPolygons[i]));

                        // Each neighbour leaves the mesh as it is collected, so PushPull can
                        // rebuild it against the new side faces.
                        EditPolyEx.Context.EditableMesh.RemovePolygon(adjacentPolygons[i]);
                    }
                }

                ppc.properties = properties != null ? properties : ScriptableObject.CreateInstance<PushPullToolProperties>();
                ppc.properties1 = properties1 != null ? properties1 : ScriptableObject.CreateInstance<PushPullToolPropertiesNoValidate>();

                if (ppc.properties1.borderCheck)
                {
                    //Find polygons at the border
                    ppc.borderChecker = new PushPullBorderChecker();
                    ppc.borderChecker.FindOppositePolygon(EditPolyEx.Context.EditableMesh, polygon);

                    // Opposite faces in both directions join the candidates the same way the
                    // perpendicular neighbours do.
                    List<SimplePolygon> backwardPolygons = ppc.borderChecker.GetOppositePolygons(EOppositeDirection.Backward);
                    if (backwardPolygons != null)
                    {
                        for (int i = 0; i < backwardPolygons.Count; i++)
                        {
                            ppc.candidatePolygonsAndIDs.Add(new PolygonAndID(backwardPolygons[i]));

                            EditPolyEx.Context.EditableMesh.RemovePolygon(backwardPolygons[i]);
                        }
                    }

                    List<SimplePolygon> forwardPolygons = ppc.borderChecker.GetOppositePolygons(EOppositeDirection.Forward);
                    if (forwardPolygons != null)
                    {
                        for (int i = 0; i < forwardPolygons.Count; i++)
                        {
                            ppc.candidatePolygonsAndIDs.Add(new PolygonAndID(forwardPolygons[i]));

                            EditPolyEx.Context.EditableMesh.RemovePolygon(forwardPolygons[i]);
                        }
                    }
                }

                // Built only after every candidate is collected, so the border faces are included.
                ppc.helper = new PushPullHelper(ppc.CandidatePolygons, polygon);

                using (new CanvasReconstructor())
                {
                    // The source polygon is taken off canvas 0 and placed, with all candidates, on
                    // canvas 1, where PushPull does its rebuilding.
                    EditPolyEx.Context.EditableMesh.Canvas = 0;
                    {
                        EditPolyEx.Context.EditableMesh.RemovePolygon(polygon);
                    }
                    EditPolyEx.Context.EditableMesh.Canvas = 1;
                    {
                        EditPolyEx.Context.EditableMesh.AddPolygon(polygon);

                        for (int i = 0; i < ppc.candidatePolygonsAndIDs.Count; i++)
                        {
                            EditPolyEx.Context.EditableMesh.AddPolygon(ppc.candidatePolygonsAndIDs[i].Polygon);
                        }
                    }
                }

                EditPolyEx.Context.CompileModel();

                return ppc;
            }
        }

        /// <summary>
        /// Sends a height to both the properties and the helper, and shows it in the input field in
        /// thousandths, rounded; 0.1234 shows as "123". A null context is ignored, and the text is
        /// only updated when a helper exists.
        /// </summary>
        public static void SetHeight(PushPullContext ppc, float height)
        {
            if (ppc == null)
            {
                return;
            }

            if (ppc.properties != null)
            {
                ppc.properties.height = height;
            }
            if (ppc.helper != null)
            {
                ppc.helper.Height = height;

                string str = Mathf.Round(height * 1000).ToString();
                UInput.SetText(new InputPair("厚度", str));
            }
        }

        /// <summary>
        /// Builds the extruded shape for ppc on canvas 1. The pieces are an optional inverted base,
        /// the candidate neighbours, each side face merged against the neighbour it meets, and the
        /// cap, which becomes the selection when it ends up in the mesh. A positive height pulls
        /// and a negative one pushes; magnitudes under 0.0001 return with nothing changed.
        /// </summary>
        public static void PushPull(PushPullContext ppc, float height, EditableMesh editableMesh_ = null)
        {
            if (Mathf.Abs(height) < 0.0001f)
            {
                return;
            }

            // With an explicit mesh the method clears it and recompiles canvas 1 itself. With none
            // it writes into the context mesh and leaves clearing and compiling to the caller.
            EditableMesh editableMesh = (editableMesh_ != null ? editableMesh_ : EditPolyEx.Context.EditableMesh);
            using (new CanvasReconstructor(editableMesh))
            {
                editableMesh.Canvas = 1;

                SimplePolygon capPolygon = ppc.helper.GetCapPolygon();
                float scaleRatio = 0;
                EPushPullType pushpullType = height > 0 ? EPushPullType.Pull : EPushPullType.Push;

                // With borderCheck on, the checker says whether the cap passes an opposite face
                // and outputs scaleRatio, which is used below as the height magnitude.
                bool isBeyondOpposite = ppc.properties1.borderCheck && ppc.borderChecker.IsPolygonPushPullBeyondOpposite(capPolygon, pushpullType, out scaleRatio);
                if (isBeyondOpposite &&
                    Mathf.Abs(scaleRatio) < 0.0001f)
                {
                    ppc.properties.height = Mathf.Abs(scaleRatio) < 0.001f ? 0 : scaleRatio;

                    return;
                }

                if (editableMesh_ != null)
                {
                    editableMesh.Clear(-1);
                }

                if (!ppc.isPolygonAdjacent)
                {
                    editableMesh.AddPolygon(ppc.selectedPolygonAndID.Polygon.Clone().Invert());
                }
                if (isBeyondOpposite)
                {
                    // The height becomes scaleRatio, negated for a push; a push with scaleRatio
                    // 0.3 sets -0.3.
                    SetHeight(ppc, pushpullType == EPushPullType.Pull ? scaleRatio : -scaleRatio);
                }

                // Candidates are added as clones, so the stored originals stay intact for Cancel
                // and UpdateUVIsland.
                for (int i = 0; i < ppc.candidatePolygonsAndIDs.Count; i++)
                {
                    if (ppc.candidatePolygonsAndIDs[i].Polygon != null)
                    {
                        editableMesh.AddPolygon(ppc.candidatePolygonsAndIDs[i].Polygon.Clone());
                    }
                }

                List<SimplePolygon> sidePolygons = ppc.helper.GetSidePolygons();
                if (sidePolygons != null)
                {
                    for (int i = 0; i < sidePolygons.Count; i++)
                    {
                        SimplePolygon frontSidePolygon = sidePolygons[i];
                        // Each side face is tried as a front copy and an inverted back copy, so a
                        // neighbour on either side of it can be matched.
                        SimplePolygon backSidePolygon = sidePolygons[i].Clone().Invert();

                        // Working copy of the candidates. Covered neighbours are dropped from it,
                        // while ppc keeps the full list.
                        List<SimplePolygon> candidatePolygons = new List<SimplePolygon>(ppc.CandidatePolygons);
                        for (int j = 0; j < ppc.candidatePolygonsAndIDs.Count; j++)
                        {
                            SimplePolygon candidatePolygon = ppc.candidatePolygonsAndIDs[j].Polygon;
                            // A neighbour counts as covered when it lies in the side copy's plane
                            // and all of its edges are included in that copy.
                            bool toBeRemoved = ((frontSidePolygon.IsPlaneEquivalent(candidatePolygon) && frontSidePolygon.AllEdgesIncluded(candidatePolygon)) ||
                                                (backSidePolygon.IsPlaneEquivalent(candidatePolygon) && backSidePolygon.AllEdgesIncluded(candidatePolygon)));

                            if (toBeRemoved)
                            {
                                // A covered neighbour leaves the mesh and is subtracted from both
                                // copies, inverted for the opposite copy, so only the uncovered
                                // part of the side remains.
                                editableMesh.RemovePolygon(editableMesh.FindEquivalentPolygon(candidatePolygon));

                                if ((frontSidePolygon.IsPlaneEquivalent(candidatePolygon) && frontSidePolygon.AllEdgesIncluded(candidatePolygon)))
                                {
                                    frontSidePolygon.Subtract(candidatePolygon);
                                    backSidePolygon.Subtract(candidatePolygon.Clone().Invert());
                                }
                                if ((backSidePolygon.IsPlaneEquivalent(candidatePolygon) && backSidePolygon.AllEdgesIncluded(candidatePolygon)))
                                {
                                    backSidePolygon.Subtract(candidatePolygon);
                                    frontSidePolygon.Subtract(candidatePolygon.Clone().Invert());
                                }
                                candidatePolygons.Remove(candidatePolygon);
                            }
                        }

                        EIntersection[] frontSideIntersections = new EIntersection[candidatePolygons.Count];
                        EIntersection[] backSideIntersections = new EIntersection[candidatePolygons.Count];
                        // The first neighbour that crosses either copy wins. The list is cut down
                        // to that one and its results move to index 0; later loops only read up to
                        // Count.
                        for (int j = 0; j < candidatePolygons.Count; j++)
                        {
                            frontSideIntersections[j] = SimplePolygon.IntersectionTest(candidatePolygons[j], frontSidePolygon);
                            backSideIntersections[j] = SimplePolygon.IntersectionTest(candidatePolygons[j], backSidePolygon);
                            if (frontSideIntersections[j] == EIntersection.Intersection ||
                                backSideIntersections[j] == EIntersection.Intersection)
                            {
                                SimplePolygon candidatePolygon = candidatePolygons[j];

                                candidatePolygons.Clear();
                                candidatePolygons.Add(candidatePolygon);
                                frontSideIntersections[0] = frontSideIntersections[j];
                                backSideIntersections[0] = backSideIntersections[j];

                                break;
                            }
                        }
                        // If nothing crosses, the first neighbour that merely touches the front
                        // copy is kept alone, and its back result is treated as None.
                        for (int j = 0; j < candidatePolygons.Count; j++)
                        {
                            if (frontSideIntersections[j] == EIntersection.Adjacency)
                            {
                                SimplePolygon candidatePolygon = candidatePolygons[j];
                                candidatePolygons.Clear();
                                candidatePolygons.Add(candidatePolygon);
                                frontSideIntersections[0] = frontSideIntersections[j];
                                backSideIntersections[0] = EIntersection.None;

                                break;
                            }
                        }

                        bool isAnyPolygonAdded = false;
                        List<SimplePolygon> noMirrorPolygons = new List<SimplePolygon>();
                        {
                            // Only the front copy takes the cap's material and UV info, because
                            // the back copy was cloned earlier.
                            frontSidePolygon.AssignMatUVInfo(capPolygon);

                            for (int j = 0; j < candidatePolygons.Count; j++)
                            {
                                EIntersection frontSideIntersection = frontSideIntersections[j];
                                EIntersection backSideIntersection = backSideIntersections[j];

                                if (frontSideIntersection != EIntersection.None || backSideIntersection != EIntersection.None)
                                {
                                    // Sides lying on the mirror plane are never added by this
                                    // loop.
                                    SimplePolygon sidePolygon = frontSidePolygon;
                                    if (!MirrorHelper.IsOnMirrorPlane(sidePolygon))
                                    {
                                        // The back copy is used when a neighbour crosses it, or
                                        // touches it while pushing. Its result then replaces the
                                        // front result for the checks below.
                                        if (backSideIntersection == EIntersection.Intersection ||
                                            (backSideIntersection == EIntersection.Adjacency && height < 0))
                                        {
                                            frontSideIntersection = backSideIntersection;
                                            sidePolygon = backSidePolygon;
                                        }
                                        // Keeps an equivalent side from being added more than
                                        // once.
                                        if (EditorUtil.FindEquivalentPolygon(sidePolygon, noMirrorPolygons) == null)
                                        {
                                            noMirrorPolygons.Add(sidePolygon);

                                            if (frontSideIntersection == EIntersection.Intersection ||
                                                 frontSideIntersection == EIntersection.Adjacency)
                                            {
                                                // In effect, a touching neighbour gets plain
                                                // addition only when continuous is off. Every other
                                                // case in this branch is XOR-merged, with the flag
                                                // telling whether the back copy is the one in use.
                                                if (frontSideIntersection == EIntersection.Adjacency &&
                                                    (!ppc.properties1.continuous || height < 0))
                                                {
                                                    if (ppc.properties1.continuous)
                                                    {
                                                        editableMesh.AddExclusiveORPolygon(sidePolygon, sidePolygon != frontSidePolygon);
                                                    }
                                                    else
                                                    {
                                                        editableMesh.AddPolygon(sidePolygon);
                                                    }
                                                }
                                                else
                                                {
                                                    editableMesh.AddExclusiveORPolygon(sidePolygon, sidePolygon != frontSidePolygon);
                                                }
                                            }
                                            else if (backSideIntersection == EIntersection.Adjacency)
                                            {
                                                // Here only the back copy touches and the height is
                                                // not negative, so the front copy is added as it is.
                                                editableMesh.AddPolygon(sidePolygon);
                                            }

                                            isAnyPolygonAdded = true;
                                        }
                                    }
                                }
                            }                            
                        }

                        // A side that nothing was merged with is added on its own, inverted for a
                        // negative height, unless it lies on the mirror plane.
                        if (!isAnyPolygonAdded &&
                            !MirrorHelper.IsOnMirrorPlane(frontSidePolygon))
                        {
                            if (height < 0)
                            {
                                editableMesh.AddPolygon(frontSidePolygon.Invert());
                            }
                            else
                            {
                                editableMesh.AddPolygon(frontSidePolygon);
                            }
                        }
                    }
                }

                // The cap is fetched again because the border-case SetHeight may have changed the
                // helper's height after the first fetch.
                if (ppc.helper.GetCapPolygon() != null)
                {
                    capPolygon = ppc.helper.GetCapPolygon();
                    if (isBeyondOpposite)
                    {
                        // Past an opposite face, the border checker places the cap instead of a
                        // direct add.
                        ppc.borderChecker.AddPolygonAtOppositeBorder(editableMesh, capPolygon, pushpullType);
                    }
                    else
                    {
                        editableMesh.AddPolygon(capPolygon);
                    }
                    if (editableMesh.FindEquivalentPolygon(capPolygon) != null)
                    {
                        EditPolyEx.SelectedElements.SetPolygon(capPolygon);
                    }
                    else
                    {
                        EditPolyEx.SelectedElements.Clear();
                    }
                }
            }

            if (editableMesh_ != null)
            {
                EditPolyEx.Context.CompileModel(1);
            }
        }

        /// <summary>
        /// Moves the source polygon's UV island membership to the matching cap on canvas 1. It then
        /// puts the stored neighbour objects back into every mesh slot holding an equivalent
        /// polygon, so unchanged neighbours are the same objects that BeginPushPull removed.
        /// </summary>
        public static void UpdateUVIsland(PushPullContext ppc)
        {
            using (new CanvasReconstructor())
            {
                EditPolyEx.Context.EditableMesh.Canvas = 1;

                SimplePolygon newPolygon = EditPolyEx.Context.EditableMesh.FindEquivalentPolygon(ppc.helper.GetCapPolygon());
                UVIsland uvIsland = ppc.selectedPolygonAndID.Polygon != null ?
                    EditPolyEx.Context.UvIslandManager.FindUVIsland(ppc.selectedPolygonAndID.Polygon) :
                    null;
                // The island is left alone when the cap is not in the mesh or the source polygon
                // has no island.
                if (newPolygon != null && uvIsland != null)
                {
                    uvIsland.RemovePolygon(ppc.selectedPolygonAndID.Polygon);
                    uvIsland.AddPolygon(newPolygon);
                }

                for (int i = 0; i < EditPolyEx.Context.EditableMesh.GetPolygonCount(); i++)
                {
                    SimplePolygon targetPolygon = EditPolyEx.Context.EditableMesh.GetPolygon(i);

                    for (int j = 0; j < ppc.candidatePolygonsAndIDs.Count; j++)
                    {
                        if (targetPolygon.IsEquivalent(ppc.candidatePolygonsAndIDs[j].Polygon))
                        {
                            EditPolyEx.Context.EditableMesh.SetPolygon(i, ppc.candidatePolygonsAndIDs[j].Polygon);
                            // The first matching candidate wins for each slot.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ray-picks a polygon in local space for a click. A mirrored hit counts as a miss. hitPos
        /// is the point distOnRay along the ray, or Vector3.zero on a miss.
        /// </summary>
        SimplePolygon FindIntersectedPolygon(out Vector3 hitPos)
        {
            hitPos = Vector3.zero;

            float distOnRay = 0;

            Ray localRay = EditPolyEx.LocalRay;
            SimplePolygon polygon = EditPolyEx.Context.EditableMesh.FindPolygon(localRay, out distOnRay, EditPolyEx.Context.LocalToWorldMatrix);

            if (polygon != null)
            {
                if (MirrorHelper.IsMirrored(polygon))
                {
                    return null;
                }

                hitPos = localRay.origin + localRay.direction * distOnRay;
            }

            return polygon;
        }
    }
}
