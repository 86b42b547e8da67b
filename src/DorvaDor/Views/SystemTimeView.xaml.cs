/*
 * Only loads its XAML layout; the view has no code of its own.
 */
using System.Windows.Controls;

namespace DorvaDor.Views
{
    public partial class SystemTimeView : UserControl
    {
        public SystemTimeView()
        {
            InitializeComponent();
        }
    }
}
