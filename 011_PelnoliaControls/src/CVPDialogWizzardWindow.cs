/*
 * A multi-page dialog window whose page content and visible buttons come from two caller-set
 * delegates keyed by page index. Setting SelectedPageIndex runs the change callback, which
 * forwards to OnPageIndexChanged. That method does nothing until InitializeButtonTray has built
 * the buttons and set the loaded flag. InitializeButtonTray then sets the index to 0, so the first
 * page is shown only once the button tray exists. Explicit interface members expose the window's
 * dispatcher, size limits and Close through IVPDialogWindowFrame.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using Pelnolia.Controls.Extensions;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Controls
{
    public class CVPDialogWizzardWindow : CVPDialogWindow, IVPDialogWizzardWindow, IVPDialogWindowFrame
    {
        private const string DefaultWizzardDialogStyle = "PELNOLIA_StandardDialogWindowWin8Style";
        /// <summary>
        /// Set only by InitializeButtonTray; page changes made before that are ignored.
        /// </summary>
        private bool _isloaded;

        /// <summary>
        /// The default of -1 means no page is selected, so the first assignment of 0 counts as a
        /// change and fires the callback.
        /// </summary>
        public static readonly DependencyProperty SelectedPageIndexProperty = DependencyProperty.Register("SelectedPageIndex", typeof(int), typeof(CVPDialogWizzardWindow), new FrameworkPropertyMetadata(-1, OnDpGroupItemIndexChanged));

        public int SelectedPageIndex
        {
            get { return (int)GetValue(SelectedPageIndexProperty); }
            set { SetValue(SelectedPageIndexProperty, value); }
        }

        private static void OnDpGroupItemIndexChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            CVPDialogWizzardWindow window = target as CVPDialogWizzardWindow;
            if (window == null)
            {
                return;
            }

            if (e.NewValue == null)
            {
                return;
            }

            window.OnPageIndexChanged((int)e.NewValue);
        }
       

        public Func<int, IVPDialogContent> GetContentHandler { get; set; }
        public Func<int, List<EVPDialogButtonTypes>> GetVisibleWizzardButtonsHandler { get; set; }

        public CVPDialogWizzardWindow()
        {
            // If the style resource is not found, the window keeps whatever style it already has.
            var keyStanadard = Application.Current.TryFindResource(DefaultWizzardDialogStyle);
            if (keyStanadard != null)
            {
                Style = (Style)keyStanadard;
            }

            // The window starts at its 700 by 550 minimum size, and that size is also recorded as
            // the default size.
            MinHeight = 550;
            MinWidth = 700;
            Height = MinHeight;
            Width = MinWidth;

            DefaultHeight = MinHeight;
            DefaultWidth = MinWidth;

            Name = "CVPDialogWizzardWindow";
        }

        private void OnPageIndexChanged(int index)
        {
            if (!_isloaded)
            {
                return;
            }

            // Without a content handler, the previous page content stays in place.
            if (GetContentHandler != null)
            {
                this.DialogContentControl = GetContentHandler(index);
            }

            if (GetVisibleWizzardButtonsHandler != null)
            {
                var activeButtonTypes = this.GetVisibleWizzardButtonsHandler.Invoke(index);

                // Every button not listed for the page is hidden, so the handler must list every
                // button the page should show.
                foreach (var button in this.Buttons)
                {
                    button.IsVisible = activeButtonTypes.Contains(button.DialogButtonType);
                }
            }

        }
      
        public override void InitializeButtonTray()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            base.InitializeButtonTray();

            _isloaded = true;

            // Focus goes to the second button, so this runs only when there are at least two
            // buttons.
            if (Buttons != null && Buttons.Count > 1)
            {
                // If the parent's focus scope does not already focus this window, the window is
                // focused there first, then the button within the window's own scope.
                if (Parent != null && !Equals(System.Windows.Input.FocusManager.GetFocusedElement(Parent), this))
                {
                    System.Windows.Input.FocusManager.SetFocusedElement(Parent, this);
                    System.Windows.Input.FocusManager.SetFocusedElement(this, Buttons[1]);
                }
                else
                {
                    System.Windows.Input.FocusManager.SetFocusedElement(this, Buttons[1]);
                }
            }

            // Property callbacks fire only on a real change, so if the index was already set to 0
            // before loading, the first page is not built here.
            this.SelectedPageIndex = 0;
        }

        Dispatcher IVPDialogWindowFrame.Dispatcher => Dispatcher;

        double IVPDialogWindowFrame.MinHeight {
            get { return MinHeight; }
            set { MinHeight = value; }
        }

        double IVPDialogWindowFrame.MinWidth {
            get { return MinWidth; }
            set { MinWidth = value; }
        }

        void IVPDialogWindowFrame.Close()
        {
            Close();
        }
    }
}
