using UnityEngine;

namespace script
{
    /// <summary>
    /// The product toolbar's target: the placed model that copy, replace, flip, rotate and delete act on.
    /// </summary>
    public class ProductTool
    {
        public GameObject current;
    }
}
