/*
 * Three tests that build only the objects they need, each driving one library as game code does.
 * The first writes a storage through an in-memory ES2Writer set up as the game's serializer sets
 * it up, then reads the bytes back through StateReader into a fresh storage. The second sets the
 * UI culture before adding a LanguageSetter, then switches language by hand and checks the
 * localized texts. The third types lines into the console and checks the changed setting and the
 * printed output.
 */
using System;
using System.Globalization;
using SmartLocalization;
using UnityEngine;
using Wenzil.Console;
using Xunit;

/// <summary>
/// The plug-in stand-ins as the game's own code uses them.
/// </summary>
public class PluginTests : GameWorld
{
    [Fact]
    public void StorageWrittenLikeGameSerializerReadsBackEqualThroughStateReader()
    {
        Storage barn = new Storage("Barn", 50);
        barn.AddProduct(typeof(Egg), 7);
        barn.AddProduct(typeof(Milk), 3);
        barn.AddMetadata(typeof(Milk), Storage.Metadata.WAITING_FOR_COLLECT);
        // Capacity becomes 50 + 25 = 75 and the stored count 7 + 3 = 10, the values the read-back
        // asserts.
        barn.IncreaseCapacityBy(25);

        byte[] bytes;
        using (ES2Writer writer = ES2Writer.Create(GameSerializer.CreateSettings("state", ES2Settings.SaveLocation.Memory)))
        {
            // The state version goes in ahead of the storage, and the reader exposes it as its
            // version.
            writer.Write(Utils.GetCurrentStateVersion());
            barn.WriteState(writer);
            writer.Save();
            bytes = writer.stream.ReadAllBytes();
        }

        // Capacity starts at 0, so the 75 asserted below can only come from the bytes.
        Storage read = new Storage("Barn", 0);
        using (StateReader reader = StateReader.Create(bytes, GameSerializer.CreateSettings("state", ES2Settings.SaveLocation.Memory)))
        {
            Assert.Equal(Utils.GetCurrentStateVersion(), reader.version);
            read.ReadState(reader);
        }
        Assert.Equal(75, read.capacity);
        Assert.Equal(10, read.count);
        Assert.Equal(7, read.Count(typeof(Egg)));
        Assert.Equal(3, read.Count(typeof(Milk)));
        Assert.True(read.HasMetadata(typeof(Milk), Storage.Metadata.WAITING_FOR_COLLECT));
        // Only Milk was given metadata, so Egg must read back as NONE.
        Assert.Equal(Storage.Metadata.NONE, read.GetMetadata(typeof(Egg)));
    }

    [Fact]
    public void LanguageSetterPicksTheDeviceLanguageAndAChosenLanguageAnswersFromItsTexts()
    {
        CultureInfo device = CultureInfo.CurrentUICulture;
        try
        {
            // The culture is set before the component is added because the language is picked as
            // it is added; the finally restores it for later tests.
            CultureInfo.CurrentUICulture = new CultureInfo("pl-PL");
            new GameObject("LanguageSetter").AddComponent<LanguageSetter>();
            Assert.Equal("pl", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
            Assert.Equal("Pszenica", Product.GetName(typeof(Wheat)));

            // As the languages panel switches it.
            LanguageManager.Instance.ChangeLanguage("ja");
            Assert.Equal("レベル7で解放", Utils.GetLocalized("UI.UnlocksAtLevel", 7));
            // A key no language has answers itself.
            Assert.Equal("Panel.NoSuchText", Utils.GetLocalized("Panel.NoSuchText"));
        }
        finally
        {
            CultureInfo.CurrentUICulture = device;
        }
    }

    [Fact]
    public void ALineTypedIntoTheConsoleRunsTheGamesSetCommand()
    {
        Commands.EnableCommands();
        GameSettings settings = new GameObject("GameController").AddComponent<GameSettings>();
        ConsoleUI console = new GameObject("Console").AddComponent<ConsoleUI>();
        // It starts false, so true afterwards shows the command changed it.
        Assert.False(settings.gemsConfirmation);

        console.OnSubmit("set GameSettings.gemsConfirmation true");
        Assert.True(settings.gemsConfirmation);
        Assert.EndsWith("Property value set" + Environment.NewLine, console.output);

        // The upper-case SET still reaches the set command, which reports the unknown type and
        // leaves the value as it was.
        console.OnSubmit("SET NoSuchType.gemsConfirmation false");
        Assert.EndsWith("Type NoSuchType not found" + Environment.NewLine, console.output);
        Assert.True(settings.gemsConfirmation);
    }
}
