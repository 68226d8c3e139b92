using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Closes the dialogs that the code under test opens (they block under Xvfb), recording each
    /// one's type name (MessageBoxForm for a message box). An optional action runs on a form first, e.g. to click its buttons. Create
    /// it on the thread that shows the dialogs.
    /// </summary>
    internal sealed class DialogCloser : IDisposable
    {
        private readonly Timer _timer = new Timer { Interval = 200 };
        private readonly Func<Form, bool> _onForm;
        public List<string> Closed { get; } = new List<string>();

        public DialogCloser(Func<Form, bool> onForm = null)
        {
            _onForm = onForm;
            _timer.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                {
                    // The action returns true while it still works on the form.
                    if (_onForm != null && _onForm(form)) continue;
                    Closed.Add(form.GetType().Name);
                    form.Close();
                }
            };
            _timer.Start();
        }

        public void Dispose() => _timer.Dispose();
    }
}
