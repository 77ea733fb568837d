using Xunit;
public class SmokeTests { [Fact] public void Hex() => Assert.Equal("0A0B0C", UILibrary.PhotoshopCustomFunctions.RGBToHex(10, 11, 12)); }
