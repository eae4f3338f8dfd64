using System.Threading;

public class LockFreeQueue<T>
{
	/// <summary>
	/// The queue always keeps one dummy node at head. Items live in the nodes after it.
	/// </summary>
	internal class SingleLinkNode<T1> { public SingleLinkNode<T1> Next; public T1 Item; }
	private SingleLinkNode<T> head;
	private SingleLinkNode<T> tail;

	public LockFreeQueue()
	{
		head = new SingleLinkNode<T>();
		tail = head;
	}

	public void Enqueue(T item)
	{
		SingleLinkNode<T> insertNode = null;
		SingleLinkNode<T> tailNext = null;
		SingleLinkNode<T> newNode = new SingleLinkNode<T>();
		newNode.Item = item;
		bool doneCAS = false;

		while (!doneCAS)
		{
			insertNode = tail;
			tailNext = insertNode.Next;

			//Are tail and tailNext still consistent? 
			if (tail == insertNode)
			//was Tail updated? 
			{
				//check for tail being last node. 
				if (tailNext == null)
				{
					//try set the next node to be our new node. 
					doneCAS = SyncMethods.CAS(ref tail.Next, null, newNode);
				}
				else
				{
					//Tail is lagging behind so will try to move it forward to the next node. 
					SyncMethods.CAS(ref tail, insertNode, tailNext);
				}
			}
		}
		//try update Tail 
		SyncMethods.CAS(ref tail, insertNode, newNode);
	}

	public bool Dequeue(out T item)
	{
		item = default(T);
		SingleLinkNode<T> dequeueNode = null;
		bool doneCAS = false;

		//claim ownership of head
		while (!doneCAS)
		{
			dequeueNode = head;
			SingleLinkNode<T> tailNode = tail;
			SingleLinkNode<T> firstNode = dequeueNode.Next;
			if (dequeueNode == head)
			{
				// When head equals tail but a next node exists, tail is lagging. It is advanced
				// before trying again.
				if (dequeueNode == tailNode)
				{
					if (firstNode == null)
					{
						return false;
					}
					SyncMethods.CAS(ref tail, tailNode, firstNode);
				}
				else
				{
					// The item is read before the CAS so that it is taken from the node that
					// becomes the new head.
					item = firstNode.Item;
					doneCAS = SyncMethods.CAS(ref head, dequeueNode, firstNode);
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Returns default(T) when the queue is empty, which is indistinguishable from a stored default
	/// value.
	/// </summary>
	public T Dequeue()
	{
		T item;
		Dequeue(out item);
		return item;
	}

	public static class SyncMethods
	{
		public static bool CAS<TRef>(ref TRef location, TRef comparand, TRef newValue) where TRef : class
		{
			return comparand == Interlocked.CompareExchange<TRef>(ref location, newValue, comparand);
		}
	}
}
