// Runs the built start program in a child process with its own GAME_DATA_DIR, feeding it commands.
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class StartProgram
{
	public static string NewDataDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>The program's output for the given command lines; a fresh data folder unless one is given.</summary>
	public static string Run(string commands, string dataDir = null)
	{
		var info = new ProcessStartInfo("dotnet", "exec \"" + Path.Combine(AppContext.BaseDirectory, "Start.dll") + "\"")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
			WorkingDirectory = AppContext.BaseDirectory,
		};
		info.Environment["GAME_DATA_DIR"] = dataDir ?? NewDataDir();
		using (Process p = Process.Start(info))
		{
			var stderr = p.StandardError.ReadToEndAsync();
			var stdout = p.StandardOutput.ReadToEndAsync();
			p.StandardInput.Write(commands.Replace("; ", "\n") + "\nquit\n");
			p.StandardInput.Close();
			if (!p.WaitForExit(180000)) { p.Kill(true); throw new TimeoutException("start program did not end:\n" + stdout.Result); }
			return stdout.Result + stderr.Result;
		}
	}

	/// <summary>The start program up to the main menu, then the given commands.</summary>
	public static string FromMenu(string commands, string dataDir = null) { return Run("wait 8; " + commands, dataDir); }

	public static void InOrder(string output, params string[] parts)
	{
		int at = 0;
		foreach (string part in parts)
		{
			int i = output.IndexOf(part, at, StringComparison.Ordinal);
			Assert.True(i >= 0, "expected '" + part + "' after position " + at + " in:\n" + output);
			at = i + part.Length;
		}
	}
}
