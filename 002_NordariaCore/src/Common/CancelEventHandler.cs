/*
 * Returns a Task so that handlers can be awaited.
 */
namespace Nordaria.Core.Common;

public delegate Task CancelEventHandler<T>(object sender, CancelEventArgs<T> e);
