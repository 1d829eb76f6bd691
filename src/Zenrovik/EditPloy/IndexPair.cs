using System;

namespace Zenrovik.EditPloy
{
    /// <summary>
    /// Selection state of an edge or a vertex entry.
    /// </summary>
    public enum SelectionType
    {
        UnSelected,
        Selected,
        /// <summary>
        /// Selected through another element sharing it (a UV edge picked on its twin).
        /// </summary>
        SharedSelected,
        /// <summary>
        /// An edge that is not drawn with the model's outlines.
        /// </summary>
        None
    }

    /// <summary>
    /// A directed polygon edge as indices into the polygon's vertex list, with its selection
    /// state.
    /// </summary>
    [Serializable]
    public class IndexPair
    {
        public int I0;
        public int I1;
        public SelectionType selection = SelectionType.UnSelected;

        public IndexPair()
        {
        }

        public IndexPair(int i0, int i1)
        {
            I0 = i0;
            I1 = i1;
        }

        public IndexPair Clone()
        {
            return new IndexPair(I0, I1) { selection = selection };
        }

        public override string ToString()
        {
            return "(" + I0 + ", " + I1 + ")";
        }
    }
}
