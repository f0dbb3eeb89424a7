using System.Windows;

namespace WpfHardwareEditor.Common
{
    //Helper class to register the OnExit callback to handle app shutdown logic
    public class AppExitHandler
    {
        
        /// <summary>
        ///To be called in the main window constructor.
        /// </summary>
        public void Register()
        {
            Application.Current.Exit += Current_Exit;
        }

        /// <summary>
        /// Forwards application exit to the overridable OnExit.
        /// </summary>
        void Current_Exit(object sender, ExitEventArgs e)
        {
            OnExit();
        }

        /// <summary>
        /// Called when the application exits; override to run shutdown code
        /// </summary>
        public virtual void OnExit()
        {

        }
    }
}
