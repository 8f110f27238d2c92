/*
 * A queue that drops its oldest items whenever Count exceeds Limit, both on Enqueue and when Limit
 * is lowered.
 */
using System.Collections.Generic;

public class LimitedQueue<T> : Queue<T>
{
	int _limit = -1;

	public LimitedQueue(int limit) : base(limit)
	{
		Limit = limit;
	}

	public int Limit
	{
		get { return _limit; }
		set
		{
			_limit = value;
			while (Count > _limit)
			{
				Dequeue();
			}
			TrimExcess();
		}
	}

	new public void Enqueue(T item)
	{
		base.Enqueue(item);
		while (Count > Limit) Dequeue();
	}
}
