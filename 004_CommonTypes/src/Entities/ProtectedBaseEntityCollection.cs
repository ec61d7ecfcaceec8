/*
 * Guards a single BaseEntityCollection by locking on that collection object, so each add, clear,
 * removal, count and search runs under the lock. Every call takes the lock on its own, so a Count
 * followed by a RemoveAt is not one atomic step. CreateCollection fills a separate collection with
 * the current items, which callers can then use without the lock.
 */
using System;

namespace CommonTypes.Entities
{
  public class ProtectedBaseEntityCollection
  {
    private BaseEntityCollection _collection;

    public ProtectedBaseEntityCollection()
    {
      _collection = CreateNewCollection();
    }

    public void Add(BaseEntity item)
    {
      lock (_collection)
        _collection.Add(item);
    }

    public void Add(BaseEntityCollection items)
    {
      lock (_collection)
        _collection.Add(items);
    }

    public void Clear()
    {
      lock (_collection)
        _collection.Clear();
    }

    public BaseEntityCollection CreateCollection()
    {
      BaseEntityCollection d = CreateNewCollection();
      lock (_collection)
        d.Add(_collection);
      return d;
    }

    public void RemoveAt(int index)
    {
      lock (_collection)
        _collection.RemoveAt(index);
    }

    /// <summary>
    /// Called from the constructor, so an override runs before the subclass's own constructor body
    /// and must not depend on fields that body sets.
    /// </summary>
    protected virtual BaseEntityCollection CreateNewCollection()
    {
      return new BaseEntityCollection();
    }

    public int Count
    {
      get
      {
        lock (_collection)
          return _collection.Count;
      }
    }

    public int BinaryFindIndex(int ID)
    {
      lock (_collection)
        return _collection.BinaryFindIndex(ID);
    }

    public int BinaryFindIndex(BaseEntityCollection.BinaryFindDelegate bfd, object value)
    {
      lock (_collection)
        return _collection.BinaryFindIndex(bfd, value);
    }

    public int FindIndex(int ID)
    {
      lock (_collection)
        return _collection.FindIndex(ID);
    }

    public int FindIndex(Predicate<BaseEntity> match)
    {
      lock (_collection)
        return _collection.FindIndex(match);
    }
  }
}
