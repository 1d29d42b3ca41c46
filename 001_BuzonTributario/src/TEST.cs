/*
 * Load reads Proceso and Ejercicio once, maps the process onto the portal class's process value
 * and starts that process. Its progress, error and finish events all go to one status label. Every
 * update passes through ShowState, which moves the call onto the UI thread when it comes from
 * another thread. The caller must set both properties before the form loads.
 */
using BuzonTributarioCore.Classes;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BuzonTributario
{
    /// <summary>
    /// Option TEST: runs one portal process of the declarations site for a fiscal year, showing
    /// its progress, so the process can be followed on its own.
    /// </summary>
    public class TEST : Form
    {
        /// <summary>The processes of the declarations site, by the names the command line gives.</summary>
        public enum BuzonProcess
        {
            /// <summary>
            /// Each member takes its value from the portal class's enum, so the cast in Load maps a
            /// member to the process with the same value.
            /// </summary>
            Declaraciones = CLS_SATDeclaraciones.Process.Declaraciones,
            Tramites = CLS_SATDeclaraciones.Process.Tramites,
            Acuses = CLS_SATDeclaraciones.Process.Acuses,
            Pagadas = CLS_SATDeclaraciones.Process.Pagadas,
            Obligaciones = CLS_SATDeclaraciones.Process.Obligaciones
        }

        private Label EstadoLabel;

        public BuzonProcess Proceso { get; set; }
        public int Ejercicio { get; set; }

        public TEST()
        {
            InitializeComponent();
        }

        private void TEST_Load(object sender, EventArgs e)
        {
            // The title is the member name followed by the fiscal year.
            Text = string.Format("{0} {1}", Proceso, Ejercicio);
            try
            {
                CLS_SATDeclaraciones SATProcess = new CLS_SATDeclaraciones()
                {
                    CurrentProcess = (CLS_SATDeclaraciones.Process)Proceso,
                    Ejercicio = Ejercicio,
                    TimeOut = 0,
                    WaitForFinish = false
                };
                SATProcess.OnProgressChanged += (s, args) => ShowState(args.Caption + Environment.NewLine + args.Description);
                SATProcess.OnError += (s, args) => ShowState("Error: " + SATProcess.ErrorMessage);
                // An empty ErrorMessage at finish is read as success. Otherwise the label shows
                // the error again, after OnError may already have shown it.
                SATProcess.OnFinished += (s, args) => ShowState(string.IsNullOrEmpty(SATProcess.ErrorMessage) ? "Proceso finalizado." : "Error: " + SATProcess.ErrorMessage);
                // The handlers are attached before Start, so progress or errors raised early are
                // shown.
                SATProcess.Start();
            }
            catch (Exception ex)
            {
                // Covers failures while building or starting the process. Errors raised afterwards
                // arrive through OnError.
                ShowState("Error: " + ex.Message);
            }
        }

        private void ShowState(string text)
        {
            // BeginInvoke queues the same call on the UI thread without blocking the caller. When
            // the queued call runs there, it takes the else branch.
            if (InvokeRequired)
                BeginInvoke(new Action<string>(ShowState), text);
            else
                EstadoLabel.Text = text;
        }

        private void InitializeComponent()
        {
            EstadoLabel = new Label { Name = "EstadoLabel", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
            Controls.Add(EstadoLabel);
            Name = "TEST";
            Text = "TEST";
            ClientSize = new Size(480, 160);
            StartPosition = FormStartPosition.CenterParent;
            Load += TEST_Load;
        }
    }
}
