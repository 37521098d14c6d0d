/*
 * Removes repeated codes within each line of a semicolon-separated text file, using a pipeline of
 * threads. A reader thread numbers the lines and feeds an ingress queue. A pool of workers
 * rewrites the columns of each line and passes the results to an egress queue. A writer thread
 * puts the results back in input order. A record with line number 0 marks the end of each queue,
 * so real lines are numbered from 1.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;
using System.Threading;

class Dedup : IDisposable
{
    private readonly StreamReader _reader;
    private readonly StreamWriter _writer;

    private readonly WaitableQueue<LineToProcess> _queueIngress = new();
    private readonly WaitableQueue<ProcessedLine> _queueEgress = new();

    private readonly CancellationTokenSource _cts = new CancellationTokenSource();

    public Dedup(string inFileName, string outFileName, Encoding encoding)
    {
        _reader = new StreamReader(new FileStream(inFileName, FileMode.Open, FileAccess.Read), encoding);
        _writer = new StreamWriter(new FileStream(outFileName, FileMode.Create, FileAccess.Write), encoding) { NewLine = "\n" };
    }

    public void Run(int nofWorkers)
    {
        var readerThread = new Thread(ReaderThread)
        {
            Name = "Reader",
            Priority = ThreadPriority.AboveNormal
        };
        readerThread.Start();

        var writerThread = new Thread(WriterThread)
        {
            Name = "Writer",
            Priority = ThreadPriority.Highest
        };
        writerThread.Start();

        var workers = Enumerable.Range(0, Math.Max(1, nofWorkers))
            .Select(x => new DedupWorker(x, _queueIngress, _queueEgress))
            .ToArray();

        // Waiting for the reader first puts the end markers behind every real line in the ingress
        // queue.
        readerThread.Join();

        // Each worker stops at the first end marker it takes, so one marker per worker means each
        // worker takes exactly one.
        _queueIngress.Enqueue(Enumerable.Repeat(new LineToProcess(), workers.Length));

        foreach (var worker in workers)
            worker.Join();

        // This is sent only after every worker has stopped, so it reaches the writer after every
        // processed line.
        _queueEgress.Enqueue(new ProcessedLine());

        writerThread.Join();
    }

    public void Dispose()
    {
        _writer.Dispose();
        _reader.Dispose();
    }

    public void ReaderThread()
    {
        ulong nextLineNo = 1;
        while (true)
        {
            var line = _reader.ReadLine();
            if (line is null) break;

            _queueIngress.Enqueue(new LineToProcess()
            {
                LineNumber = nextLineNo++,
                Text = line
            });
        }
    }

    public void WriterThread()
    {
        void prettyWriter(ProcessedLine line)
        {
            foreach (var column in line.Columns)
            {
                _writer.Write(column);
                _writer.Write(';');
            }
            _writer.Write('\n');
        }

        ulong nextLineNo = 1;
        // Holds lines that finished ahead of the next number to write, keyed by line number.
        var buffer = new Dictionary<ulong, ProcessedLine>();
        bool readingPhase = true;

        while (readingPhase || buffer.Any())
        {
            var read = _queueEgress.Dequeue();

            if (read.LineNumber != 0)
            {
                if (read.LineNumber != nextLineNo)
                {
                    buffer.Add(read.LineNumber, read);
                }
                else
                {
                    prettyWriter(read);
                    while (buffer.TryGetValue(++nextLineNo, out var inBuffer))
                    {
                        buffer.Remove(inBuffer.LineNumber);
                        prettyWriter(inBuffer);
                    }
                }
            }
            else
            {
                readingPhase = false;
            }
        }
    }

    /// <summary>
    /// For example, "a;b;c;x;y;x;" splits into a, b, c, x, y, x and an empty last field. The first
    /// three pass through, the repeated x becomes empty and the last field is dropped, so the
    /// writer prints "a;b;c;x;y;;". The first three columns are never added to known, and clearing
    /// known means repeats count only within one line.
    /// </summary>
    static IEnumerable<string> dedupCsvColumns(Dictionary<string, object> known, string line)
    {
        var columns = line.Split(';');
        known.Clear();
        foreach (var seqNoType in columns.Take(3)) yield return seqNoType;
        foreach (var code in columns.Skip(3).SkipLast(1))
            yield return known.TryAdd(code, 0) ? code : string.Empty;
    }

    record LineToProcess
    {
        public ulong LineNumber { get; init; }
        public string Text { get; init; }
    }

    record ProcessedLine
    {
        public ulong LineNumber { get; init; }
        public string[] Columns { get; init; }
    }

    class DedupWorker
    {
        private readonly WaitableQueue<LineToProcess> _queueIngress;
        private readonly WaitableQueue<ProcessedLine> _queueEgress;

        private readonly Thread _thread;

        public DedupWorker(int no,
            WaitableQueue<LineToProcess> queueIngress,
            WaitableQueue<ProcessedLine> queueEgress)
        {
            _queueIngress = queueIngress;
            _queueEgress = queueEgress;
            _thread = new Thread(DedupThread) { Name = $"Dedup Worker #{no}" };
            _thread.Start();
        }

        private void DedupThread()
        {
            // Each worker keeps its own dictionary, so no two threads share it.
            Dictionary<string, object> known = new();
            while (true)
            {
                var read = _queueIngress.Dequeue();
                // A line number of 0 is the end marker sent by Run.
                if (read.LineNumber == 0) break;

                _queueEgress.Enqueue(new ProcessedLine()
                {
                    LineNumber = read.LineNumber,
                    Columns = Dedup.dedupCsvColumns(known, read.Text).ToArray()
                });
            }
        }

        public void Join()
        {
            _thread.Join();
        }
    }
}
