/*
 * Scope guard that keeps the navigator's slow-operation state on from construction until the first
 * Dispose call.
 */
using System;

namespace TalteVan.UI.Core
{
	public class SlowOperation : IDisposable
	{
		bool _isDisposed;

		public SlowOperation()
		{
			AppContext.Navigator.StartSlowOperation();
		}

		public void Dispose()
		{
			if (_isDisposed)
				return;

			_isDisposed = true;
			AppContext.Navigator.FinishSlowOperation();
		}
	}
}
