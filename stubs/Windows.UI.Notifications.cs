// Stands in for the Windows Runtime toast API (Windows.UI.Notifications), which is not served for
// net48 on these machines. Nothing is drawn on screen: the notifier keeps every toast it was
// shown in the history of its application, where it can be read back.
using System;
using System.Collections.Generic;
using Windows.Data.Xml.Dom;
using Windows.Foundation;

namespace Windows.UI.Notifications
{
    /// <summary>
    /// Toast templates. The values are those of the Windows Runtime.
    /// </summary>
    public enum ToastTemplateType
    {
        /// <summary>
        /// One bold line of text then one line of regular text.
        /// </summary>
        ToastText02 = 5
    }

    /// <summary>
    /// Why a toast left the screen. The values are those of the Windows Runtime.
    /// </summary>
    public enum ToastDismissalReason
    {
        UserCanceled = 0,
        ApplicationHidden = 1,
        TimedOut = 2
    }

    public class ToastDismissedEventArgs
    {
        public ToastDismissalReason Reason { get; internal set; }
    }

    public class ToastFailedEventArgs
    {
        public Exception ErrorCode { get; internal set; }
    }

    public class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; private set; }

#pragma warning disable CS0067 // Raised by the Windows shell; nothing raises them here.
        public event TypedEventHandler<ToastNotification, object> Activated;
        public event TypedEventHandler<ToastNotification, ToastDismissedEventArgs> Dismissed;
        public event TypedEventHandler<ToastNotification, ToastFailedEventArgs> Failed;
#pragma warning restore CS0067
    }

    /// <summary>
    /// Shows toasts for one application.
    /// </summary>
    public class ToastNotifier
    {
        private readonly string m_ApplicationId;

        internal ToastNotifier(string applicationId)
        {
            m_ApplicationId = applicationId;
        }

        public void Show(ToastNotification notification)
        {
            ToastNotificationManager.History.Add(m_ApplicationId, notification);
        }
    }

    /// <summary>
    /// The toasts that were shown, per application.
    /// </summary>
    public class ToastNotificationHistory
    {
        private readonly Dictionary<string, List<ToastNotification>> m_Shown = new Dictionary<string, List<ToastNotification>>();

        internal void Add(string applicationId, ToastNotification notification)
        {
            lock (m_Shown)
            {
                List<ToastNotification> shown;
                if (!m_Shown.TryGetValue(applicationId, out shown))
                {
                    shown = new List<ToastNotification>();
                    m_Shown.Add(applicationId, shown);
                }
                shown.Add(notification);
            }
        }

        /// <summary>
        /// Returns the toasts shown for the application, oldest first.
        /// </summary>
        public IReadOnlyList<ToastNotification> GetHistory(string applicationId)
        {
            lock (m_Shown)
            {
                List<ToastNotification> shown;
                return m_Shown.TryGetValue(applicationId, out shown) ? shown.ToArray() : new ToastNotification[0];
            }
        }
    }

    public static class ToastNotificationManager
    {
        private static readonly ToastNotificationHistory m_History = new ToastNotificationHistory();

        public static ToastNotificationHistory History
        {
            get { return m_History; }
        }

        /// <summary>
        /// Returns the empty content of the template: one text element per line of the template.
        /// </summary>
        public static XmlDocument GetTemplateContent(ToastTemplateType type)
        {
            var content = new XmlDocument();
            content.LoadXml("<toast><visual><binding template=\"" + type + "\"><text id=\"1\"></text><text id=\"2\"></text></binding></visual></toast>");
            return content;
        }

        /// <summary>
        /// Returns the notifier of the calling process, whose application id is its executable's
        /// name.
        /// </summary>
        public static ToastNotifier CreateToastNotifier()
        {
            return new ToastNotifier(AppDomain.CurrentDomain.FriendlyName);
        }

        public static ToastNotifier CreateToastNotifier(string applicationId)
        {
            return new ToastNotifier(applicationId);
        }
    }
}
