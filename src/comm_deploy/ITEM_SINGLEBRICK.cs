/*
 * Protocol Buffers message (protobuf-net) for a single item: a required id plus an optional type,
 * name and icon, numbered 1 to 4. Fields read from the wire that this class does not know are kept
 * through the IExtensible extension object, so they survive a round trip.
 */
using ProtoBuf;
using System;

namespace comm_deploy
{
    [Serializable, ProtoContract(Name=@"ITEM_SINGLEBRICK")]
    public class ITEM_SINGLEBRICK : IExtensible
    {
        private uint _item_id;
        /// <summary>
        /// Being required, field 1 is always written, even when the id is 0.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name=@"item_id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public uint item_id
        {
            get { return _item_id; }
            set { _item_id = value; }
        }
        private uint _item_type = default(uint);
        [ProtoMember(2, IsRequired = false, Name=@"item_type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        [global::System.ComponentModel.DefaultValue(default(uint))]
        public uint item_type
        {
            get { return _item_type; }
            set { _item_type = value; }
        }
        private string _item_name = "";
        [ProtoMember(3, IsRequired = false, Name=@"item_name", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string item_name
        {
            get { return _item_name; }
            set { _item_name = value; }
        }
        private string _item_icon = "";
        [ProtoMember(4, IsRequired = false, Name=@"item_icon", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string item_icon
        {
            get { return _item_icon; }
            set { _item_icon = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
}
