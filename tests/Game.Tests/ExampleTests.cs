using System;
using System.IO;
using Xunit;

public class ExampleTests
{
    [Fact]
    public void PlayThroughRunsEpisodeOneFromMenuToBankedCoins()
    {
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        int result;
        try
        {
            result = Program.Main();
        }
        finally
        {
            Console.SetOut(console);
        }
        string text = output.ToString();
        Assert.Equal(0, result);
        Assert.Contains("The story hands over to level 1", text);
        Assert.Contains("Coin collected", text);
        Assert.Contains("Mission notice: \"Kill 1 enemies\" completed", text);
        Assert.Contains("Story complete: the story menu shows again", text);
        Assert.Contains("Coins banked: 5", text);
    }
}
