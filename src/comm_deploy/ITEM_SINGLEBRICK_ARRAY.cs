/*
 * Protocol Buffers message (protobuf-net) that holds repeated field 1 of ITEM_SINGLEBRICK entries.
 * The getter-only list is created at construction and filled in place during deserialization, so
 * it is never null; the extension object keeps fields this class does not know.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace comm_deploy
{
    [Serializable, ProtoContract(Name=@"ITEM_SINGLEBRICK_ARRAY")]
    public class ITEM_SINGLEBRICK_ARRAY : IExtensible
    {
        private readonly List<ITEM_SINGLEBRICK> _items = new List<ITEM_SINGLEBRICK>();
        [ProtoMember(1, Name=@"items", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public List<ITEM_SINGLEBRICK> items
        {
            get { return _items; }
        }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
}
