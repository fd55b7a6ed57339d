/*
 * Works as a gate that starts the game file beside the executable only when checks pass in order:
 * the file exists, a TorteLixLauncher process is running, and a -token= argument matches the token
 * file under LocalApplicationData\TorteLix and has a fresh, correctly signed HMAC-SHA256
 * signature. A missing game file gets its own error box. Every other failed check, and any
 * exception in Main, shows the blocked-access Form1 through ShowBlocked. Sign must use the same
 * key and signed text as whatever writes the token file.
 */
using BlockGameExe;
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

internal static class Program
{
    /// <summary>
    /// Given without an extension, since Process.GetProcessesByName matches process names without
    /// .exe.
    /// </summary>
    private const string LauncherProcessName = "TorteLixLauncher";

    // Jogo real final
    private const string RealGamePath = "EldeVex.dat";

    // Nome oficial do token de launch
    private const string TokenFileName = "tortelix_launch.token";

    // Mesma chave que o Launcher deve usar para assinar o token
    private const string SecretKey = "LAUNCH_TOKEN_SECRET_PLACEHOLDER";

    [STAThread]
    internal static void Main(string[] args)
    {
        try
        {
            // The game path is built from the executable's folder, so it does not depend on the
            // current working directory.
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string gamePath = Path.Combine(baseDir, RealGamePath);

            string tokenPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "TorteLix",
                TokenFileName
            );

            if (!File.Exists(gamePath))
            {
                MessageBox.Show(
                    "Arquivo do jogo não encontrado em:\n\n" + gamePath,
                    "Erro",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );

                return;
            }

            // Trava 1: o TorteLixLauncher.exe precisa estar rodando.
            if (!IsLauncherRunning())
            {
                ShowBlocked();
                return;
            }

            // Trava 2: precisa vir com token válido do launcher.
            string token = GetTokenFromArgs(args);

            // Covers both a missing -token= argument (null) and an empty or blank value such as
            // -token="".
            if (string.IsNullOrWhiteSpace(token))
            {
                ShowBlocked();
                return;
            }

            if (!ValidateToken(token, tokenPath))
            {
                ShowBlocked();
                return;
            }

            // With UseShellExecute false the file is started directly as a process in baseDir.
            // Main returns right after starting it and does not wait.
            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = gamePath,
                WorkingDirectory = baseDir,
                UseShellExecute = false
            };

            Process.Start(psi);
        }
        catch
        {
            // Any exception, including one from Process.Start, ends in the blocked dialog.
            ShowBlocked();
        }
    }

    private static bool IsLauncherRunning()
    {
        try
        {
            return Process.GetProcessesByName(LauncherProcessName).Length > 0;
        }
        catch
        {
            // A failure to list processes counts as the launcher not running.
            return false;
        }
    }

    /// <summary>
    /// Returns the first argument starting with -token= (case-insensitive), with surrounding quotes
    /// trimmed. For example, -TOKEN="abc" gives abc. Returns null if no argument matches.
    /// </summary>
    internal static string GetTokenFromArgs(string[] args)
    {
        foreach (string arg in args)
        {
            if (arg.StartsWith("-token=", StringComparison.OrdinalIgnoreCase))
                return arg.Substring("-token=".Length).Trim('"');
        }

        return null;
    }

    internal static bool ValidateToken(string tokenArg, string tokenPath)
    {
        // Se não existir token no AppData, nunca abre direto.
        if (!File.Exists(tokenPath))
            return false;

        // Trim drops a trailing newline, so a file containing "x\n" matches the argument "x".
        string tokenFile = File.ReadAllText(tokenPath).Trim();

        // O token passado no argumento precisa ser igual ao token salvo pelo Launcher.
        if (!string.Equals(tokenArg, tokenFile, StringComparison.Ordinal))
            return false;

        // Formato esperado:
        // usuario|ticksUnix|assinatura
        string[] parts = tokenFile.Split('|');

        // A username containing '|' splits into more than three parts and is rejected.
        if (parts.Length != 3)
            return false;

        string username = parts[0];
        string ticksText = parts[1];
        string signature = parts[2];

        long ticks;

        if (!long.TryParse(ticksText, out ticks))
            return false;

        // The number is read as DateTime ticks (100-ns units since year 1). A value outside
        // DateTime's range throws here, and Main's catch turns that into the blocked dialog.
        DateTime createdUtc = new DateTime(ticks, DateTimeKind.Utc);
        TimeSpan age = DateTime.UtcNow - createdUtc;

        // Bloqueia token antigo ou token com data futura suspeita.
        if (age.TotalSeconds < 0 || age.TotalSeconds > 60)
            return false;

        // The signed text is rebuilt from the file's own fields, so the signer must sign exactly
        // username|ticks with the same digits.
        string expectedSignature = Sign(username + "|" + ticksText);

        return FixedEquals(signature, expectedSignature);
    }

    private static string Sign(string text)
    {
        byte[] keyBytes = Encoding.UTF8.GetBytes(SecretKey);
        byte[] textBytes = Encoding.UTF8.GetBytes(text);

        using (HMACSHA256 hmac = new HMACSHA256(keyBytes))
        {
            byte[] hash = hmac.ComputeHash(textBytes);
            // The result is 64 uppercase hex characters. FixedEquals compares case-sensitively, so
            // a lowercase signature fails.
            return BitConverter.ToString(hash).Replace("-", "");
        }
    }

    // Comparação simples tempo-constante para evitar facilitar quebra por timing.
    private static bool FixedEquals(string a, string b)
    {
        if (a == null || b == null)
            return false;

        if (a.Length != b.Length)
            return false;

        int diff = 0;

        // Each character pair's XOR is ORed into diff, so the loop always runs the full length no
        // matter where the first difference is.
        for (int i = 0; i < a.Length; i++)
            diff |= a[i] ^ b[i];

        return diff == 0;
    }

    /// <summary>
    /// Shows the dialog modally and disposes it afterwards. If the form cannot be created or shown,
    /// a plain MessageBox with the same message is used instead.
    /// </summary>
    private static void ShowBlocked()
    {
        try
        {
            using (Form1 formBloqueado = new Form1(
                "ACESSO BLOQUEADO",
                "TorteLix só pode ser iniciado pelo launcher oficial.",
                "Abra o cliente apenas pelo launcher oficial do TorteLix."
            ))
            {
                formBloqueado.ShowDialog();
            }
        }
        catch
        {
            MessageBox.Show(
                "TorteLix só pode ser iniciado pelo launcher oficial.",
                "Acesso bloqueado",
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning
            );
        }
    }
}
