/*
 * Runs Program.Main with no arguments against a game file beside the test assembly, reads the
 * texts of the first window it opens and closes that window so Main can return. Each Main test
 * creates or deletes that file itself, so the tests need no order. Token tests call
 * GetTokenFromArgs on argument arrays and call ValidateToken with a token written to a temporary
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The tests open windows and share the game file beside the test assembly, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BlockGameExe.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Main is expected to look here, since the error text asserted below embeds this exact
        /// path.
        /// </summary>
        private static readonly string GamePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EldeVex.dat");

        [Fact]
        public void Main_WithoutGameFile_ShowsErrorBoxWithPath()
        {
            // File.Delete does not throw when the file is absent, so this works whether or not the
            // file exists.
            File.Delete(GamePath);

            List<string> texts = RunMainAndCloseForm();

            Assert.Contains("Erro", texts);
            Assert.Contains("Arquivo do jogo não encontrado em:\n\n" + GamePath, texts);
        }

        [Fact]
        public void Main_WithoutLauncher_ShowsBlockedDialog()
        {
            // An empty file is enough to get past the missing-file error; it is deleted afterwards
            // so no game file is left in the output folder.
            File.WriteAllText(GamePath, "");

            try
            {
                List<string> texts = RunMainAndCloseForm();

                Assert.Contains("ACESSO BLOQUEADO", texts);
                Assert.Contains("AVISO", texts);
            }
            finally
            {
                File.Delete(GamePath);
            }
        }

        [Fact]
        public void GetTokenFromArgs_FirstTokenArgumentWinsInAnyCaseWithoutQuotes()
        {
            // The uppercase -TOKEN= still matches, its quotes are stripped, and the later
            // -token=other is ignored.
            Assert.Equal("abc|1|SIG", Program.GetTokenFromArgs(new[] { "-x", "-TOKEN=\"abc|1|SIG\"", "-token=other" }));
            Assert.Null(Program.GetTokenFromArgs(new[] { "-x", "token=abc" }));
        }

        [Fact]
        public void ValidateToken_RefusesWithoutTokenFileOrWhenArgumentDiffers()
        {
            // The ticks of now keep the token fresh, so the first check can fail only on the
            // random, nonexistent token path and the second only on the extra X.
            string token = "user|" + DateTime.UtcNow.Ticks + "|SIG";

            Assert.False(Program.ValidateToken(token, Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())));
            Assert.False(ValidateSaved(token, token + "X"));
        }

        // {0} stands for the ticks of now plus the given seconds.
        [Theory]
        [InlineData("user|{0}", 0)]
        [InlineData("user|x{0}|SIG", 0)]
        [InlineData("user|{0}|SIG", -61)]
        [InlineData("user|{0}|SIG", 5)]
        [InlineData("user|{0}|SIG", 0)]
        public void ValidateToken_RefusesBadFormatAgeOrSignature(string format, int seconds)
        {
            // For example, "user|{0}|SIG" with -61 gives a token stamped 61 seconds ago.
            string token = string.Format(format, DateTime.UtcNow.AddSeconds(seconds).Ticks);

            Assert.False(ValidateSaved(token, token));
        }

        [Fact]
        public void ValidateToken_ThrowsOnTicksOutOfRange()
        {
            // long.MaxValue ticks lie beyond the largest DateTime; the test expects the exception
            // to escape instead of a false result.
            string token = "user|" + long.MaxValue + "|SIG";

            Assert.Throws<ArgumentOutOfRangeException>(() => ValidateSaved(token, token));
        }

        // Saves the token as the launcher would and checks the argument against it.
        private static bool ValidateSaved(string token, string argument)
        {
            // GetTempFileName creates a unique empty file; the finally deletes it even when
            // ValidateToken throws.
            string tokenPath = Path.GetTempFileName();

            try
            {
                File.WriteAllText(tokenPath, token + "\n");
                return Program.ValidateToken(argument, tokenPath);
            }
            finally
            {
                File.Delete(tokenPath);
            }
        }

        // Runs Main with no arguments, closes the first form it opens and returns that form's texts.
        private static List<string> RunMainAndCloseForm()
        {
            List<string> texts = new List<string>();

            // Idle fires whenever the message queue empties. The handler captures only the first
            // open form, and closing that form lets Main return.
            EventHandler onIdle = (s, e) =>
            {
                // The texts.Count check stops the handler after the first capture, because the
                // form itself always adds at least one text.
                if (Application.OpenForms.Count == 0 || texts.Count > 0)
                    return;

                Form form = Application.OpenForms[0];
                // Mono's message box paints its text, which it keeps in this field.
                FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);

                // GetField returns null when the runtime's message box has no such field, so only
                // control texts are collected then.
                if (message != null)
                    texts.Add((string)message.GetValue(form));

                texts.AddRange(SelfAndDescendants(form).Select(c => c.Text));
                form.Close();
            };

            Application.Idle += onIdle;

            try
            {
                Program.Main(new string[0]);
            }
            finally
            {
                // Removed in finally so the handler cannot fire during later tests, even if Main
                // throws.
                Application.Idle -= onIdle;
            }

            return texts;
        }

        /// <summary>
        /// Walks depth-first, yielding each control before its children; Form1Tests also uses it.
        /// </summary>
        internal static IEnumerable<Control> SelfAndDescendants(Control control)
        {
            yield return control;

            foreach (Control child in control.Controls)
            {
                foreach (Control descendant in SelfAndDescendants(child))
                    yield return descendant;
            }
        }
    }
}
