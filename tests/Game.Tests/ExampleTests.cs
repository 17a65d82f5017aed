/*
 * Runs Program.Main for episodes 1 to 5 with the console captured. Each run must return exit code
 * 0 and print milestones from a subtitle, through a coin and a finished kill mission, to the story
 * menu and 5 banked coins.
 */
using System;
using System.IO;
using Xunit;

public class ExampleTests
{
    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    [InlineData(4)]
    [InlineData(5)]
    public void PlayThroughRunsTheEpisodeFromMenuToBankedCoins(int episode)
    {
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        int result;
        try
        {
            result = Program.Main(new[] { episode.ToString() });
        }
        finally
        {
            // Restored in finally, so a throwing Main leaves no later output captured here.
            Console.SetOut(console);
        }
        string text = output.ToString();
        Assert.Equal(0, result);
        Assert.Contains("Subtitle: ", text);
        Assert.Contains("The story hands over to level 1", text);
        Assert.Contains("Coin collected", text);
        Assert.Contains("Mission notice: \"Kill 1 enemies\" completed", text);
        Assert.Contains("Story complete: the story menu shows again", text);
        Assert.Contains("Coins banked: 5", text);
    }
}
