/*
 * Holds one shared Resources instance for bindings and switches the UI language at run time.
 * ChangeCulture sets the culture on the generated Resources class, then raises PropertyChanged for
 * "Resources" so that bindings through that property read their strings again.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;

namespace TextYomerun
{
    internal class ResourceService : INotifyPropertyChanged
    {
        // Singleton
        public static ResourceService Current { get; } = new ResourceService();
        private ResourceService()
        {

        }

        // This Resources is the very object managed and exported by ResXFileCodeGenerator.
        public Properties.Resources Resources { get; } = new Properties.Resources();

        // UpdateSource
        private static readonly PropertyChangedEventArgs ResourcesPropertyChangedEventArgs = new PropertyChangedEventArgs("Resources");
        public event PropertyChangedEventHandler PropertyChanged;
        // Update
        public void ChangeCulture(string name)
        {
            try
            {
                // An unknown culture name makes GetCultureInfo throw. The message is shown and no
                // event is raised, so the previous culture stays in effect.
                Properties.Resources.Culture = CultureInfo.GetCultureInfo(name);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "GetCultureInfo", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            PropertyChanged?.Invoke(this, ResourcesPropertyChangedEventArgs);
        }
    }
}
