/*
 * Checks that Form1 shows the three texts it is constructed with somewhere in its control tree,
 * and that clicking its ENTENDI button closes the form.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BlockGameExe.Tests
{
    public class Form1Tests
    {
        [Fact]
        public void Form1_ShowsGivenTextsAndEntendiClosesIt()
        {
            using (Form1 form = new Form1("Title", "Message", "Detail"))
            {
                form.Show();
                // Handles pending window messages so the shown form and its controls are set up
                // before their texts are read.
                Application.DoEvents();

                List<Control> controls = ProgramTests.SelfAndDescendants(form).ToList();
                List<string> texts = controls.Select(c => c.Text).ToList();

                Assert.Contains("Title", texts);
                Assert.Contains("Message", texts);
                Assert.Contains("Detail", texts);

                controls.OfType<Button>().Single(b => b.Text == "ENTENDI").PerformClick();

                // Close on a form opened with Show disposes it, so IsDisposed confirms the button
                // closed the form.
                Assert.True(form.IsDisposed);
            }
        }
    }
}
