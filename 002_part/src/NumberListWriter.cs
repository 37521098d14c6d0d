/*
 * Writes list.txt, where each line holds its index and 44 random multiples of 999999, each field
 * ending in a semicolon.
 */
using System.IO;
using System.Text;

static class NumberListWriter {
    private static void Main(string[] args) {
        using (var file = new FileStream("list.txt", FileMode.Create, FileAccess.Write)) {
            using (var writer = new StreamWriter(file, Encoding.ASCII)) {
                // A fixed "\n" keeps line endings the same on every platform.
                writer.NewLine = "\n";
                // Defaults to one million lines, and a non-numeric argument makes int.Parse throw.
                int lineCount = args.Length > 0 ? int.Parse(args[0]) : 1000000;
                var rnd = new System.Random(42);
                for (int i = 0; i < lineCount; i++) {
                    for (int j = 0; j < 45; j++) {
                        if (j == 0) {
                            writer.Write(i);
                        }
                        else {
                            writer.Write(' ');
                            // Next(1, 100) yields 1 to 99, so values run from 999999 to 98999901,
                            // which fits in an int.
                            writer.Write(rnd.Next(1, 100) * 999999);
                        }
                        writer.Write(';');
                    }
                    writer.WriteLine();
                }
            }
        }
    }
}
