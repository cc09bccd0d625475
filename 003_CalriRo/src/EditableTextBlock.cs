using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CalriRo
{
    /// <summary>
    /// Text shown as a plain label that becomes editable on a double click; Enter or leaving the
    /// field ends the edit, Escape ends it and restores the text it had before.
    /// </summary>
    public class EditableTextBlock : TextBox
    {
        private string textBeforeEdit;

        public EditableTextBlock()
        {
            this.SetEditing(false);
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            this.textBeforeEdit = this.Text;
            this.SetEditing(true);
            this.SelectAll();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Escape)
            {
                // Set as the current value, so a binding of Text stays in place.
                this.SetCurrentValue(TextProperty, this.textBeforeEdit);
            }
            if (e.Key == Key.Enter || e.Key == Key.Escape)
            {
                this.SetEditing(false);
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            this.SetEditing(false);
        }

        private void SetEditing(bool editing)
        {
            this.IsReadOnly = !editing;
            this.BorderThickness = new Thickness(editing ? 1 : 0);
            this.Background = editing ? System.Windows.Media.Brushes.White : System.Windows.Media.Brushes.Transparent;
        }
    }
}
