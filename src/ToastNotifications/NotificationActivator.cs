using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ToastNotifications
{
    /// <summary>
    /// The COM class Windows activates when a toast of this application is clicked. Its CLSID is
    /// the one registered as the LocalServer32 server and carried by the Start-menu shortcut.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(INotificationActivationCallback))]
    [Guid("02028FDB-28B6-4B7A-95ED-1EF43F1FE74D")]
    [ComVisible(true)]
    public class NotificationActivator : INotificationActivationCallback
    {
        /// <summary>
        /// Cookie of the class object registration, passed back when it is revoked.
        /// </summary>
        private static int m_RegistrationCookie;

        /// <summary>
        /// Called with the toast's arguments and the user input, by key.
        /// </summary>
        private static Action<string, Dictionary<string, string>> m_ActivatedAction;

        /// <summary>
        /// Registers type as the class object COM clients get for its CLSID, for as long as this
        /// process runs or until UnregisterComType, and keeps the action each activation calls.
        /// </summary>
        public static void RegisterComType(Type type, Action<string, Dictionary<string, string>> activatedAction)
        {
            m_ActivatedAction = activatedAction;
            m_RegistrationCookie = new RegistrationServices().RegisterTypeForComClients(type,
                RegistrationClassContext.LocalServer, RegistrationConnectionType.MultipleUse);
        }

        /// <summary>
        /// Revokes the registration made by RegisterComType.
        /// </summary>
        public static void UnregisterComType()
        {
            new RegistrationServices().UnregisterTypeForComClients(m_RegistrationCookie);
        }

        public void Activate(string appUserModelId, string invokedArgs, NOTIFICATION_USER_INPUT_DATA[] data, uint count)
        {
            Dictionary<string, string> userInput = new Dictionary<string, string>();
            for (int i = 0; i < count; i++)
            {
                userInput[data[i].Key] = data[i].Value;
            }
            if (m_ActivatedAction != null) m_ActivatedAction(invokedArgs, userInput);
        }
    }
}
