/*
 * Sends change notifications about code systems and value sets to the eventing service on
 * background threads. NotificationManager hands out one shared NotificationProxy. The proxy's
 * static constructor builds the eventing service and reads the NotificationIndicator setting once.
 * Together they set a flag that every instance reads. The public Notify methods wrap an ID, an
 * operation and a time in a request object and queue it on the thread pool. NotifyWorker then
 * turns the request into a SOAP message and fires it to the subscriptions.
 */
using System;
using System.Reflection;
using System.ServiceModel.Channels;
using MinoTia.EVS.CTSEventing;
using MinoTia.Tracing;
using MinoTia.WSEventing;
using Minotia.Configuration;
using System.Threading;

namespace MinoTia.EVS.CTSEdit
{
    public static class NotificationManager
    {
        /// <summary>
        /// Guards creation of the shared proxy; it is public, so other code that locks on it
        /// contends with the property below.
        /// </summary>
        public static object lockObj=new object();

        private static NotificationProxy proxy=null;

        /// <summary>
        /// Check and create happen under the same lock, so two threads reading this at once both
        /// get the same instance. The trace exit in the finally block runs after the return value
        /// is taken.
        /// </summary>
        public static NotificationProxy Notification
        {
            get
            {
                DateTime start = DateTime.UtcNow;

                if (IWTrace.IsEntryEnabled)
                {
                    IWTrace.Entry(MethodBase.GetCurrentMethod(), start);
                }
            
                try
                {
                    lock (lockObj)
                    {
                        if (proxy == null)
                        {
                            proxy = new NotificationProxy();
                        }

                        return proxy;
                    }
                }
                finally
                {
                    if (IWTrace.IsExitEnabled)
                    {
                        IWTrace.Exit(MethodBase.GetCurrentMethod(), DateTime.UtcNow, start);
                    }
                }
            }
        }
    }

    /// <summary>
    /// All instances share the static flag and service, so any instance behaves the same.
    /// </summary>
    public class NotificationProxy
    {
        /// <summary>
        /// Written only in the static constructor and read without a lock by every Notify method.
        /// </summary>
        private static bool notificationInd = false;        
        private static NotificationManagerService manager = null;
        
        /// <summary>
        /// Runs once, before the first use of the type, so a later change to the setting is not
        /// seen here.
        /// </summary>
        static NotificationProxy()
        {
            DateTime start = DateTime.UtcNow;

            if (IWTrace.IsEntryEnabled)
            {
                IWTrace.Entry(MethodBase.GetCurrentMethod(), start);
            }

            try
            {
                // A failure to build the eventing service is written to the console and leaves
                // manager null, which keeps notifications off.
                try
                {
                    manager = new NotificationManagerService();
                }
                catch (Exception error)
                { 
                    Console.WriteLine(error.Message);
                }

                // A missing NotificationIndicator setting, or a value other than true or false,
                // leaves notifications off.
                string indicator = ConfigurationManager.ServiceAppSettings["NotificationIndicator"];

                // Set before the guarded parse so the flag stays false when the setting or the
                // service is missing. bool.TryParse also writes false for text such as "yes",
                // while "True" or "true" give true.
                notificationInd = false;

                if (indicator != null && manager != null)
                    bool.TryParse(indicator, out notificationInd);
            }
            finally
            {
                if (IWTrace.IsExitEnabled)
                {
                    IWTrace.Exit(MethodBase.GetCurrentMethod(), DateTime.UtcNow, start);
                }
            }
        }

        private void Notify(NotificationInfo notification)
        {
            DateTime start = DateTime.UtcNow;

            if (IWTrace.IsEntryEnabled)
            {
                IWTrace.Entry(MethodBase.GetCurrentMethod(), start);
            }

            try
            {
                if (notificationInd)
                {
                    ThreadPool.QueueUserWorkItem(NotifyWorker, notification);
                }
            }
            finally
            {
                if (IWTrace.IsExitEnabled)
                {
                    IWTrace.Exit(MethodBase.GetCurrentMethod(), DateTime.UtcNow, start);
                }
            }
        }

        /// <summary>
        /// Returns at once and sends later on a pool thread. A null or empty ID is dropped
        /// silently. The operation is passed on unchecked. For example, ("X", t, "update") queues a
        /// request with OccuringTime t and a CodeSystemEventInfo with Operation "update" and
        /// CodeSystemID "X".
        /// </summary>
        public void NotifyCodeSystem(string codeSystemID, DateTime occuringTime,string operation)
        {
            DateTime start = DateTime.UtcNow;

            if (IWTrace.IsEntryEnabled)
            {
                IWTrace.Entry(MethodBase.GetCurrentMethod(), start);
            }

            try
            {
                if (notificationInd)
                {
                    if (!string.IsNullOrEmpty(codeSystemID))
                    {
                        ThreadPool.QueueUserWorkItem(NotifyWorker, new NotificaInfoRequest(new CodeSystemEventInfo(operation, codeSystemID), occuringTime));
                    }
                }
            }
            finally
            {
                if (IWTrace.IsExitEnabled)
                {
                    IWTrace.Exit(MethodBase.GetCurrentMethod(), DateTime.UtcNow,start);
                }
            }
        }

       /// <summary>
       /// Same path as NotifyCodeSystem, but it wraps the ID in a ValueSetIEventInfo, so the body
       /// carries a ValueSetID element.
       /// </summary>
       public void NotifyValueSet(string valueSetID, DateTime occuringTime,string operation)
        {
            DateTime start = DateTime.UtcNow;

            if (IWTrace.IsEntryEnabled)
            {
                IWTrace.Entry(MethodBase.GetCurrentMethod(), start);
            }

            try
            {
                if (notificationInd)
                {
                    if (!string.IsNullOrEmpty(valueSetID))
                    {
                        ThreadPool.QueueUserWorkItem(NotifyWorker, new NotificaInfoRequest(new ValueSetIEventInfo(operation, valueSetID), occuringTime));
                    }
                }
            }
            finally
            {
                if (IWTrace.IsExitEnabled)
                {
                    IWTrace.Exit(MethodBase.GetCurrentMethod(), DateTime.UtcNow, start);
                }
            }
        }

       /// <summary>
       /// Every failure here, such as a serialization error or a failed send, is written to the
       /// console and not thrown, so background sends never surface to the editor.
       /// </summary>
       private void NotifyWorker(Object state)
       {
           DateTime start = DateTime.UtcNow;

           if (IWTrace.IsEntryEnabled)
           {
               IWTrace.Entry(MethodBase.GetCurrentMethod(), start);
           }

           try
           {
               // A state of any other type yields null here.
               NotificaInfoRequest notification = state as NotificaInfoRequest;
               try
               {
                   // Sent as the SOAP action of the outgoing message.
                   string actionValue = "http://cts.notify.changes";
                   // CreateMessage serializes the request with the DataContractSerializer into a
                   // SOAP 1.2 envelope with WS-Addressing 1.0 headers. Work is only queued when
                   // the flag is true, and the flag needs a built service.
                   manager.FireSubscription(Message.CreateMessage(MessageVersion.Soap12WSAddressing10, actionValue, notification));
               }
               catch (Exception error)
               {
                   Console.WriteLine(error.Message);
               }
           }
           finally
           {
               if (IWTrace.IsExitEnabled)
               {
                   IWTrace.Exit(MethodBase.GetCurrentMethod(), DateTime.UtcNow, start);
               }
           }       
       }
    }
}
