/*
 * Presents an IList<TFrom> as an IList<TTo> without copying: every read and write goes to the base
 * list, with each item cast through object. The cast works only where TFrom and TTo are related by
 * a reference or boxing conversion; otherwise the call throws InvalidCastException. CastList is
 * the entry point.
 */
using System.Security.Policy;
using System.Collections;
using System.Collections.Generic;

public class CastedList<TTo, TFrom> : IList<TTo>
{
	public IList<TFrom> BaseList;

	public CastedList(IList<TFrom> baseList)
	{
		this.BaseList = baseList;
	}

	#region Non-Changed
	/// <summary>
	/// The non-generic enumerator yields the base items uncast.
	/// </summary>
	IEnumerator IEnumerable.GetEnumerator()
	{
		return BaseList.GetEnumerator();
	}
	public IEnumerator<TTo> GetEnumerator()
	{
		return new CastedEnumerator<TTo, TFrom>(BaseList.GetEnumerator());
	}
	public int Count
	{
		get { return BaseList.Count; }
	}
	public bool IsReadOnly
	{
		get { return BaseList.IsReadOnly; }
	}
	#endregion

	public void Add( TTo item )
	{	 	
		this.BaseList.Add((TFrom)(object)item);
	}
	public void Clear()
	{	
		this.BaseList.Clear();
	}
	public bool Contains( TTo item )
	{
		return this.BaseList.Contains((TFrom)(object)item);
	}
	public void CopyTo( TTo[] array, int arrayIndex )
	{	
		// The array cast holds only when a TTo[] is also a TFrom[], as with reference types where
		// TTo derives from TFrom.
		this.BaseList.CopyTo( (TFrom[]) (object) array, arrayIndex);
	}
	public bool Remove( TTo item )
	{
		return this.BaseList.Remove( (TFrom) (object) item);
	}

	public TTo this[int index] {
		get { return (TTo) (object) BaseList[index]; }
		set { BaseList[index] = (TFrom) (object) value; }
	}

	public int IndexOf( TTo item )
	{
		return BaseList.IndexOf((TFrom) (object) item);
	}

	public void Insert(int index, TTo item)
	{
		BaseList.Insert(index, (TFrom) (object) item);
	}

	public void RemoveAt(int index)
	{
		BaseList.RemoveAt(index);
	}
}

public class CastedEnumerator<TTo, TFrom> : IEnumerator<TTo>
{
	public IEnumerator<TFrom> BaseEnumerator;

	public CastedEnumerator(IEnumerator<TFrom> baseEnumerator)
	{
		this.BaseEnumerator = baseEnumerator;
	}

	#region Non-Changed
	public void Dispose()
	{
		BaseEnumerator.Dispose();
	}
	object IEnumerator.Current
	{
		get { return BaseEnumerator.Current; }
	}
	public bool MoveNext()
	{
		return BaseEnumerator.MoveNext();
	}
	public void Reset()
	{
		BaseEnumerator.Reset();
	}
	#endregion

	public TTo Current
	{
		// Each item is cast as it is read, so a mismatch surfaces during enumeration, not at
		// construction.
		get { return (TTo) (object) BaseEnumerator.Current; }
	}
}

public static class ListExtensions
{
	public static IList<TTo> CastList<TFrom, TTo>(this IList<TFrom> list)
	{
		return new CastedList<TTo, TFrom>(list);
	}
}
