namespace Wrap.Devices.PayZenvafen.Helpers;

/// <summary>
/// Entries keyed by id, at most <c>capacity</c> of them: adding to a full buffer drops the oldest entry.
/// </summary>
internal class SlidingBuffer<T> where T : class
{
    private readonly int capacity;
    private readonly LinkedList<KeyValuePair<string, T>> entries = new();

    public SlidingBuffer(int capacity)
    {
        this.capacity = capacity;
    }

    /// <summary>Adds the entry, or replaces the one stored under the same id.</summary>
    public void Add(string id, T item)
    {
        lock (entries)
        {
            RemoveNode(id);
            entries.AddLast(new KeyValuePair<string, T>(id, item));
            if (entries.Count > capacity)
                entries.RemoveFirst();
        }
    }

    public T? FindById(string id)
    {
        lock (entries)
            return entries.FirstOrDefault(e => e.Key == id).Value;
    }

    public void RemoveById(string id)
    {
        lock (entries)
            RemoveNode(id);
    }

    private void RemoveNode(string id)
    {
        for (var node = entries.First; node != null; node = node.Next)
        {
            if (node.Value.Key == id)
            {
                entries.Remove(node);
                return;
            }
        }
    }
}
