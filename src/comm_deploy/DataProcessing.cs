/*
 * Defines protobuf-net message contracts for brick items. ITEM_DOUBLEBRICK and ITEM_MULTIBRICK
 * share four fields, a required id at tag 1 and optional type, name and icon at tags 2 to 4, and
 * differ only in contract name. ITEM_DOUBLEBRICK_ARRAY holds a repeated list of ITEM_DOUBLEBRICK
 * at tag 1. Each class implements IExtensible, so fields with unknown tags are kept in its
 * extension object and written back on serialization.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace comm_deploy
{
    [Serializable]
    [ProtoContract(Name = @"ITEM_DOUBLEBRICK")]
    public class ITEM_DOUBLEBRICK : IExtensible
    {
        private uint _item_id;
        /// <summary>
        /// Tag 1, encoded as a varint; because it is required, it is written even when 0.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = @"item_id", DataFormat = DataFormat.TwosComplement)]
        public uint item_id
        {
            get { return _item_id; }
            set { _item_id = value; }
        }
        private uint _item_type;
        /// <summary>
        /// Optional with a default of 0, so protobuf-net omits the field when it is 0, and a
        /// message without it reads back as 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"item_type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(uint))]
        public uint item_type
        {
            get { return _item_type; }
            set { _item_type = value; }
        }

        /// <summary>
        /// Starts as the empty string, which is also the declared default, so an empty name is not
        /// sent and a missing one reads as empty.
        /// </summary>
        private string _item_name = string.Empty;
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"item_name", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
        public string item_name
        {
            get { return _item_name; }
            set { _item_name = value; }
        }

        private string _item_icon = string.Empty;
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"item_icon", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
        public string item_icon
        {
            get { return _item_icon; }
            set { _item_icon = value; }
        }

        /// <summary>
        /// Explicit interface member used by protobuf-net; extension storage is created on request
        /// only when createIfMissing is true.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        private global::ProtoBuf.IExtension extensionObject;
    }

    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"ITEM_DOUBLEBRICK_ARRAY")]
    public class ITEM_DOUBLEBRICK_ARRAY : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Read-only with no setter: protobuf-net adds decoded items to this existing list, each a
        /// nested ITEM_DOUBLEBRICK message under tag 1.
        /// </summary>
        private readonly global::System.Collections.Generic.List<ITEM_DOUBLEBRICK> _items = new global::System.Collections.Generic.List<ITEM_DOUBLEBRICK>();
        [global::ProtoBuf.ProtoMember(1, Name = @"items", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public global::System.Collections.Generic.List<ITEM_DOUBLEBRICK> items
        {
            get { return _items; }
        }

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        private global::ProtoBuf.IExtension extensionObject;
    }

    /// <summary>
    /// Same fields, tags and defaults as ITEM_DOUBLEBRICK, under its own contract name.
    /// </summary>
    [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"ITEM_MULTIBRICK")]
    public class ITEM_MULTIBRICK : global::ProtoBuf.IExtensible
    {
        private uint _item_id;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"item_id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public uint item_id
        {
            get { return _item_id; }
            set { _item_id = value; }
        }
        private uint _item_type;
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"item_type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement), global::System.ComponentModel.DefaultValue(default(uint))]
        public uint item_type
        {
            get { return _item_type; }
            set { _item_type = value; }
        }

        private string _item_name = string.Empty;
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"item_name", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
        public string item_name
        {
            get { return _item_name; }
            set { _item_name = value; }
        }

        private string _item_icon = string.Empty;
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"item_icon", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
        public string item_icon
        {
            get { return _item_icon; }
            set { _item_icon = value; }
        }

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
        private global::ProtoBuf.IExtension extensionObject;
    }
}
