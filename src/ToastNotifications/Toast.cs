/*
 * Shows a Windows toast notification with a title and a line of text and reports what happens to
 * it through this class's own events. Show fills the ToastText02 template, and on Windows 10 or
 * newer switches the binding to ToastGeneric and adds a launch value and one button with
 * background activation. The notification's Activated, Dismissed and Failed events are handled
 * here and raised again with this Toast as sender, after the dismissal reason is mapped to
 * DismissalReason and a failure is turned into a message string.
 */
using System;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

namespace ToastNotifications
{
    public class Toast
    {
        public int Version;
        public string Title, Text, Action_Url, Image_Url, Button_Text;

        public delegate void ActivatedDelegate(Toast sender);
        public event ActivatedDelegate Activated;
        public delegate void DismissedDelegate(Toast sender, DismissalReason reason);
        public event DismissedDelegate Dismissed;
        public delegate void FailedDelegate(Toast sender, string error);
        public event FailedDelegate Failed;

        public void Show(string AppID)
        {
            var content = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastText02);
            var texts = content.GetElementsByTagName("text");
            // The template's first two text elements take Title and Text; if fewer exist, neither
            // is filled.
            if (texts.Length >= 2)
            {
                texts[0].AppendChild(content.CreateTextNode(Title));
                texts[1].AppendChild(content.CreateTextNode(Text));
            }

            if (OsVersion.IsTenOrNewer)
            {
                var binding = content.GetElementsByTagName("binding");
                if (binding.Length > 0)
                {
                    ((XmlElement)binding[0]).SetAttribute("template", "ToastGeneric");
                }

                var toast = content.GetElementsByTagName("toast");
                if (texts.Length > 0)
                {
                    var toastElement = (XmlElement)toast[0];
                    // The launch value and the button's arguments are fixed strings; only the
                    // button label comes from Button_Text.
                    toastElement.SetAttribute("launch", "app-defined-string");
                    var actions = (XmlElement)toastElement.AppendChild(content.CreateElement("actions"));
                    var action = (XmlElement)actions.AppendChild(content.CreateElement("action"));
                    action.SetAttribute("activationType", "background");
                    action.SetAttribute("content", Button_Text);
                    action.SetAttribute("arguments", "details");
                }
            }

            var notification = new ToastNotification(content);
            notification.Activated += ToastActivated;
            notification.Dismissed += ToastDismissed;
            notification.Failed += ToastFailed;
            // A null or empty AppID uses the notifier created without an id; otherwise the
            // notifier for that id shows the toast.
            if (string.IsNullOrEmpty(AppID)) ToastNotificationManager.CreateToastNotifier().Show(notification);
            else ToastNotificationManager.CreateToastNotifier(AppID).Show(notification);
        }
        private void ToastActivated(ToastNotification sender, object e)
        {
            if (Activated != null) Activated(this);
        }
        private void ToastDismissed(ToastNotification sender, ToastDismissedEventArgs e)
        {
            // Starting at UserCanceled means any platform reason without a case below is reported
            // as a user cancel.
            var Reason = DismissalReason.UserCanceled;
            switch (e.Reason)
            {
                case ToastDismissalReason.ApplicationHidden:
                    Reason = DismissalReason.ApplicationHidden;
                    break;
                case ToastDismissalReason.UserCanceled:
                    Reason = DismissalReason.UserCanceled;
                    break;
                case ToastDismissalReason.TimedOut:
                    Reason = DismissalReason.TimedOut;
                    break;
            }
            if (Dismissed != null) Dismissed(this, Reason);
        }
        private void ToastFailed(ToastNotification sender, ToastFailedEventArgs e)
        {
            // Subscribers get null instead of a message when the platform supplies no error
            // object.
            if (Failed != null) Failed(this, e.ErrorCode != null ? e.ErrorCode.Message : null);
        }

        public enum DismissalReason
        {
            UserCanceled,
            ApplicationHidden,
            TimedOut
        }
    }
}
