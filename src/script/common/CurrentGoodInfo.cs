using LitJson;
using UnityEngine;

namespace script.common
{
    /// <summary>
    /// What a placed model knows of its good: the goods_info data, its picture, its type code and
    /// the size of its box collider.
    /// </summary>
    public class CurrentGoodInfo
    {
        public JsonData json;
        public Texture m_texture;
        public string type;
        public Vector3 size;
    }
}
