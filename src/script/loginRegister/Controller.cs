using UnityEngine;

namespace script.loginRegister
{
    /// <summary>
    /// The Tab order's state on the login and register panels: the control that has the focus,
    /// the one that gets it next, and the direction of the walk.
    /// </summary>
    public static class Controller
    {
        public enum SearchSort
        {
            down,
            up
        }

        public static SearchSort searchSort = SearchSort.down;
        public static GameObject oldObj;
        public static GameObject next;
    }
}
