/*
 * Queues email alerts and sends them one at a time on a background thread, retrying failures. A
 * single lazily created instance holds the pending list and the current sender thread, both
 * guarded by sync. Add starts a sender thread when none is running, and SendMessages takes
 * messages from the front until the list is empty, then clears the thread field and ends. Abort,
 * also registered with TViewExit, stops that thread and drops what is pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TView.Properties;

namespace TView
{
	public  class EmailAlertQueue
	{
		public  class Message
		{
			protected Message()
			{
				state = MessageState.INIT;
				summary = "";
				body = "";
				retries = 0;
				sent = DateTime.Now;
				sendto = "";
			}

			protected void set_summary(string summary)
			{
				this.summary = summary;
			}

			protected void set_sendto(string sendto)
			{
				this.sendto = sendto;
			}

			protected void set_body(string body)
			{
				this.body = body;
			}

			public Message(string summary, string body, string email)
			{
				state = MessageState.INIT;
				this.summary = summary;
				this.body = body;
				retries = 0;
				sent = DateTime.Now;
				sendto = email;
			}

			public string			Summary => summary;
			public string			Body => body;
			public string			Sendto => sendto;
			public MessageState	State { get => state; set => state = value; }
			public DateTime		Sent { get => sent; set => sent = value; }
			public int				Retries { get => retries; set => retries = value; }

			private	MessageState	state;
			private	string		summary;
			private	string		body;
			private	int			retries;
            private DateTime	sent;
			private string sendto;

			public enum MessageState
			{
				INIT,
				DOWNLOAD_QUEUED,
				DOWNLOADING,
				QUEUED,
				QUEUE_FAILED,
				SENDING,
				SENT,
				SEND_FAILED
			};

		};

		private	    object	sync;
		private	    Thread	thread;
		private	    List<Message>	messages;

		static object syncRoot = new Object();
		static volatile EmailAlertQueue instance = null;

		private EmailAlertQueue()
		{
			sync = new object();
			messages = new List<Message>();
			thread = null;
		}

		public static bool IsInitialized => !ReferenceEquals(instance,null);

		public	static	EmailAlertQueue	Instance
		{
			get {
		        // Double-checked locking: the outer test skips the lock once the instance exists,
		        // and the inner test stops two threads that both saw null from each creating one.
		        // Only the call that creates the instance registers the exit callback.
		        if (ReferenceEquals(instance,null)) {
		            lock (syncRoot) {
		                if (ReferenceEquals(instance,null)) {
		                    instance = new EmailAlertQueue();
				    if (instance != null)
					TViewExit.AddCallback(AbortIgnoreErrors);
		                }
            	            }
        	        }
		        return instance;
		    }
		}

		private	void	SendMessages()
		{
			while (true)
			{
			    Message message;
			    lock (sync)
			    {
				if (messages.Count == 0)
				{
				    // Clearing thread under the same lock that Add uses to append and test it
				    // means a newly added message is either picked up by this loop or starts a new
				    // sender.
				    thread = null;
				    return;
				}

				message = messages[0];
				messages.RemoveAt(0);
			    }

			    message.State	= Message.MessageState.SENDING;

			    try
			    {
				EmailAlertSingleton.Send(message.Body,message.Sendto);
				message.State	= Message.MessageState.SENT;
			    }
			    catch (System.Threading.ThreadAbortException e)
			    {
				lock (sync)
				{
				    // An aborted send goes back to the tail with one more retry, and the thread
				    // ends without clearing thread; Abort resets that field.
				    message.Retries++;
				    message.State	= Message.MessageState.QUEUED;
				    messages.Add(message);
				}
				Console.WriteLine(e.Message);
				return;
			    }
			    catch (Exception e)
			    {
				Debug.log("Failed to send email alert on attempt " + message.Retries.ToString() + ": " + e.Message + Environment.NewLine + e.StackTrace);

			    	// With EmailAlertRetries of 2, failures at Retries 0 and 1 requeue the message
			    	// at the tail, and the third failure gives up. That makes three attempts, with
			    	// no wait between them and other queued messages sent in between.
			    	if (message.Retries >= Settings.Default.EmailAlertRetries)
				{
				    message.State	= Message.MessageState.SEND_FAILED;
				    Debug.log("Giving up");
				    continue;
				}

				lock (sync)
				{
				    message.Retries++;
				    message.State	= Message.MessageState.QUEUED;
				    messages.Add(message);
				}
				continue;
			    }
			}
	    }

	    private	void	Add(string summary, string body, string email)
	    {
		Message	message = new Message(summary,body,email);
		// The message is logged before queueing, so one dropped for a full queue still appears in
		// the log.
		EmailAlertLog.add(message);
		Add(message);
	    }

	    private	void	Add(Message message)
            {
                Debug.status("Sending email alert.");
                lock (sync)
                {
                    // The test is greater-than, so with EmailAlertQueueLength 10 an eleventh
                    // pending message is still accepted and the twelfth is dropped as
                    // QUEUE_FAILED.
                    if (messages.Count > Settings.Default.EmailAlertQueueLength)
                    {
                        message.State = Message.MessageState.QUEUE_FAILED;
                        Debug.log("Cannot add another email alert, current message queue length exceeded "+Settings.Default.EmailAlertQueueLength.ToString()+".  Alert dropped!!!");
                        return;
                    }

                    message.State	= Message.MessageState.QUEUED;
                    messages.Add(message);

                    if (thread == null)
                    {
                        thread = new Thread(SendMessages);
                        thread.Start();
                    }
                }
            }

        // add to the singleton so it can be disabled if alerts are not enabled
        public  static  void    AddMessage(string summary, string body, string email)
        {
            // With alerts disabled nothing is logged or queued, and the queue instance is not
            // created.
            if (EmailAlertSingleton.Instance.AlertsEnabled)
	        Instance.Add(summary,body,email);
        }

        public	static	void		AddMessage(Message message)
        {
            if (EmailAlertSingleton.Instance.AlertsEnabled)
	        Instance.Add(message);
        }

	public	static	void	Abort()
	{
		// Aborts the sender and waits up to 3000 ms for it to stop outside the lock, which its
		// handler takes to queue the message back; then clears the pending alerts, that one too.
		Thread sender;
		lock (Instance.sync)
		{
			sender = Instance.thread;
		}
	 	if (sender != null)
	 	{
			sender.Abort();
			sender.Join(3000);
	 	}
		lock (Instance.sync)
		{
			Instance.messages.Clear();
			Instance.thread	= null;
		}
	}

	public	static	void	AbortIgnoreErrors()
	{
	    try
	    {
		Abort();
	    }
	    catch (Exception e)
	    {
		// Errors from Abort are written to the console instead of reaching the caller, which
		// includes the TViewExit callback.
		Console.Write(e.Message + Environment.NewLine + e.StackTrace);
	    }
	}
    }
}
