/*
 * Registers handlers for three kinds of unhandled exception when the application object is built.
 * Each handler shows a message box built from a localized format string, filled with the failing
 * method's name and the exception message. An exception from any thread ends the process. One from
 * the UI dispatcher or from an unobserved task lets the user choose whether to carry on.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using TextYomerun.Properties;
using System.Threading.Tasks;

namespace TextYomerun
{
    public partial class App
    {

        public App()
        {
            // Registered in the constructor so it covers everything that runs after the
            // application object exists, on any thread.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            this.DispatcherUnhandledException += App_DispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object, so a thrown value that is not an Exception gives
            // null here and gets its own message.
            Exception exception = e.ExceptionObject as Exception;
            if (exception is null)
            {
                MessageBox.Show(TextYomerun.Properties.Resources.App_Ex_null, "null Exception", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            string E_Name = exception.TargetSite.Name;
            string E_Text = exception.Message;
            MessageBox.Show(string.Format(TextYomerun.Properties.Resources.App_Ex_CurrentDom, E_Name, E_Text), "UnhandledException", MessageBoxButton.OK, MessageBoxImage.Error);
            // The process ends with a failure code after the message is shown.
            Environment.Exit(1);
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            string E_Name = e.Exception.TargetSite.Name;
            string E_Text = e.Exception.Message;
            // Answering Yes marks the exception handled and the dispatcher keeps running; No
            // leaves it unhandled, so WPF's default shutdown follows.
            if (MessageBox.Show(string.Format(TextYomerun.Properties.Resources.App_Ex_Dispatcher, E_Name, E_Text), "DispatcherUnhandledException",
                MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                e.Handled = true;
            return;
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // Task faults arrive wrapped in an AggregateException, so the name and message come
            // from its inner exception.
            var E_Name = e.Exception.InnerException.TargetSite.Name;
            var E_Text = e.Exception.InnerException.Message;

            // On Yes the exception is marked observed; on No the runtime's configured policy for
            // unobserved task exceptions applies.
            if (MessageBox.Show(string.Format(TextYomerun.Properties.Resources.App_Ex_Task, E_Name, E_Text), "UnobservedTaskException",
                MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                e.SetObserved();

            return;
        }
    }
}
