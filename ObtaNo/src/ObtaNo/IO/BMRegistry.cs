/*
 * Maps serialisable types to numeric ids and back, and CLR type names to one-letter encodings and
 * back, filled once by the static constructor. Lookups of unknown entries return null, -1 or the
 * object-reference code "@" instead of throwing.
 */
using System;
using System.Collections.Generic;
using ObtaNo.Devices;

namespace ObtaNo.IO {
	
	public static class BMRegistry {
	
		private static Dictionary<string, Type> classToType = new Dictionary<string, Type>();
	
		private static Dictionary<Type, string> typeToClass = new Dictionary<Type, string>();
		
		private static Dictionary<Type, short> typeToId = new Dictionary<Type, short>();
		
		private static Dictionary<short, Type> idToType = new Dictionary<short, Type>();
	
		private static Dictionary<string, string> typeToEncoding = new Dictionary<string, string>();
	
		private static Dictionary<string, string> encodingToType = new Dictionary<string, string>();
		
		private static short counter = 0;
		
		private static bool initialised = false;
		
		static BMRegistry()
		{
			if (!initialised) {
				initialised = true;
				RegisterTypes();
				RegisterEncodings();
				RegisterClassMappings();
			}
		}
		
		/// <summary>
		/// Each type gets a fixed id; the same type or id given twice makes Dictionary.Add throw
		/// inside the static constructor, which leaves the class unusable.
		/// </summary>
		private static void RegisterTypes()
		{
			
			RegisterType(typeof(Packet), 0);
			RegisterType(typeof(BMAddress), 1);
			RegisterType(typeof(BMAddressList), 2);
			RegisterType(typeof(BMParameter), 3);
			RegisterType(typeof(BMInvoke), 4);
			RegisterType(typeof(AccelerationState), 5);
			RegisterType(typeof(TouchSet), 6);
			RegisterType(typeof(iPhone), 7);
			RegisterType(typeof(UnityDevice), 8);
			RegisterType(typeof(AckPacket), 9);
			RegisterType(typeof(Android), 10);
			RegisterType(typeof(PingMessage), 11);
			RegisterType(typeof(StringLiteral), 12);
			RegisterType(typeof(BMShake), 13);
			RegisterType(typeof(BMByteChunk), 14);
			RegisterType(typeof(PalmDevice), 16);
			RegisterType(typeof(BMRegistryInfo), 19);
			
		}
		
		private static void RegisterEncodings() 
		{
			// Keys are short CLR type names as given by Type.Name, e.g. Single for float.
			RegisterEncoding("Int32", "i");
			RegisterEncoding("UInt32", "I");
			RegisterEncoding("Int16", "s");
			RegisterEncoding("Single", "f");
			RegisterEncoding("Double", "d");
			RegisterEncoding("String", "*");
			RegisterEncoding("Boolean", "B");
		}
		
		private static void RegisterEncoding(string t, string e)
		{
			typeToEncoding.Add(t, e);
			encodingToType.Add(e, t);
		}
		
		public static string GetEncodingForType(string t)
		{
			string result;
			if (typeToEncoding.TryGetValue(t, out result)) {
				return result;
			}
			// E.g. "Single" gives "f", while any unregistered name such as "Vector3" gives "@".
			return "@"; // treat as an object reference
		}
	
		private static void RegisterClassMappings()
		{
			
		}
		
		public static short RegisterType(Type t)
		{
			// Takes the counter's value, starting at 0, then advances it; Add throws if the type
			// or that id is already registered.
			short current = counter++;
			typeToId.Add(t, current);
			idToType.Add(current, t);
			return current;
		}
		
		public static short RegisterType(Type t, short id)
		{
			typeToId.Add(t, id);
			idToType.Add(id, t);		
			return id;
		}
		
		public static Type GetType(short id)
		{
			Type result;
			// Unknown ids give null, so callers must check the result before using the type.
			if (idToType.TryGetValue(id, out result)) {
				return result;
			}
			return null;
		}
		
		public static short GetId(Type t)
		{
			short result;
			if (typeToId.TryGetValue(t, out result)) {
				return result;
			}
			return -1;
		}
		
	}
}
