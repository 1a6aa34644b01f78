/*
 * Wraps an asynchronous delegate so that its outcome, a value or an exception, arrives as an
 * AsyncOperationResult tagged with a caller-chosen code and state instead of being thrown. Begin
 * starts the work at once and stores the task, and Finish hands that task back to be awaited. Call
 * Begin before IsPending, IsCompleted or Finish, because the task field is null until then; a
 * second Begin replaces the tracked task.
 */
using System;
using System.Threading.Tasks;

namespace Nordaria.Core.Common {
    public class AsyncOperation {
        private Task<AsyncOperationResult> m_AsyncOperation;

        public string Tag { get; set; }

        public AsyncOperation(string tag) {
            Tag = tag;
        }

        public bool IsPending => !m_AsyncOperation.IsCompleted;
        public bool IsCompleted => m_AsyncOperation.IsCompleted;

        public AsyncOperation Begin(Func<Task> operation, int code, object state) {
            m_AsyncOperation = Execute(operation, code, state);
            return this;
        }

        public AsyncOperation Begin<T>(Func<Task<T>> operation, int code, object state) {
            m_AsyncOperation = Execute(operation, code, state);
            return this;
        }

        public Task<AsyncOperationResult> Finish() {
            return m_AsyncOperation;
        }

        /// <summary>
        /// Exceptions from the delegate are caught whether they occur before or after its first
        /// await, so the returned task completes normally, and callers check HasError.
        /// </summary>
        private async Task<AsyncOperationResult> Execute(Func<Task> operation, int code, object state) {
            try {
                await operation();
                return new AsyncOperationResult { Error = null, Value = null, Code = code, State = state };
            } catch (Exception e) {
                return new AsyncOperationResult { Error = e, Value = null, Code = code, State = state };
            }
        }

        private async Task<AsyncOperationResult> Execute<T>(Func<Task<T>> operation, int code, object state) {
            try {
                T result = await operation();
                return new AsyncOperationResult { Error = null, Value = result, Code = code, State = state };
            } catch (Exception e) {
                return new AsyncOperationResult { Error = e, Value = null, Code = code, State = state };
            }
        }
    }

    /// <summary>
    /// Value holds the boxed result only from the generic Begin; it stays null on error and for
    /// non-generic operations.
    /// </summary>
    public class AsyncOperationResult {
        public int Code { get; set; }

        public bool HasError => Error != null;
        public Exception Error { get; set; }
        public object Value { get; set; }
        public object State { get; set; }
    }
}
