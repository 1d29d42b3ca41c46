using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace BuzonTributario.Tests
{
    /// <summary>
    /// Answers the message boxes the code shows while it is in use (Mono's MessageBox is a form of its own), keeping
    /// their texts: the answer function gets each text and gives the button pressed. The fill action gets, once, each
    /// other window the code shows modally, which is then closed.
    /// </summary>
    internal sealed class Dialogs : IDisposable
    {
        private readonly Timer timer = new Timer { Interval = 50 };

        public List<string> Texts { get; } = new List<string>();

        private readonly HashSet<Form> filled = new HashSet<Form>();

        public Dialogs(Func<string, DialogResult> answer = null, Action<Form> fill = null)
        {
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().FullName == "System.Windows.Forms.MessageBox+MessageBoxForm").ToList())
                {
                    string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                    Texts.Add(text);
                    box.DialogResult = answer?.Invoke(text) ?? DialogResult.OK;
                    box.Close();
                }
                if (fill != null)
                    foreach (Form window in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !f.GetType().FullName.StartsWith("System.Windows.Forms.")).ToList())
                        if (filled.Add(window)) { fill(window); window.Close(); }
            };
            timer.Start();
        }

        public void Dispose() => timer.Dispose();
    }
}
