using System;
using System.Collections.Generic;
using ObtaNo.Devices;
using ObtaNo.IO;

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
		
		private static void RegisterTypes()
		{
			
			RegisterType(new Packet().GetType(), 0);
			RegisterType(new BMAddress().GetType(), 1);
			RegisterType(new BMAddressList().GetType(), 2);
			RegisterType(new BMParameter().GetType(), 3);
			RegisterType(new BMInvoke().GetType(), 4);
			RegisterType(new AccelerationState().GetType(), 5);
			RegisterType(new TouchSet().GetType(), 6);
			RegisterType(new iPhone().GetType(), 7);
			RegisterType(new UnityDevice("", "").GetType(), 8);
			RegisterType(new AckPacket().GetType(), 9);
			RegisterType(new Android().GetType(), 10);
			RegisterType(new PingMessage().GetType(), 11);
			RegisterType(new StringLiteral().GetType(), 12);
			RegisterType(new BMShake().GetType(), 13);
			RegisterType(new BMByteChunk().GetType(), 14);
			RegisterType(new PalmDevice().GetType(), 16);
			RegisterType(new BMRegistryInfo().GetType(), 19);
			
		}
		
		private static void RegisterEncodings() 
		{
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
			return "@"; // treat as an object reference
		}
	
		private static void RegisterClassMappings()
		{
			
		}
		
		public static short RegisterType(Type t)
		{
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
