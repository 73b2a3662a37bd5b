using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Save and load: the farm a player changes and leaves is written by GameSerializer into the state
/// files and their backups, and the next start reads them. Off Android the app-signature check
/// refuses the state, so that start ends on the game's recovery path and farm-state panel; the
/// farm is then read back with the game's own reader past that check.
/// </summary>
public class SaveLoadTests : GameWorld, IClassFixture<SaveLoadTests.LeftFarm>
{
    /// <summary>
    /// A new farm played in its own process from the README's start command: coins given,
    /// experience to a new level, renamed, the abandoned home repaired, saved with `save on`, then
    /// left at the end of input. Its data folder is kept.
    /// </summary>
    public class LeftFarm : IDisposable
    {
        const string Input = "coinmaster\nexpmaster 300\nCALL GameController.RenameFarm Sunnyside\n" +
            ":tap Buildings/Home\n:wait 1\n:tap InstructionPopup/Button\n:wait 1\n:tap Buildings/Home\n:wait 1\n" +
            ":drag IconicItem Buildings/Home\n:wait 2\nsave on\n:wait 3\n" +
            "CALL StoreInventory.get_coins\nCALL FarmLevelController.get_farmLevel\n";

        public readonly string folder = Path.Combine(Path.GetTempPath(), "game-tests-left-" + Guid.NewGuid().ToString("N"));
        public readonly int coins, level;

        public LeftFarm()
        {
            Directory.CreateDirectory(folder);
            string dotnet = Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet" ? Environment.ProcessPath : "dotnet";
            ProcessStartInfo start = new ProcessStartInfo(dotnet) {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--data", folder }) start.ArgumentList.Add(a);
            string[] lines;
            using (Process host = Process.Start(start))
            {
                var output = host.StandardOutput.ReadToEndAsync();
                var errors = host.StandardError.ReadToEndAsync();
                host.StandardInput.Write(Input);
                host.StandardInput.Close();
                Assert.True(host.WaitForExit(180000), "the host has not quit");
                lines = output.Result.Split('\n');
                Assert.True(host.ExitCode == 0, output.Result + errors.Result);
            }
            coins = int.Parse(Answer(lines, "CALL StoreInventory.get_coins"));
            level = int.Parse(Answer(lines, "CALL FarmLevelController.get_farmLevel"));
        }

        // The console's answer to a line: the log line after the echoed one.
        static string Answer(string[] lines, string command)
        {
            int i = Array.FindIndex(lines, l => l.TrimEnd() == "[Log] [Console] > " + command);
            Assert.True(i >= 0 && i + 1 < lines.Length, string.Join("\n", lines));
            return lines[i + 1].Replace("[Log] [Console] ", "").Trim();
        }

        public void Dispose()
        {
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }
    }

    readonly LeftFarm _left;
    readonly List<string> _exceptions = new List<string>();

    public SaveLoadTests(LeftFarm left)
    {
        _left = left;
        Application.logMessageReceived += OnLog;
    }

