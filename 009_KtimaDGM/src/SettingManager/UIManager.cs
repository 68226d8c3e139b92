/*
 * Serialises a control tree to one settings string and back. The private Controls walk visits
 * every descendant, nested containers included. ValueOf and the switch in SetUserSettings handle
 * the same four control kinds. Because values are matched by control name only, a string saved
 * from one form restores onto any form whose controls carry the same names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Sydevex.WinForm.SettingManager
{
    /// <summary>
    /// Keeps the state of a form's named controls (check boxes, radio buttons, combo selections,
    /// text boxes) in one string, name=value pairs joined by '&amp;' with escaped values.
    /// </summary>
    public static class UIManager
    {
        public static string GetUserSettings(Control form, string[] excludedControlNames)
        {
            // Unnamed controls and excluded names are skipped. A null exclusion list excludes
            // nothing.
            var pairs = Controls(form)
                .Where(c => !string.IsNullOrEmpty(c.Name) && (excludedControlNames == null || !excludedControlNames.Contains(c.Name)))
                .Select(c => (c.Name, Value: ValueOf(c)))
                .Where(p => p.Value != null)
                .Select(p => p.Name + "=" + Uri.EscapeDataString(p.Value));
            return string.Join("&", pairs);
        }

        /// <summary>
        /// Restores what GetUserSettings kept; an empty text changes nothing, and a combo whose
        /// kept item is no longer listed keeps its selection.
        /// </summary>
        public static void SetUserSettings(Control form, string settings)
        {
            if (string.IsNullOrEmpty(settings))
            {
                return;
            }
            // Each pair is split at its first '=' only, and pieces without '=' are dropped. A name
            // that appears twice makes ToDictionary throw.
            var values = settings.Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                .ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]));
            // Controls whose names are missing from the string stay unchanged. Two nested controls
            // sharing a name both receive the value.
            foreach (var control in Controls(form).Where(c => values.ContainsKey(c.Name)))
            {
                var value = values[control.Name];
                switch (control)
                {
                    case CheckBox checkBox:
                        // This accepts the True and False texts that ValueOf writes. Any other
                        // text throws FormatException.
                        checkBox.Checked = bool.Parse(value);
                        break;
                    case RadioButton radioButton:
                        radioButton.Checked = bool.Parse(value);
                        break;
                    case ComboBox comboBox:
                        // Finds the first item whose text matches the saved text in full, ignoring
                        // case. It returns -1 when no item matches.
                        var index = comboBox.FindStringExact(value);
                        if (index >= 0)
                        {
                            comboBox.SelectedIndex = index;
                        }
                        break;
                    case TextBox textBox:
                        textBox.Text = value;
                        break;
                }
            }
        }

        private static IEnumerable<Control> Controls(Control parent)
        {
            // Pre-order walk: each container is yielded before its own children, at any depth.
            foreach (Control control in parent.Controls)
            {
                yield return control;
                foreach (var child in Controls(control))
                {
                    yield return child;
                }
            }
        }

        private static string ValueOf(Control control)
        {
            switch (control)
            {
                case CheckBox checkBox:
                    return checkBox.Checked.ToString();
                case RadioButton radioButton:
                    return radioButton.Checked.ToString();
                case ComboBox comboBox:
                    return comboBox.SelectedIndex >= 0 ? comboBox.Text : null;
                case TextBox textBox:
                    return textBox.Text;
                default:
                    return null;
            }
        }
    }
}
