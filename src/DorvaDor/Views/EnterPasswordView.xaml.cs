/*
 * Carries the password text between a PasswordBox and the rest of the program through MvvmLight's
 * default messenger. Each change is sent as a notification prefixed with "password:", and an
 * "erase-password" notification empties the box.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace DorvaDor.Views
{
    public partial class EnterPasswordView : UserControl
    {
        public EnterPasswordView()
        {
            InitializeComponent();

            Messenger.Default.Register<NotificationMessage>(this, message =>
            {
                if (message.Notification == "erase-password")
                {
                    PasswordBox.Clear();
                }
            });
        }

        // A PasswordBox can't be bound: its text goes to EnterPasswordViewModel as a notification
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new NotificationMessage("password:" + PasswordBox.Password));
        }
    }
}
