/*
 * Code-behind for an intro window that only loads its XAML layout and has no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using AlriNo.Controls;

namespace AlriNo.Dialogs
{
    /// <summary>
    /// Interaction logic for NXIntroDialog.xaml
    /// </summary>
    public partial class NXIntroDialog : Window
    {
        public NXIntroDialog()
        {
            InitializeComponent();
        }
    }
}
