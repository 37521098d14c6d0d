/*
 * A blocking queue in which the semaphore count tracks the queued items, so Dequeue waits until an
 * item exists.
 */
using System;
using System.Threading;
using System.Collections.Concurrent;
using System.Collections.Generic;

class WaitableQueue<T>
{
    readonly SemaphoreSlim _enqueuedSema = new SemaphoreSlim(0);
    readonly ConcurrentQueue<T> _queue = new ConcurrentQueue<T>();

    public void Enqueue(in T value)
    {
        // The item is added before the semaphore is released, so a woken consumer always finds it
        // queued.
        _queue.Enqueue(value);
        _enqueuedSema.Release(1);
    }
    public void Enqueue(IEnumerable<T> values)
    {
        foreach (var value in values)
            Enqueue(in value);
    }

    public T Dequeue()
    {
        _enqueuedSema.Wait();

        if (!_queue.TryDequeue(out var result)) 
            throw new Exception("nothing to dequeue");

        return result;
    }
}
