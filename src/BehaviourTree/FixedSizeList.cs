using System;
using System.Collections.Generic;

namespace BehaviourTree {
/// <summary>
/// Array-backed list that starts with the given capacity and grows when needed.
/// </summary>
public class FixedSizeList<T> {
    private T[] myItems;
    private int myCount;

    public FixedSizeList(int capacity) {
        myItems = new T[Math.Max(capacity, 1)];
    }

    public int size() {
        return myCount;
    }

    public bool IsEmpty() {
        return myCount == 0;
    }

    public T get(int index) {
        return myItems[index];
    }

    /// <summary>Sets an item, growing the list up to index when it is beyond the end.</summary>
    public void Set(int index, T item) {
        ensureCapacity(index + 1);
        myItems[index] = item;
        if (index >= myCount) myCount = index + 1;
    }

    public void put(T item) {
        ensureCapacity(myCount + 1);
        myItems[myCount++] = item;
    }

    public T removeAt(int index) {
        T item = myItems[index];
        myCount--;
        Array.Copy(myItems, index + 1, myItems, index, myCount - index);
        myItems[myCount] = default(T);
        return item;
    }

    /// <summary>Removes the first occurrence; false when the item is not in the list.</summary>
    public bool remove(T item) {
        int index = Array.IndexOf(myItems, item, 0, myCount);
        if (index < 0) return false;
        removeAt(index);
        return true;
    }

    /// <summary>Sorts the items with the comparer.</summary>
    public void sort(IComparer<T> comparer) {
        Array.Sort(myItems, 0, myCount, comparer);
    }

    public void clear() {
        Array.Clear(myItems, 0, myCount);
        myCount = 0;
    }

    /// <summary>The backing array; only the first size() entries are items.</summary>
    public T[] getItems() {
        return myItems;
    }

    private void ensureCapacity(int count) {
        if (count > myItems.Length) Array.Resize(ref myItems, Math.Max(count, myItems.Length * 2));
    }
}
}
