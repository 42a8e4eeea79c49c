using System.Collections.Generic;

/// <summary>
/// Keeps released items for re-use, up to a fixed number of them
/// </summary>
public class PoolList<T> where T : class
{
    private readonly int capacity;
    private readonly Stack<T> items;

    public PoolList(int Capacity)
    {
        this.capacity = Capacity;
        // Capacity is also the stack's starting size. A negative Capacity throws here.
        this.items = new Stack<T>(Capacity);
    }

    /// <summary>
    /// Returns a released item, or null when there is none
    /// </summary>
    public T GetAndRemoveItem()
    {
        return items.Count > 0 ? items.Pop() : null;
    }

    /// <summary>
    /// Items beyond capacity are dropped. A null item is accepted and later reads the same as an
    /// empty pool.
    /// </summary>
    public void AddItem(T Item)
    {
        if (items.Count < capacity)
            items.Push(Item);
    }
}
