using System.IO;
using System.Linq;
using Xunit;

public class CityTests : GamePlay
{
    public CityTests() : base("{\"showTutorial\":false}") { }

    [Fact]
    public void PlayingACityRatesEachRoofAndSavesTheBuiltCity()
    {
        var city = CityManager.Instance.CurrentCity;
        for (int i = 0; i < city.houses; i++)
            Build("PERFECT!");
        Until(() => Output.Contains("canvas: GameOverCanvas"));
        System.Console.Error.WriteLine(Output);
        Assert.Contains("Rating: CITY BUILT!", Output);
        Assert.True(File.Exists(BitCityManager.SkylinePath(city.name)));
    }
}
