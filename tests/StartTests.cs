using Xunit;

public class StartTests
{
    [Fact]
    public void SplashLoadsMenuSceneAfterLoadTime()
    {
        // Output must show Splash as scene 0 and GMenu as scene 1 after 270 frames in all.
        var output = HostRun.Run("frames 150\nscene\nframes 120\nscene\n");
        Assert.Contains("scene 0 Splash", output);
        Assert.Contains("scene 1 GMenu", output);
    }

    [Fact]
    public void F12SkipsTheSplashWait()
    {
        // F12 must reach GMenu within ten frames, far fewer than above.
        var output = HostRun.Run("key F12\nframes 10\nscene\n");
        Assert.Contains("scene 1 GMenu", output);
    }
}
