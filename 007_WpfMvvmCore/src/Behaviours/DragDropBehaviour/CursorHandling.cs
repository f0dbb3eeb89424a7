/*
 * Manages mouse cursors and drag effects while elements are dragged over container targets.
 * DragEnter loads the insert-between cursor, and DragOver later shows it. DragOver picks its
 * cursor and effect from the shared ViewModelManager.MouseAction. Each handler sets or clears the
 * dragged source's UseDefaultCursors flag, found through the ContentControl stored in the drag
 * data.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;

using WpfMvvmCore.Interaction;
using WpfMvvmCore.Interfaces;
using WpfMvvmCore.Mvvm;
using WpfMvvmCore.Extensions;
using System.Windows.Resources;
using WpfMvvmCore.Managers;
using MouseAction = WpfMvvmCore.Interaction.MouseAction;

namespace WpfMvvmCore.Behaviours.DragDropBehaviour
{
    public static class CursorHandling
    {
        /// <summary>
        /// Herein are stored the cursors, that are not loaded from file, but from resource.
        /// This is done since it is easier to handle the cursors with the MouseAction from the ViewModelManager like that
        /// as opposed to handling the cursors in the Xaml.
        /// </summary>
        private static Cursor _insertBetween;
        
        #region Public Methods

        /// <summary>
        /// Must run before DragOver reaches a Between case, which shows the cursor loaded here.
        /// </summary>
        public static void HandleDragEnter(IInteractionObject element)
        {
            if (element == null || !(element is IElementContainer)) return;
            InitializeCursors();
        }

        public static void HandleDragLeave(IInteractionObject element, DragEventArgs e)
        {
            if (element == null || !(element is IElementContainer)) return;
            // Drops any override cursor and hands the default cursors back to the dragged
            // element's view model when leaving a container.
            Mouse.OverrideCursor = null;
            FrameworkElement source = e.Data.GetData(typeof(System.Windows.Controls.ContentControl)) as FrameworkElement;
            SetSourceCursorFlag(source, true);
        }

        public static void HandleDragOver(FrameworkElement element, Point position, DragEventArgs e)
        {
            // Unlike enter and leave, this checks the element's DataContext, not the element
            // itself, for IElementContainer.
            if (element == null || !(element.DataContext is IElementContainer)) return;
            // MouseAction is shared state set outside these handlers; an action with no case here
            // leaves the cursor and e.Effects unchanged.
            switch (ViewModelManager.MouseAction)
            {
                case MouseAction.Denied:
                    {
                        Mouse.SetCursor(Cursors.No);
                        
                        SetSourceCursorFlag(e.Data.GetData(typeof(System.Windows.Controls.ContentControl)) as FrameworkElement, true);
                        break;
                    }
                case MouseAction.Copy:
                    SetSourceCursorFlag(e.Data.GetData(typeof(System.Windows.Controls.ContentControl)) as FrameworkElement, true);
                    e.Effects = DragDropEffects.Copy;
                    break;
                case MouseAction.Add:
                case MouseAction.Replace:
                    SetSourceCursorFlag(e.Data.GetData(typeof(System.Windows.Controls.ContentControl)) as FrameworkElement, true);
                    e.Effects = DragDropEffects.Move;
                    break;
                // Only these cases clear the flag, so the source view model stops using default
                // cursors while the custom insert cursor is shown.
                case MouseAction.BetweenLeft:
                case MouseAction.BetweenRight:
                    {
                        Mouse.SetCursor(_insertBetween);
                        
                        SetSourceCursorFlag(e.Data.GetData(typeof(System.Windows.Controls.ContentControl)) as FrameworkElement, false);
                        break;
                    }
            }
        }
        
        #endregion

        #region Private Methods
        
        private static void SetSourceCursorFlag(FrameworkElement element, bool value)
        {
            // A null element or a DataContext that is not a ViewModelBase is skipped without
            // error.
            if (element != null && (element.DataContext is ViewModelBase))
            {
                (element.DataContext as ViewModelBase).UseDefaultCursors = value;
            }
        }

        private static void InitializeCursors()
        {
            StreamResourceInfo sri = null;
            
            #region Insert between cursors
            string @source = "/WpfMvvmCore;component/Controls/Resource/InsertBetween.cur";
            // ProjectionManager.Cursors caches the cursor by its resource path, so later drag
            // enters reuse one Cursor instead of reading the resource again.
            if (ProjectionManager.Cursors.ContainsKey(source)) _insertBetween = ProjectionManager.Cursors[source];
            else
            {
                sri = Application.GetResourceStream(new Uri(source, UriKind.Relative));
                // If the resource is not found, _insertBetween keeps its previous value and
                // nothing is cached.
                if (sri != null)
                {
                    _insertBetween = new Cursor(sri.Stream);
                    _insertBetween.SetValue("CursorKey", source);
                    ProjectionManager.Cursors.Add(source, _insertBetween);
                }
            }
            #endregion
        }

        #endregion
    }
}
