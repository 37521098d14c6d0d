/*
 * Reads list.txt and writes nodup.txt, with one worker per logical processor.
 */
using System;
using System.Text;

static class Program
{
    static void Main(string[] args)
    {
        using (var dedup = new Dedup("list.txt", "nodup.txt", Encoding.ASCII))
            dedup.Run(Environment.ProcessorCount);
    }
}
