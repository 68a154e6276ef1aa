/*
 * Shows a name as plain text and lets the user rename it in place. ActualText holds the committed
 * value and is bound two-way to the item's ImageName, while Text holds what is being typed; each
 * change of ActualText is copied into Text. Activate makes the box editable when the item allows
 * it. Enter or losing focus then writes Text back into ActualText, while Escape restores Text from
 * it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.AutoCAD.Windows
{
    //An item's name, shown read-only until Activate starts renaming it in place
    public class NameTextBox : TextBox
    {
        public static readonly DependencyProperty ActualTextProperty = DependencyProperty.Register("ActualText", typeof(string), typeof(NameTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnActualTextChanged));

        public NameTextBox()
        {
            // Read-only and invisible to hit testing until Activate, so mouse clicks pass to
            // whatever lies beneath the name.
            IsReadOnly = true;
            IsHitTestVisible = false;
            BorderThickness = new Thickness(0);
            Background = Brushes.Transparent;
        }

        //The committed name
        public string ActualText
        {
            get
            {
                return (string)GetValue(ActualTextProperty);
            }
            set
            {
                SetValue(ActualTextProperty, value);
            }
        }

        private static void OnActualTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NameTextBox)d).Text = (string)e.NewValue;
        }

        public void Activate()
        {
            QuickViewData qvData = DataContext as QuickViewData;
            if (qvData == null || !qvData.IsImageNameEditable)
                return;
            IsReadOnly = false;
            IsHitTestVisible = true;
            Focus();
            SelectAll();
        }

        //Enter commits the edit, Escape cancels it
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Handled in the preview phase and only while editing, so these keys go no further;
            // every other key takes the normal TextBox path.
            if (!IsReadOnly && (e.Key == Key.Enter || e.Key == Key.Escape))
            {
                EndEdit(e.Key == Key.Enter);
                e.Handled = true;
                return;
            }
            base.OnPreviewKeyDown(e);
        }

        //Leaving the box commits the edit
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            // After Enter or Escape the box is read-only again, so a focus loss that follows
            // commits nothing a second time.
            if (!IsReadOnly)
                EndEdit(true);
        }

        private void EndEdit(bool commit)
        {
            IsReadOnly = true;
            IsHitTestVisible = false;
            if (commit)
                ActualText = Text;
            else
                Text = ActualText;
        }
    }
}
