namespace Nordaria.Core.Extensions;

public static class AsyncExtension
{
	private static List<Task> m_TaskList = new List<Task>();

	/// <summary>
	/// Holds a reference to unfinished tasks so they are not lost; completed ones are pruned on
	/// each call. The shared list is not locked.
	/// </summary>
	public static void FireAndForget(this Task task)
	{
		m_TaskList = m_TaskList.Where(t => !t.IsCompleted).ToList();

		if (!task.IsCompleted)
		{
			m_TaskList.Add(task);
		}
	}
}
