/*
 * A user control that exposes a bindable Text value and a single Click event. It raises Click with
 * itself as sender either when the inner cmdButton is clicked or when a left mouse button is
 * released over the element wired to the TxtButton handlers. Pressing the mouse there first moves
 * focus to cmdButton.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for TextButton.xaml
    /// </summary>
    public partial class TextButton : UserControl
    {
        //****************** CONSTRUCTOR ******************
        public TextButton()
        {
            InitializeComponent();
        }

        //****************** DEPENDENCY PROPERTIES ******************
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextButton));
        /// <summary>
        /// Bindings and styles set TextProperty directly, so any logic added to these accessors
        /// would be bypassed.
        /// </summary>
        public string Text
        {
            set { SetValue(TextProperty, value); }
            get { return (string)GetValue(TextProperty); }
        }

        //****************** EVENTS ******************
        public event RoutedEventHandler Click;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        private void CmdButton_Click(object sender, RoutedEventArgs e)
        {
            // The inner button's click is re-raised with this control as sender.
            if (Click != null)
                Click(this, e);
        }

        private void TxtButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            cmdButton.Focus();
        }

        private void TxtButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Click != null)
            {
                // MouseButtonEventArgs derives from RoutedEventArgs, so e is passed unchanged, and
                // handlers receive the mouse arguments themselves.
                Click(this, e);
            }
        }
    }
}
