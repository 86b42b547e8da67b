/*
 * Trigger action for a DatePicker that broadcasts a NotificationMessage carrying
 * AppConfig.EditStart on the default MVVM Light messenger, ignoring its parameter.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;
using GalaSoft.MvvmLight.Messaging;

namespace DorvaDor.TriggerActions
{
    public class DatePickerFocusTriggerAction : TriggerAction<DatePicker>
    {
        protected override void Invoke(object parameter)
        {
            Messenger.Default.Send(new NotificationMessage(AppConfig.EditStart));
        }
    }
}
