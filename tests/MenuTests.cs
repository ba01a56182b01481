/*
 * Tests of the launch flow and main menu: loading from scene 0 into the game scene, which screen a
 * given save opens, and the city list's scores, skylines and clicks. Launch writes the save file
 * before loading scene 1, so the game reads it at start.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
    void Launch(string save)
    {
        // A null save leaves the data folder without a save file.
        if (save != null)
            Save(save);
        Host.LoadScene(1);
    }

    [Fact]
    public void LaunchLoadsTheGameSceneWhoseMainMenuGoesOnToTheTutorial()
    {
        Host.LoadScene(0);
        Until(() => GameObject.Find("City") != null, 1f);
        Assert.Null(GameObject.Find("Loading"));
        // Compares the first occurrence of each line to check the order of the screens.
        int loading = Output.IndexOf("Status: Loading..."), menu = Output.IndexOf("canvas: MainMenu");
        Assert.True(loading >= 0 && menu > loading, "the main menu follows the loading screen");
        Assert.True(Output.IndexOf("canvas: GameCanvas") > menu, "the tutorial follows the main menu");
        Seconds(1f);
        Assert.Contains("Prompt: TAP TO BUILD", Output);
    }

    /// <summary>
    /// Without showTutorial set to false, the tutorial city plays even at level 3. With the
    /// tutorial off, level 1 leads to the second city, and level 3 lists all three cities.
    /// </summary>
    [Theory]
    [InlineData("{\"highestLevel\":3}", "Harbor")]
    [InlineData("{\"showTutorial\":false,\"highestLevel\":1}", "Hilltop")]
    [InlineData("{\"showTutorial\":false,\"highestLevel\":3}", null)]
    public void MainMenuStartsTheTutorialOrTheNextUnbuiltCityOrListsTheCitiesOnceAllAreBuilt(string save, string city)
    {
        Launch(save);
        if (city == null)
        {
            Assert.NotNull(GameObject.Find("MainMenu"));
            Assert.NotNull(GameObject.Find("MenuBackground"));
            Assert.Equal(new[] { "Harbor", "Hilltop", "Riverside" }, Screens.CityElements().Select(e => e.nameField.text));
        }
        else
        {
            Assert.Null(GameObject.Find("MainMenu"));
            Assert.NotNull(GameObject.Find("GameCanvas"));
            Assert.Equal(city, CityManager.Instance.CurrentCity.name);
        }
    }

    [Fact]
    public void CityListShowsEachCitysBestAndScrollingSkylineAndPlaysTheClickedCity()
    {
        // High scores are reset before launch so the list shows Harbor at 150 and the others at 0.
        CityManager.Instance.cities.ForEach(c => c.highScore = 0);
        CityManager.Instance.cities[0].highScore = 150;
        // Gives only Harbor a skyline file, 720 pixels wide.
        File.WriteAllBytes(BitCityManager.SkylinePath("Harbor"), new Texture2D(720, 250).EncodeToPNG());
        Launch("{\"showTutorial\":false,\"highestLevel\":3}");

        var elements = Screens.CityElements();
        Assert.Equal(new[] { "Harbor 150/200", "Hilltop 0/250", "Riverside 0/300" }, elements.Select(e => e.nameField.text + " " + e.score.text));
        Assert.True(elements[0].image.enabled);
        Assert.False(elements[0].defaultImage.enabled);
        Assert.Equal(720, elements[0].image.texture.width);
        Assert.False(elements[1].image.enabled);
        Seconds(0.1f);
        // The skyline's uvRect x must change between samples, so the image scrolls over time.
        float x = elements[0].image.uvRect.x;
        Seconds(0.5f);
        Assert.NotEqual(x, elements[0].image.uvRect.x);

        Screens.ClickCity("Hilltop");
        Assert.NotNull(GameObject.Find("GameCanvas"));
        Assert.Equal("Hilltop", CityManager.Instance.CurrentCity.name);
        Assert.Equal("Hilltop", Find<TMPro.TMP_Text>("Sign").text);
    }
}
