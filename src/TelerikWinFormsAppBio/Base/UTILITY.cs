/*
 * Builds a small modal prompt at runtime that masks typed characters with '*'. The prompt hands
 * the text back through a ref argument and returns the button the user chose. The class also
 * declares the kernel32 private-profile read and write functions.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;



namespace TelerikWinFormsAppBio.Base
{
    class UTILITY
	{
         [DllImport("kernel32")]
        extern static long WritePrivateProfileString(string section, string key, string val, string filePath);

         [DllImport("kernel32")]
         extern static int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);    
        


        /// <summary>
        /// value is both the initial text and the output. It is overwritten with whatever is in the
        /// box even when the user cancels, so callers must check the returned DialogResult before
        /// using it.
        /// </summary>
        public static DialogResult InputBox(string title, string promptText, ref string value)
        {
            Form form = new Form();
            Label label = new Label();
            TextBox textBox = new TextBox();
            textBox.PasswordChar = '*';
            Button buttonOk = new Button();
            Button buttonCancel = new Button();

            form.Text = title;
            label.Text = promptText;
            textBox.Text = value;
            buttonOk.Text = "OK";
            buttonCancel.Text = "Cancel";
            buttonOk.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;

            label.SetBounds(9, 20, 372, 13);
            textBox.SetBounds(12, 36, 372, 20);
            buttonOk.SetBounds(228, 72, 75, 23);
            buttonCancel.SetBounds(309, 72, 75, 23);

            label.AutoSize = true;
            // Adding Right to the default Top and Left anchors makes the box stretch when the form
            // is resized a few lines below.
            textBox.Anchor |= AnchorStyles.Right;
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            form.ClientSize = new Size(396, 107);
            form.Controls.AddRange(new Control[] { label, textBox, buttonOk, buttonCancel });
            // Sets the width to at least 300, or to the label's right edge plus 10 if that is
            // wider. For example, a label ending at 250 gives 300, and one ending at 420 gives
            // 430.
            form.ClientSize = new Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            // Enter presses OK and Esc presses Cancel, which return DialogResult.OK and
            // DialogResult.Cancel respectively.
            form.AcceptButton = buttonOk;
            form.CancelButton = buttonCancel;

            DialogResult dialogResult = form.ShowDialog();
            // The text is read before Dispose, so it comes from the control while the form still
            // exists.
            value = textBox.Text;
            form.Dispose();
            return dialogResult;
        }



	}
}
