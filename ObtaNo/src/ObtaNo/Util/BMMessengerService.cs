/*
 * Queues internal messages raised by registered messengers and delivers them on whichever thread
 * calls ProcessMessages. AddMessenger subscribes to a messenger's event, whose handler appends a
 * record under messageLock. ProcessMessages moves every queued record out under the same lock. It
 * then calls each sender's HandleInternalMessage in arrival order. getInstance lazily creates the
 * single instance, whose constructor registers it with NetChannel.
 */
using System.Collections.Generic;
using ObtaNo.Util.Logging;
using ObtaNo.IO;

namespace ObtaNo.Util
{
	public class BMMessengerService
	{
		private struct MessageStruct {
			public BMInternalMessenger sender;
			public string opName;
			public object[] parameters;
		};
		
		private List<MessageStruct> MessageList;
		
		protected bool running = true;
		
		private readonly object messageLock = new object();
		
		public static volatile bool hasMessage;
		
		protected static BMMessengerService _instance = null;
		
		public static BMMessengerService getInstance() {
			if (_instance == null) {
				_instance = new BMMessengerService();
			}
			return _instance;
		}
		
		private static ILogger logger = LoggerFactory.GetLogger("BMMessengerService");
		
		public event BMInternalMessageEvent InternalMessage;
	
		protected BMMessengerService() {
			NetChannel.messengerService = this;
			MessageList = new List<MessageStruct>();			
			running = true;
		}
		
		public void ProcessMessages()
		{
			List<MessageStruct> messagesToSend = new List<MessageStruct>();

			// Handlers run after the lock is released, so messages added during dispatch, by them
			// or other threads, wait for the next call.
			lock (messageLock) {
				if (MessageList.Count > 0) {
					int messageCount = MessageList.Count;
	
					for (int i = 0; i < messageCount; i++) {
						MessageStruct mess = MessageList[0];
					
						messagesToSend.Add (mess);
									
						MessageList.RemoveAt (0);
					}
				}
			}
			
			for (int i = 0; i < messagesToSend.Count; i++) {
				MessageStruct mess = messagesToSend [i];
				mess.sender.HandleInternalMessage (mess.sender, mess.opName, mess.parameters);
			}
		}
		
		public void AddMessenger(BMInternalMessenger messenger) {
			messenger.BMInternalMessage += new BMInternalMessageEvent(messenger_BMInternalMessage);
		}

		private void messenger_BMInternalMessage (BMInternalMessenger sender, string messageId, params object[] parameters)
		{
			MessageStruct mess = new MessageStruct ();
			mess.opName = messageId;
			mess.parameters = parameters;
			mess.sender = sender;
			
			lock (messageLock) {
				MessageList.Add (mess);
			}
		}
	}
}
