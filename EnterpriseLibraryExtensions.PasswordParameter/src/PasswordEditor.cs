/*
 * Lets a property grid edit a Password value through a small modal dialog built in code: a masked
 * text box with OK and Cancel buttons. EditValue shows the dialog through the grid's editor
 * service when the provider offers one, and on its own otherwise. It turns the typed text into a
 * new Password only on OK.
 */
namespace EnterpriseLibraryExtensions.PasswordParameter
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    /// <summary>
    /// Modal editor for a Password: a dialog with a masked text box. OK gives a new Password with
    /// the typed text; cancel gives the old value back.
    /// </summary>
    public class PasswordEditor : UITypeEditor
    {
        /// <summary>
        /// Modal makes the grid show an ellipsis button that calls EditValue.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The using blocks dispose of the dialog and its controls once a result is chosen, so
            // passwordBox.Text must be read inside the block, as the OK branch does.
            using (Form dialog = new Form())
            using (TextBox passwordBox = new TextBox())
            using (Button ok = new Button())
            using (Button cancel = new Button())
            {
                dialog.Text = "Password";
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.ClientSize = new System.Drawing.Size(300, 70);
                passwordBox.UseSystemPasswordChar = true;
                passwordBox.SetBounds(10, 10, 280, 20);
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.SetBounds(134, 40, 75, 23);
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                cancel.SetBounds(215, 40, 75, 23);
                dialog.Controls.AddRange(new Control[] { passwordBox, ok, cancel });
                // Each button's DialogResult closes the modal form, and these two settings let
                // Enter and Escape do the same as OK and Cancel.
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;

                // With no provider, or no editor service in it, the dialog is shown as a plain
                // modal form instead.
                IWindowsFormsEditorService editorService = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                DialogResult result = editorService != null ? editorService.ShowDialog(dialog) : dialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    // The old value is never shown in the box, so OK with an empty box still gives
                    // a new Password holding the empty string.
                    return new Password(passwordBox.Text);
                }
                // Cancel, closing the window, or any other result hands back the value that came
                // in, so the property is left as it was.
                return value;
            }
        }
    }
}
