using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace BuzonTributario.Tests
{
    /// <summary>
    /// Answers the message boxes the code shows while it is in use (Mono's MessageBox is a form of its own), keeping
    /// their texts: the answer function gets each text and gives the button pressed.
    /// </summary>
    internal sealed class Dialogs : IDisposable
    {
        private readonly Timer timer = new Timer { Interval = 50 };

        public List<string> Texts { get; } = new List<string>();

        public Dialogs(Func<string, DialogResult> answer = null)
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
            };
            timer.Start();
        }

        public void Dispose() => timer.Dispose();
    }
}
