using System;
using System.Collections.Generic;

namespace Zennetia.SyraLor.GeoStream.Server
{
	/// <summary>
	/// The worker pool's task queue: a binary min-heap on the time a task was queued, so the
	/// task waiting longest comes out first; tasks queued at the same time come out in the order
	/// they were added.
	/// </summary>
	internal class Heap<T> where T : IWorkerPoolTask
	{
		private readonly List<KeyValuePair<long, T>> items = new List<KeyValuePair<long, T>>();
		private long sequence;

		public int Count { get { return items.Count; } }

		public void Add(T task)
		{
			items.Add(new KeyValuePair<long, T>(sequence++, task));
			SiftUp(items.Count - 1);
		}

		/// <summary>The oldest task, without removing it.</summary>
		public T PeekTask()
		{
			if (items.Count == 0) throw new InvalidOperationException("The queue is empty");
			return items[0].Value;
		}

		/// <summary>Removes and returns the oldest task.</summary>
		public T DequeueTask()
		{
			T task = PeekTask();
			RemoveAt(0);
			return task;
		}

		/// <summary>Removes the task if it is queued; returns whether it was.</summary>
		public bool Remove(T task)
		{
			int index = items.FindIndex(item => ReferenceEquals(item.Value, task));
			if (index < 0) return false;
			RemoveAt(index);
			return true;
		}

		/// <summary>The queued tasks, oldest first.</summary>
		public T[] GetArray()
		{
			var sorted = new List<KeyValuePair<long, T>>(items);
			sorted.Sort(Compare);
			return sorted.ConvertAll(item => item.Value).ToArray();
		}

		private void RemoveAt(int index)
		{
			int last = items.Count - 1;
			items[index] = items[last];
			items.RemoveAt(last);
			if (index < items.Count)
			{
				SiftUp(index);
				SiftDown(index);
			}
		}

		private static int Compare(KeyValuePair<long, T> a, KeyValuePair<long, T> b)
		{
			int byTime = a.Value.QueuedTime.CompareTo(b.Value.QueuedTime);
			return byTime != 0 ? byTime : a.Key.CompareTo(b.Key);
		}

		private void SiftUp(int index)
		{
			while (index > 0)
			{
				int parent = (index - 1) / 2;
				if (Compare(items[index], items[parent]) >= 0) break;
				Swap(index, parent);
				index = parent;
			}
		}

		private void SiftDown(int index)
		{
			for (;;)
			{
				int left = 2 * index + 1, right = left + 1, smallest = index;
				if (left < items.Count && Compare(items[left], items[smallest]) < 0) smallest = left;
				if (right < items.Count && Compare(items[right], items[smallest]) < 0) smallest = right;
				if (smallest == index) break;
				Swap(index, smallest);
				index = smallest;
			}
		}

		private void Swap(int a, int b)
		{
			var temp = items[a];
			items[a] = items[b];
			items[b] = temp;
		}
	}
}
