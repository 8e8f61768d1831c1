/*
 * Pending callbacks, each invoked by reflection under a numeric id. ResponderList gives out
 * increasing ids from 0 and removes a responder when it is fetched, so each id is answered once.
 * Invoke calls the stored method name with the invocation's parameters. For a fixed set of names
 * it targets the BMConnection singleton, and any exception yields null.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using ObtaNo.Util.Logging;

namespace ObtaNo.IO
{	
	public class Responder
	{
		private object target;
		private string resultMethod;

        static ILogger log = LoggerFactory.GetLogger("Responder");
	
		public Responder(object target, string resultMethod) {
			this.target = target;
			this.resultMethod = resultMethod;
		}
		
		/// <summary>
		/// The switch tests invocation.Method, not the stored resultMethod.
		/// </summary>
		protected static bool isBMConnectionMethod(string method) {
			switch (method) {
				case "onKillEvent":
				case "RequestData":
				case "RequestXML":
				case "bmPause":
				case "GetPortalId":
				case "onControlSchemeParsed":
					return true;
				default:
					return false;
			}
		}
		
		public object Invoke(BMInvoke invocation) {
			object returnValue;
			
			try {
				if (isBMConnectionMethod(invocation.Method)) {
					// The replacement is stored in the field, so any later Invoke on this
					// responder also goes to the connection.
					target = BMConnection.getInstance();
				}
				
				returnValue = target.GetType().InvokeMember(resultMethod,
								BindingFlags.InvokeMethod,
								null,
								target,
								invocation.Params);
			}
			catch (Exception e)
			{
				log.Error("Exception invoking method: " + e);
				returnValue = null;
			}
			
			return returnValue;
		}
	}
	
	public class ResponderList
	{
		private Dictionary<int,Responder> responders = new Dictionary<int,Responder>();
		
		private int id = 0;
		
		public ResponderList() {
			
		}
		
		public int Add(Responder responder) {
			int responderId = GetNextId();
			responders.Add(responderId,responder);
			return responderId;
		}
		
		/// <summary>
		/// Returns null for an unknown or already fetched id; a found responder is removed, so a
		/// second call with the same id gets null.
		/// </summary>
		public Responder GetAtIndex(int i) {
			Responder retResponder = null;
			if (responders.TryGetValue(i, out retResponder))
			{
				responders.Remove(i);	
			}
			
			return retResponder;
		}
		
		private int GetNextId() {return id++;}
	}
}
