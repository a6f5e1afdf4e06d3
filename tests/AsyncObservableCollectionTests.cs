/*
 * Checks that AsyncObservableCollection raises its events through the SynchronizationContext that
 * was current when it was built, whatever context the change is made under, and raises them
 * directly when there was none. QueueContext holds posted callbacks until Run, so a test can show
 * that nothing ran earlier. Each test puts back the thread's previous context in finally, because
 * SetSynchronizationContext changes it for everything that later runs on this thread.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Xunit;

namespace Common.Tests
{
	public class AsyncObservableCollectionTests
	{
		/// <summary>
		/// Keeps what is posted to it until Run is called.
		/// </summary>
		private class QueueContext : SynchronizationContext
		{
			private readonly Queue<KeyValuePair<SendOrPostCallback, object>> posted = new Queue<KeyValuePair<SendOrPostCallback, object>>();

			public override void Post(SendOrPostCallback callback, object state) => posted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(callback, state));

			public void Run()
			{
				while (posted.Count > 0)
				{
					var item = posted.Dequeue();
					item.Key(item.Value);
				}
			}
		}

		[Fact]
		public void NotificationsRunOnTheCreatorsContext()
		{
			var previous = SynchronizationContext.Current;
			var creator = new QueueContext();
			var raised = new List<string>();
			try
			{
				SynchronizationContext.SetSynchronizationContext(creator);
				var collection = new AsyncObservableCollection<int>();
				collection.CollectionChanged += (sender, e) => raised.Add("collection");
				((INotifyPropertyChanged)collection).PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

				// Adding under another context and then under none shows that both still post to
				// the creator's context.
				SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
				collection.Add(1);
				SynchronizationContext.SetSynchronizationContext(null);
				collection.Add(2);
				Assert.Empty(raised);

				creator.Run();
				// Two adds, each raising Count, Item[] and the collection change, give six.
				Assert.Equal(6, raised.Count);

				SynchronizationContext.SetSynchronizationContext(creator);
				collection.Add(3);
				Assert.Equal(new[] { "Count", "Item[]", "collection" }, raised.GetRange(6, 3));
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(previous);
			}
		}

		[Fact]
		public void WithoutACreatorContextNotificationsRunOnTheChangingThread()
		{
			var previous = SynchronizationContext.Current;
			var raised = 0;
			try
			{
				SynchronizationContext.SetSynchronizationContext(null);
				var collection = new AsyncObservableCollection<int>();
				collection.CollectionChanged += (sender, e) => raised++;

				SynchronizationContext.SetSynchronizationContext(new QueueContext());
				collection.Add(1);
				// The QueueContext current at Add never runs its queue, so a count of 1 shows the
				// event was raised on this thread and not posted.
				Assert.Equal(1, raised);
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(previous);
			}
		}
	}
}
