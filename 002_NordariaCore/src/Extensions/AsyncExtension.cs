namespace Nordaria.Core.Extensions;

public static class AsyncExtension
{
	private static List<Task> m_TaskList = new List<Task>();
	private static readonly object m_Lock = new object();

	/// <summary>
	/// Holds a reference to unfinished tasks so they are not lost; completed ones are pruned on
	/// each call. The shared list is locked while it changes.
	/// </summary>
	public static void FireAndForget(this Task task)
	{
		lock (m_Lock)
		{
			m_TaskList = m_TaskList.Where(t => !t.IsCompleted).ToList();

			if (!task.IsCompleted)
			{
				m_TaskList.Add(task);
			}
		}
	}
}
