/*
 * Protocol Buffers message (protobuf-net) that wraps repeated field 1 of ITEM_MULTIBRICK entries.
 * The list is created once and has only a getter, so it is filled in place; unknown fields are
 * kept in the extension object.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace comm_deploy
{
    [Serializable, ProtoContract(Name=@"ITEM_MULTIBRICK_ARRAY")]
    public class ITEM_MULTIBRICK_ARRAY : IExtensible
    {
        private readonly List<ITEM_MULTIBRICK> _items = new List<ITEM_MULTIBRICK>();
        [ProtoMember(1, Name=@"items", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public List<ITEM_MULTIBRICK> items
        {
            get { return _items; }
        }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
}
