using Xunit;

public class PackOfCardsTests
{
    [Fact]
    public void PresetsHoldThePacksValueDurabilityAndMass()
    {
        var value = PackOfCardsPreset.CreateValuePreset();
        var durability = PackOfCardsPreset.CreateDurabilityPreset();
        Assert.Equal((3500f, 3500f), (value.valueMin, value.valueMax));
        Assert.Equal((10f, 50f), (durability.fragility, durability.durability));
        Assert.Equal(0.2f, PackOfCardsPreset.CreatePhysPreset().mass);
        Assert.NotNull(PackOfCardsPreset.CreateAudioPreset());
    }
}
