/*
 * Only loads its XAML layout; the view has no code of its own.
 */
using System.Windows.Controls;

namespace DorvaDor.Views
{
    public partial class ConnectingView : UserControl
    {
        public ConnectingView()
        {
            InitializeComponent();
        }
    }
}
