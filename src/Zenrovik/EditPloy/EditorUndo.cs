using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// Undo and redo of the modeller. A step is a snapshot taken before an edit: a copy of the
    /// model's polygons, its materials and the selection (or, for Record, the fields of a settings
    /// object), and the models that the edit removed. Undo puts the snapshot back and keeps the
    /// current state for redo.
    /// </summary>
    public static class EditorUndo
    {
        class Step
        {
            public string name;
            public EditablePoly target;
            public EditableMesh mesh;
            public List<Material> materials;
            public ElementSet selection;
            public UnityEngine.Object settings;
            public Dictionary<FieldInfo, object> fields;
            public Vector3 position, scale;
            public Quaternion rotation;
            public List<EditablePoly> removed;
        }

        const int kMaxSteps = 100;

        static List<Step> undo_ = new List<Step>();
        static List<Step> redo_ = new List<Step>();
        static int groupDepth_;
        static bool groupRecorded_;
        static bool undoReserved_;

        public static int UndoCount { get { return undo_.Count; } }
        public static int RedoCount { get { return redo_.Count; } }

        public static void Clear()
        {
            undo_.Clear();
            redo_.Clear();
            groupDepth_ = 0;
            groupRecorded_ = false;
            undoReserved_ = false;
        }

        static Step Snapshot(EditablePoly target, UndoFlag flag, string name)
        {
            Step step = new Step() { name = name, target = target };
            bool selectionOnly = (flag & (UndoFlag.SelectionOnly | UndoFlag.SelectedElements)) != 0 &&
                                 (flag & (UndoFlag.Scene | UndoFlag.CompactScene | UndoFlag.UModeler | UndoFlag.Target)) == 0;
            if (target != null && !selectionOnly)
            {
                step.mesh = target.EditableMesh.Clone();
                if ((flag & UndoFlag.CompactScene) != 0)
                {
                    step.mesh.Canvas = 1;
                    step.mesh.Clear(1);
                    step.mesh.Canvas = target.EditableMesh.Canvas;
                }
                step.materials = target.materials != null ? new List<Material>(target.materials) : null;
                step.position = target.transform.localPosition;
                step.rotation = target.transform.localRotation;
                step.scale = target.transform.localScale;
            }
            step.selection = EditPolyEx.SelectedElements.Clone();
            return step;
        }

        /// <summary>
        /// Records the active model before an edit. Inside a recording group only the first call
        /// records, unless RecordNow is given.
        /// </summary>
        public static void RecordScene(UndoFlag flag, UnityEngine.Object target = null, string name = "UModeler")
        {
            if (groupDepth_ > 0 && groupRecorded_ && (flag & UndoFlag.RecordNow) == 0)
                return;
            EditablePoly model = target as EditablePoly;
            if (model == null)
                model = EditablePoly.ActiveObj;
            if (model == null)
                return;
            Push(Snapshot(model, flag, name));
            if (groupDepth_ > 0)
                groupRecorded_ = true;
            UModelerEditor.SendMessage(UModelerMessage.UndoRecord);
        }

        /// <summary>
        /// Records the serialized fields of an object (a settings object) before it is changed.
        /// </summary>
        public static void Record(UnityEngine.Object obj, string name)
        {
            if (obj == null)
                return;
            if (obj is EditablePoly)
            {
                RecordScene(UndoFlag.Target, obj, name);
                return;
            }
            if (groupDepth_ > 0 && groupRecorded_)
                return;
            Step step = new Step() { name = name, settings = obj, fields = CopyFields(obj) };
            Push(step);
            if (groupDepth_ > 0)
                groupRecorded_ = true;
        }

        /// <summary>
        /// Removes a model within the step just recorded: it is hidden and kept, so that undo shows
        /// it again and redo hides it again.
        /// </summary>
        public static void Remove(EditablePoly model)
        {
            model.gameObject.SetActive(false);
            Step step = undo_[undo_.Count - 1];
            if (step.removed == null)
                step.removed = new List<EditablePoly>();
            step.removed.Add(model);
        }

        static Dictionary<FieldInfo, object> CopyFields(object obj)
        {
            Dictionary<FieldInfo, object> fields = new Dictionary<FieldInfo, object>();
            for (Type t = obj.GetType(); t != null && t != typeof(ScriptableObject) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly)
                        continue;
                    fields[f] = f.GetValue(obj);
                }
            }
            return fields;
        }

        static void Push(Step step)
        {
            undo_.Add(step);
            if (undo_.Count > kMaxSteps)
                undo_.RemoveAt(0);
            redo_.Clear();
        }

        /// <summary>
        /// Opens a group: the steps recorded until FinishRecordingUndo make one undo step.
        /// </summary>
        public static void StartRecordingUndo(string name)
        {
            if (groupDepth_ == 0)
                groupRecorded_ = false;
            groupDepth_++;
        }

        public static void FinishRecordingUndo()
        {
            if (groupDepth_ > 0)
                groupDepth_--;
            if (groupDepth_ == 0)
                groupRecorded_ = false;
        }

        /// <summary>
        /// Asks for an undo at the end of the current frame (used from inside tool callbacks).
        /// </summary>
        public static void ReservePerformUndo()
        {
            undoReserved_ = true;
        }

        /// <summary>
        /// Runs a reserved undo; called by the editor loop after the tools had their input.
        /// </summary>
        public static void ProcessReserved()
        {
            if (!undoReserved_)
                return;
            undoReserved_ = false;
            PerformUndo();
        }

        public static bool PerformUndo()
        {
            return Swap(undo_, redo_, "undo");
        }

        public static bool PerformRedo()
        {
            return Swap(redo_, undo_, "redo");
        }

        static bool Swap(List<Step> from, List<Step> to, string what)
        {
            if (from.Count == 0)
                return false;
            Step step = from[from.Count - 1];
            from.RemoveAt(from.Count - 1);
            if (step.settings != null)
            {
                to.Add(new Step() { name = step.name, settings = step.settings, fields = CopyFields(step.settings) });
                foreach (KeyValuePair<FieldInfo, object> kv in step.fields)
                    kv.Key.SetValue(step.settings, kv.Value);
                UModelerEditor.SendMessage(UModelerMessage.UndoRedoPerformed);
                return true;
            }
            EditablePoly target = step.target;
            if (target == null)
                return false;
            Step current = Snapshot(target, step.mesh != null ? UndoFlag.Scene : UndoFlag.SelectionOnly, step.name);
            to.Add(current);
            current.removed = step.removed;
            if (step.removed != null)
            {
                foreach (EditablePoly model in step.removed)
                    model.gameObject.SetActive(!model.gameObject.activeSelf);
                UModelerSettings.GatherUModelers();
            }

            if (step.mesh != null)
            {
                int canvas = target.EditableMesh.Canvas;
                target.EditableMesh.ReplaceWith(step.mesh.Clone());
                target.EditableMesh.Canvas = canvas;
                if (step.materials != null)
                    target.materials = new List<Material>(step.materials);
                target.transform.localPosition = step.position;
                target.transform.localRotation = step.rotation;
                target.transform.localScale = step.scale;
            }
            EditPolyEx.SelectedElements.ReplaceWith(step.selection);
            EditPolyEx.SelectedElements.Relink(target.EditableMesh);
            if (EditablePoly.ActiveObj == target)
            {
                EditPolyEx.Context.CompileAll();
                if (EditPolyEx.CurrentTool != null)
                    EditPolyEx.CurrentTool.JobsAfterUndo();
            }
            UModelerEditor.SendMessage(UModelerMessage.UndoRedoPerformed);
            return true;
        }
    }
}
