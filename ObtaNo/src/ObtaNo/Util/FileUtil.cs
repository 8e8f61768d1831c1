/*
 * Reads a whole file into a byte array sized from the file's length; any exception is logged
 * through Unity's Debug.Log, and null is returned.
 */
using System;
using System.IO;
using UnityEngine;
namespace ObtaNo.Util
{
	internal class FileUtil
	{
		public static byte[] FileToBytes(string filename) { 
		    byte[] buff = null;
		    try {
		      using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
		      using (BinaryReader br = new BinaryReader(fs)) {
		        long numBytes = new FileInfo(filename).Length;
		        buff = br.ReadBytes((int) numBytes); } }  
		    catch(Exception e) {
		      Debug.Log("failed to get bytes: "+e);
		    }
		    return buff;
		}
			
	}
}
