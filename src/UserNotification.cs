/*
 * Fetches a JSON notification from a dashboard URL read from RegProperties and shows it as a
 * Windows toast when its version is newer than the last one shown. GetUserNotification runs the
 * whole chain on a new thread. GetRequestJson downloads the text, GetRequestUserNotification
 * deserializes it, ShowUserNotification builds and shows the toast, and Toast_Activated opens its
 * link when the user clicks. Each step logs its own exceptions and returns an empty or null
 * result, so a failure at any point just means no toast.
 */
using System;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Web.Script.Serialization;
using System.Reflection;
using ToastNotifications;
using System.Net;

namespace AlriNo
{
    public class UserNotification
    {
        /// <summary>
        /// Chunk data
        /// </summary>
        public struct UserNotificationChunkData
        {
            public Int32 Version;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 200)]
            public char[] Title;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
            public char[] Text;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
            public char[] ActionUrl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000)]
            public char[] ImageUrl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public char[] ButtonText;
        }
        /// <summary>
        /// JavaScriptSerializer matches JSON property names to these field names, so the payload
        /// must use Version, Title, Text, Action_Url, Image_Url and Button_Text inside a
        /// Notification object.
        /// </summary>
        public struct UserNotificationData
        {
            public Int32 Version;
            public string Title;
            public string Text;
            public string Action_Url;
            public string Image_Url;
            public string Button_Text;
        }

        public struct UserNotificationRoot
        {
            public UserNotificationData Notification;
        }

        /// <summary>
        /// Get Request User Notification
        /// </summary>
        public static void GetUserNotification()
        {
            try
            {
                // Runs on a separate thread so the HTTP request and the possible five-second wait
                // in ShowUserNotification do not block the caller.
                Thread thread = new Thread(() =>
                {
                    UserNotificationRoot? unRootNullable = GetRequestUserNotification();
                    if (unRootNullable != null)
                    {
                        UserNotificationRoot unRoot = unRootNullable.Value;
                        UserNotificationData unData = unRoot.Notification;
                        int notificationVersion = RegProperties.UserNotificationVersion;
                        // Only a strictly greater version is shown: with 3 stored, version 4 is
                        // shown and stored, while 3 or lower is skipped. ShowUserNotification
                        // catches its own exceptions, so the version is stored even when showing
                        // the toast logs an error.
                        if (unData.Version > notificationVersion)
                        {
                            ShowUserNotification(unRoot);
                            RegProperties.UserNotificationVersion = unData.Version;
                        }
                    }
                });
                thread.Start();
            }
            catch (Exception exc)
            {
                AppHelper.LogAppend(exc);
            }
        }

        /// <summary>
        /// Request User Notification
        /// </summary>
        public static UserNotificationRoot? GetRequestUserNotification()
        {
            UserNotificationRoot? unRoot = null;
            try
            {
                string sUserNotificationJson = GetRequestJson();
                if (!string.IsNullOrEmpty(sUserNotificationJson))
                {
                    unRoot = new JavaScriptSerializer().Deserialize<UserNotification.UserNotificationRoot>(sUserNotificationJson);
                }
            }
            catch (Exception exc)
            {
                AppHelper.LogAppend(exc);
            }

            return unRoot;
        }

        /// <summary>
        /// Show User Notification Alert
        /// </summary>
        public static void ShowUserNotification(UserNotificationRoot unRoot)
        {
            try
            {
                const string APP_ID = "TelteLix.MaxxAudio.AlriNo";

                const string shortcutName = "AlriNo.lnk";
                string assemblyLocation = Assembly.GetExecutingAssembly().Location;
                Guid toastActivatorCLSID = typeof(NotificationActivator).GUID;

                // The shortcut carries the app ID and the activator class ID the toast is shown
                // under. When the helper returns true, the thread waits five seconds before
                // showing the toast.
                if (NotificationHelper.CheckInstallShortcut(shortcutName, assemblyLocation, "", APP_ID, toastActivatorCLSID))
                {
                    Thread.Sleep(5000);
                }

                UserNotificationData unData = unRoot.Notification;
                Toast toast = new Toast
                {
                    Version = unData.Version,
                    Title = unData.Title,
                    Text = unData.Text,
                    Action_Url = unData.Action_Url,
                    Image_Url = unData.Image_Url,
                    Button_Text = unData.Button_Text
                };
                toast.Activated += Toast_Activated;
                toast.Failed += Toast_Failed;
                toast.Show(APP_ID);
            }
            catch (Exception exc)
            {
                AppHelper.LogAppend(exc);
            }
        }

        private static void Toast_Failed(Toast sender, string error)
        {
            AppHelper.LogAppend(new Exception("ToastNotifications.Toast: " + error));
        }

        private static void Toast_Activated(Toast sender)
        {
            try
            {
                string action_url = sender.Action_Url;
                if (!string.IsNullOrEmpty(action_url))
                {
                    Uri actionUri;
                    // Only absolute http or https addresses are opened; relative text or other
                    // schemes, such as file paths, are ignored. Process.Start hands the URL to the
                    // shell's default handler.
                    if (Uri.TryCreate(action_url, UriKind.Absolute, out actionUri)
                        && (actionUri.Scheme == Uri.UriSchemeHttp || actionUri.Scheme == Uri.UriSchemeHttps))
                    {
                        System.Diagnostics.Process.Start(action_url);
                    }
                }
            }
            catch (Exception exc)
            {
                AppHelper.ErrorHandler(exc, true);
            }
        }

        /// <summary>
        /// Get Request Json
        /// </summary>
        private static string GetRequestJson()
        {
            string sJson = "";
            try
            {
                string sAppPrimaryDashboardURL = RegProperties.AppPrimaryDashboardUrl;
                if (!string.IsNullOrEmpty(sAppPrimaryDashboardURL))
                {
                    HttpWebRequest request = WebRequest.Create(sAppPrimaryDashboardURL + @"/TorritixUpdates.json") as HttpWebRequest;
                    if (request != null)
                    {
                        using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                        {
                            // GetResponse already throws WebException for error statuses, so this
                            // check catches other non-OK responses, such as 204, and sends them to
                            // the log as well.
                            if (response.StatusCode != HttpStatusCode.OK)
                            {
                                throw new Exception(string.Format("Server error (HTTP {0}: {1}).",
                                    response.StatusCode, response.StatusDescription));
                            }
                            using (Stream stream = response.GetResponseStream())
                            {
                                if (stream != null)
                                {
                                    using (StreamReader reader = new StreamReader(stream))
                                    {
                                        sJson = reader.ReadToEnd();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                AppHelper.LogAppend(exc);
            }

            // Empty text on any failure, which the caller treats as no notification.
            return sJson;
        }

        /// <summary>
        /// Returns exactly length characters. The text is encoded with the system default code
        /// page, then decoded as ASCII so non-ASCII bytes become question marks, then truncated or
        /// padded with zero characters. For example, "Hello" with length 3 gives "Hel", and with
        /// length 7 gives "Hello" plus two zero characters.
        /// </summary>
        private static char[] GetCharArray(string text, int length)
        {
            Byte[] bytes = System.Text.Encoding.Default.GetBytes(text);
            char[] textChars = System.Text.Encoding.ASCII.GetChars(bytes);

            int textLength = textChars.Length;

            char[] chars = new char[length];
            if (chars.Length < textLength) textLength = chars.Length;
            Array.Copy(textChars, chars, textLength);
            return chars;
        }
    }
}
