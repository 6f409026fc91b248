using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

/// <summary>Jobs that ask for a file, run through build/Player with typed input.</summary>
public class PlayerTests
{
    private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    /// <summary>Types the lines to build/Player, then checks that it ended with 0 and wrote no error.</summary>
    private static string Type(params string[] lines)
    {
        string player = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../build/Player");
        ProcessStartInfo start = new ProcessStartInfo(player)
        {
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        using (Process process = Process.Start(start))
        {
            process.StandardInput.Write(string.Join("\n", lines) + "\n");
            process.StandardInput.Close();
            // Both streams are read while the Player runs, so a full pipe cannot stall it.
            Task<string> output = process.StandardOutput.ReadToEndAsync();
            Task<string> errors = process.StandardError.ReadToEndAsync();
            Assert.True(process.WaitForExit(60000));
            Assert.Equal("", errors.Result);
            Assert.Equal(0, process.ExitCode);
            return output.Result;
        }
    }

    [Fact]
    public void ImportAndCaptureAskForAFile()
    {
        string run = JobTests.RunFile(JobTests.Run);
        string png = Path.Combine(dir, "shot.png");
        string output = Type("Import", Path.Combine(dir, "missing.txt"), "Capture", "", "Import", run, "Start",
            "Capture", Path.Combine(dir, "shot"), "Full");
        Assert.Contains("Find not found", output);
        Assert.Equal(new[] { png }, Directory.GetFiles(dir));
        byte[] header = File.ReadAllBytes(png);
        Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(header, 1, 3));
        // Width and height, big-endian, in the IHDR chunk.
        Assert.Equal(1920, header[18] << 8 | header[19]);
        Assert.Equal(1080, header[22] << 8 | header[23]);
    }

    [Fact]
    public void RecordMakesAVideoOfEveryStepAtOneOverDtAndKeepsTheFramesWhenFFmpegFails()
    {
        string run = JobTests.RunFile(JobTests.Run);
        Type("Import", run, "Record", Path.Combine(dir, "movie.mp4"));
        Assert.Equal(new[] { Path.Combine(dir, "movie.mp4") }, Directory.GetFileSystemEntries(dir));
        ProcessStartInfo probe = new ProcessStartInfo("ffprobe", "-v error -count_frames -select_streams v:0 " +
            "-show_entries stream=nb_read_frames,r_frame_rate,width,height -of csv=p=0 " + Path.Combine(dir, "movie.mp4"))
        {
            UseShellExecute = false,
            RedirectStandardOutput = true
        };
        using (Process process = Process.Start(probe))
        {
            // Three steps at dt 0.5: three frames at 2 per second.
            Assert.Equal("1920,1080,2/1,3", process.StandardOutput.ReadToEnd().Trim());
        }

        // Saved as movie.avi, the video is still movie.mp4, which FFmpeg will not overwrite.
        string output = Type("Import", run, "Record", Path.Combine(dir, "movie.avi"));
        Assert.Contains("FFmpeg failed with exit code", output);
        Assert.Equal(3, Directory.GetFiles(Path.Combine(dir, "images_movie")).Length);
    }
}
