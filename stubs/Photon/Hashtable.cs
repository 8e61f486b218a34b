// Stand-in for the Photon client library's ExitGames.Client.Photon types the scripts call (Hashtable,
// PhotonPeer.RegisterType and its serializer delegates); the Photon SDK can't be had here.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public delegate byte[] SerializeMethod (object customObject);

	public delegate object DeserializeMethod (byte[] serializedCustomObject);

	/// <summary>
	/// Photon's Hashtable: a dictionary whose indexer answers null for a missing key.
	/// </summary>
	public class Hashtable : Dictionary<object, object>
	{
		public new object this [object key] {
			get {
				object value;
				TryGetValue (key, out value);
				return value;
			}
			set {
				base [key] = value;
			}
		}
	}

	public class PhotonPeer
	{
		/// <summary>
		/// Registers how a custom type crosses the wire; false when the type or the code is taken.
		/// </summary>
		public static bool RegisterType (Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
		{
			return Protocol.TryRegisterType (customType, code, serializeMethod, constructor);
		}
	}

	/// <summary>
	/// The wire form of a registered custom type: its code and the bytes its serializer made.
	/// </summary>
	internal class CustomData
	{
		public byte Code;
		public byte[] Bytes;
	}

	internal static class Protocol
	{
		class CustomType
		{
			public Type Type;
			public byte Code;
			public SerializeMethod Serialize;
			public DeserializeMethod Deserialize;
		}

		static readonly Dictionary<Type, CustomType> typeDict = new Dictionary<Type, CustomType> ();
		static readonly Dictionary<byte, CustomType> codeDict = new Dictionary<byte, CustomType> ();

		internal static bool TryRegisterType (Type type, byte code, SerializeMethod serialize, DeserializeMethod deserialize)
		{
			if (typeDict.ContainsKey (type) || codeDict.ContainsKey (code)) {
				return false;
			}
			CustomType custom = new CustomType { Type = type, Code = code, Serialize = serialize, Deserialize = deserialize };
			typeDict.Add (type, custom);
			codeDict.Add (code, custom);
			return true;
		}

		/// <summary>
		/// What goes on the wire for a value: plain values as they are, a registered type (exact type)
		/// as bytes from its serializer.
		/// </summary>
		internal static object ToWire (object value)
		{
			if (value == null || value is string || value.GetType ().IsPrimitive) {
				return value;
			}
			CustomType custom;
			if (!typeDict.TryGetValue (value.GetType (), out custom)) {
				throw new Exception ("cannot serialize(): " + value.GetType ());
			}
			return new CustomData { Code = custom.Code, Bytes = custom.Serialize (value) };
		}

		/// <summary>
		/// Rebuilds a value from its wire form; custom data goes through the deserializer of its code.
		/// </summary>
		internal static object FromWire (object wire)
		{
			CustomData data = wire as CustomData;
			if (data == null) {
				return wire;
			}
			return codeDict [data.Code].Deserialize ((byte[])data.Bytes.Clone ());
		}

		internal static void Reset ()
		{
			typeDict.Clear ();
			codeDict.Clear ();
		}
	}
}
