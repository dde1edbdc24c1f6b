/*
 * Checks the static Localization class against the language files in the repository's Resources
 * folder: loading a language, falling back to the key, overriding entries from a downloaded
 * dictionary, and loading per-language resources. Test parallelization is turned off for the
 * assembly so tests that change the shared language don't run at the same time.
 */
using System.IO;
using Daldatra;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LocalizationTests
{
    /// <summary>
    /// Walks up from the test binaries' folder until it finds the one holding Game.csproj.
    /// </summary>
    public static string RepoRoot()
    {
        string dir = System.AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Game.csproj")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        return dir;
    }

    public LocalizationTests()
    {
        string resources = Path.Combine(RepoRoot(), "002_Assets/src/Assets/Resources");
        // xUnit builds a new instance for each test, so this check keeps the folder from being
        // added more than once.
        if (!Host.ResourcesFolders.Contains(resources))
        {
            Host.ResourcesFolders.Add(resources);
        }
    }

    [Fact]
    public void LoadsTheLanguageFileAndFallsBackToTheKey()
    {
        Localization.initialize(SystemLanguage.French);

        Assert.Equal("Cadeaux", Localization.getText("text_label_present"));
        Assert.Equal("Page switch {0} skipped: same as {1}", Localization.getText("debug_15_8"));
        // A key with no entry comes back as itself.
        Assert.Equal("no_such_key", Localization.getText("no_such_key"));
        Assert.Equal("fr", Localization.getLanguageCode());
        Assert.Equal(new[] { "en", "fr", "de" }, Localization.getAvailableLanguages());
    }

    [Fact]
    public void DownloadedDictionaryAddsAndOverridesEntries()
    {
        Localization.initialize(SystemLanguage.English);
        Localization.setDictionary("{\"text_label_present\":\"Presents\",\"text_two_lines\":\"a\\nb\"}");

        Assert.Equal("Presents", Localization.getText("text_label_present"));
        Assert.Equal("a\nb", Localization.getText("text_two_lines"));
        // Keys absent from the downloaded dictionary still come from the language file, and the
        // escaped newline in it becomes a real one.
        Assert.Equal("News", Localization.getText("text_label_info"));
    }

    [Fact]
    public void LoadResourcePrefersTheLanguagesResource()
    {
        Localization.initialize(SystemLanguage.German);

        // With German set, the shared path resolves to the German file's content.
        TextAsset asset = Localization.loadResource("Localizations/Localization") as TextAsset;

        Assert.NotNull(asset);
        Assert.Contains("\"text_label_present\": \"Geschenke\"", asset.text);
        Assert.Null(Localization.loadResource(""));
    }
}
