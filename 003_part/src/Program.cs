/*
 * Copies list.txt to nodup.txt line by line, keeping the first three semicolon-separated fields as
 * they are and blanking any repeat of a later field within the same line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

internal static class DuplicateRemover
{
    static void Main(string[] args)
    {
        using var src = new FileStream("list.txt", FileMode.Open, FileAccess.Read);
        using var reader = new StreamReader(src, Encoding.ASCII);

        using var dest = new FileStream("nodup.txt", FileMode.Create, FileAccess.Write);
        using var writer = new StreamWriter(dest, Encoding.ASCII);
        // Output lines end in a bare line feed, whatever the platform's default.
        writer.NewLine = "\n";

        Dictionary<string, int> seen = new();
        while (true) {
            string? line = reader.ReadLine();
            if (line is null) break;
            string[] toks = line.Split(';');

            // Repeats are only detected within one line, never across lines.
            seen.Clear();
            foreach (var tok in toks.Take(3)) {
                writer.Write(tok);
                writer.Write(';');
            }
            // The final token is never written, so "a;b;c;x;x;y;" becomes "a;b;c;x;;y;".
            foreach (var tok in toks.Skip(3).SkipLast(1)) {
                if (seen.TryAdd(tok, 0)) writer.Write(tok);
                // The separator is written even for a skipped repeat, so each field keeps its
                // position.
                writer.Write(';');
            }
            writer.WriteLine();
        }
    }
}
