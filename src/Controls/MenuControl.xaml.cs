/*
 * Runs a menu bar of Audio, Voice, Speech and WavesNX buttons that behave as toggles: a click
 * selects one button, clicking it again returns to the home state, and each change of selection is
 * reported through MenuClick. m_LastMenuClick holds the one selected command, and GetMenuCmd maps
 * commands to buttons for highlighting. On load the Audio, Voice and WavesNX buttons are
 * registered with APIConnector for meter and value types. Hover events name the button by its type
 * name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlriNo.Controls
{
    public partial class MenuControl : UserControl, IWavesControl
    {
        public event MenuClickEvent MenuClick;
        public event MenuMouseEvent MenuMouseEnter;
        public event MenuMouseEvent MenuMouseLeave;

        public enum MenuCommand
        {
            MenuHome = 0,
            MenuAudio = 1,
            MenuVoice = 2,
            MenuSpeech = 3,
            MenuWavesNX = 4
        }

        public MenuControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The command whose button is highlighted. It starts as MenuHome, the enum's zero value,
        /// which has no button.
        /// </summary>
        private MenuCommand m_LastMenuClick;

        /// <summary>
        /// Registers the buttons with APIConnector for meter and value updates; the Voice button
        /// and the Audio button are each registered for two value types. Any exception is passed to
        /// AppHelper.ErrorHandler rather than thrown out of the Loaded handler.
        /// </summary>
        private void InitVals()
        {
            try
            {
                APIConnector.LoadControlMeterType(cmdMenuAudio, APIMeterValueType.Meter_Audio_OutputLevel);
                APIConnector.LoadControlMeterType(cmdMenuVoice, APIMeterValueType.Meter_Voice_Beam);
                APIConnector.LoadControlMeterType(cmdMenuWavesNX, APIMeterValueType.Meter_NX_IconHeadPosition);

                APIConnector.LoadControlValueType(cmdMenuAudio, APIValueType.AudioInput);
                APIConnector.LoadControlValueType(cmdMenuVoice, APIValueType.VoiceInput);
                APIConnector.LoadControlValueType(cmdMenuVoice, APIValueType.CaptureDeviceState);
                APIConnector.LoadControlValueType(cmdMenuAudio, APIValueType.SurroundAudioChannels);
            }
            catch (System.Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }
        /// <summary>
        /// Toggle logic, traced from MenuHome: clicking Audio deselects nothing (Home has no
        /// button), selects Audio and raises MenuClick(MenuAudio). Clicking Audio again deselects
        /// it, maps to MenuHome and raises MenuClick(MenuHome). Speech is always treated as Home,
        /// so while Home is current it changes nothing and raises no event.
        /// </summary>
        public void OnMenuClick(MenuCommand command)
        {
            // The old button is cleared first. If the selection then turns out unchanged, the old
            // command must be MenuHome, so this clear was a no-op.
            SetSelected(m_LastMenuClick, false);
            if (command == MenuCommand.MenuSpeech)
            {
                command = MenuCommand.MenuHome;
            }
            if (command == m_LastMenuClick)
            {
                command = MenuCommand.MenuHome;
            }
            if (command != m_LastMenuClick)
            {
                SetSelected(command, true);
                m_LastMenuClick = command;
                if (MenuClick != null) { MenuClick(command); }
            }
        }
        /// <summary>
        /// Returns null for MenuHome and MenuSpeech, which have no highlightable button here, so
        /// callers must check for null.
        /// </summary>
        public IWavesMenuCmd GetMenuCmd(MenuCommand command)
        {
            IWavesMenuCmd Cmd = null;
            switch (command)
            {
                case MenuCommand.MenuAudio:
                    Cmd = cmdMenuAudio;
                    break;
                case MenuCommand.MenuVoice:
                    Cmd = cmdMenuVoice;
                    break;
                case MenuCommand.MenuWavesNX:
                    Cmd = cmdMenuWavesNX;
                    break;
            }
            return Cmd;
        }
        private void SetSelected(MenuCommand command, bool selected)
        {
            IWavesMenuCmd cmd = GetMenuCmd(command);
            if (cmd != null)
            {
                cmd.Selected = selected;
            }
        }
        private void cmdMenuAudio_Click(object sender, RoutedEventArgs e)
        {
            OnMenuClick(MenuCommand.MenuAudio);
        }
        private void cmdMenuVoice_Click(object sender, RoutedEventArgs e)
        {
            OnMenuClick(MenuCommand.MenuVoice);
        }
        private void cmdMenuSpeech_Click(object sender, RoutedEventArgs e)
        {
            OnMenuClick(MenuCommand.MenuSpeech);
        }
        private void cmdMenuWavesNX_Click(object sender, RoutedEventArgs e)
        {
            OnMenuClick(MenuCommand.MenuWavesNX);
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitVals();
        }
        /// <summary>
        /// Maps a sender to its command by the short type name, e.g.
        /// "AlriNo.Controls.VoiceMenuCmd" gives "VoiceMenuCmd" and so MenuVoice. Any other
        /// type gives MenuHome, so renaming a button class silently breaks the mapping.
        /// </summary>
        private MenuCommand GetMenuCommand(object sender)
        {
            MenuCommand command = MenuCommand.MenuHome;
            string str = sender.GetType().ToString();
            int i = str.LastIndexOf(".");
            if (i > 0)
            {
                str = str.Substring(i + 1);
            }
            switch (str)
            {
                case "AudioMenuCmd":
                    command = MenuCommand.MenuAudio;
                    break;
                case "WavesNXMenuCmd":
                    command = MenuCommand.MenuWavesNX;
                    break;
                case "VoiceMenuCmd":
                    command = MenuCommand.MenuVoice;
                    break;
            }
            return command;
        }
        private void MenuCommand_MouseEnter(object sender, MouseEventArgs e)
        {
            // Mouse entered
            MenuCommand command = GetMenuCommand(sender);
            if (MenuMouseEnter != null)
            {
                MenuMouseEnter(command);
            }
        }
        private void MenuCommand_MouseLeave(object sender, MouseEventArgs e)
        {
            // Mouse left the control
            MenuCommand command = GetMenuCommand(sender);
            if (MenuMouseLeave != null)
            {
                MenuMouseLeave(command);
            }
        }
        
        /// <summary>
        /// Both event types carry only the command, not the sender or any mouse data.
        /// </summary>
        public delegate void MenuClickEvent(MenuCommand command);
        public delegate void MenuMouseEvent(MenuCommand command);
              
        private double m_Resolution = 1;
        
        /// <summary>
        /// Scales pnlCont once: a new value is stored and applied only while m_Resolution is still
        /// 1, so after 1.5 a later 2 is ignored.
        /// </summary>
        public double Resolution
        {
            get
            {
                return m_Resolution;
            }
            set
            {
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    AppHelper.SetResolution(pnlCont, value, true);
                }
            }
        }
    }
}
