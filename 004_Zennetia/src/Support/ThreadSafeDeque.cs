/*
 * Keeps a double-ended queue as a doubly linked list between two sentinel nodes, head and tail,
 * whose values are null and which are never removed, so inserts and removals never meet a null
 * link. Every change to the links and the count happens under the syncRoot lock.
 */
namespace Support
{
	internal class ThreadSafeDeque
	{
		private DequeNode head;
		private DequeNode tail;
		private int count;
		private object syncRoot = new object();

		public ThreadSafeDeque()
		{
			Initialize();
		}

		public void Initialize()
		{
			lock (syncRoot)
			{
				// Replaces both sentinels, which drops every stored item at once.
				head = new DequeNode(null);
				tail = new DequeNode(null);
				head.next = tail;
				tail.previous = head;
				count = 0;
			}
		}

		public void AddFirst(object item)
		{
			lock (syncRoot)
			{
				var node = new DequeNode(item);
				node.next = head.next;
				node.previous = head;
				head.next.previous = node;
				head.next = node;
				count++;
			}
		}

		public void AddLast(object item)
		{
			lock (syncRoot)
			{
				var node = new DequeNode(item);
				node.next = tail;
				node.previous = tail.previous;
				tail.previous.next = node;
				tail.previous = node;
				count++;
			}
		}

		public object RemoveFirst()
		{
			lock (syncRoot)
			{
				// An empty deque returns null, so a caller can't tell a stored null item from an
				// empty deque.
				if (count == 0)
				{
					return null;
				}

				var node = head.next;
				head.next = node.next;
				node.next.previous = head;
				count--;
				return node.value;
			}
		}

		public object RemoveLast()
		{
			lock (syncRoot)
			{
				if (count == 0)
				{
					return null;
				}

				var node = tail.previous;
				tail.previous = node.previous;
				node.previous.next = tail;
				count--;
				return node.value;
			}
		}

		public int Count
		{
			get { return count; }
		}

		private class DequeNode
		{
			public object value;
			public DequeNode previous;
			public DequeNode next;

			public DequeNode(object value)
			{
				this.value = value;
			}
		}
	}
}