    public override void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        base.Dispose();
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception) _exceptions.Add(condition + "\n" + stackTrace);
    }

    // What the serializer's failed load attempts logged, one a save tried.
    List<string> Refusals()
    {
        return _exceptions.FindAll(e => e.Contains("GameSerializer init error"));
    }

    // The farm left, in this test's data folder; then a start from it, which stops on the game's farm-state panel.
    FarmStateErrorPanel StartFromLeftFarm(Action<string> change = null)
    {
        foreach (string f in Directory.GetFiles(_left.folder)) File.Copy(f, Path.Combine(dataPath, Path.GetFileName(f)));
        if (change != null) change(dataPath);
        HostScene.Print = printed.Add;
        HostScene.Setup(dataPath);
        HostScene.Build();
        Assert.False(HostScene.RunUntilLoaded(HostScene.MaxLoadFrames));
        FarmStateErrorPanel panel = UnityEngine.Object.FindObjectOfType<FarmStateErrorPanel>();
        HostScene.PrintStall();
        Assert.True(panel != null && panel.IsShowing(), string.Join("\n", printed) + string.Join("\n", _exceptions));
        return panel;
    }

    static bool StateMarkerShown(FarmStateErrorPanel panel)
    {
        return panel.transform.Find("Wrapper/StateMarker").GetComponent<Image>().enabled;
    }

    [Fact]
    public void TheFarmLeftIsReadBackBehindTheSignatureCheck()
    {
        FarmStateErrorPanel panel = StartFromLeftFarm();

        // Each save (primary, backup, external copy) was read up to the signature check, which refused it.
        List<string> refusals = Refusals();
        Assert.Equal(3, refusals.Count);
        Assert.All(refusals, e => Assert.Contains("GameSerializer.VerifyStateSignature", e));
        Assert.False(StateMarkerShown(panel));
        // The map was read before the check.
        Assert.True(GameController.home.IsRepaired());

        // The game's own reading of the controllers file, past the check: every field in step to the end.
        ReadControllersPastTheCheck(dataPath, reader =>
        {
            Player player = new Player();
            player.ReadState(reader);
            Assert.Equal(GameController.playerManager.playerId, player.id);
            Assert.Null(reader.reader.ReadArray<string>());
            Assert.Throws<EndOfStreamException>(() => reader.Read<byte>());
        });
        Assert.Equal(_left.coins, GameController.store.coins);
        Assert.Equal(_left.level, GameController.farmLevel);
        Assert.True(_left.level > 1 && _left.coins > Params.GetGeneralGameParam<int>("START_AMOUNT_COINS"));
        Assert.Equal("Sunnyside", GameController.farmName);
    }

    [Fact]
    public void ADamagedPrimarySaveIsReadFromTheBackup()
    {
        string primary = Path.Combine(dataPath, GameSerializer.SAVED_GAME_DATA);
        StartFromLeftFarm(dir => File.WriteAllBytes(primary, new byte[0]));

        List<string> refusals = Refusals();
        Assert.Equal(3, refusals.Count);
        Assert.Contains("Can't read state from file " + primary, refusals[0]);
        // The backup was read whole, up to the signature check; the external copy is the damaged file again.
        Assert.Contains("GameSerializer.VerifyStateSignature", refusals[1]);
        Assert.Contains("Can't read state from file " + primary, refusals[2]);
        Assert.True(GameController.home.IsRepaired());
    }

    [Fact]
    public void AFarmSavedByAnotherPlayerIsRefusedWithoutTryingTheBackups()
    {
        FarmStateErrorPanel panel = StartFromLeftFarm(dir => {
            string prefs = Path.Combine(dir, "PlayerPrefs.json");
            File.WriteAllText(prefs, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(prefs), "\"ID\": \"\\w+\"", "\"ID\": \"another\""));
        });

        Assert.Empty(Refusals());
        Assert.Single(_exceptions, e => e.Contains("AccessViolationException") && e.Contains("Can't read state of a different player"));
        Assert.True(StateMarkerShown(panel));
    }

    [Fact]
    public void AfterTheRefusedLoadMainComesBackToThePanelAndResetStartsANewFarm()
    {
        StartFromLeftFarm();
        string player = GameController.playerManager.playerId;

        HostScene.Submit("MAIN");
        HostScene.Wait(3);
        Assert.Equal(6, Refusals().Count);
        Assert.True(UnityEngine.Object.FindObjectOfType<FarmStateErrorPanel>().IsShowing());

        Assert.Contains("Resetting...", HostScene.Submit("RESET"));
        Assert.True(HostScene.RunUntilLoaded(HostScene.MaxLoadFrames), string.Join("\n", printed));
        Assert.Equal(Params.GetGeneralGameParam<int>("START_AMOUNT_COINS"), GameController.store.coins);
        Assert.NotEqual(player, GameController.playerManager.playerId);
    }

    [Fact]
    public void ThePanelsQuitRunsTheGamesQuitHandling()
    {
        StartFromLeftFarm();
        PlayerPrefs.DeleteKey("lastUptime");
        PlayerPrefs.Save();

        HostScene.Handle(":tap FarmStateErrorPanel/Wrapper/QuitButton");

        Assert.True(HostScene.QuitRequested);
        Assert.Contains("lastUptime", File.ReadAllText(Path.Combine(dataPath, "PlayerPrefs.json")));
    }
}
