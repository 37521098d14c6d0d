/*
 * Each test runs a program as its own dotnet process in a fresh temporary directory, which Dispose
 * deletes along with its files. The tests check four things. NumberListWriter must write the same
 * list.txt on every run, in a fixed shape. Both dedup programs must turn list.txt into the
 * expected nodup.txt. Dedup must produce the same bytes as DuplicateRemover on a 5000-row list.
 * Without list.txt, both must exit nonzero and write no file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

/// <summary>
/// Runs the three programs as a user does: "dotnet Program.dll [args]" in a working directory of
/// the test's own, through list.txt and nodup.txt.
/// </summary>
public class ProgramTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("dedup-test-").FullName;

    public void Dispose()
    {
        Directory.Delete(_dir, true);
    }

    private int Run(string program, params string[] args)
    {
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = _dir, RedirectStandardError = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, program + ".dll"));
        foreach (var arg in args) start.ArgumentList.Add(arg);
        using var process = Process.Start(start)!;
        // Standard error is read to the end before waiting, so a child that fills the pipe cannot
        // block forever; the text itself is discarded.
        process.StandardError.ReadToEnd();
        process.WaitForExit();
        return process.ExitCode;
    }

    private string PathOf(string file) => Path.Combine(_dir, file);

    [Fact]
    public void NumberListWriterWritesTheSameNumberedRowsEveryRun()
    {
        Assert.Equal(0, Run("NumberListWriter", "5"));
        var first = File.ReadAllBytes(PathOf("list.txt"));
        var lines = Encoding.ASCII.GetString(first).Split('\n');

        // Five rows, each ending in '\n', split into six pieces, and the last piece is empty.
        Assert.Equal(6, lines.Length);
        Assert.Equal("", lines[5]);
        for (int i = 0; i < 5; i++)
        {
            var fields = lines[i].Split(';');
            // Each row has the row number, 44 values and a trailing ';', which leaves an empty
            // 46th field.
            Assert.Equal(46, fields.Length);
            Assert.Equal(i.ToString(), fields[0]);
            Assert.Equal("", fields[45]);
            foreach (var field in fields.Skip(1).Take(44))
            {
                int value = int.Parse(field);
                Assert.Equal(0, value % 999999);
                // The values are multiples of 999999 from 1 to 99 times, since 999999 × 99 =
                // 98999901.
                Assert.InRange(value, 999999, 98999901);
            }
        }

        Assert.Equal(0, Run("NumberListWriter", "5"));
        Assert.Equal(first, File.ReadAllBytes(PathOf("list.txt")));
    }

    [Theory]
    [InlineData("Dedup")]
    [InlineData("DuplicateRemover")]
    public void DedupEmptiesFieldsRepeatedWithinALine(string program)
    {
        File.WriteAllText(PathOf("list.txt"), "1;A;A;x;y;x;A;z;last\n2;p;q;x;r;\n3;B\n\n");

        Assert.Equal(0, Run(program));

        Assert.Equal("1;A;A;x;y;;A;z;\n2;p;q;x;r;\n3;B;\n;\n", File.ReadAllText(PathOf("nodup.txt")));
    }

    [Fact]
    public void ParallelDedupKeepsTheInputOrderOfTheSingleThreadedOne()
    {
        Assert.Equal(0, Run("NumberListWriter", "5000"));

        Assert.Equal(0, Run("DuplicateRemover"));
        // Both programs write the same nodup.txt, so the reference bytes are read before Dedup
        // overwrites the file.
        var expected = File.ReadAllBytes(PathOf("nodup.txt"));
        Assert.Equal(0, Run("Dedup"));

        Assert.Equal(expected, File.ReadAllBytes(PathOf("nodup.txt")));
    }

    [Theory]
    [InlineData("Dedup")]
    [InlineData("DuplicateRemover")]
    public void DedupWithoutListFailsAndWritesNothing(string program)
    {
        Assert.NotEqual(0, Run(program));

        Assert.False(File.Exists(PathOf("nodup.txt")));
    }
}
