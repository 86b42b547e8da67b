/*
 * The main window; it only loads its XAML, and App sets its DataContext.
 */
using System.Windows;

namespace DorvaDor.Views
{
    public partial class Shell : Window
    {
        public Shell()
        {
            InitializeComponent();
        }
    }
}
