/*
 * Builds a borderless, always-on-top dark dialog entirely in code that shows the title, message
 * and detail strings given to the constructor. It has an OK button and a close glyph, and both
 * close the form. The constructor stores the three strings before calling BuildInterface, because
 * the labels read those fields when they are created. The cyan frame and the red warning icon are
 * drawn in Paint handlers rather than loaded as images. With no system title bar, a mouse-down on
 * the top bar or its label goes to DragWindow, which uses the two user32 imports so the window can
 * be moved.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BlockGameExe
{
    public partial class Form1 : Form
    {
        // Funções nativas para o arraste da janela
        [DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
        private static extern bool ReleaseCapture();

        /// <summary>
        /// Declared with int wParam and lParam, which fits the single call in DragWindow that
        /// passes small constants.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        /// <summary>
        /// Readonly and assigned only in the constructor, so each instance shows fixed texts that
        /// BuildInterface copies into labels once.
        /// </summary>
        private readonly string _titleText;
        private readonly string _messageText;
        private readonly string _detailText;

        /// <summary>
        /// Chains to the three-argument constructor with the same blocked-access texts that
        /// Program.ShowBlocked passes explicitly.
        /// </summary>
        public Form1()
            : this(
                "ACESSO BLOQUEADO",
                "TorteLix só pode ser iniciado pelo launcher oficial.",
                "Abra o cliente apenas pelo launcher oficial do TorteLix."
            )
        {
        }

        /// <summary>
        /// The fields must be set before BuildInterface runs, since the labels take their Text from
        /// them at creation and would otherwise show nothing.
        /// </summary>
        public Form1(string titleText, string messageText, string detailText)
        {
            _titleText = titleText;
            _messageText = messageText;
            _detailText = detailText;

            BuildInterface();
        }

        private void BuildInterface()
        {
            // Layout is suspended while all the controls are added. ResumeLayout(false) at the end
            // resumes it without forcing an immediate layout pass.
            this.SuspendLayout();

            // Título interno da janela.
            this.Text = "TorteLix Security";

            StartPosition = FormStartPosition.CenterScreen;
            // There is no system border or caption, so only btnClose, btnOk and DragWindow let the
            // user close or move the window.
            FormBorderStyle = FormBorderStyle.None;
            BackColor = Color.FromArgb(5, 16, 33);
            ClientSize = new Size(520, 290);
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = true;
            TopMost = true;
            Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);

            // The 1-pixel padding keeps panelMain, docked Fill inside, off the edges, which leaves
            // a 1-pixel ring of borderPanel visible for the Paint handler to draw on.
            Panel borderPanel = new Panel()
            {
                Dock = DockStyle.Fill,
                BackColor = Color.FromArgb(5, 16, 33),
                Padding = new Padding(1)
            };

            borderPanel.Paint += (s, e) =>
            {
                using (Pen pen = new Pen(Color.FromArgb(0, 220, 255), 1))
                {
                    // Width-1 and Height-1 keep the 1-pixel pen inside the panel. For a 520x290
                    // panel, the outline covers pixels 0..519 horizontally and 0..289 vertically.
                    e.Graphics.DrawRectangle(pen, 0, 0, borderPanel.Width - 1, borderPanel.Height - 1);
                }
            };

            Controls.Add(borderPanel);

            Panel panelMain = new Panel()
            {
                Dock = DockStyle.Fill,
                BackColor = Color.FromArgb(7, 18, 38)
            };

            borderPanel.Controls.Add(panelMain);

            // Barra superior.
            Panel panelTop = new Panel()
            {
                Dock = DockStyle.Top,
                Height = 42,
                BackColor = Color.FromArgb(9, 20, 42)
            };

            // The label hooks DragWindow as well, because a mouse-down on the label is raised on
            // the label and not on the bar beneath it.
            panelTop.MouseDown += DragWindow;
            panelMain.Controls.Add(panelTop);

            Label lblTop = new Label()
            {
                AutoSize = true,
                Text = "◆  TORTELIX SECURITY",
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 10F, FontStyle.Bold),
                Location = new Point(22, 12)
            };

            lblTop.MouseDown += DragWindow;
            panelTop.Controls.Add(lblTop);

            // Botão fechar minimalista.
            Label btnClose = new Label()
            {
                AutoSize = false,
                Text = "×",
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 16F, FontStyle.Regular),
                Size = new Size(40, 40),
                Location = new Point(475, 1),
                Cursor = Cursors.Hand
            };

            // The close glyph is a Label rather than a Button, so its hover colour is swapped by
            // hand in MouseEnter and MouseLeave.
            btnClose.Click += (s, e) => Close();
            btnClose.MouseEnter += (s, e) => btnClose.ForeColor = Color.FromArgb(255, 60, 90);
            btnClose.MouseLeave += (s, e) => btnClose.ForeColor = Color.White;

            panelTop.Controls.Add(btnClose);

            // Linha neon abaixo da barra.
            Panel neonLine = new Panel()
            {
                Dock = DockStyle.Top,
                Height = 1,
                BackColor = Color.FromArgb(0, 220, 255)
            };

            panelMain.Controls.Add(neonLine);
            // WinForms docks controls in reverse z-order. Without BringToFront, the line (added
            // after panelTop) would be docked first and sit above the bar instead of just under
            // it.
            neonLine.BringToFront();

            // Ícone vermelho.
            Panel panelIcon = new Panel()
            {
                Size = new Size(70, 70),
                Location = new Point(28, 72),
                BackColor = Color.Transparent
            };

            // The icon is redrawn by DrawWarningIcon on every paint, using fixed coordinates that
            // assume the 70x70 size set here.
            panelIcon.Paint += DrawWarningIcon;
            panelMain.Controls.Add(panelIcon);

            // Título.
            Label lblTitle = new Label()
            {
                AutoSize = false,
                Text = _titleText,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 18F, FontStyle.Bold),
                Location = new Point(122, 76),
                Size = new Size(350, 34)
            };

            panelMain.Controls.Add(lblTitle);

            // Mensagem principal.
            Label lblMessage = new Label()
            {
                AutoSize = false,
                Text = _messageText,
                ForeColor = Color.FromArgb(160, 175, 200),
                Font = new Font("Segoe UI", 10F, FontStyle.Regular),
                Location = new Point(124, 114),
                Size = new Size(350, 42)
            };

            panelMain.Controls.Add(lblMessage);

            // Box do aviso.
            Panel panelAlert = new Panel()
            {
                BackColor = Color.FromArgb(10, 29, 61),
                Location = new Point(24, 164),
                Size = new Size(472, 66)
            };

            // The box starts at x=24 and is 472 wide, the same as btnOk below it, so both span x
            // 24..496 and line up.
            panelMain.Controls.Add(panelAlert);

            Label lblAlertTitle = new Label()
            {
                AutoSize = true,
                Text = "AVISO",
                ForeColor = Color.FromArgb(255, 60, 90),
                Font = new Font("Segoe UI", 8F, FontStyle.Bold),
                Location = new Point(14, 10)
            };

            panelAlert.Controls.Add(lblAlertTitle);

            Label lblAlertText = new Label()
            {
                AutoSize = false,
                Text = _detailText,
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 10F, FontStyle.Regular),
                Location = new Point(14, 26),
                Size = new Size(440, 30)
            };

            panelAlert.Controls.Add(lblAlertText);

            // Botão entendi.
            Button btnOk = new Button()
            {
                Text = "ENTENDI",
                FlatStyle = FlatStyle.Flat,
                BackColor = Color.FromArgb(0, 220, 255),
                ForeColor = Color.Black,
                Font = new Font("Segoe UI", 10F, FontStyle.Bold),
                Size = new Size(472, 42),
                Location = new Point(24, 242),
                Cursor = Cursors.Hand
            };

            // A zero flat border leaves only the fill colour. The hover handlers below change the
            // fill and restore the same cyan used for the frame and the line.
            btnOk.FlatAppearance.BorderSize = 0;
            btnOk.Click += (s, e) => Close();

            btnOk.MouseEnter += (s, e) => btnOk.BackColor = Color.FromArgb(40, 230, 255);
            btnOk.MouseLeave += (s, e) => btnOk.BackColor = Color.FromArgb(0, 220, 255);

            panelMain.Controls.Add(btnOk);

            ResumeLayout(false);
        }

        /// <summary>
        /// Draws an exclamation mark inside a ring. The ellipse at (3,3) sized 62 spans 3..65 with
        /// its centre at x=34. The bar (x 33..37, y 18..42) and the dot (x 32..38, y 46..52) are
        /// both centred on x=35.
        /// </summary>
        private void DrawWarningIcon(object sender, PaintEventArgs e)
        {
            // Antialiasing smooths the 3-pixel ring and the round dot.
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            using (Pen pen = new Pen(Color.FromArgb(255, 50, 90), 3))
            {
                e.Graphics.DrawEllipse(pen, 3, 3, 62, 62);
            }

            using (SolidBrush brush = new SolidBrush(Color.FromArgb(255, 50, 90)))
            {
                e.Graphics.FillRectangle(brush, 33, 18, 4, 24);
                e.Graphics.FillEllipse(brush, 32, 46, 6, 6);
            }
        }

        /// <summary>
        /// Only the left button starts a drag, so other clicks on the bar do nothing.
        /// </summary>
        private void DragWindow(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ReleaseCapture();
                // Mouse capture is released first, and the message then goes to this form's own
                // Handle, following the native calls declared for dragging.
                SendMessage(Handle, 0xA1, 0x2, 0);
            }
        }
    }
}
