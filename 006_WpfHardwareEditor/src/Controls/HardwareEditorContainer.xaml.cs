/*
 * Hosts the hardware editor and publishes its dispatcher and itself to ProjectionManager as shared
 * static state. It forwards every drop action request from the view model manager as its own
 * OnLeaveControl event. When unloaded it shuts down the dispatcher stored in ProjectionManager and
 * detaches its Unloaded handler.
 */
using System;
using System.Windows;
using WpfMvvmCore.Managers;
using WpfMvvmCore.Mvvm;

namespace WpfHardwareEditor.Controls
{
    /// <summary>
    /// Interaction logic for HardwareEditorContainer.xaml
    /// </summary>
    public partial class HardwareEditorContainer
    {
        public event EventHandler OnLeaveControl;

        public HardwareEditorContainer()
        {
            InitializeComponent();

            ProjectionManager.CurrentDispatcher = this.Dispatcher;
            ProjectionManager.MainContainer = this;
            ViewModelManager.DropActionRequestEvent += ViewModelManager_DropActionCancelRequestEvent;
            this.Unloaded += HardwareEditorContainer_Unloaded;
        }

        void HardwareEditorContainer_Unloaded(object sender, RoutedEventArgs e)
        {
            // This shuts down whatever dispatcher ProjectionManager holds at that moment, which is
            // this control's own unless something assigned another since construction.
            ProjectionManager.CurrentDispatcher.InvokeShutdown();
            this.Unloaded -= HardwareEditorContainer_Unloaded;
        }

        void ViewModelManager_DropActionCancelRequestEvent(ViewModelBase sender, WpfMvvmCore.Interaction.BaseEventArgs e)
        {
            if (OnLeaveControl != null)
                OnLeaveControl(this, new EventArgs());
        }
    }
}
