/*
 * Asks a web registry for the devices registered to this app and reports them through
 * DiscoveryComplete. Execute starts an asynchronous GET; RespCallback opens the response stream;
 * ReadCallBack reads it in 1024-byte blocks into the shared RequestState until the stream ends,
 * then ParseWebResponse turns the JSON into devices. A failed request or a reply that cannot be
 * parsed raises DiscoveryComplete with null instead of a list.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Net;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Text;
using UnityEngine;
using ObtaNo.IO;
using ObtaNo.Devices;
using ObtaNo.Util.Logging;
using LitJson; 

namespace ObtaNo.Discovery
{
	public class WebGetDevicesOperation : IDiscoveryOperation 
	{
		private const int BUFFER_SIZE = 1024;
	    public  event DiscoveryCompleteEvent DiscoveryComplete;
		
		protected string HostURL;
		protected MonoBehaviour owner;	

		public WebGetDevicesOperation(string URL)
		{
			HostURL = URL;
		}
		
		public void Execute()
		{
			// The app id from SettingsManager selects which app's devices the registry lists.
			string url = this.HostURL + "?action=list&app=" + SettingsManager.UID;
			
			WebRequest httpWebRequest = WebRequest.Create(url);			
			RequestState reqstate = new RequestState();
			reqstate.Request = httpWebRequest;
			// The RequestState travels as the async state and carries the request, buffer,
			// decoding state and collected text between callbacks.
			httpWebRequest.BeginGetResponse(new AsyncCallback(RespCallback), reqstate);
			
		}

        protected void RespCallback(IAsyncResult ar)
        {
			log.Debug("got response");
            RequestState reqstate = (RequestState)ar.AsyncState;
            WebRequest webRequest = reqstate.Request;

            try
            {
                WebResponse resp = webRequest.EndGetResponse(ar);
                Stream s = resp.GetResponseStream();
                reqstate.ResponseStream = s;
                // This starts a loop: each completed read calls ReadCallBack, which issues the
                // next read.
                s.BeginRead(reqstate.BufferRead, 0, BUFFER_SIZE, new AsyncCallback(ReadCallBack), reqstate);
            }
            catch (WebException e)
            {
                // An unreachable registry or an HTTP error completes the discovery with no list.
                log.Error(e.Message);
                if (DiscoveryComplete != null)
                    DiscoveryComplete(null);
            }

        }


		
        protected void ReadCallBack(IAsyncResult ar)
        {
			log.Debug("reading callback");
			
			RequestState reqState = (RequestState)ar.AsyncState;
			Stream responseStream = reqState.ResponseStream;
            int read = responseStream.EndRead(ar);

            // A read of zero bytes marks the end of the stream; anything more is decoded, appended
            // to RequestData and followed by another read.
            if (read > 0)
            {
                Char[] charBuffer = new Char[BUFFER_SIZE];
                int len = reqState.StreamDecode.GetChars(reqState.BufferRead, 0, read, charBuffer, 0);   
                            
				String str = new String(charBuffer, 0, len);
                reqState.RequestData.Append(str);
                log.Debug(reqState.RequestData.ToString());
				responseStream.BeginRead(reqState.BufferRead, 0, BUFFER_SIZE, new AsyncCallback(ReadCallBack), reqState);
                
            }
            else
            {
                

                try
                {
                    if (reqState.RequestData.Length > 0)
                    {
                        ParseWebResponse(reqState.RequestData.ToString());
                    }
                }
                catch (Exception e)
                {
                    // A reply that does not parse completes the discovery with no list, as a failed request does.
                    log.Error(e.Message);
                    if (DiscoveryComplete != null)
                        DiscoveryComplete(null);
                }
                finally
                {
                    // Close down the response stream
                    responseStream.Close();
                }
				
            }
        }
		
		/// <summary>
		/// Parses the web response.
		/// </summary>
		protected void ParseWebResponse(String str)
		{
			// The body must be a JSON array of objects whose keys match ResponseDeviceNode's
			// fields.
			ResponseDeviceNode[] devices = JsonMapper.ToObject<ResponseDeviceNode[]>(str);			
			
			List<BMDevice> list = new List<BMDevice>();
			foreach (ResponseDeviceNode node in devices) {
			
				// check to see if it is a PC from Bindings
				if (node.type != "5") {
					// type holds a number as text that is cast to DeviceType to pick the factory;
					// a non-numeric type throws, which ReadCallBack turns into
					// DiscoveryComplete(null).
					BMDevice device = DeviceFactory.GetFactory((DeviceType)int.Parse(node.type)).NewDevice(node.name, node.id);
					// Channels are built from the local address and both ports; a malformed
					// address also throws.
					device.CreateChannels(new BMAddress(System.Net.IPAddress.Parse(node.localAddress), node.unreliablePort, node.reliablePort));
					device.UpdateConnectionState(ConnectionState.AVAILABLE);
					list.Add(device);
				}
			}
			
			// Subscribers get the list even when it is empty.
			if (DiscoveryComplete != null)
				DiscoveryComplete(list);
		}
        private static ILogger log = LoggerFactory.GetLogger("WebGetDevicesOp");
	
	}

    public class ResponseDeviceNode
    {
        public String type;
        public String id;
        public String name;
        public String applicationId;
        public String address;
        public String localAddress;
        public int unreliablePort;
        public int reliablePort;
    }

}
