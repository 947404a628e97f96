using System;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using MinoTia.Tracing;
using Minotia.Configuration;

namespace MinoTia.WSEventing
{
    /// <summary>
    /// The WS-Eventing service's delivery side: sends each notification, over HTTP as SOAP 1.2
    /// with WS-Addressing 1.0, to every subscriber's NotifyTo address.
    /// </summary>
    public class NotificationManagerService
    {
        private EndpointAddress[] subscribers;
        private IChannelFactory<IRequestChannel> factory;

        /// <summary>
        /// The service setting Subscribers lists the NotifyTo addresses, separated by spaces; a
        /// missing one means no subscribers. A malformed address throws.
        /// </summary>
        public NotificationManagerService()
        {
            DateTime start = DateTime.UtcNow;

            if (IWTrace.IsEntryEnabled)
            {
                IWTrace.Entry(MethodBase.GetCurrentMethod(), start);
            }

            try
            {
                string setting = ConfigurationManager.ServiceAppSettings["Subscribers"] ?? string.Empty;

                subscribers = Array.ConvertAll(setting.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), address => new EndpointAddress(address));
                factory = new CustomBinding(new TextMessageEncodingBindingElement(MessageVersion.Soap12WSAddressing10, Encoding.UTF8), new HttpTransportBindingElement()).BuildChannelFactory<IRequestChannel>(new BindingParameterCollection());
                factory.Open();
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
        /// Sends a copy of the message to each subscriber in turn; a subscriber answers 202 Accepted
        /// with an empty body, so no reply is read. A failed send throws to the caller.
        /// </summary>
        public void FireSubscription(Message message)
        {
            DateTime start = DateTime.UtcNow;

            if (IWTrace.IsEntryEnabled)
            {
                IWTrace.Entry(MethodBase.GetCurrentMethod(), start);
            }

            try
            {
                MessageBuffer buffer = message.CreateBufferedCopy(int.MaxValue);

                foreach (EndpointAddress subscriber in subscribers)
                {
                    IRequestChannel channel = factory.CreateChannel(subscriber);

                    try
                    {
                        channel.Open();
                        channel.Request(buffer.CreateMessage());
                        channel.Close();
                    }
                    catch
                    {
                        channel.Abort();
                        throw;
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
    }
}
