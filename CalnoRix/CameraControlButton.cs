/*
 * Button that drives a camera while it is held down: pressing sends Move for the command in its
 * Tag to the CameraControl in its DataContext, and releasing sends Stop. Both mouse and touch
 * work, and a touch-down holds back the mouse-down that may follow it so that Move is not sent
 * twice.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace CalnoRix
{
    class CameraControlButton : Button
    {
        CameraControl cameraControl;
        CameraControlCommand? command = null;

        /// <summary>
        /// Cleared on touch-down and set again on every mouse-up; only a mouse-down seen while it
        /// is set sends Move.
        /// </summary>
        bool previewButton = true;

        public CameraControlButton()
            : base()
        {
            this.PreviewMouseDown += _PreviewMouseDown;
            this.PreviewMouseUp += _PreviewMouseUp;

            this.PreviewTouchDown += _PreviewTouchDown;
            this.TouchUp += _TouchUp;

            this.Loaded += _Loaded;
        }

        private void _Loaded(object sender, RoutedEventArgs e)
        {
            // Both targets are read once, at Loaded; a Tag that is not a CameraControlCommand
            // leaves command null.
            cameraControl = (sender as CameraControlButton).DataContext as CameraControl;
            command = this.Tag as CameraControlCommand?;
        }

        private void _PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (previewButton)
                cameraControl.ControlCamera(command, CameraControlAction.Move);
        }

        private void _PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            cameraControl.ControlCamera(command, CameraControlAction.Stop);

            previewButton = true;
        }

        private void _PreviewTouchDown(object sender, TouchEventArgs e)
        {
            cameraControl.ControlCamera(command, CameraControlAction.Move);

            previewButton = false;
        }

        private void _TouchUp(object sender, TouchEventArgs e)
        {
            cameraControl.ControlCamera(command, CameraControlAction.Stop);
        }
    }
}
